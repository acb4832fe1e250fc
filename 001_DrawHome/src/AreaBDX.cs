using UnityEngine;

/// <summary>
/// Border strips (bodaxian) of width Width along the four sides of Size, between the corner squares
/// of an AreaZJ; u runs along each strip, v across it, both in metres.
/// </summary>
public class AreaBDX : AreaEntity
{
    private float _width = 0.2f;
    private Vector2 _size = Vector2.one;

    public float Width
    {
        set
        {
            if (_width != value)
            {
                _width = value;
                DrawMesh();
            }
        }
        get { return _width; }
    }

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
        _mat.name = "R1";
        _mat.SetFloat("_OpenZF", 0);
        DrawMesh();
    }

    void DrawMesh()
    {
        float x = Size.x * 0.5f, z = Size.y * 0.5f, w = Width;
        //上、右、下、左四条，每条: 外起点、外终点、内终点、内起点
        Vector3[] m_vertices = {
            new Vector3(-x + w, 0, z), new Vector3(x - w, 0, z), new Vector3(x - w, 0, z - w), new Vector3(-x + w, 0, z - w),
            new Vector3(x, 0, z - w), new Vector3(x, 0, -z + w), new Vector3(x - w, 0, -z + w), new Vector3(x - w, 0, z - w),
            new Vector3(x - w, 0, -z), new Vector3(-x + w, 0, -z), new Vector3(-x + w, 0, -z + w), new Vector3(x - w, 0, -z + w),
            new Vector3(-x, 0, -z + w), new Vector3(-x, 0, z - w), new Vector3(-x + w, 0, z - w), new Vector3(-x + w, 0, -z + w)
        };
        Vector2[] _uvs = new Vector2[16];
        int[] m_triangles = new int[24];
        for (int i = 0; i < 4; i++)
        {
            float l = (i % 2 == 0 ? Size.x : Size.y) - 2 * w;
            _uvs[i * 4] = new Vector2(0, w);
            _uvs[i * 4 + 1] = new Vector2(l, w);
            _uvs[i * 4 + 2] = new Vector2(l, 0);
            _uvs[i * 4 + 3] = new Vector2(0, 0);
            int[] quad = { 0, 1, 2, 2, 3, 0 };
            for (int j = 0; j < 6; j++) m_triangles[i * 6 + j] = i * 4 + quad[j];
        }
        Mesh _mesh = new Mesh();
        _mesh.vertices = m_vertices;
        _mesh.uv = _uvs;
        _mesh.triangles = m_triangles;
        _mesh.RecalculateNormals();
        GetComponent<MeshFilter>().mesh = _mesh;
        GetComponent<MeshCollider>().sharedMesh = _mesh;
        GetComponent<MeshRenderer>().material.SetVector("_ZhuanFeng", new Vector4(DefaultTextureScale.x * ZFScale.x, DefaultTextureScale.y * ZFScale.y, Size.x, Size.y));
    }

    //波打线不开砖缝
    public override void SetMainTextureScale(Vector2 scale, float OpenZF, Vector2 zfScale)
    {
        DefaultTextureScale = new Vector2(1000 / scale.x, 1000 / scale.y);
        ZFScale = zfScale;
        GetComponent<MeshRenderer>().material.SetFloat("_OpenZF", 0);
        GetComponent<MeshRenderer>().material.SetVector("_ZhuanFeng", new Vector4(DefaultTextureScale.x * ZFScale.x, DefaultTextureScale.y * ZFScale.y, Size.x, Size.y));
    }
}
