/*
 * Makes resized or re-flagged copies of textures and loads images from disk. Every copy goes
 * through Copy, which reads all source pixels, resamples bilinearly only when the size changes,
 * and writes an RGBA32 texture. The public wrappers choose the target size and the mipmap and
 * readability flags. The source must be readable for GetPixels to succeed.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// 图片工具；mipmap、nonReadable 同 Unity 的 Apply/LoadImage 参数
/// </summary>
public static class ImageTool
{
    static Texture2D Copy(Texture2D texture, int width, int height, bool mipmap, bool nonReadable)
    {
        // The copy keeps the source texture's name.
        Texture2D result = new Texture2D(width, height, TextureFormat.RGBA32, mipmap);
        result.name = texture.name;
        Color[] pixels = texture.GetPixels();
        result.SetPixels(width == texture.width && height == texture.height ? pixels : Resample(pixels, texture.width, texture.height, width, height));
        // When nonReadable is true, the CPU-side pixel copy is released, so the result cannot be
        // read, copied or encoded afterward.
        result.Apply(mipmap, nonReadable);
        return result;
    }

    /// <summary>
    /// Bilinear resampling of bottom-up rows.
    /// </summary>
    static Color[] Resample(Color[] src, int sw, int sh, int dw, int dh)
    {
        Color[] dst = new Color[dw * dh];
        for (int y = 0; y < dh; y++)
        {
            // Maps pixel centers: the destination center y + 0.5 is scaled to the source, shifted
            // by half a pixel and clamped at the edges. Example with sh 4 and dh 2: y 0 gives 0.5,
            // blending rows 0 and 1 equally.
            float fy = Mathf.Clamp((y + 0.5f) * sh / dh - 0.5f, 0, sh - 1);
            int y0 = (int)fy;
            // On the last row y1 equals y0, so nothing is read past the edge.
            int y1 = Mathf.Min(y0 + 1, sh - 1);
            for (int x = 0; x < dw; x++)
            {
                float fx = Mathf.Clamp((x + 0.5f) * sw / dw - 0.5f, 0, sw - 1);
                int x0 = (int)fx;
                int x1 = Mathf.Min(x0 + 1, sw - 1);
                Color top = Lerp(src[y0 * sw + x0], src[y0 * sw + x1], fx - x0);
                Color bottom = Lerp(src[y1 * sw + x0], src[y1 * sw + x1], fx - x0);
                // Blends row y0 toward row y1 by the fraction fy - y0.
                dst[y * dw + x] = Lerp(top, bottom, fy - y0);
            }
        }
        return dst;
    }

    static Color Lerp(Color a, Color b, float t)
    {
        // A componentwise linear blend that includes alpha.
        return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    static int PowerOfTwo(int value)
    {
        int result = 1;
        // Returns the smallest power of two that is at least value: 300 gives 512, 256 stays 256,
        // and 0 or less gives 1.
        while (result < value)
        {
            result *= 2;
        }
        return result;
    }

    /// <summary>
    /// 生成带 Mipmap 的贴图副本
    /// </summary>
    public static Texture2D ApplyTextureOfMips(this Texture2D texture)
    {
        return Copy(texture, texture.width, texture.height, true, false);
    }

    /// <summary>
    /// 生成可读取的贴图副本（用于编码保存）
    /// </summary>
    public static Texture2D ApplyTextureByTexture(this Texture2D texture)
    {
        return Copy(texture, texture.width, texture.height, false, false);
    }

    /// <summary>
    /// 缩放贴图到指定大小
    /// </summary>
    public static Texture2D ZoomTextureByTexture(Texture2D texture, int width, int height, bool mipmap, bool nonReadable)
    {
        return Copy(texture, width, height, mipmap, nonReadable);
    }

    /// <summary>
    /// 腰线贴图：缩放到2的幂大小，带 Mipmap，重复
    /// </summary>
    public static Texture2D ZoomPinHuaTexture(Texture2D texture)
    {
        // Example: a 300 by 100 image becomes 512 by 128, stretched by different amounts on each
        // axis.
        Texture2D result = Copy(texture, PowerOfTwo(texture.width), PowerOfTwo(texture.height), true, false);
        result.wrapMode = TextureWrapMode.Repeat;
        return result;
    }

    public static Texture2D LoadTexture2DByPath(string path, bool nonReadable)
    {
        Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
        // ReadAllBytes throws if the file is missing. The 2 by 2 size is only a starting point
        // that the decoded image replaces.
        texture.LoadImage(File.ReadAllBytes(path), nonReadable);
        return texture;
    }

    public static Sprite LoadSpritByPath(string path, bool nonReadable)
    {
        Texture2D texture = LoadTexture2DByPath(path, nonReadable);
        // The sprite covers the whole texture with a centered pivot.
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// 把贴图缩放到 maxWidth x maxHeight 之内(keepRatio 保持宽高比)并生成 Sprite
    /// </summary>
    public static Sprite LoadSpritSelfZoomByPath(Texture2D texture, int maxWidth, int maxHeight, bool keepRatio, bool mipmap, bool nonReadable)
    {
        // Without keepRatio the image is stretched to exactly maxWidth by maxHeight.
        int width = maxWidth;
        int height = maxHeight;
        if (keepRatio)
        {
            // Uses the smaller ratio so both sides fit. For example, 800 by 400 into 200 by 200
            // gives scale 0.25, or 200 by 100.
            float scale = Mathf.Min((float)maxWidth / texture.width, (float)maxHeight / texture.height);
            // Each side is at least 1 pixel, so a very thin image still produces a valid texture.
            width = Mathf.Max(1, Mathf.RoundToInt(texture.width * scale));
            height = Mathf.Max(1, Mathf.RoundToInt(texture.height * scale));
        }
        Texture2D result = Copy(texture, width, height, mipmap, nonReadable);
        return Sprite.Create(result, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
    }
}
