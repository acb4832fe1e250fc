/*
 * Builds the border-line part of an area as four strips of width Width along the inside edges of a
 * Size rectangle. Each strip is a quad with its own four vertices. Setting Width or Size rebuilds
 * the mesh. Start configures the material and draws once, and texture-scale changes keep the grout
 * flag at 0.
 */
using UnityEngine;

/// <summary>
/// 四条宽 Width 的波打线沿 Size 四边，位于 AreaZJ 的转角之间；u 沿线长，v 沿线宽(米)
/// </summary>
public class AreaBDX : AreaEntity
{
    /// <summary>
    /// Two triangles per strip, each using its own four consecutive vertices: 0-3 top, 4-7 right,
    /// 8-11 bottom, 12-15 left.
    /// </summary>
    private int[] m_triangles = { 0, 1, 2, 2, 3, 0, 4, 5, 6, 6, 7, 4, 8, 9, 10, 10, 11, 8, 12, 13, 14, 14, 15, 12 };
    private float _width = 0.2f;
    private Vector2 _size = Vector2.one;

    public float Width
    {
        set
        {
            // Equal values skip the rebuild, so assigning the same width repeatedly does nothing.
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
        // Strips stop w short of each corner, leaving w by w squares empty. Example: with Size (2,
        // 1) and w 0.2, the top strip spans x from -0.8 to 0.8 and z from 0.5 to 0.3.
        float x = Size.x * 0.5f, z = Size.y * 0.5f, w = Width;
        //上、右、下、左四条，每条: 外起点、外终点、内终点、内起点
        Vector3[] m_vertices = {
            new Vector3(-x + w, 0, z), new Vector3(x - w, 0, z), new Vector3(x - w, 0, z - w), new Vector3(-x + w, 0, z - w),
            new Vector3(x, 0, z - w), new Vector3(x, 0, -z + w), new Vector3(x - w, 0, -z + w), new Vector3(x - w, 0, z - w),
            new Vector3(x - w, 0, -z), new Vector3(-x + w, 0, -z), new Vector3(-x + w, 0, -z + w), new Vector3(x - w, 0, -z + w),
            new Vector3(-x, 0, -z + w), new Vector3(-x, 0, z - w), new Vector3(-x + w, 0, z - w), new Vector3(-x + w, 0, -z + w)
        };
        Vector2[] _uvs = new Vector2[16];
        for (int i = 0; i < 4; i++)
        {
            // Even strips (top and bottom) run along x, odd strips along z. u runs from 0 to l
            // meters along the strip and v from w to 0 across it. Example: Size (2, 1) with w 0.2
            // gives l = 1.6 for the horizontal strips and 0.6 for the vertical ones.
            float l = (i % 2 == 0 ? Size.x : Size.y) - 2 * w;
            _uvs[i * 4] = new Vector2(0, w);
            _uvs[i * 4 + 1] = new Vector2(l, w);
            _uvs[i * 4 + 2] = new Vector2(l, 0);
            _uvs[i * 4 + 3] = new Vector2(0, 0);
        }
        SetMesh(m_vertices, _uvs, m_triangles);
        SetZhuanFengVector(DefaultTextureScale, Size);
    }

    /// <summary>
    /// 波打线不开砖缝
    /// </summary>
    public override void SetMainTextureScale(Vector2 scale, float OpenZF, Vector2 zfScale)
    {
        // Converts a tile size in millimeters to repeats per meter, so 500 mm gives 2. The OpenZF
        // argument is ignored.
        DefaultTextureScale = new Vector2(1000 / scale.x, 1000 / scale.y);
        ZFScale = zfScale;
        GetComponent<MeshRenderer>().material.SetFloat("_OpenZF", 0);
        SetZhuanFengVector(DefaultTextureScale, Size);
    }
}
