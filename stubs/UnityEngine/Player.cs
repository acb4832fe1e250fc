// Stand-in for the Unity player loop (host API for starts and tests) plus Time, Input, Cursor, Screen, Application, SystemInfo, Debug, Event.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Player
    {
        /// <summary>
        /// Every Frame advances Time by exactly this amount, with no link to wall-clock time,
        /// unlike Unity, which measures each frame's real duration.
        /// </summary>
        public static float DeltaTime = 1f / 30;
        public static Vector3 MousePosition;
        public static GameObject PointerOver;
        public static Texture2D CursorTexture { get; internal set; }
        public static Vector2 CursorHotspot { get; internal set; }
        public static event Action<string, string> LogMessage;
        // The app still waits on a web request or a yield instruction.
        public static bool Busy => WWW.pending > 0 || routines.Any(c => !c.done && c.wait is CustomYieldInstruction u && u.keepWaiting);

        internal sealed class Invocation { public MonoBehaviour mb; public string name; public float at, rate; public int frame; public bool done; }
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<(Object o, float at)> doomed = new List<(Object, float)>();
        internal static readonly Queue<Event> events = new Queue<Event>();
        internal static readonly SceneData dontDestroyOnLoad = new SceneData { name = "DontDestroyOnLoad" };
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool inEnd;

        public static void SetMouseButton(int button, bool down) => Input.mouse[button] = down;
        public static void SetKey(KeyCode key, bool down) { if (down) Input.keys.Add(key); else Input.keys.Remove(key); }
        public static void SendKey(KeyCode key, char character = '\0', bool shift = false, bool control = false, bool alt = false)
        {
            events.Enqueue(new Event { type = EventType.KeyDown, keyCode = key, character = character, shift = shift, control = control, alt = alt });
            events.Enqueue(new Event { type = EventType.KeyUp, keyCode = key, shift = shift, control = control, alt = alt });
        }
        public static Scene CreateScene(string name)
        {
            var d = new SceneData { name = name };
            SceneManager.scenes.Add(d);
            return new Scene { d = d };
        }

        public static void Frame()
        {
            Time.frameCount++;
            Time.deltaTime = DeltaTime;
            Time.time += DeltaTime;
            Input.NextFrame();
            foreach (var b in behaviours.ToArray()) if (Runs(b) && !b.started) { b.started = true; Send(b, "Start"); }
            foreach (var b in behaviours.ToArray()) if (Runs(b) && b.started) Send(b, "Update");
            foreach (var i in invokes.ToArray())
            {
                if (i.done || !i.mb || Time.frameCount <= i.frame || Time.time < i.at) continue;
                if (i.rate < 0) i.done = true; else { i.at += i.rate; i.frame = Time.frameCount; }
                var m = Method(i.mb.GetType(), i.name);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.mb.GetType().Name + "." + i.name + " couldn't be called.");
                else Call(i.mb, m);
            }
            invokes.RemoveAll(i => i.done || !i.mb);
            RunRoutines(false);
            foreach (var b in behaviours.ToArray()) if (Runs(b) && b.started) Send(b, "LateUpdate");
            // OnGUI runs once per queued key event and not at all in a frame without one, whereas
            // Unity also calls it for layout and repaint events every frame.
            while (events.Count > 0)
            {
                Event.current = events.Dequeue();
                foreach (var b in behaviours.ToArray()) if (Runs(b)) Send(b, "OnGUI");
            }
            Event.current = null;
            // Rendering is reduced to clearing each enabled camera's target texture to its
            // background colour. No geometry is drawn, and cameras without a target texture do
            // nothing.
            foreach (var g in objects.ToArray())
                if (g.activeInHierarchy && g.GetComponent<Camera>() is Camera c && c.enabled && c.targetTexture) Array.Fill(c.targetTexture.px, (Color32)c.backgroundColor);
            RunRoutines(true);
            foreach (var d in doomed.ToArray()) if (Time.time >= d.at) { doomed.Remove(d); DestroyNow(d.o); }
            behaviours.RemoveAll(b => b.destroyed);
        }
        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
        public static bool RunUntil(Func<bool> cond, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (cond()) return true;
                Frame();
                if (WWW.pending > 0) Thread.Sleep(2);
            }
            return cond();
        }
        public static void Quit()
        {
            // Only OnApplicationQuit is sent. Nothing is disabled or destroyed afterwards, whereas
            // a quitting Unity player follows with OnDisable and OnDestroy.
            foreach (var b in behaviours.ToArray()) if (b.live && b && b.gameObject.activeInHierarchy) Send(b, "OnApplicationQuit");
        }
        public static void Reset()
        {
            foreach (var g in objects.ToArray()) if (g.m_t.m_parent == null) DestroyNow(g);
            objects.Clear(); behaviours.Clear(); routines.Clear(); invokes.Clear(); doomed.Clear(); events.Clear();
            Time.time = Time.deltaTime = 0; Time.frameCount = 0; DeltaTime = 1f / 30;
            Input.Clear();
            MousePosition = Vector3.zero; PointerOver = null; Event.current = null;
            SceneManager.Init();
            RenderTexture.active = null;
            RenderSettings.Init();
            Resources.cache.Clear();
        }

        internal static void Write(string level, object message)
        {
            string s = message?.ToString() ?? "Null";
            Console.WriteLine(level + ": " + s);
            LogMessage?.Invoke(level, s);
        }

        // Unity messages and Invoke targets: any accessibility, declared on the type or a base below MonoBehaviour.
        internal static MethodInfo Method(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out var m)) return m;
            for (var k = t; m == null && k != null && k != typeof(MonoBehaviour); k = k.BaseType)
                m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
            return methods[(t, name)] = m;
        }
        internal static object Call(MonoBehaviour b, MethodInfo m, params object[] args)
        {
            try { return m.Invoke(b, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
        static void Send(MonoBehaviour b, string name)
        {
            var m = Method(b.GetType(), name);
            if (m != null && Call(b, m) is IEnumerator e) StartRoutine(b, e);
        }
        static bool Runs(MonoBehaviour b) => b.live && !b.destroyed && b.onEnabled;

        internal static void Register(GameObject g) { objects.Add(g); g.sceneData = SceneManager.active; }
        internal static void Attach(MonoBehaviour mb)
        {
            mb.live = true;
            behaviours.Add(mb);
            if (mb.gameObject.activeInHierarchy) Wake(mb);
        }
        internal static void Live(GameObject g)
        {
            void Walk(GameObject x)
            {
                foreach (var c in x.comps) if (c is MonoBehaviour mb) { mb.live = true; behaviours.Add(mb); }
                foreach (var ch in x.m_t.m_children) Walk(ch.m_go);
            }
            Walk(g);
            if (g.activeInHierarchy) Activate(g);
        }
        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
            if (mb.enabled && !mb.onEnabled && !mb.destroyed && mb.gameObject.activeInHierarchy) { mb.onEnabled = true; Send(mb, "OnEnable"); }
        }
        static void Activate(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
                if (c is MonoBehaviour mb && mb.live && !mb.destroyed && g.activeInHierarchy) Wake(mb);
            foreach (var ch in g.m_t.m_children.ToArray()) if (ch.m_go.activeInHierarchy) Activate(ch.m_go);
        }
        static void Deactivate(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
                if (c is MonoBehaviour mb)
                {
                    StopRoutines(mb);
                    if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
                }
            foreach (var ch in g.m_t.m_children.ToArray()) if (ch.m_go.m_active) Deactivate(ch.m_go);
        }
        internal static void ActiveChanged(GameObject g, bool was)
        {
            bool now = g.activeInHierarchy;
            if (now && !was) Activate(g);
            else if (was && !now) Deactivate(g);
        }
        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.live || !mb.awoken || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled && !mb.onEnabled) { mb.onEnabled = true; Send(mb, "OnEnable"); }
            else if (!mb.enabled && mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                Kill(g);
                g.m_t.m_parent?.m_children.Remove(g.m_t);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c) { KillComponent(c); c.m_go.comps.Remove(c); }
            else o.destroyed = true;
        }
        static void Kill(GameObject g)
        {
            foreach (var c in g.comps.ToArray()) KillComponent(c);
            g.destroyed = true;
            objects.Remove(g);
            foreach (var ch in g.m_t.m_children.ToArray()) Kill(ch.m_go);
        }
        static void KillComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopRoutines(mb);
                if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
                if (mb.awoken) Send(mb, "OnDestroy");
                foreach (var i in invokes) if (i.mb == mb) i.done = true;
            }
            c.destroyed = true;
        }

        internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator it)
        {
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { it = it, owner = mb };
            routines.Add(c);
            Step(c);
            return c;
        }
        internal static void StopRoutines(MonoBehaviour mb) { foreach (var c in routines) if (c.owner == mb) c.done = true; }
        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.it.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) c.done = true;
            if (c.done) return;
            object y = c.it.Current;
            c.frame = Time.frameCount;
            if (y is IEnumerator e2) y = StartRoutine(c.owner, e2);
            if (y is WaitForSeconds w) c.at = Time.time + w.seconds;
            if (y is WaitForEndOfFrame) c.endFrame = inEnd ? Time.frameCount + 1 : Time.frameCount;
            c.wait = y;
        }
        static bool Ready(Coroutine c, bool end)
        {
            if (c.wait is WaitForEndOfFrame) return end && Time.frameCount >= c.endFrame;
            if (end || Time.frameCount <= c.frame) return false;
            switch (c.wait)
            {
                case WaitForSeconds _: return Time.time >= c.at;
                case Coroutine k: return k.done;
                case CustomYieldInstruction u: return !u.keepWaiting;
                // Any other yielded value resumes on the next frame, an AsyncOperation included.
                // Unity holds a coroutine on an AsyncOperation until that operation completes.
                default: return true;
            }
        }
        static void RunRoutines(bool end)
        {
            inEnd = end;
            foreach (var c in routines.ToArray()) if (!c.done && Ready(c, end)) Step(c);
            routines.RemoveAll(c => c.done);
            inEnd = false;
        }
    }


    public static partial class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static partial class Input
    {
        internal static bool[] mouse = new bool[3], prevMouse = new bool[3], downMouse = new bool[3], upMouse = new bool[3];
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), prevKeys = new HashSet<KeyCode>(), downKeys = new HashSet<KeyCode>();
        public static Vector3 mousePosition => Player.MousePosition;
        public static bool GetMouseButton(int button) => mouse[button];
        public static bool GetMouseButtonDown(int button) => downMouse[button];
        public static bool GetMouseButtonUp(int button) => upMouse[button];
        public static bool GetKeyDown(KeyCode key) => downKeys.Contains(key);

        internal static void NextFrame()
        {
            for (int i = 0; i < 3; i++) { downMouse[i] = mouse[i] && !prevMouse[i]; upMouse[i] = !mouse[i] && prevMouse[i]; prevMouse[i] = mouse[i]; }
            downKeys = new HashSet<KeyCode>(keys.Except(prevKeys));
            prevKeys = new HashSet<KeyCode>(keys);
        }
        internal static void Clear()
        {
            foreach (var a in new[] { mouse, prevMouse, downMouse, upMouse }) Array.Clear(a);
            foreach (var s in new[] { keys, prevKeys, downKeys }) s.Clear();
        }
    }

    public enum CursorMode { Auto }

    public static class Cursor
    {
        // A null texture brings back the system cursor.
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Player.CursorTexture = texture;
            Player.CursorHotspot = hotspot;
        }
    }

    public static partial class Screen
    {
        /// <summary>
        /// Screen size is fixed for the process, read once from the environment on first use. Unity
        /// reports the current window size, which can change.
        /// </summary>
        static int Env(string n, int d) => int.TryParse(Environment.GetEnvironmentVariable(n), out var v) ? v : d;
        public static int width { get; } = Env("SCREEN_WIDTH", 1920);
        public static int height { get; } = Env("SCREEN_HEIGHT", 1080);
    }

    public static partial class Application
    {
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".drawhome");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static bool isEditor => false;
        /// <summary>
        /// This only logs the URL, whereas Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static partial class SystemInfo
    {
        // A hex hash stable for this machine.
        public static string deviceUniqueIdentifier => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
    }

    public static partial class Debug
    {
        public static void Log(object message) => Player.Write("Log", message);
        public static void LogError(object message) => Player.Write("Error", message);
        public static void LogException(Exception exception) => Player.Write("Exception", exception);
    }

    public enum EventType { KeyDown = 4, KeyUp }

    public partial class Event
    {
        public static Event current { get; internal set; }
        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public bool shift { get; set; }
        public bool control { get; set; }
        public bool alt { get; set; }
    }

    public enum KeyCode
    {
        Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim, DoubleQuote, Hash, Dollar, Ampersand = 38, Quote, LeftParen, RightParen, Asterisk, Plus, Comma, Minus, Period, Slash,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Colon, Semicolon, Less, Equals, Greater, Question, At,
        LeftBracket = 91, Backslash, RightBracket, Caret, Underscore, BackQuote,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        RightApple, LeftApple, LeftWindows, RightWindows, AltGr, Help = 315, Print, SysReq, Break, Menu
    }
}
