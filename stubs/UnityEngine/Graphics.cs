// Stand-in for Unity's rendering types: shaders, materials (property bags), meshes, renderers, colliders, cameras, textures.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbWrite = StbImageWriteSharp;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { RGB24 = 3, RGBA32, ARGB32 }
    public enum RenderTextureFormat { ARGB32 }

    public partial class Shader : Object
    {
        static readonly Dictionary<string, Shader> all = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            if (name == null) return null;
            // Any name gives a shader here, created on first request and cached, unlike Unity,
            // where Shader.Find returns null for a shader it cannot find.
            if (!all.TryGetValue(name, out var s)) all[name] = s = new Shader { name = name };
            return s;
        }
    }

    public partial class Material : Object
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        [NonSerialized] internal Renderer owner;
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public Vector2 mainTextureOffset { get; set; }

        public Material(Shader shader) { this.shader = shader; props["_Color"] = Color.white; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; hideFlags = source.hideFlags;
            mainTexture = source.mainTexture; mainTextureScale = source.mainTextureScale; mainTextureOffset = source.mainTextureOffset;
            props = new Dictionary<string, object>(source.props);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public float GetFloat(string name) => props.TryGetValue(name, out var v) && v is float f ? f : 0;
        public void SetFloat(string name, float value) => props[name] = value;
        public Color GetColor(string name) => props.TryGetValue(name, out var v) ? v is Color c ? c : v is Vector4 w ? w : default : default;
        public void SetColor(string name, Color value) => props[name] = value;
        public Vector4 GetVector(string name) => props.TryGetValue(name, out var v) ? v is Vector4 w ? w : v is Color c ? c : default : default;
        public void SetVector(string name, Vector4 value) => props[name] = value;
    }

    public partial class Mesh : Object
    {
        Vector3[] v = new Vector3[0];
        int[] tris = new int[0];
        Vector2[] uvs = new Vector2[0];
        public Bounds bounds { get; set; }
        public Vector3[] vertices { get => (Vector3[])v.Clone(); set { v = (Vector3[])value.Clone(); RecalculateBounds(); } }
        /// <summary>
        /// Indices are stored without a check here, unlike Unity, which rejects a triangle array
        /// that refers to vertices outside the vertex array.
        /// </summary>
        public int[] triangles { get => (int[])tris.Clone(); set => tris = (int[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = (Vector2[])value.Clone(); }
        public void Clear() { v = new Vector3[0]; tris = new int[0]; uvs = new Vector2[0]; bounds = default; }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which computes vertex normals from the
        /// triangles.
        /// </summary>
        public void RecalculateNormals() { }
        public void RecalculateBounds()
        {
            if (v.Length == 0) { bounds = default; return; }
            var b = new Bounds(v[0], Vector3.zero);
            foreach (var p in v) b.Encapsulate(p);
            bounds = b;
        }
        internal Bounds World(Transform t)
        {
            var b = bounds;
            var w = new Bounds(t.TransformPoint(b.min), Vector3.zero);
            for (int i = 1; i < 8; i++)
                w.Encapsulate(t.TransformPoint(new Vector3((i & 1) == 0 ? b.min.x : b.max.x, (i & 2) == 0 ? b.min.y : b.max.y, (i & 4) == 0 ? b.min.z : b.max.z)));
            return w;
        }
    }

    public partial class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Returns and sets the shared mesh itself in this stub, unlike Unity, where reading
        /// MeshFilter.mesh hands back an instance copied for this filter.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public partial class Renderer : Component
    {
        Material[] mats = new Material[0];
        public Material sharedMaterial
        {
            get => mats.Length > 0 ? mats[0] : null;
            set { mats = mats.Length > 0 ? (Material[])mats.Clone() : new Material[1]; mats[0] = value; }
        }
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => mats = (Material[])value.Clone(); }
        // First access copies the shared material into an instance owned by this renderer.
        Material Own(int i)
        {
            var m = mats[i];
            if (m != null && m.owner != this) { m = mats[i] = new Material(m) { owner = this }; m.name += " (Instance)"; }
            return m;
        }
        public Material material { get => mats.Length > 0 ? Own(0) : null; set => sharedMaterial = value; }
        public Material[] materials { get { for (int i = 0; i < mats.Length; i++) Own(i); return (Material[])mats.Clone(); } }
        public Bounds bounds => GetComponent<MeshFilter>()?.sharedMesh?.World(transform) ?? new Bounds(transform.position, Vector3.zero);
    }

    public partial class MeshRenderer : Renderer { }

    public partial class Collider : Component
    {
        internal virtual Mesh Shape => GetComponent<MeshFilter>()?.sharedMesh;
        public Bounds bounds => Shape?.World(transform) ?? new Bounds(transform.position, Vector3.zero);
    }

    public partial class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        internal override Mesh Shape => sharedMesh ?? base.Shape;
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        /// <summary>
        /// The box here is always centred on the transform's origin, unlike Unity's BoxCollider,
        /// whose bounds also follow its center offset.
        /// </summary>
        internal override Mesh Shape => new Mesh { bounds = new Bounds(Vector3.zero, size) };
    }

    public partial class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        /// <summary>
        /// Read-only in this stub, unlike Unity, where a camera's background colour can be set.
        /// </summary>
        public Color backgroundColor { get; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0);
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public static Camera main => Player.objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);
        public int pixelWidth => targetTexture ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture ? targetTexture.height : Screen.height;
        // Pinhole projection: camera looks along its forward axis, vertical field of view.
        Vector3 Dir(Vector3 p)
        {
            float th = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), asp = (float)pixelWidth / pixelHeight;
            return new Vector3((2 * p.x / pixelWidth - 1) * th * asp, (2 * p.y / pixelHeight - 1) * th, 1);
        }
        /// <summary>
        /// The ray starts at the camera position here, unlike Unity, whose ray starts on the near
        /// clip plane; the camera rect is also ignored.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) => new Ray(transform.position, transform.rotation * Dir(position));
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float th = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), asp = (float)pixelWidth / pixelHeight;
            return new Vector3((l.x / (l.z * th * asp) + 1) * 0.5f * pixelWidth, (l.y / (l.z * th) + 1) * 0.5f * pixelHeight, l.z);
        }
    }

    public partial class GUITexture : Behaviour
    {
        public Texture texture { get; set; }
    }

    public partial class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public static partial class RenderSettings
    {
        public static Material skybox { get; private set; }
        static RenderSettings() => Init();
        internal static void Init() => skybox = new Material(Shader.Find("Skybox/Procedural")) { name = "Default-Skybox" };
    }

    public partial class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }

    public partial class Texture : Object
    {
        internal int w, h;
        public int width => w;
        public int height => h;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
    }

    public partial class RenderTexture : Texture
    {
        internal Color32[] px;
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { w = width; h = height; px = new Color32[w * h]; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
    }

    // Pixels are Color32, bottom row first (Unity order).
    public partial class Texture2D : Texture
    {
        internal Color32[] px;
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            w = width; h = height; format = textureFormat;
            px = new Color32[w * h];
        }

        public Color32[] GetPixels32() => (Color32[])px.Clone();
        public void SetPixels32(Color32[] colors) => Array.Copy(colors, px, px.Length);
        public Color[] GetPixels() => Array.ConvertAll(px, c => (Color)c);
        public void SetPixels(Color[] colors) { for (int i = 0; i < px.Length; i++) px[i] = colors[i]; }
        // No GPU copy to update: the pixels are read where they are stored.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
        public bool Resize(int width, int height)
        {
            w = width; h = height;
            px = new Color32[w * h];
            return true;
        }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var rt = RenderTexture.active;
            int sw = rt ? rt.width : Screen.width, sh = rt ? rt.height : Screen.height;
            var cam = rt ? null : Camera.main;
            // With no active render texture, every copied pixel gets the main camera's background
            // colour (or black without one), unlike Unity, which reads back what was rendered to
            // the screen.
            Color32 fill = cam ? cam.backgroundColor : Color.black;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, tx = destX + x, ty = destY + y;
                    if (sx >= 0 && sy >= 0 && sx < sw && sy < sh && tx >= 0 && ty >= 0 && tx < w && ty < h)
                        px[ty * w + tx] = rt ? rt.px[sy * sw + sx] : fill;
                }
        }

        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            ImageResult r;
            try { r = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            w = r.Width; h = r.Height;
            px = new Color32[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int s = ((h - 1 - y) * w + x) * 4;
                    px[y * w + x] = new Color32(r.Data[s], r.Data[s + 1], r.Data[s + 2], r.Data[s + 3]);
                }
            format = data.Length > 3 && data[0] == 0x89 && data[1] == 'P' ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            return true;
        }
        byte[] TopDown(int comp)
        {
            var b = new byte[w * h * comp];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    var c = px[y * w + x];
                    int d = ((h - 1 - y) * w + x) * comp;
                    b[d] = c.r; b[d + 1] = c.g; b[d + 2] = c.b;
                    if (comp == 4) b[d + 3] = c.a;
                }
            return b;
        }
        public byte[] EncodeToPNG()
        {
            int comp = format == TextureFormat.RGB24 ? 3 : 4;
            using var s = new MemoryStream();
            new StbWrite.ImageWriter().WritePng(TopDown(comp), w, h, comp == 3 ? StbWrite.ColorComponents.RedGreenBlue : StbWrite.ColorComponents.RedGreenBlueAlpha, s);
            return s.ToArray();
        }
        public byte[] EncodeToJPG(int quality = 75)
        {
            using var s = new MemoryStream();
            new StbWrite.ImageWriter().WriteJpg(TopDown(3), w, h, StbWrite.ColorComponents.RedGreenBlue, s, quality);
            return s.ToArray();
        }
    }

    public partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// The rect and pivot are ignored in this stub, unlike Unity, which keeps them as the
        /// sprite's area and pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }
}
