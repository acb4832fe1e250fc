/*
 * Reads five embedded image resources into byte arrays once, then hands out cached Texture2D
 * objects filled from those bytes. Each getter creates its texture on the first call and reuses
 * that same instance afterwards, decoding the stored bytes into it again on every call. Callers
 * therefore share one texture per image, and any pixels they change are overwritten by the next
 * call. The logo and cursor textures have fixed sizes, while the PNG, JPG and error getters take a
 * size and resize the cached texture when it differs.
 */
using System.IO;
using System.Reflection;

using Awesomium.Core;
using UnityEngine;

namespace Awesomium.Unity
{
    static class InternalTextures
    {
        static Texture2D LogoTexture;
        static Texture2D pngTexture, jpgTexture, errorTexture;
        static Texture2D cursorTexture;

        /// <summary>
        /// Encoded image bytes, filled once by the static constructor and decoded again into the
        /// matching texture by each getter.
        /// </summary>
        static byte[] texLogo, texPNG, texJPG, texError, texCursor;

        /// <summary>
        /// Runs once before the class is first used. If a resource name is not found, the stream is
        /// null and reading its Length throws, which makes every later use of this class throw a
        /// TypeInitializationException.
        /// </summary>
        static InternalTextures()
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            using (Stream stream = asm.GetManifestResourceStream("Awesomium.Unity.Resources.OSM-bot_Large_Front_Unity.png"))
            {
                texLogo = new byte[stream.Length];
                stream.Read(texLogo, 0, texLogo.Length);
            }
            using (Stream stream = asm.GetManifestResourceStream("Awesomium.Unity.Resources.Unity_bg.png"))
            {
                texPNG = new byte[stream.Length];
                stream.Read(texPNG, 0, texPNG.Length);
            }
            using (Stream stream = asm.GetManifestResourceStream("Awesomium.Unity.Resources.Logo.jpg"))
            {
                texJPG = new byte[stream.Length];
                stream.Read(texJPG, 0, texJPG.Length);
            }

            using (Stream stream = asm.GetManifestResourceStream("Awesomium.Unity.Resources.OSM-bot_Error.png"))
            {
                texError = new byte[stream.Length];
                stream.Read(texError, 0, texError.Length);
            }
            
            using (Stream stream = asm.GetManifestResourceStream("Awesomium.Unity.Resources.cursor-hand.png"))
            {
                texCursor = new byte[stream.Length];
                stream.Read(texCursor, 0, texCursor.Length);
            }
        }

        /// <summary>
        /// On the first call this creates a 266 by 32 RGBA texture without mipmaps. Point filtering
        /// keeps the pixels sharp instead of smoothing them when the texture is scaled.
        /// </summary>
        public static Texture2D GetLogo()
        {
            Texture2D temporary;

            if (LogoTexture == null)
            {
                temporary = new Texture2D(266, 32, TextureFormat.RGBA32, false);
                temporary.filterMode = FilterMode.Point;
                LogoTexture = temporary;
            }

            LogoTexture.LoadImage(texLogo);
            return LogoTexture;
        }

        public static Texture2D GetCursorTexture(CursorType type, out Vector2 hotspot)
        {
            Texture2D temporaryCursorTexture;

            // Only CursorType.Hand gets a texture. Any other type returns null with a zero
            // hotspot, so callers must handle a null result.
            if (type != CursorType.Hand)
            {
                hotspot = Vector2.zero;
                return null; // We only support hand pointer
            }

            // The pixel offset inside the cursor image that marks the pointer position is x 8, y
            // 0.
            hotspot = new Vector2(8, 0);

            if (cursorTexture == null)
            {
                temporaryCursorTexture = new Texture2D(32, 32, TextureFormat.RGBA32, false);
                temporaryCursorTexture.filterMode = FilterMode.Point;
                cursorTexture = temporaryCursorTexture;
            }

            cursorTexture.LoadImage(texCursor);
            return cursorTexture;
        }

        public static Texture2D GetPNG(int width, int height)
        {
            if (pngTexture == null)
                pngTexture = new Texture2D(width, height, TextureFormat.RGBA32, false);

            // The width check and the height check each resize to both values, so one Resize is
            // usually enough. For example, a cached 100x50 texture requested at 200x80 resizes on
            // the width check, and the height check then finds 80 and skips.
            if (pngTexture.width != width)
                pngTexture.Resize(width, height);

            if (pngTexture.height != height)
                pngTexture.Resize(width, height);

            pngTexture.LoadImage(texPNG);

            return pngTexture;
        }

        /// <summary>
        /// The resize branch returns early only to avoid a second load; both paths end by loading
        /// the same JPG bytes.
        /// </summary>
        public static Texture2D GetJPG(int width, int height)
        {
            if (jpgTexture == null)
            {
                jpgTexture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            }
            else if (jpgTexture.width != width || jpgTexture.height != height)
            {
                jpgTexture.Resize(width, height);
                jpgTexture.LoadImage(texJPG);

                return jpgTexture;
            }

            jpgTexture.LoadImage(texJPG);
            return jpgTexture;
        }

        /// <summary>
        /// Works the same way as GetJPG, but uses the error image bytes.
        /// </summary>
        public static Texture2D GetError(int width, int height)
        {
            if (errorTexture == null)
            {
                errorTexture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            }
            else if (errorTexture.width != width || errorTexture.height != height)
            {
                errorTexture.Resize(width, height);
                errorTexture.LoadImage(texError);
                return errorTexture;
            }
            errorTexture.LoadImage(texError);
            return errorTexture;
        }
    }
}
