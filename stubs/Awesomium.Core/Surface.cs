// Stand-in for the web engine's Surface: the base of surfaces a web view paints into.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Awesomium.Core
{
    public abstract class Surface : INotifyPropertyChanged, IDisposable
    {
        public delegate void DelegateSurface_0(IntPtr srcBuffer, int srcRowSpan, AweRect srcRect, AweRect destRect);
        public delegate void DelegateSurface_1(int dx, int dy, AweRect clipRect);

        public event PropertyChangedEventHandler PropertyChanged;

        protected internal HandleRef CPtr { get; set; }

        protected Surface()
        {
            CPtr = new HandleRef(this, NativeMethods.new_BitmapSurface(0, 0));
        }

        public abstract int Width { get; }
        public abstract int Height { get; }

        protected virtual void Initialize(IWebView view, int width, int height)
        {
            NativeMethods.BitmapSurface_director_connect(CPtr, DirectorPaint, DirectorScroll);
        }

        internal void Attach(IWebView view, int width, int height)
        {
            Initialize(view, width, height);
        }

        protected abstract void Paint(IntPtr srcBuffer, int srcRowSpan, AweRect srcRect, AweRect destRect);
        protected abstract void Scroll(int dx, int dy, AweRect clipRect);

        protected void DirectorPaint(IntPtr srcBuffer, int srcRowSpan, AweRect srcRect, AweRect destRect)
        {
            Paint(srcBuffer, srcRowSpan, srcRect, destRect);
        }

        protected void DirectorScroll(int dx, int dy, AweRect clipRect)
        {
            Scroll(dx, dy, clipRect);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            var e = PropertyChanged;
            if (e != null) e(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnDispose()
        {
            OnDelete(true);
            CPtr = Utilities.GetEmpty(CPtr);
        }

        internal virtual void OnDelete(bool isDisposing)
        {
            NativeMethods.delete_BitmapSurface(CPtr);
        }

        public void Dispose()
        {
            OnDispose();
        }
    }

    internal static class Utilities
    {
        public static HandleRef GetEmpty(HandleRef handle)
        {
            return new HandleRef(null, IntPtr.Zero);
        }
    }
}
