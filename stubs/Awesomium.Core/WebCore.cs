// Stand-in for the web engine's WebCore: creates the views, asks the host for a timer, updates the views on each tick.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Awesomium.Core
{
    public static class WebCore
    {
        static readonly List<WebView> views = new List<WebView>();
        static bool timerStarted;

        public static event EventHandler<CancelEventArgs> StartTimer;
        public static event EventHandler<CancelEventArgs> StopTimer;

        public static bool IsLive { get; private set; }

        public static int AutoUpdatePeriod { get; } = 20;

        /// <summary>
        /// Unlike Awesomium, no engine process starts here. The first view only raises StartTimer,
        /// and UpdateTimer just repaints these plain views.
        /// </summary>
        public static WebView CreateWebView(int width, int height)
        {
            IsLive = true;
            var view = new WebView(width, height);
            views.Add(view);
            if (!timerStarted)
            {
                var e = new CancelEventArgs();
                if (StartTimer != null) StartTimer(null, e);
                timerStarted = !e.Cancel;
            }
            return view;
        }

        public static void UpdateTimer()
        {
            foreach (var view in views.ToArray())
                view.Update();
        }

        internal static void Remove(WebView view)
        {
            views.Remove(view);
        }

        public static void Shutdown()
        {
            if (timerStarted && StopTimer != null) StopTimer(null, new CancelEventArgs());
            timerStarted = false;
            foreach (var view in views.ToArray())
                view.Dispose();
            IsLive = false;
        }
    }
}
