/*
 * Keeps an Unity Texture2D in step with a native bitmap surface that receives web view output.
 * Initialize creates the texture and a pinned Color32 array for the view's size. If the native
 * surface's size differs from the view's, it also builds a new native surface, parking the old one
 * in previousPtr. Paint and Scroll hand the incoming rectangle to the native surface. They then
 * copy the whole bitmap into the pinned array, converting to RGBA and flipping rows, and upload it
 * with SetPixels32 and Apply. Dispose unpins the array and frees any parked surface before the
 * base class releases its own.
 */
namespace Awesomium.Unity {
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using Awesomium.Core;

    public class TextureSurface : Awesomium.Core.Surface {
        
        /// <summary>
        /// Native surface replaced by the last resize, or zero when none is waiting;
        /// DeletePreviousSurface frees it and resets it to zero.
        /// </summary>
        private System.Runtime.InteropServices.HandleRef previousPtr;
        
        private UnityEngine.Texture2D texture;
        
        /// <summary>
        /// Native CopyTo writes straight into this array through pixelsHandle, and SetPixels32 then
        /// uploads it to the texture.
        /// </summary>
        private UnityEngine.Color32[] pixels;

        private System.Runtime.InteropServices.GCHandle pixelsHandle;

        /// <summary>
        /// Applied to the texture only when Initialize creates a new one; the setter itself does
        /// not touch an existing texture.
        /// </summary>
        private UnityEngine.FilterMode filterMode;

        /// <summary>
        /// Holding the callbacks in fields keeps them reachable for as long as the surface object
        /// is, while native code holds pointers to them.
        /// </summary>
        private Awesomium.Core.Surface.DelegateSurface_0 paintDelegate;

        private Awesomium.Core.Surface.DelegateSurface_1 scrollDelegate;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnDispose() {
            if (this.pixelsHandle.IsAllocated) {
                this.pixelsHandle.Free();
            }
            this.DeletePreviousSurface();
            base.OnDispose();
        }

