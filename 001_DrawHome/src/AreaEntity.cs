using UnityEngine;

/// <summary>
/// One part of a paving area (band, corners, border strip or centre); meshes lie in the local XZ
/// plane with UVs in metres.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider))]
public abstract class AreaEntity : MonoBehaviour
{
    public Color DefaultColor = Color.white;
    //每米重复次数 = 1000/砖尺寸(mm)
    public Vector2 DefaultTextureScale = Vector2.one;
    public ZhuanFeng ZF;
    public Vector2 ZFScale = Vector2.one;

    //区域部件一创建就有自己的材质并可被点击，Start 之前设置尺寸或贴图也有效
    protected void Awake()
    {
        GetComponent<MeshRenderer>().material = new Material(Shader.Find("MyShader/AreaZhuan"));
        this.gameObject.layer = LayerMask.NameToLayer("House");
        this.gameObject.tag = "area";
    }

    //拖拽高亮后恢复颜色
    public void ResetColor()
    {
        GetComponent<MeshRenderer>().material.color = DefaultColor;
    }

    public abstract void SetMainTextureScale(Vector2 scale, float OpenZF, Vector2 zfScale);
}
