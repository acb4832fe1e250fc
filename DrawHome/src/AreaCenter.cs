/*
 * Draws the central fill of an area as one quad of Size centered on the origin. UVs are in meters,
 * so tiling follows the size. Setting Size rebuilds the quad. Texture-scale changes refresh the
 * grout vector, either at repeats per meter or, when Single, as one tile across the whole center.
 */
using UnityEngine;

/// <summary>
/// 区域中间大小为 Size 的填充矩形；Single 时一块砖铺满整个中心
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
        SetMesh(new Vector3[]{
            new Vector3(-Size.x * 0.5f, 0, Size.y * 0.5f), new Vector3(Size.x * 0.5f, 0, Size.y * 0.5f),
            new Vector3(Size.x * 0.5f, 0, -Size.y * 0.5f), new Vector3(-Size.x * 0.5f, 0, -Size.y * 0.5f)
        }, new Vector2[]{ new Vector2(0, Size.y), new Vector2(Size.x, Size.y), new Vector2(Size.x, 0), new Vector2(0, 0) }, new int[] { 0, 1, 2, 2, 3, 0 });
        SetZhuanFengVector(TileScale, Size);
    }

    Vector2 TileScale
    {
        // Single stretches one tile over the whole size. For example, Size (2, 1.5) gives scale
        // (0.5, 0.667), so UVs running to 2 and to 1.5 cover exactly one repeat.
        get { return Single ? new Vector2(1 / Size.x, 1 / Size.y) : DefaultTextureScale; }
    }

    public override void SetMainTextureScale(Vector2 scale, float OpenZF, Vector2 zfScale)
    {
        DefaultTextureScale = new Vector2(1000 / scale.x, 1000 / scale.y);
        ZFScale = zfScale;
        // Unlike the border lines, the center applies OpenZF, so grout can show here.
        GetComponent<MeshRenderer>().material.SetFloat("_OpenZF", OpenZF);
        SetZhuanFengVector(TileScale, Size);
    }
}