        /// <summary>
        /// Does nothing when no old surface is parked, so calling it twice frees nothing twice.
        /// </summary>
        private void DeletePreviousSurface() {
            if (!Utilities.IsZero(previousPtr.Handle)) {
                NativeMethods.delete_BitmapSurface(previousPtr);
                previousPtr = Utilities.ToHandleRef(System.IntPtr.Zero);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnDelete(bool isDisposing) {
            // Passes base.CPtr only while disposing; otherwise passes what Utilities.GetEmpty
            // returns for it.
            Awesomium.Core.NativeMethods.delete_BitmapSurface(isDisposing ? base.CPtr : Awesomium.Core.Utilities.GetEmpty(base.CPtr));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConnectDirector() {
            this.paintDelegate = new Awesomium.Core.Surface.DelegateSurface_0(this.DirectorPaint);
            this.scrollDelegate = new Awesomium.Core.Surface.DelegateSurface_1(this.DirectorScroll);
            // Must follow every assignment of a new CPtr, because a freshly created native surface
            // has no paint or scroll callbacks registered.
            NativeMethods.BitmapSurface_director_connect(base.CPtr, this.paintDelegate, this.scrollDelegate);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Initialize(Awesomium.Core.IWebView view, int width, int height) {
            // With no native surface, nothing is set up at all, so Texture stays null.
            if (base.CPtr.Handle == System.IntPtr.Zero) {
                return;
            }
            base.Initialize(view, width, height);
            // Width and Height are read from the native surface. For example, an 800x600 surface
            // initialized at 1024x768 is replaced, while a call with 800x600 keeps it.
            if ((this.Width != width) || (this.Height != height)) {
                lock (view) {
                    // The old native surface is not deleted here. It stays in previousPtr and is
                    // freed at the start of the next Paint; one still waiting from an earlier resize
                    // is freed now.
                    this.DeletePreviousSurface();
                    this.previousPtr = base.CPtr;
                    IntPtr surfacePtr = NativeMethods.new_BitmapSurface(width, height);
                    // The upcast entry point differs between Windows and other platforms.
                    if (Utilities.IsWindows) {
                        NativeMethods.BitmapSurface_Upcast(surfacePtr);
                    }
                    else {
                        NativeMethods.BitmapSurface_Upcast_Posix(surfacePtr);
                    }
                    base.CPtr = Utilities.ToHandleRef(surfacePtr, this);
                    this.ConnectDirector();
                    // Every one of these properties reads through CPtr, which has just changed, so
                    // listeners are told to re-read them.
                    this.RaisePropertyChanged("Buffer");
                    this.RaisePropertyChanged("Width");
                    this.RaisePropertyChanged("Height");
                    this.RaisePropertyChanged("RowSpan");
                    this.RaisePropertyChanged("IsDirty");
                }
            }
            // Reuses the texture when its size already matches; on the first call texture is null,
            // so a new one is always made.
            if ((this.texture != null) 
                        && (this.texture.width == width) 
                        && (this.texture.height == height)) {
                return;
            }
            // Unpins the old array before it is replaced, so it does not stay pinned after the new
            // one is allocated.
            if (this.pixelsHandle.IsAllocated) {
                this.pixelsHandle.Free();
            }
            // RGBA32 with no mipmaps, matching the 4-byte RGBA pixels that CopyTo writes.
            this.texture = new UnityEngine.Texture2D(width, height, UnityEngine.TextureFormat.RGBA32, false);
            this.texture.filterMode = this.FilterMode;
            this.pixels = this.texture.GetPixels32();
            // Pinned so that AddrOfPinnedObject gives native CopyTo a stable address. It stays
            // pinned until the next resize or until the surface is disposed.
            this.pixelsHandle = GCHandle.Alloc(this.pixels, GCHandleType.Pinned);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Paint(IntPtr srcBuffer, int srcRowSpan, Awesomium.Core.AweRect srcRect, Awesomium.Core.AweRect destRect) {
            // The first Paint after a resize frees the surface that was parked there.
            this.DeletePreviousSurface();
            NativeMethods.BitmapSurface_PaintExplicitBitmapSurface(base.CPtr, new HandleRef(null, srcBuffer), srcRowSpan, srcRect, destRect);
            // The native RowSpan is used as the destination stride, with depth 4, conversion to
            // RGBA and a vertical flip, because Unity texture rows run bottom to top.
            CopyTo(pixelsHandle.AddrOfPinnedObject(), RowSpan, 4, true, true);
            IsDirty = false;
            this.texture.SetPixels32(this.pixels);
            // Apply without mipmap update and without making the texture unreadable, so
            // SetPixels32 can run again on the next paint.
            this.texture.Apply(false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Scroll(int dx, int dy, Awesomium.Core.AweRect clipRect) {
            // Unlike Paint, Scroll leaves any parked old surface in place.
            NativeMethods.BitmapSurface_ScrollExplicitBitmapSurface(base.CPtr, dx, dy, clipRect);
            CopyTo(pixelsHandle.AddrOfPinnedObject(), RowSpan, 4, true, true);
            IsDirty = false;
            texture.SetPixels32(this.pixels);
            texture.Apply(false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CopyTo(System.IntPtr destBuffer, int destRowSpan, int destDepth, bool convertToRGBA, bool flipY) {
            // The destination pointer is wrapped in a HandleRef with no owning object.
            NativeMethods.BitmapSurface_CopyTo(base.CPtr, new HandleRef(null, destBuffer), destRowSpan, destDepth, convertToRGBA, flipY);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SaveToPNG(string filePath, bool preserveTransparency) {
            bool result;
            // A native failure is reported through PendingException and rethrown here, after the
            // call returns.
            result = NativeMethods.BitmapSurface_SaveToPNG_0(base.CPtr, filePath, preserveTransparency);
            if (NativeMethods.PendingException.Pending) {
                throw NativeMethods.PendingException.Retrieve();
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SaveToPNG(string filePath) {
            bool result;
            // The same as the other overload, without the transparency flag.
            result = NativeMethods.BitmapSurface_SaveToPNG_1(base.CPtr, filePath);
            if (NativeMethods.PendingException.Pending) {
                throw NativeMethods.PendingException.Retrieve();
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SaveToJPEG(string filePath, int quality) {
            bool result;
            // Quality is passed to native code unchanged, without range checks.
            result = NativeMethods.BitmapSurface_SaveToJPEG_0(base.CPtr, filePath, quality);
            if (NativeMethods.PendingException.Pending) {
                throw NativeMethods.PendingException.Retrieve();
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SaveToJPEG(string filePath) {
            bool result;
            result = NativeMethods.BitmapSurface_SaveToJPEG_1(base.CPtr, filePath);
            if (NativeMethods.PendingException.Pending) {
                throw NativeMethods.PendingException.Retrieve();
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte GetAlphaAtPoint(int x, int y) {
            byte result;
            // Unlike the save methods, this does not check for a pending native exception.
            result = NativeMethods.BitmapSurface_GetAlphaAtPoint(base.CPtr, x, y);
            return result;
        }

        public IntPtr Buffer {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                IntPtr result;
                // Pointer into native memory owned by the current surface; after a resize it
                // points into a different surface.
                result = NativeMethods.BitmapSurface_buffer(base.CPtr);
                return result;
            }
        }

        public UnityEngine.Texture2D Texture {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                // Null until Initialize runs with a non-zero native pointer.
                return this.texture;
            }
        }

        public override int Width {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                int result;
                result = NativeMethods.BitmapSurface_width(base.CPtr);
                return result;
            }
        }       

        public override int Height {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                int result;
                result = NativeMethods.BitmapSurface_height(base.CPtr);
                return result;
            }
        }

        public int RowSpan {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                int result;
                result = NativeMethods.BitmapSurface_row_span(base.CPtr);
                return result;
            }
        }
        
        public bool IsDirty {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                bool result;
                result = NativeMethods.BitmapSurface_is_dirty(base.CPtr);
                return result;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal set {
                // Writes the flag to the native surface and then raises the change, even when the
                // value is unchanged.
                NativeMethods.BitmapSurface_set_is_dirty(base.CPtr, value);
                this.RaisePropertyChanged("IsDirty");
            }
        }

        public UnityEngine.FilterMode FilterMode {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return this.filterMode;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                // Raises FilterMode only when the value actually changes.
                if (this.filterMode != value) {
                    this.filterMode = value;
                    this.RaisePropertyChanged("FilterMode");
                }
            }
        }
    }
}
