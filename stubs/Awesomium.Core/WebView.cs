// Stand-in for the web engine's WebView: a plain renderer that paints a banded page whose colour comes from the URL.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace Awesomium.Core
{
    public interface IWebView
    {
    }

    /// <summary>
    /// Nothing is loaded or rendered here, unlike Awesomium's Chromium-based view. Each page is
    /// stripes of one colour derived from its URI, and it scrolls down without end.
    /// </summary>
    public class WebView : IWebView, IDisposable
    {
        const int Band = 16, Line = 40;
        int width, height, scrollY;
        (int X, int Y) mouse = (-1, -1);
        Surface surface;
        Uri source;
        bool load, paint;
        byte[] colour;
        CursorType cursor = CursorType.Pointer;

        // The buttons held on the page and the point where each went down.
        public readonly Dictionary<MouseButton, (int X, int Y)> Held = new Dictionary<MouseButton, (int X, int Y)>();

        public event EventHandler LoadingFrameComplete;
        public event EventHandler LoadingFrameFailed;
        public event EventHandler<ShowCreatedWebViewEventArgs> ShowCreatedWebView;
        public event EventHandler<CursorChangedEventArgs> CursorChanged;

        internal WebView(int width, int height)
        {
            this.width = width;
            this.height = height;
            IsLive = true;
        }

        public bool IsLive { get; private set; }

        public Surface Surface
        {
            get { return surface; }
            set
            {
                surface = value;
                surface.Attach(this, width, height);
                paint = true;
            }
        }

        /// <summary>
        /// Source has no getter in this stub, while Awesomium's can be read back.
        /// </summary>
        public Uri Source
        {
            set
            {
                source = value;
                scrollY = 0;
                load = true;
            }
        }

        public void Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            surface.Attach(this, width, height);
            paint = true;
        }

        // Stands for the page opening a new window (window.open or a link with a target).
        public bool CreatePopup(string url)
        {
            var e = new ShowCreatedWebViewEventArgs(new Uri(source, url));
            if (ShowCreatedWebView != null) ShowCreatedWebView(this, e);
            return !e.Cancel;
        }

        // The whole page is one link: the cursor is a hand over it and a pointer elsewhere.
        public void InjectMouseMove(int x, int y)
        {
            mouse = (x, y);
            var c = x >= 0 && y >= 0 && x < width && y < height ? CursorType.Hand : CursorType.Pointer;
            if (c == cursor) return;
            cursor = c;
            if (CursorChanged != null) CursorChanged(this, new CursorChangedEventArgs(c));
        }

        /// <summary>
        /// Mouse buttons reach no page here; they are only recorded in Held.
        /// </summary>
        public void InjectMouseDown(MouseButton button)
        {
            Held[button] = mouse;
        }

        public void InjectMouseUp(MouseButton button)
        {
            Held.Remove(button);
        }

        // Arrow and page keys scroll the page.
        public void InjectKeyboardEvent(WebKeyboardEvent e)
        {
            // Only key-down of Up, Down, Page Up and Page Down does anything here, whereas
            // Awesomium passes every key event to the page.
            if (e.Type != WebKeyboardEventType.KeyDown || colour == null) return;
            int d = e.VirtualKeyCode == VirtualKey.Down ? Line : e.VirtualKeyCode == VirtualKey.Up ? -Line
                : e.VirtualKeyCode == VirtualKey.Next ? height : e.VirtualKeyCode == VirtualKey.Prior ? -height : 0;
            d = Math.Max(d, -scrollY);
            if (d == 0) return;
            scrollY += d;
            NativeMethods.BitmapSurface_director_scroll(surface.CPtr, 0, -d, new AweRect(0, 0, width, height));
            if (d > 0) PaintRows(Math.Max(0, height - d), Math.Min(d, height));
            else PaintRows(0, Math.Min(-d, height));
        }

        internal void Update()
        {
            bool loaded = load;
            if (load)
            {
                load = false;
                // A load fails only for a missing local file; any other address succeeds without a
                // network request.
                if (source.IsFile && !File.Exists(source.LocalPath))
                {
                    colour = null;
                    if (LoadingFrameFailed != null) LoadingFrameFailed(this, EventArgs.Empty);
                    return;
                }
                uint h = 2166136261;
                foreach (char ch in source.AbsoluteUri) h = (h ^ ch) * 16777619;
                colour = new byte[] { (byte)h, (byte)(h >> 8), (byte)(h >> 16), 255 };
                paint = true;
            }
            if (!paint || colour == null) return;
            paint = false;
            PaintRows(0, height);
            if (loaded && LoadingFrameComplete != null) LoadingFrameComplete(this, EventArgs.Empty);
        }

        unsafe void PaintRows(int from, int count)
        {
            var buffer = new byte[width * count * 4];
            for (int y = 0; y < count; y++)
                for (int x = 0, odd = (scrollY + from + y) / Band % 2; x < width; x++)
                    for (int c = 0; c < 4; c++)
                        buffer[(y * width + x) * 4 + c] = c < 3 && odd == 1 ? (byte)(colour[c] / 2) : colour[c];
            fixed (byte* p = buffer)
                NativeMethods.BitmapSurface_director_paint(surface.CPtr, (IntPtr)p, width * 4, new AweRect(0, 0, width, count), new AweRect(0, from, width, count));
        }

        public void Dispose()
        {
            IsLive = false;
            WebCore.Remove(this);
            if (surface != null) surface.Dispose();
        }
    }

    public class ShowCreatedWebViewEventArgs : CancelEventArgs
    {
        public ShowCreatedWebViewEventArgs(Uri targetURL) { TargetURL = targetURL; }

        public Uri TargetURL { get; private set; }
    }

    public class CursorChangedEventArgs : EventArgs
    {
        public CursorChangedEventArgs(CursorType cursorType) { CursorType = cursorType; }

        public CursorType CursorType { get; private set; }
    }
}
