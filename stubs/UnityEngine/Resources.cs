// Stand-in for Unity's Resources and AssetBundle: prefabs are plain XML view files.
// Resources.Load("a/b") reads <root>/a/b.xml (GameObject template), else a/b.png|.jpg (Texture2D, or Sprite when asked);
// root = env UNITY_RESOURCES, else <AppContext.BaseDirectory>/Resources. A view file:
//   <GameObject name="X" layer="5|House" tag="Untagged" active="true">
//     <Component type="Full.Type.Name">                       (plain name for global types; Transform/RectTransform edit the object's own)
//       <Field name="fieldOrProperty" value="text"/>          (string, numbers, bool, enum, Vector2/3 "x,y[,z]", Color "r,g,b[,a]"; arrays/List<> "a;b;c")
//       <Field name="someRef" ref="Child/Path"/>              (GameObject/Transform/Component at that path below the root, "." = root)
//       <Field name="tex" texture="file.png"/>                (Texture2D or Sprite from a file beside the view file)
//       <Material shader="Standard" texture="file.png"/>     (Renderer: one per slot)
//       <Mesh vertices="x,y,z;..." triangles="0,1,2,..." uv="u,v;..."/>                    (MeshFilter / MeshCollider)
//     </Component>
//     <GameObject name="Child">...</GameObject>
//   </GameObject>
// An asset bundle file: <AssetBundle><GameObject name="cg01">...</GameObject><Texture name="t1" file="t1.png"/></AssetBundle>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace UnityEngine
{
    public static partial class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string Root => Environment.GetEnvironmentVariable("UNITY_RESOURCES") is string r && r != "" ? r : Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = path + "|" + systemTypeInstance.FullName, b = Path.Combine(Root, path);
            if (cache.TryGetValue(key, out var o)) return o;
            if (File.Exists(b + ".xml") && systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
                o = View.Load(XDocument.Load(b + ".xml").Root, Path.GetDirectoryName(b + ".xml"));
            else if (new[] { ".png", ".jpg" }.Select(e => b + e).FirstOrDefault(File.Exists) is string f)
            {
                var t = View.Tex(f, Path.GetFileNameWithoutExtension(f));
                o = systemTypeInstance == typeof(Sprite) ? View.Sprite(t) : t;
            }
            return cache[key] = o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }
        /// <summary>
        /// This only forces a garbage collection and returns a new AsyncOperation. Nothing leaves
        /// the Resources cache, so a repeated Load still returns the same cached object. Unity's
        /// UnloadUnusedAssets instead unloads assets that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { GC.Collect(); return new AsyncOperation(); }
    }

    public partial class AssetBundle : Object
    {
        XElement doc;
        string dir;
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        internal static AssetBundle Load(byte[] data, string dir)
        {
            try { return new AssetBundle { doc = XDocument.Load(new MemoryStream(data)).Root, dir = dir }; }
            catch (Exception) { Debug.LogError("Failed to decompress data for the AssetBundle"); return null; }
        }
        public Object LoadAsset(string name)
        {
            if (assets.TryGetValue(name, out var o)) return o;
            var e = doc.Elements().FirstOrDefault(x => string.Equals((string)x.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
            if (e == null) return null;
            switch (e.Name.LocalName)
            {
                case "GameObject": o = View.Load(e, dir); break;
                case "Texture": o = View.Tex(Path.Combine(dir, (string)e.Attribute("file")), name); break;
            }
            return assets[name] = o;
        }
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var o in assets.Values) DestroyImmediate(o);
            assets.Clear();
            destroyed = true;
        }
    }

    // Builds template objects from view XML; while loading, new GameObjects are templates (outside every scene, never active).
    static class View
    {
        internal static bool loading;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static GameObject Load(XElement e, string dir)
        {
            var late = new List<Action<GameObject>>();
            loading = true;
            try
            {
                var g = Build(e, dir, late);
                foreach (var a in late) a(g);
                return g;
            }
            finally { loading = false; }
        }

        static GameObject Build(XElement e, string dir, List<Action<GameObject>> late)
        {
            var g = new GameObject((string)e.Attribute("name") ?? "GameObject") { tag = (string)e.Attribute("tag") ?? "Untagged" };
            if ((string)e.Attribute("layer") is string l) g.layer = int.TryParse(l, out var n) ? n : LayerMask.NameToLayer(l);
            g.m_active = (string)e.Attribute("active") != "false";
            foreach (var c in e.Elements("Component"))
            {
                var t = FindType((string)c.Attribute("type"));
                var comp = !typeof(MonoBehaviour).IsAssignableFrom(t) && g.GetComponent(t) is Component ex && ex.GetType() == t ? ex : g.AddComponent(t);
                foreach (var f in c.Elements("Field")) Field(comp, f, dir, late);
                Listeners.Read(comp, c);
                var mats = c.Elements("Material").Select(m => Mat(m, dir)).ToArray();
                if (mats.Length > 0 && comp is Renderer r) r.sharedMaterials = mats;
                if (c.Element("Mesh") is XElement me)
                {
                    var mesh = new Mesh { name = g.name };
                    mesh.vertices = (Vector3[])Parse((string)me.Attribute("vertices") ?? "", typeof(Vector3[]));
                    mesh.triangles = (int[])Parse((string)me.Attribute("triangles") ?? "", typeof(int[]));
                    mesh.uv = (Vector2[])Parse((string)me.Attribute("uv") ?? "", typeof(Vector2[]));
                    if (comp is MeshFilter mf) mf.sharedMesh = mesh; else if (comp is MeshCollider mc) mc.sharedMesh = mesh;
                }
            }
            foreach (var ch in e.Elements("GameObject")) Build(ch, dir, late).transform.SetParent(g.transform, false);
            return g;
        }

        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            for (int pass = 0; pass < 2 && t == null; pass++)
            {
                if (pass == 1) foreach (var a in Assembly.GetEntryAssembly()?.GetReferencedAssemblies() ?? new AssemblyName[0]) try { Assembly.Load(a); } catch (Exception) { }
                t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(x => x != null);
            }
            return types[name] = t ?? throw new TypeLoadException("View component type not found: " + name);
        }

        static void Field(object target, XElement f, string dir, List<Action<GameObject>> late)
        {
            string n = (string)f.Attribute("name");
            Type ft = null;
            Action<object> set = null;
            for (var t = target.GetType(); t != null && set == null; t = t.BaseType)
            {
                const BindingFlags bf = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                if (t.GetField(n, bf) is FieldInfo fi) { ft = fi.FieldType; set = v => fi.SetValue(target, v); }
                else if (t.GetProperty(n, bf) is PropertyInfo pi && pi.CanWrite) { ft = pi.PropertyType; set = v => pi.SetValue(target, v); }
            }
            if (set == null) throw new MissingMemberException(target.GetType().FullName, n);
            if ((string)f.Attribute("value") is string s) set(Parse(s, ft));
            else if ((string)f.Attribute("texture") is string file)
            {
                var tex = Tex(Path.Combine(dir, file), Path.GetFileNameWithoutExtension(file));
                set(ft == typeof(Sprite) ? Sprite(tex) : tex);
            }
            else if ((string)f.Attribute("ref") is string r) late.Add(root => set(Ref(root, r, ft)));
        }

        internal static object Ref(GameObject root, string path, Type t)
        {
            var tr = path == "." ? root.transform : root.transform.Find(path);
            if (tr == null) return null;
            return t == typeof(GameObject) || t == typeof(Object) ? tr.gameObject : (object)tr.gameObject.GetComponent(t);
        }

        static Type Elem(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static object Many(Type t, Type et, IEnumerable<object> items)
        {
            var l = items.ToList();
            if (t.IsArray) { var a = Array.CreateInstance(et, l.Count); for (int i = 0; i < l.Count; i++) a.SetValue(l[i], i); return a; }
            var list = (IList)Activator.CreateInstance(t);
            foreach (var x in l) list.Add(x);
            return list;
        }

        internal static object Parse(string s, Type t)
        {
            if (t == typeof(string)) return s;
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (Elem(t) is Type et) return Many(t, et, s.Split(et.IsPrimitive ? new[] { ';', ',' } : new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => Parse(x.Trim(), et)));
            float[] a = t.Namespace == "UnityEngine" ? s.Split(',').Select(x => float.Parse(x, Inv)).ToArray() : null;
            float A(int i, float d = 0) => i < a.Length ? a[i] : d;
            if (t == typeof(Vector2)) return new Vector2(A(0), A(1));
            if (t == typeof(Vector3)) return new Vector3(A(0), A(1), A(2));
            if (t == typeof(Color)) return new Color(A(0), A(1), A(2), A(3, 1));
            return Convert.ChangeType(s, t, Inv);
        }

        internal static Texture2D Tex(string file, string name)
        {
            var t = new Texture2D(2, 2) { name = name };
            t.LoadImage(File.ReadAllBytes(file));
            return t;
        }
        internal static Sprite Sprite(Texture2D t) => UnityEngine.Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));

        static Material Mat(XElement m, string dir)
        {
            var mat = new Material(Shader.Find((string)m.Attribute("shader")));
            if ((string)m.Attribute("texture") is string tx) mat.mainTexture = Tex(Path.Combine(dir, tx), Path.GetFileNameWithoutExtension(tx));
            return mat;
        }
    }
}
