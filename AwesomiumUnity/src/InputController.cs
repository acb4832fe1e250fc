using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Awesomium.Core;
using UnityEngine;

namespace Awesomium.Unity {
    /// <summary>
    /// This class is a special case, usually only one class is created,
    /// also usually in the editor.
    ///
    /// Please be careful around any Unity methods, there are some gotchas
    /// according to the developer documents
    /// http://unity3d.com/support/documentation/ScriptReference/index.Writing_Editor_Scripts.html
    ///
    /// <b>Callbacks to avoid during editor updates</b>
    ///
    /// * Component.Awake is not called, ever, when running in edit mode. So never rely on Awake always being called.
    /// * Start is not called on scripts in edit mode, but it is called when entering play mode (before Awake)
    /// * Update, FixedUpdate and LateUpdate are not called in edit mode.
    /// * OnGUI and OnSceneGUI callbacks will receive regular calls in edit mode.
    /// </summary>
    [ExecuteInEditMode]
    class InputController : MonoInternal.Component {
        internal const String INPUT_CONTROLLER = "WebCoreInputController";
        private static InputController _instance;

        /// <summary>
        /// One entry per component: the key is the handler's target, so adding a second handler for
        /// the same component replaces the first.
        /// </summary>
        static Dictionary<WebUIComponent, EventHandler> viewComponents = new Dictionary<WebUIComponent, EventHandler>();
        public static event EventHandler MouseOver {
            add {
                // Handlers whose target is not a WebUIComponent, such as static methods, are
                // ignored without error.
                var c = (value.Target as WebUIComponent);
                if(c == null) return;

                lock(viewComponents)
                    viewComponents[c] = value;
            }
            remove {
                var c = (value.Target as WebUIComponent);
                if(c == null) return;

                lock(viewComponents)
                    if (viewComponents.ContainsKey(c))
                        viewComponents.Remove(c);
            }
        }

        /// <summary>
        /// Calls all the visual components on the main-thread to update their
        /// inputs
        /// </summary>
        static void UpdateComponents() {
            lock(viewComponents) {
                // GUI views run front to back by z truncated to an int, so z values of 1.2 and 1.9
                // share slot 1 and keep their registration order.
                var valid = viewComponents.Keys.Where(e => e.IsGUI)
                    .OrderBy(e => (int) e.transform.position.z).ToArray();
                foreach (var e in valid) {
                    try {
                        // An exception from one view is discarded so the remaining views still get
                        // their input.
                        viewComponents[e](e, EventArgs.Empty);
                    } catch {
                    }
                }

                // Texture views run from the highest z down.
                valid = viewComponents.Keys.Where(e => e.IsGUITexture)
                    .OrderByDescending(e => (int) e.transform.position.z).ToArray();
                // With AutoZOrder, views are renumbered from the count down to 1, so three views
                // at z 7, 4 and 4 become 3, 2 and 1.
                int c = valid.Count();
                foreach (var e in valid) {
                    try {
                        // The new z is set before the handler runs, so the handler already sees
                        // its renumbered depth.
                        if (AutoZOrder) e.transform.position = new Vector3(e.transform.position.x, e.transform.position.y, c);
                        viewComponents[e](e, EventArgs.Empty);
                    } catch {
                    } finally {
                        // Decrementing in finally keeps the numbering gapless even when a handler
                        // throws.
                        c--;
                    }
                }

                // Renderer views run in no defined order. A view with several of these flags is
                // called once per matching group.
                valid = viewComponents.Keys.Where(e => e.IsRenderer).ToArray();
                foreach (var e in valid) {
                    try {
                        viewComponents[e](e, EventArgs.Empty);
                    } catch {
                    }
                }
            }
        }

        /// <summary>
        /// Some components, like the NGUI UIInput seem to require the input focus.
        /// At the same time, this behavior instantly breaks all of the other
        /// components, because they will lose focus to the UIInput.
        ///
        /// Use this event to register and get information about focus events
        /// globally.
        ///
        /// You shouldn't have to call this message manually, it is basically to
        /// work together with WebUIComponent.
        /// </summary>
        public static event ComponentFocusedEventHandler Focus;

        /// <summary>
        /// Call this method whenever a component loses or gains focus.
        /// </summary>
        public static void OnFocus(WebUIComponent view, bool unfocus) {
            // The local copy keeps the call working if the last subscriber leaves between the null
            // check and the call.
            var e = Focus;
            if(e != null) e(new ComponentFocusedEventArgs(view, unfocus));
        }

        public static void OnFocus(WebUIComponent view) {
            // Shorthand for a view gaining focus.
            OnFocus(view, false);
        }

        /// <summary>
        /// Gets or sets whether the component should be brought in front of
        /// the Unity engine (as defined by object's Z-order)
        /// </summary>
        [SerializeField]
        bool bringInFront;

        /// <summary>
        /// Gets or sets whether the object's Z order should be changed
        /// automatically
        /// </summary>
        [SerializeField]
        bool autoZOrder;

        /// <summary>
        /// Gets or sets the preferences used by this controller
        /// </summary>
        [SerializeField]
        PlayerPreferences playerPrefs;

