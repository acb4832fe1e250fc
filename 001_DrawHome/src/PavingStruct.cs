using UnityEngine;

//铺贴方式：常规、异形
public enum PavingMethod
{
    Conventional,
    Irregular,
    Convention = Conventional
}

//None 正常铺贴，Creat 单墙创建区域，SuperCreat 创建区域并铺贴
public enum ProductModel
{
    None,
    Creat,
    SuperCreat
}

//材质上的砖缝参数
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

//撤销/还原用的铺贴记录
public struct PavingStruct
{
    public string ModeName;
    public Vector3 ModeLocalScale;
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
