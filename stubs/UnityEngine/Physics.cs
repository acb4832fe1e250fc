// Stand-in for Unity's Physics raycast (pointer or ray-versus-bounds), layers, scenes and the legacy network message types.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public partial struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Vector2 textureCoord { get; internal set; }
    }

    public static partial class Physics
    {
        public const int DefaultRaycastLayers = -5;

        // Player.PointerOver (if set and in the mask) is what the pointer is over; otherwise the nearest active collider's world bounds.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            var po = Player.PointerOver;
            // When PointerOver passes the layer mask, the hit is reported whatever the ray and
            // maxDistance. Unity only reports colliders that the ray actually crosses within
            // maxDistance. A missed box reports its centre as the point.
            if (po && po.activeInHierarchy && (1 << po.layer & layerMask) != 0)
            {
                var col = po.GetComponent<Collider>();
                var b = col ? col.bounds : po.GetComponent<Renderer>()?.bounds ?? new Bounds(po.transform.position, Vector3.zero);
                if (!b.Hit(ray, out float d, out int ax)) { d = Vector3.Distance(ray.origin, b.center); ax = -1; }
                hitInfo = Make(col, po.transform, ray, d, ax, b);
                return true;
            }
            bool any = false;
            foreach (var g in Player.objects)
            {
                if (!g.activeInHierarchy || (1 << g.layer & layerMask) == 0) continue;
                foreach (var c in g.comps)
                    if (c is Collider col && col.bounds is var b && b.Hit(ray, out float d, out int ax) && d <= maxDistance)
                    {
                        maxDistance = d;
                        hitInfo = Make(col, g.transform, ray, d, ax, b);
                        any = true;
                    }
            }
            return any;
        }

        static RaycastHit Make(Collider col, Transform t, Ray ray, float d, int axis, Bounds b)
        {
            var p = axis < 0 ? b.center : ray.GetPoint(d);
            var n = -ray.direction;
            if (axis >= 0) { n = Vector3.zero; n[axis] = -Math.Sign(ray.direction[axis]); }
            var s = b.size;
            // textureCoord comes from the point's position across the box's two largest
            // dimensions, whereas Unity fills it only for MeshCollider hits and leaves it zero
            // otherwise.
            int flat = s.x <= s.y && s.x <= s.z ? 0 : s.y <= s.z ? 1 : 2, u = flat == 0 ? 1 : 0, v = flat == 2 ? 1 : 2;
            float U(int i) => s[i] > 0 ? (p[i] - b.min[i]) / s[i] : 0;
            return new RaycastHit { collider = col, transform = t, point = p, normal = n, textureCoord = new Vector2(U(u), U(v)) };
        }
    }

    public partial struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "House", "Pinhua", "ZhuanFeng" };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }

    public partial class Collision { }
    public partial class ControllerColliderHit { }
    public partial class BitStream { }
    public partial struct NetworkPlayer { }
    public partial struct NetworkMessageInfo { }
    public enum NetworkDisconnection { }
    public enum NetworkConnectionError { }
    public enum MasterServerEvent { }
}

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData { public string name; public bool loaded = true; }

    public partial struct Scene
    {
        internal SceneData d;
        public bool isLoaded => d != null && d.loaded;
        public bool IsValid() => d != null && d.loaded;
        public GameObject[] GetRootGameObjects() { var s = d; return Player.objects.Where(g => g.m_t.m_parent == null && g.sceneData == s).ToArray(); }
    }

    public static partial class SceneManager
    {
        internal static List<SceneData> scenes;
        internal static SceneData active;
        static SceneManager() => Init();
        internal static void Init() { active = new SceneData { name = "" }; scenes = new List<SceneData> { active }; }
        public static Scene GetActiveScene() => new Scene { d = active };
        public static Scene GetSceneByName(string name) => new Scene { d = name == "" ? null : scenes.Find(s => s.name == name) };
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid()) throw new ArgumentException("SceneManager.SetActiveScene failed; invalid scene");
            active = scene.d;
            return true;
        }
        public static bool UnloadScene(string sceneName)
        {
            var d = scenes.Find(s => s.name == sceneName);
            if (d == null) { Debug.LogError("Scene '" + sceneName + "' is not loaded"); return false; }
            foreach (var g in new Scene { d = d }.GetRootGameObjects()) Player.DestroyNow(g);
            d.loaded = false;
            scenes.Remove(d);
            if (active == d) active = scenes.FirstOrDefault();
            return true;
        }
    }
}

namespace UnityEngine.Networking
{
    internal static class Http
    {
        internal static readonly System.Net.Http.HttpClient Client = new System.Net.Http.HttpClient();
    }
}
