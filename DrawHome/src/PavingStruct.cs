/*
 * Shared paving types: the paving-method and area-creation enums, and two value structs. One
 * struct carries grout-joint material parameters; the other is an undo/redo record of a model's
 * material state.
 */
using UnityEngine;

/// <summary>
/// 铺贴方式：常规、异形
/// </summary>
public enum PavingMethod
{
    Conventional,
    Irregular,
    /// <summary>
    /// An alias with the same value as Conventional, so both names compare equal.
    /// </summary>
    Convention = Conventional
}

/// <summary>
/// None 正常铺贴，Creat 单墙创建区域，SuperCreat 创建区域并铺贴
/// </summary>
public enum ProductModel
{
    None,
    Creat,
    SuperCreat
}

/// <summary>
/// 材质上的砖缝参数
/// </summary>
public struct TempZF
{
    public float OpenZF;
    public float ZFWidth;
    public float ZFType;
    public float TypeWidth;
    public float TypeDirection;
    public Color ZFColor;
    public Vector4 ZhuanFeng;
}

/// <summary>
/// 撤销/还原用的铺贴记录
/// </summary>
public struct PavingStruct
{
    public string ModeName;
    public Vector3 ModeLocalScale;
    /// <summary>
    /// Copies of the record share this texture object, because Texture is a reference type.
    /// </summary>
    public Texture MainTexture;
    public string PavingPropertie;
    public float OpenZF;
    public Vector2 MainTextureScale;
    public Vector2 MainTextureOffset;
    public float ZFWidth;
    public float ZFType;
    public float TypeWidth;
    public float TypeDirection;
    public Color ZFColor;
    public Vector4 ZhuanFeng;
}
