/*
 * Builds an inlay as flat quad children of this transform: a ring of border strips with corner
 * tiles, and the flower piece inside it. Initialize drives the build, SetFrame places one ring's
 * eight parts, and SetPart finds or creates each named child, then positions, scales and textures
 * it. Children are looked up by name, so calling Initialize again after changing w, h or the
 * textures updates the existing parts in place. All parts share one static quad mesh made on first
 * use. ZFController.Init must exist whenever SetPart runs.
 */
using UnityEngine;

/// <summary>
/// ph01 inlay: a flower piece framed by one border line with a corner tile in each corner.
/// w, h and BodaxianWidth are metres; Angle is the flower piece's _Angle.
/// </summary>
public class PinhuaChildPosition : MonoBehaviour
{
    public Texture2D Zhuanjiao;
    public Texture2D Bodaxian;
    public Texture2D Huapian;
    public float w = 1;
    public float h = 1;
    public float Angle = 0;
    public float BodaxianWidth = 0.1f;
    /// <summary>
    /// 大砖切割：整块切出，部件之间没有砖缝
    /// </summary>
    public bool IsDaZhuanCut = false;
    public ZhuanFeng ZF;
    static Mesh Quad;

    public virtual void Initialize()
    {
        SetFrame(0, w, h, Bodaxian, Zhuanjiao);
        // The flower piece fills the area inside the ring: with w = 1 and BodaxianWidth = 0.1 it
        // is 0.8 by 0.8 metres.
        SetPart("Huapian", Huapian, Vector3.zero, new Vector2(w - 2 * BodaxianWidth, h - 2 * BodaxianWidth), 0, Vector2.one).SetFloat("_Angle", Angle);
    }

    /// <summary>
    /// One ring: border strips top, right, bottom, left and the four corner tiles;
    /// a strip repeats once per tile of its texture's aspect at the border width.
    /// </summary>
    protected void SetFrame(int ring, float fw, float fh, Texture2D line, Texture2D corner)
    {
        float b = BodaxianWidth;
        // Strip and corner centres sit half a border width in from the ring's edge: fw = 1 and b =
        // 0.1 give x = 0.45.
        float x = fw * 0.5f - b * 0.5f;
        float z = fh * 0.5f - b * 0.5f;
        Vector3[] mid = { new Vector3(0, 0, z), new Vector3(x, 0, 0), new Vector3(0, 0, -z), new Vector3(-x, 0, 0) };
        Vector3[] cor = { new Vector3(-x, 0, z), new Vector3(x, 0, z), new Vector3(x, 0, -z), new Vector3(-x, 0, -z) };
        for (int i = 0; i < 4; i++)
        {
            // Even i is the top or bottom strip along fw, odd i is right or left along fh; both
            // corners are taken off, so fw = 1 and b = 0.1 give 0.8.
            float len = (i % 2 == 0 ? fw : fh) - 2 * b;
            // A 512 by 256 texture on a 0.8 by 0.1 strip repeats 0.8 * 256 / (0.1 * 512) = 4
            // times; the 90 * i turn lays odd strips along z.
            SetPart("Bodaxian" + ring + i, line, mid[i], new Vector2(len, b), 90 * i, new Vector2(len * line.height / (b * line.width), 1));
            SetPart("Zhuanjiao" + ring + i, corner, cor[i], new Vector2(b, b), 90 * i, Vector2.one);
        }
    }

    protected Material SetPart(string partName, Texture2D texture, Vector3 position, Vector2 size, float angleY, Vector2 tiling)
    {
        Transform part = transform.Find(partName);
        if (part == null)
        {
            if (Quad == null)
            {
                Quad = new Mesh();
                // The unit quad lies in the XZ plane around the origin, so localScale x and z give
                // the part's size in metres.
                Quad.vertices = new Vector3[] { new Vector3(-0.5f, 0, 0.5f), new Vector3(0.5f, 0, 0.5f), new Vector3(0.5f, 0, -0.5f), new Vector3(-0.5f, 0, -0.5f) };
                Quad.uv = new Vector2[] { new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 0) };
                Quad.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
                Quad.RecalculateNormals();
            }
            GameObject go = new GameObject(partName);
            go.layer = gameObject.layer;
            go.AddComponent<MeshFilter>().mesh = Quad;
            go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("MyShader/Zhuan"));
            part = go.transform;
            part.SetParent(transform, false);
        }
        part.localPosition = position;
        part.localRotation = Quaternion.Euler(0, angleY, 0);
        part.localScale = new Vector3(size.x, 1, size.y);
        Material material = part.GetComponent<MeshRenderer>().material;
        texture.wrapMode = TextureWrapMode.Repeat;
        material.mainTexture = texture;
        material.mainTextureScale = tiling;
        material.SetFloat("_OpenZF", IsDaZhuanCut ? 0 : 1);
        // The shader receives the tiling together with the part's size in metres.
        material.SetVector("_ZhuanFeng", new Vector4(tiling.x, tiling.y, size.x, size.y));
        ZFController.Init.SetZhuanFeng(material, ZF);
        return material;
    }
}
