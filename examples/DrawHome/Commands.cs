/*
 * Drives the app through typed commands and reports, after each one, what changed on screen and on
 * disk. Start hooks the player's log once, resets the player, builds the room and takes the first
 * file snapshot. Run turns one line into simulated clicks, keys, drags or reflected calls, then
 * lets frames pass until the app is idle. Changes compares four snapshots held in static fields
 * with their previous values: Text contents, the active flag of every object, the material state
 * of each House surface, and file write times under persistentDataPath. It appends the differences
 * to the shared output buffer, returns the buffer and empties it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DrawHomePlayer
{
    // The user's actions as typed commands; each returns what the app showed meanwhile (logs and boxes, changed texts, written files).
    public static class Commands
    {
        /// <summary>
        /// Collects log lines and diffs between calls; Changes returns and clears it, so each reply
        /// holds only what happened since the previous one.
        /// </summary>
        static readonly StringBuilder output = new StringBuilder();
        static readonly Dictionary<Text, string> texts = new Dictionary<Text, string>();
        static Dictionary<string, DateTime> files = new Dictionary<string, DateTime>();
        static Dictionary<string, string> surfaces = new Dictionary<string, string>();
        static Dictionary<GameObject, bool> shown = new Dictionary<GameObject, bool>();
        /// <summary>
        /// Stops a second Start from adding the log handler again, which would print every line
        /// twice.
        /// </summary>
        static bool hooked;

        public static string Start()
        {
            // Plain logs print bare and other levels get a prefix. An exception keeps at most
            // three lines after dropping frames from System code: its message plus two frames.
            if (!hooked) Player.LogMessage += (level, message) => output.AppendLine((level == "Log" ? "" : level + ": ") + (level == "Exception" ? string.Join("\n  ", message.Split('\n').Where(l => !l.TrimStart().StartsWith("at System.")).Take(3)) : message).TrimEnd());
            hooked = true;
            Player.Reset();
            texts.Clear();
            shown.Clear();
            Room.Build();
            // The snapshot is taken after the room is built, so files that building writes are not
            // reported later.
            files = Files();
            surfaces.Clear();
            output.AppendLine("scene " + GlobalClass.OpenSceneName + ", patterned walls " + string.Join(" ", ModeStaticClass.ModeClass.HaveZhuanFeng.Keys) + (UIController.UIObject.VRButton.activeSelf ? ", VR button shown" : ", no VR button"));
            // Because texts and shown were cleared, this first report lists every non-empty Text
            // but no shown or hidden lines, since only objects seen before can change state.
            return Changes();
        }

        public static string Run(string line)
        {
            // Splits off the command word. rest keeps the whole remainder, so names can contain
            // spaces, and a holds its words; for "toggle Move on", w is [toggle, Move on] and a is
            // [Move, on].
            string[] w = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string rest = w.Length > 1 ? w[1].Trim() : "";
            string[] a = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and # comments give an empty reply and let no frames pass.
            if (w.Length == 0 || w[0].StartsWith("#")) return "";
            try
            {
                switch (w[0])
                {
                    case "click": Click(Find(rest)); break;
                    // Clicks only when the state differs, so asking for on when the Toggle is
                    // already on does nothing and fires no event.
                    case "toggle": { Toggle t = Find(a[0]).GetComponent<Toggle>(); if (t.isOn != (a[1] == "on")) Click(t.gameObject); break; }
                    // The text is cut from rest after the name so inner spaces survive; onEndEdit
                    // is invoked by hand because setting text alone does not raise it.
                    case "type": { InputField f = Find(a[0]).GetComponent<InputField>(); string s = rest.Substring(a[0].Length).Trim(); f.text = s; f.onEndEdit.Invoke(s); break; }
                    case "slide": Find(a[0]).GetComponent<Slider>().value = float.Parse(a[1], CultureInfo.InvariantCulture); break;
                    // Presses and releases the left button over the object on separate frames, so
                    // code polling for button-down and button-up sees each edge once.
                    case "surface": Point(Find(rest)); Player.SetMouseButton(0, true); Player.Frame(); Player.SetMouseButton(0, false); Player.Frame(); break;
                    case "drag": Drag(Find(a[0]), Find(a[1])); break;
                    // "ok" presses LeftButton and any other word presses RightButton, always on
                    // the newest message box.
                    case "box": Click(UguiMessageBox.Last.transform.Find(a[0] == "ok" ? "LeftButton" : "RightButton").gameObject); break;
                    case "call": Call(a); break;
                    // The key is held for one frame, and the release is seen on the frames Settle
                    // runs afterwards.
                    case "key": { KeyCode k = Enum.Parse<KeyCode>(a[0]); Player.SetKey(k, true); Player.Frame(); Player.SetKey(k, false); break; }
                    case "frames": Player.Frames(int.Parse(a[0])); break;
                    case "wait": break;
                    case "ui": foreach (Selectable c in UnityEngine.Object.FindObjectsOfType<Selectable>()) output.AppendLine(c.GetType().Name + " " + Path(c.transform) + (c is Toggle t ? (t.isOn ? " on" : " off") : c is Slider sl ? " " + sl.value : c is InputField i ? " '" + i.text + "'" : "") + (c.interactable ? "" : " (disabled)")); break;
                    case "quit": Player.Quit(); break;
                    default: output.AppendLine("? commands: click, toggle, type, slide, surface, drag, box, key, call, frames, wait, ui, quit"); break;
                }
            }
            catch (Exception e) { output.AppendLine("? " + (e.InnerException ?? e).Message); }
            // Cleared after every command, so the pointer is not left over the last object a
            // command found.
            Player.PointerOver = null;
            // frames and quit skip settling, so frames advances exactly the count asked for.
            if (w[0] != "frames" && w[0] != "quit") Settle();
            return Changes();
        }

        // An active object by name or by the end of its path ("Panel/Close").
        static GameObject Find(string name) => GameObject.Find(name) ?? throw new ArgumentException("no active object " + name);

        static void Click(GameObject go)
        {
            // Calls the object's click handlers directly instead of raycasting, so an object
            // covered by another still gets the click; the event position is wherever the last
            // Point left the mouse.
            Player.PointerOver = go;
            PointerEventData data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
            foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
        }

        // The pointer over an object, at its screen position as the main camera sees it (a UI object: its canvas centred on the screen, scaled).
        static void Point(GameObject go)
        {
            Player.PointerOver = go;
            UICanvesScaler ui = go.GetComponentInParent<UICanvesScaler>();
            if (ui)
            {
                // Offsets from the canvas centre are divided by PointToScreenPoint(1,1).x, which
                // is 1/scale. On a 1536-pixel-tall screen with reference 768 the scale is 2, so a
                // button 100 units right of centre lands 200 pixels right of screen centre.
                Player.MousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0) + (go.transform.position - ui.transform.position) / ui.PointToScreenPoint(Vector2.one).x;
                return;
            }
            Vector3 center = go.GetComponent<Renderer>() ? go.GetComponent<Renderer>().bounds.center : go.transform.position;
            Vector3 p = Camera.main ? Camera.main.WorldToScreenPoint(center) : Vector3.zero;
            // A point behind the camera, or no main camera at all (p is zero, so z is not
            // positive), falls back to the screen centre.
            Player.MousePosition = p.z > 0 ? new Vector3(p.x, p.y, 0) : new Vector3(Screen.width / 2, Screen.height / 2, 0);
        }

        // Press on one object, move over the other, release: a product dragged from the list, or a texture moved on surfaces.
        static void Drag(GameObject from, GameObject to)
        {
            PointerEventData data = new PointerEventData(EventSystem.current);
            Point(from);
            // Begin-drag runs and two frames pass with the button down at the start point before
            // the pointer jumps to the target, so per-frame code sees the press where the drag
            // began.
            foreach (IBeginDragHandler h in from.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
            Player.SetMouseButton(0, true);
            Player.Frames(2);
            Vector2 start = Player.MousePosition;
            Point(to);
            data.position = Player.MousePosition;
            // The whole move arrives as one drag step from start to target.
            data.delta = data.position - start;
            foreach (IDragHandler h in from.GetComponents<IDragHandler>()) h.OnDrag(data);
            Player.Frames(2);
            foreach (IEndDragHandler h in from.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
            Player.SetMouseButton(0, false);
            Player.Frame();
        }

        // call Type.Method args: for a job that has no UI path.
        static void Call(string[] a)
        {
            string[] tm = a[0].Split('.');
            // Only the text before the first dot names the type, so types inside a namespace
            // cannot be found. An unknown name leaves t null, and the NullReferenceException from
            // GetMethods is reported by Run.
            Type t = typeof(GlobalClass).Assembly.GetType(tm[0]);
            // Enums parse by name and everything else through Convert with the invariant culture,
            // so "0.5" reads as a float on any locale.
            object Arg(Type pt, string s) => pt.IsEnum ? Enum.Parse(pt, s) : Convert.ChangeType(s, pt, CultureInfo.InvariantCulture);
            // The first method with the right name and parameter count is chosen.
            MethodInfo m = t.GetMethods().FirstOrDefault(x => x.Name == tm[1] && x.GetParameters().Length == a.Length - 1) ?? throw new ArgumentException("no method " + a[0]);
            // Instance methods run on the first live object of that type in the scene; an
            // exception thrown inside arrives wrapped, which is why Run reports InnerException.
            object result = m.Invoke(m.IsStatic ? null : UnityEngine.Object.FindObjectOfType(t), m.GetParameters().Select((p, i) => Arg(p.ParameterType, a[i + 1])).ToArray());
            if (result != null) output.AppendLine("= " + result);
        }

        // Frames until the app has waited on nothing (web request, threaded task) for half a second.
        static void Settle()
        {
            int quiet = 0;
            // quiet counts idle frames in a row and drops to 0 whenever the player is busy; 31
            // idle frames end the wait, and 3000 frames is the cap.
            Player.RunUntil(() => (Player.Busy ? quiet = 0 : ++quiet) > 30, 3000);
        }

        static string Changes()
        {
            foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
                if (!texts.TryGetValue(t, out string old) || old != t.text)
                {
                    texts[t] = t.text;
                    // A Text seen for the first time is reported only if it has content; one seen
                    // before is reported on any change, including becoming empty.
                    if (!string.IsNullOrEmpty(t.text) || old != null) output.AppendLine("text " + Path(t.transform) + ": " + t.text.Replace("\n", " | "));
                }
            Dictionary<GameObject, bool> active = new Dictionary<GameObject, bool>();
            foreach (GameObject g in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects()) Walk(g.transform, active);
            foreach (KeyValuePair<GameObject, bool> a in active)
                if (shown.TryGetValue(a.Key, out bool was) && was != a.Value) output.AppendLine((a.Value ? "shown " : "hidden ") + Path(a.Key.transform));
            shown = active;
            Dictionary<string, string> seen = Surfaces();
            foreach (KeyValuePair<string, string> v in seen)
                if (!surfaces.TryGetValue(v.Key, out string was) || was != v.Value) output.AppendLine("surface " + v.Key + ": " + v.Value);
            // Surfaces that were listed before and are missing now are reported as removed.
            foreach (string gone in surfaces.Keys.Except(seen.Keys)) output.AppendLine("surface " + gone + ": removed");
            surfaces = seen;
            Dictionary<string, DateTime> now = Files();
            foreach (KeyValuePair<string, DateTime> f in now)
                if (!files.TryGetValue(f.Key, out DateTime was) || was != f.Value) output.AppendLine("file " + f.Key);
            files = now;
            string s = output.ToString();
            output.Clear();
            return s;
        }

        static void Walk(Transform t, Dictionary<GameObject, bool> active)
        {
            active[t.gameObject] = t.gameObject.activeSelf;
            foreach (Transform c in t) Walk(c, active);
        }

        /// <summary>
        /// Leaves out the root object's name: a Text at Canvas/Panel/Title gives Panel/Title, and a
        /// root object gives only its own name.
        /// </summary>
        static string Path(Transform t) => t.parent == null || t.parent.parent == null ? t.name : Path(t.parent) + "/" + t.name;

        // What the 3D view shows of the room: each surface on layer House with its texture, tiling, grout, offset and angle.
        static Dictionary<string, string> Surfaces()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            // Nothing is listed until ModeClass exists. The search covers every renderer under the
            // parent of ModeClass's object, which in Room is House.
            if (ModeStaticClass.ModeClass)
                foreach (MeshRenderer r in ModeStaticClass.ModeClass.transform.parent.GetComponentsInChildren<MeshRenderer>())
                    if (r.gameObject.layer == LayerMask.NameToLayer("House"))
                    {
                        Material m = r.sharedMaterial;
                        // Reads the shared material, which Room.Surface gives one per surface, and
                        // needs the _OpenZF, _ZhuanFeng, _ZFWidth, _ZFColor and _Angle properties
                        // it sets.
                        d[Path(r.transform)] = (m.mainTexture ? m.mainTexture.name : "no texture") + " tiling " + m.mainTextureScale.ToString("0.000") + " grout " + m.GetFloat("_OpenZF") + " " + m.GetVector("_ZhuanFeng").ToString("0.000") + " width " + m.GetFloat("_ZFWidth") + " colour " + m.GetColor("_ZFColor").ToString("0.00") + " offset " + m.mainTextureOffset.ToString("0.000") + " angle " + m.GetFloat("_Angle");
                    }
            return d;
        }

        static Dictionary<string, DateTime> Files()
        {
            string root = Application.persistentDataPath;
            // Paths relative to persistentDataPath are the keys; GetFiles throws if that folder
            // does not exist.
            return Directory.GetFiles(root, "*", SearchOption.AllDirectories).ToDictionary(f => System.IO.Path.GetRelativePath(root, f), File.GetLastWriteTimeUtc);
        }
    }
}
