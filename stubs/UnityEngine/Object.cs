// Stand-in for Unity's Object, Component, Behaviour and GameObject (fake null, hierarchy, components, Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [Flags] public enum HideFlags { HideInHierarchy = 1, HideInInspector = 2 }
    [AttributeUsage(AttributeTargets.Field)] public partial class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field)] public partial class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public partial class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public partial class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent) { m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }

    public partial class Object
    {
        [NonSerialized] internal bool destroyed;
        string m_name = "";
        public string name
        {
            get => this is Component c ? c.gameObject.name : m_name;
            set { if (this is Component c) c.gameObject.name = value; else m_name = value; }
        }
        public HideFlags hideFlags { get; set; }

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a is null ? b is null || b.destroyed : b is null ? a.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static Object Instantiate(Object original) => Cloner.Clone(original);

        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t) { if (obj) Player.doomed.Add((obj, Time.time + t)); }
        public static void DestroyImmediate(Object obj) => Player.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            // For a child object this marks the whole root hierarchy, whereas Unity warns that
            // DontDestroyOnLoad only works for root GameObjects.
            if (g) g.transform.root.gameObject.sceneData = Player.dontDestroyOnLoad;
        }
        static IEnumerable<Object> Live() => Player.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.comps.Cast<Object>().Prepend(g));
        public static Object FindObjectOfType(Type type) => Live().FirstOrDefault(type.IsInstanceOfType);
        public static T[] FindObjectsOfType<T>() where T : Object => Live().OfType<T>().ToArray();
    }

    public partial class Component : Object
    {
        internal GameObject m_go;
        public GameObject gameObject => m_go;
        public Transform transform => m_go.transform;
        public string tag => m_go.tag;
        public T GetComponent<T>() => m_go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_go.GetComponentsInChildren<T>(includeInactive);
    }

    public partial class Behaviour : Component
    {
        bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set { if (m_enabled == value) return; m_enabled = value; if (this is MonoBehaviour mb) Player.EnabledChanged(mb); }
        }
        public bool isActiveAndEnabled => m_enabled && m_go.activeInHierarchy;
    }

    public sealed partial class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal Transform m_t;
        internal bool m_active = true, template;
        internal SceneData sceneData;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        internal GameObject(string name, bool bare) { this.name = name; }
        public GameObject(string name)
        {
            this.name = name;
            m_t = new Transform { m_go = this };
            comps.Add(m_t);
            // While View.loading is true, the new object is marked as a template. It stays out of
            // Player.objects, reports itself inactive, and its behaviours get no Awake. In Unity,
            // every new GameObject joins the active scene at once.
            template = View.loading;
            if (!template) Player.Register(this);
        }

        public GameObject gameObject => this;
        public Transform transform => m_t;
        public bool activeSelf => m_active;
        public bool activeInHierarchy => m_active && !template && !destroyed && (m_t.m_parent == null || m_t.m_parent.m_go.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (m_active == value) return;
            bool was = activeInHierarchy;
            m_active = value;
            Player.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(m_t)) return m_t;
                var r = new RectTransform { m_go = this };
                r.Take(m_t);
                comps[comps.IndexOf(m_t)] = r;
                m_t.destroyed = true;
                return m_t = r;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_go = this;
            comps.Add(c);
            if (c is MonoBehaviour mb && !template) Player.Attach(mb);
            return c;
        }
        public T GetComponent<T>() { foreach (var c in comps) if (c is T t && !c.destroyed) return t; return default; }
        public Component GetComponent(Type type) => comps.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => comps.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            void Walk(GameObject g)
            {
                if (!includeInactive && !g.activeInHierarchy) return;
                l.AddRange(g.GetComponents<T>());
                foreach (var ch in g.m_t.m_children) Walk(ch.m_go);
            }
            Walk(this);
            return l.ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (var t = m_t; t != null; t = t.m_parent)
                if (t.m_go.activeInHierarchy && t.m_go.GetComponent<T>() is T c && c != null) return c;
            return default;
        }

        public static GameObject Find(string name)
        {
            var seg = name.Trim('/').Split('/');
            foreach (var g in Player.objects)
            {
                if (!g.activeInHierarchy) continue;
                var t = g.m_t;
                int i = seg.Length - 1;
                for (; i >= 0 && t != null && t.m_go.name == seg[i]; i--) t = t.m_parent;
                if (i < 0 && (!name.StartsWith("/") || t == null)) return g;
            }
            return null;
        }
    }

    // Instantiate: fresh instances of every component, Unity-serialized fields copied, references into the copied hierarchy remapped.
    static class Cloner
    {
        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        public static Object Clone(Object o)
        {
            if (!o) throw new ArgumentException("The Object you want to instantiate is null.");
            // Only GameObjects and Components can be cloned here, because any other Object fails
            // the Component cast. Unity's Instantiate also copies other assets, such as materials
            // or ScriptableObjects.
            var src = o as GameObject ?? ((Component)o).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Build(src, map);
            foreach (var kv in map.ToList())
                if (kv.Key is Component) CopyFields(kv.Key, kv.Value, kv.Key.GetType(), map);
            var root = (GameObject)map[src];
            Listeners.Bind(map, root);
            root.name = src.name + "(Clone)";
            var rt = root.m_t;
            rt.m_parent = null;
            foreach (var g in map.Values.OfType<GameObject>()) Player.Register(g);
            if (src.m_t.m_parent != null) { rt.position = src.m_t.position; rt.rotation = src.m_t.rotation; }
            Player.Live(root);
            return (Object)map[o];
        }

        static void Build(GameObject s, Dictionary<object, object> map)
        {
            var d = new GameObject(s.name, true) { layer = s.layer, tag = s.tag, m_active = s.m_active, hideFlags = s.hideFlags };
            map[s] = d;
            foreach (var c in s.comps)
            {
                if (c.destroyed) continue;
                var k = (Component)Activator.CreateInstance(c.GetType(), true);
                k.m_go = d;
                map[c] = k;
                d.comps.Add(k);
                if (k is Transform t) d.m_t = t;
            }
            foreach (var ch in s.m_t.m_children) Build(ch.m_go, map);
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) f.SetValue(dst, Copy(f.GetValue(src), map));
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (f.DeclaringType.Assembly == typeof(Object).Assembly) return true;
            return !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializedType(f.FieldType);
        }

        static bool IsSerializedType(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsValueType && t.Namespace == "UnityEngine")
            || (t.IsArray ? IsSerializedType(t.GetElementType())
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? IsSerializedType(t.GetGenericArguments()[0])
            : IsUserSerializable(t));

        static bool IsUserSerializable(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);

        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            if (v is Array a)
            {
                var r = (Array)a.Clone();
                for (int i = 0; i < r.Length; i++) r.SetValue(Copy(a.GetValue(i), map), i);
                return r;
            }
            if (v is IList l && t.IsGenericType)
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var e in l) r.Add(Copy(e, map));
                return r;
            }
            if (!IsUserSerializable(t)) return v;
            // A null field stays null, and a shared instance stays shared in the clone. Unity's
            // serializer instead copies each reference to a plain [Serializable] class separately
            // and fills null ones with new instances.
            if (map.TryGetValue(v, out var done)) return done;
            var c = memberwise.Invoke(v, null);
            map[v] = c;
            CopyFields(v, c, t, map);
            return c;
        }
    }
}
