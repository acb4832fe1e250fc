// Stand-in for the web engine's native bitmap-surface calls, done here on managed memory.
using System;
using System.IO;
using System.Runtime.InteropServices;
using StbImageWriteSharp;

namespace Awesomium.Core
{
    internal static class NativeMethods
    {
        sealed class BitmapSurface
        {
            public int Width, Height, RowSpan;
            public byte[] Data; // BGRA, top row first
            public bool Dirty;
            public Surface.DelegateSurface_0 Paint;
            public Surface.DelegateSurface_1 Scroll;
        }

        public static class PendingException
        {
            [ThreadStatic] static Exception pending;

            public static bool Pending { get { return pending != null; } }

            public static Exception Retrieve()
            {
                var e = pending;
                pending = null;
                return e;
            }

            internal static void Set(Exception e) { pending = e; }
        }

        static BitmapSurface Get(HandleRef self)
        {
            return (BitmapSurface)GCHandle.FromIntPtr(self.Handle).Target;
        }

        /// <summary>
        /// Unlike the web engine's native library, where this gives a pointer to a native surface,
        /// the handle here is a GCHandle to a managed BitmapSurface whose pixel array is allocated
        /// pinned, so the address that BitmapSurface_buffer hands out stays fixed.
        /// </summary>
        public static IntPtr new_BitmapSurface(int width, int height)
        {
            var b = new BitmapSurface { Width = width, Height = height, RowSpan = width * 4, Data = GC.AllocateArray<byte>(width * height * 4, true) };
            return GCHandle.ToIntPtr(GCHandle.Alloc(b));
        }

        public static void delete_BitmapSurface(HandleRef self)
        {
            // Freeing the GCHandle releases no memory at once: the surface and its pixels are
            // reclaimed later by the garbage collector. A zero handle, as Surface.OnDispose leaves
            // behind, is skipped, so a second Dispose does nothing.
            if (self.Handle != IntPtr.Zero) GCHandle.FromIntPtr(self.Handle).Free();
        }

        public static IntPtr BitmapSurface_Upcast(IntPtr self) { return self; }

        public static IntPtr BitmapSurface_Upcast_Posix(IntPtr self) { return self; }

        public static void BitmapSurface_director_connect(HandleRef self, Surface.DelegateSurface_0 paint, Surface.DelegateSurface_1 scroll)
        {
            var b = Get(self);
            b.Paint = paint;
            b.Scroll = scroll;
        }

        internal static void BitmapSurface_director_paint(HandleRef self, IntPtr srcBuffer, int srcRowSpan, AweRect srcRect, AweRect destRect)
        {
            Get(self).Paint(srcBuffer, srcRowSpan, srcRect, destRect);
        }

        internal static void BitmapSurface_director_scroll(HandleRef self, int dx, int dy, AweRect clipRect)
        {
            Get(self).Scroll(dx, dy, clipRect);
        }

        public static void BitmapSurface_PaintExplicitBitmapSurface(HandleRef self, HandleRef srcBuffer, int srcRowSpan, AweRect srcRect, AweRect destRect)
        {
            var b = Get(self);
            for (int y = 0; y < srcRect.Height; y++)
                Marshal.Copy(srcBuffer.Handle + (srcRect.Y + y) * srcRowSpan + srcRect.X * 4, b.Data, (destRect.Y + y) * b.RowSpan + destRect.X * 4, srcRect.Width * 4);
            b.Dirty = true;
        }

        public static void BitmapSurface_ScrollExplicitBitmapSurface(HandleRef self, int dx, int dy, AweRect clipRect)
        {
            var b = Get(self);
            var old = (byte[])b.Data.Clone();
            int x0 = Math.Max(clipRect.X, clipRect.X + dx), x1 = Math.Min(clipRect.X + clipRect.Width, clipRect.X + clipRect.Width + dx);
            for (int y = clipRect.Y; y < clipRect.Y + clipRect.Height && x1 > x0; y++)
            {
                int sy = y - dy;
                if (sy >= clipRect.Y && sy < clipRect.Y + clipRect.Height)
                    Array.Copy(old, sy * b.RowSpan + (x0 - dx) * 4, b.Data, y * b.RowSpan + x0 * 4, (x1 - x0) * 4);
            }
            b.Dirty = true;
        }

        public static void BitmapSurface_CopyTo(HandleRef self, HandleRef destBuffer, int destRowSpan, int destDepth, bool convertToRGBA, bool flipY)
        {
            var b = Get(self);
            var row = new byte[b.Width * destDepth];
            for (int y = 0; y < b.Height; y++)
            {
                int s = (flipY ? b.Height - 1 - y : y) * b.RowSpan;
                for (int x = 0; x < b.Width; x++)
                    for (int c = 0; c < destDepth; c++)
                        row[x * destDepth + c] = b.Data[s + x * 4 + (convertToRGBA && c < 3 ? 2 - c : c)];
                Marshal.Copy(row, 0, destBuffer.Handle + y * destRowSpan, row.Length);
            }
        }

        static unsafe bool Save(HandleRef self, string filePath, bool png, bool preserveTransparency, int quality)
        {
            var b = Get(self);
            var rgba = new byte[b.Width * b.Height * 4];
            fixed (byte* p = rgba) BitmapSurface_CopyTo(self, new HandleRef(null, (IntPtr)p), b.Width * 4, 4, true, false);
            if (!preserveTransparency)
                for (int i = 3; i < rgba.Length; i += 4) rgba[i] = 255;
            try
            {
                using (var f = File.Create(filePath))
                {
                    var w = new ImageWriter();
                    if (png) w.WritePng(rgba, b.Width, b.Height, ColorComponents.RedGreenBlueAlpha, f);
                    else w.WriteJpg(rgba, b.Width, b.Height, ColorComponents.RedGreenBlueAlpha, f, quality);
                }
                return true;
            }
            catch (Exception e)
            {
                PendingException.Set(e);
                return false;
            }
        }

        public static bool BitmapSurface_SaveToPNG_0(HandleRef self, string filePath, bool preserveTransparency) { return Save(self, filePath, true, preserveTransparency, 0); }

        public static bool BitmapSurface_SaveToPNG_1(HandleRef self, string filePath) { return Save(self, filePath, true, false, 0); }

        public static bool BitmapSurface_SaveToJPEG_0(HandleRef self, string filePath, int quality) { return Save(self, filePath, false, false, quality); }

        public static bool BitmapSurface_SaveToJPEG_1(HandleRef self, string filePath) { return Save(self, filePath, false, false, 90); }

        public static byte BitmapSurface_GetAlphaAtPoint(HandleRef self, int x, int y)
        {
            var b = Get(self);
            return b.Data[y * b.RowSpan + x * 4 + 3];
        }

        public static IntPtr BitmapSurface_buffer(HandleRef self) { return Marshal.UnsafeAddrOfPinnedArrayElement(Get(self).Data, 0); }

        public static int BitmapSurface_width(HandleRef self) { return Get(self).Width; }

        public static int BitmapSurface_height(HandleRef self) { return Get(self).Height; }

        public static int BitmapSurface_row_span(HandleRef self) { return Get(self).RowSpan; }

        public static bool BitmapSurface_is_dirty(HandleRef self) { return Get(self).Dirty; }

        public static void BitmapSurface_set_is_dirty(HandleRef self, bool value) { Get(self).Dirty = value; }
    }
}
