/*
 * Drives the Awesomium WebCore update loop from a hidden Unity object. The static constructor
 * subscribes to WebCore's StartTimer and StopTimer events. On StartTimer, a hidden
 * scene-persistent GameObject named CORE_HELPER is created with this component, and its Start
 * checks that object and schedules Tick. Tick calls WebCore.UpdateTimer while the shared flag is
 * set and the core is live. StopTimer destroys the object and clears the static state, and
 * quitting the application clears the flag.
 */
using System;
using System.Linq;

using Awesomium.Core;
using UnityEngine;

namespace Awesomium.Unity
{
    class WebCoreHelper : MonoInternal.Component
    {
        internal const String CORE_HELPER   = "WebCoreHelperInstance";

        private static WebCoreHelper instance;
        /// <summary>
        /// Volatile because it is read and written from static handlers and from instance
        /// callbacks. While it is true, a second helper's Start destroys itself.
        /// </summary>
        private static volatile bool internalUpdateEnabled = false;

        /// <summary>
        /// This is set only by Initialize and read only through IsInitialized.
        /// </summary>
        static bool isInitialized = false;

        static WebCoreHelper()
        {
            WebCore.StartTimer += new EventHandler<System.ComponentModel.CancelEventArgs>(OnStartTimer);
            WebCore.StopTimer += new EventHandler<System.ComponentModel.CancelEventArgs>(OnWebCoreStopTimer);
        }

        internal static void Initialize()
        {
            isInitialized = true;
        }

        protected sealed override void Start()
        {
            // The name comparison is case-sensitive because ignoreCase is false. A helper on an
            // object with any other name, or one added while another is already ticking, is
            // removed at once.
            if (internalUpdateEnabled || String.Compare(this.gameObject.name, CORE_HELPER, false) != 0)
            {
                DestroyImmediate(this);
                AweDebug.PrintError("Attempted to manually add a WebCoreHelper. WebCoreHelper is automatically loaded by the WebCore.");
                return;
            }

            internalUpdateEnabled = true;
            // AutoUpdatePeriod is divided by 1000 to turn milliseconds into seconds, so a period
            // of 20 calls Tick every 0.02 s.
            this.InvokeRepeating("Tick", 0, WebCore.AutoUpdatePeriod / 1000.0f);
            AweDebug.Log("Started WebCoreHelper");
        }

        protected sealed override void OnApplicationQuit()
        {
            internalUpdateEnabled = false; // Prevent Awesomium from Updating if it hasn't Shutdown

            if (!WebCore.IsLive)
                return;

            // In the editor this returns before Shutdown, so the WebCore is not shut down at the
            // end of play mode.
            if (UnityEngine.Application.isEditor)
                return;

            WebCore.Shutdown();

            AweDebug.Log("WebCore Shutdown");
        }

        public static bool IsInitialized
        {
            get { return isInitialized; }
        }

        private static void OnStartTimer(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Returning here keeps repeated StartTimer events from creating more than one helper.
            if (instance != null)
                return;

            GameObject webCoreObject = GameObject.Find(CORE_HELPER);

            if (webCoreObject != null)
                AweDebug.PrintError(String.Format("An object with the required predefined name ({0}) used by the Awesomium WebCore, is already created!", CORE_HELPER));

            AweDebug.Log("Starting WebCore");

            GameObject helperObject = new GameObject(CORE_HELPER);
            helperObject.hideFlags |= HideFlags.HideInHierarchy | HideFlags.HideInInspector;
            helperObject.AddComponent<WebCoreHelper>();
            instance = helperObject.GetComponent<WebCoreHelper>();
            DontDestroyOnLoad(helperObject);
            // Leaving Cancel false lets the WebCore start its timer.
            e.Cancel = false;
        }

        private static void OnWebCoreStopTimer(object sender, EventArgs e)
        {
            GameObject webCoreObject = GameObject.Find(CORE_HELPER);

            if (webCoreObject != null)
            {
                InputController.StopController();
                // Destroy is deferred until the end of the frame, but the flag below is cleared
                // immediately, so any Tick that runs before then returns without updating.
                Destroy(webCoreObject);
                AweDebug.Log("Destroyed WebCoreHelper");
            }

            // Clearing these lets the next StartTimer event build a fresh helper that starts ticking.
            instance = null;
            internalUpdateEnabled = false;
        }

        /// <summary>
        /// Tick is invoked by name through InvokeRepeating, so renaming this method would silently
        /// stop the updates.
        /// </summary>
        private void Tick()
        {
            if (!internalUpdateEnabled)
                return;

            if (WebCore.IsLive)
                WebCore.UpdateTimer();
        }
    }
}
