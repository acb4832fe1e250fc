using UnityEngine;

/// <summary>
/// Filled rectangle of Size in the middle of an area. Single lays one piece over the whole field.
/// </summary>
public class AreaCenter : AreaEntity
{
    public bool Single;
    private Vector2 _size = Vector2.one;

    public Vector2 Size
    {
        set
        {
            if (_size != value)
            {
                _size = value;
                DrawMesh();
            }
        }
        get { return _size; }
    }

    void Start()
    {
        Material _mat = GetComponent<MeshRenderer>().material;
        _mat.color = DefaultColor;
        _mat.name = "Center";
        _mat.SetFloat("_Area", 1);
        DrawMesh();
    }

    void DrawMesh()
    {
        Mesh _mesh = new Mesh();
        _mesh.vertices = new Vector3[]{
            new Vector3(-Size.x * 0.5f, 0, Size.y * 0.5f), new Vector3(Size.x * 0.5f, 0, Size.y * 0.5f),
            new Vector3(Size.x * 0.5f, 0, -Size.y * 0.5f), new Vector3(-Size.x * 0.5f, 0, -Size.y * 0.5f)
        };
        _mesh.uv = new Vector2[]{ new Vector2(0, Size.y), new Vector2(Size.x, Size.y), new Vector2(Size.x, 0), new Vector2(0, 0) };
        _mesh.triangles = new int[] { 0, 1, 2, 2, 3, 0 };
        _mesh.RecalculateNormals();
        GetComponent<MeshFilter>().mesh = _mesh;
        GetComponent<MeshCollider>().sharedMesh = _mesh;
        SetZhuanFengVector();
    }

    //整块铺贴时一块砖铺满中心区域
    void SetZhuanFengVector()
    {
        Vector2 scale = Single ? new Vector2(1 / Size.x, 1 / Size.y) : DefaultTextureScale;
        GetComponent<MeshRenderer>().material.SetVector("_ZhuanFeng", new Vector4(scale.x * ZFScale.x, scale.y * ZFScale.y, Size.x, Size.y));
    }

    public override void SetMainTextureScale(Vector2 scale, float OpenZF, Vector2 zfScale)
    {
        DefaultTextureScale = new Vector2(1000 / scale.x, 1000 / scale.y);
        ZFScale = zfScale;
        GetComponent<MeshRenderer>().material.SetFloat("_OpenZF", OpenZF);
        SetZhuanFengVector();
    }
}