        /// <summary>
        /// Returns whether or not the MouseOver event has been 
        /// handled already. This value is reset whenever the end
        /// of frame is reached.
        /// </summary>
        public static bool IsMouseOverHandled { get; set; }

        /// <summary>
        /// Returns whether or not the MouseDown event has been 
        /// handled already. This value is reset whenever the end
        /// of frame is reached.
        /// </summary>
        public static bool IsMouseDownHandled { get; set; }

        /// <summary>
        /// Returns whether or not the MouseUp event has been 
        /// handled already. This value is reset whenever the end
        /// of frame is reached.
        /// </summary>
        public static bool IsMouseUpHandled { get; set; }

        /// <summary>
        /// Gets or sets whether the component should be brought in front of
        /// the Unity engine (as defined by object's Z-order)
        /// </summary>
        public static Boolean BringInFront {
            get { return Instance.bringInFront; }
            set { Instance.bringInFront = value; }
        }

        /// <summary>
        /// Gets or sets whether the object's Z order should be changed
        /// automatically
        /// </summary>
        public static Boolean AutoZOrder {
            get { return Instance.autoZOrder; }
            set { Instance.autoZOrder = value; }
        }

        /// <summary>
        /// Gets or sets the preferences used for this WebCore
        /// </summary>
        public static PlayerPreferences PlayerPrefs {
            get { return Instance.playerPrefs; }
            set { Instance.playerPrefs = value; }
        }

        private static InputController Instance {
            get {
                // Any access through Instance creates the controller if none exists yet.
                StartController();
                return _instance;
            }
        }

        public static IEnumerable<WebUIComponent> Components {
            // This is the live key collection, not a snapshot, and it is read without the lock.
            get { return viewComponents.Keys; }
        }

        protected override void Awake() {
            // Preferences are only checked in a built player.
            if(Application.isEditor) return;

            CheckPreferences();
        }

        /// <summary>
        /// Checks whether the view should be built or not depending
        /// on the preferences set
        /// </summary>
        void CheckPreferences() {
            if (Utilities.IsWindows) return;
            if (playerPrefs == null) return;
            if (playerPrefs.DisplayResolutionDialog) return;
            bool enforceSettings = playerPrefs.EnforceSettings;
        }


        /// <summary>
        /// Starts the input loop on the single controller instance
        /// </summary>
        protected override void Start() {
            if(Application.isEditor) return;

            // Only the controller recorded in _instance runs the loop. Any other controller
            // destroys itself, including one that starts while _instance is still null.
            if(this != _instance) {
                DestroyImmediate(this);
                return;
            }

            StartCoroutine(InputLoop());
        }

        IEnumerator InputLoop() {
            AweDebug.Log("InputController Started");

            while (true) {
                // Input is processed once per frame, after rendering.
                yield return new WaitForEndOfFrame();
                if (WebCore.IsLive) {
                    // Invoke with zero delay schedules UpdateInput instead of running it here, so
                    // the flags below are already cleared when the handlers run.
                    Invoke("UpdateInput", 0);
                    // While WebCore is not live, the flags keep their last values.
                    IsMouseOverHandled = false;
                    IsMouseDownHandled = false;
                    IsMouseUpHandled = false;
                }
            }
        }

        void UpdateInput() {
            UpdateComponents();
        }


        /// <summary>
        /// This controller can be launched either through Unity or
        /// through some other component
        /// </summary>
        public static void StartController() {
            if(_instance != null) return;

            GameObject g = GameObject.Find(INPUT_CONTROLLER);
            if (g != null) {
                _instance = g.GetComponent<InputController>();
                // An object with the reserved name but no controller is destroyed and replaced
                // below.
                if(_instance != null) return;

                AweDebug.PrintError(String.Format("An object with the required predefined name ({0}) used by the Awesomium WebCore, is already created!", INPUT_CONTROLLER));
                DestroyImmediate(g);
            }

            AweDebug.Log("Starting InputController...");
            g = new GameObject(INPUT_CONTROLLER);
            // The controller object is hidden from the hierarchy and the inspector.
            g.hideFlags |= HideFlags.HideInHierarchy | HideFlags.HideInInspector;

            g.AddComponent<InputController>();
            _instance = g.GetComponent<InputController>();

            AweDebug.Log("Created InputController");
        }

        public static void StopController() {
            AweDebug.Log("Stopping InputController...");
            GameObject g = GameObject.Find(INPUT_CONTROLLER);

            if(g != null) {
                // Destroy takes effect at the end of the frame, not at once.
                Destroy(g);
                AweDebug.Log("Destroyed InputController");
            }

            _instance = null;
        }

        /// <summary>
        /// According to the documentation, having two components
        /// with the same Z order may make the mouse event not be
        /// called
        /// </summary>
        public static bool HasUniqueZOrder(WebUIComponent component) {
            bool b;
            lock(viewComponents) {
                // A view clashes only with another view on the same Target at exactly the same
                // float z. Itself does not count, and an empty registry counts as unique.
                b = viewComponents.Keys.Any(v => !v.Equals(component) && v.Target == component.Target &&
                                                 v.transform.position.z == component.transform.position.z);
            }
            return !b;
        }
    }
}
