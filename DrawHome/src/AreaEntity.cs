/*
 * Base class for one piece of an area. It owns a private material, a generated mesh shared by its
 * filter and collider, and the grout vector passed to the shader. Subclasses build vertices and
 * UVs, pass them to SetMesh, and then call SetZhuanFengVector. SetMainTextureScale lets each piece
 * convert tile size and grout settings in its own way.
 */
using UnityEngine;

/// <summary>
/// 区域的一个部件(边带、转角、波打线或中心)，网格在本地XZ平面，UV以米为单位
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider))]
public abstract class AreaEntity : MonoBehaviour
{
    public Color DefaultColor = Color.white;
    /// <summary>
    /// 每米重复次数 = 1000/砖尺寸(mm)
    /// </summary>
    public Vector2 DefaultTextureScale = Vector2.one;
    public ZhuanFeng ZF;
    public Vector2 ZFScale = Vector2.one;

    /// <summary>
    /// 区域部件一创建就有自己的材质并可被点击，Start 之前设置尺寸或贴图也有效
    /// </summary>
    protected void Awake()
    {
        // Each piece gets its own material, so color and shader values set later affect only that
        // piece.
        GetComponent<MeshRenderer>().material = new Material(Shader.Find("MyShader/AreaZhuan"));
        this.gameObject.layer = LayerMask.NameToLayer("House");
        this.gameObject.tag = "area";
    }

    /// <summary>
    /// 拖拽高亮后恢复颜色
    /// </summary>
    public void ResetColor()
    {
        GetComponent<MeshRenderer>().material.color = DefaultColor;
    }

    protected void SetMesh(Vector3[] vertices, Vector2[] uvs, int[] triangles)
    {
        Mesh _mesh = new Mesh();
        _mesh.vertices = vertices;
        _mesh.uv = uvs;
        _mesh.triangles = triangles;
        _mesh.RecalculateNormals();
        // The previous mesh is destroyed before it is replaced, so rebuilding on every size change
        // does not accumulate meshes.
        Destroy(GetComponent<MeshFilter>().sharedMesh);
        GetComponent<MeshFilter>().mesh = _mesh;
        // The collider uses the same mesh, so clicks hit the current shape.
        GetComponent<MeshCollider>().sharedMesh = _mesh;
    }

    /// <summary>
    /// 砖缝向量：每米砖数*砖缝缩放，部件尺寸
    /// </summary>
    protected void SetZhuanFengVector(Vector2 scale, Vector2 size)
    {
        // Example: scale (2, 2) with ZFScale (1, 1) and size (2, 1) gives (2, 2, 2, 1).
        GetComponent<MeshRenderer>().material.SetVector("_ZhuanFeng", new Vector4(scale.x * ZFScale.x, scale.y * ZFScale.y, size.x, size.y));
    }

    public abstract void SetMainTextureScale(Vector2 scale, float OpenZF, Vector2 zfScale);
}
