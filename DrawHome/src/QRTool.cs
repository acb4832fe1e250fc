/*
 * Converts between text and QR textures with ZXing.Net, and adds a polling scanner and a bordered
 * image builder. CreatQRTextureForString encodes text as a black-on-white RGB24 texture, and
 * ReadStringForQRTexture turns a texture into a luminance plane and decodes it. QRViewer, while
 * its panel is active, loads the image file named by the DRAWHOME_CAMERA_IMAGE setting every half
 * second. It shows each frame and, on the first decoded text, hides the panel and calls back.
 * CreateImageView pads a QR texture with a white border.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 二维码生成与识别(ZXing.Net)
/// </summary>
public static class QRTool
{
    public static Texture2D CreatQRTextureForString(string text)
    {
        Dictionary<ZXing.EncodeHintType, object> hints = new Dictionary<ZXing.EncodeHintType, object>();
        hints.Add(ZXing.EncodeHintType.CHARACTER_SET, "UTF-8");
        // The quiet-zone size passed to the writer around the code.
        hints.Add(ZXing.EncodeHintType.MARGIN, 2);
        ZXing.Common.BitMatrix matrix = new ZXing.QrCode.QRCodeWriter().encode(text, ZXing.BarcodeFormat.QR_CODE, 256, 256, hints);
        // The texture takes the matrix's own size rather than assuming the requested 256 by 256.
        int w = matrix.Width;
        int h = matrix.Height;
        Color32[] pixels = new Color32[w * h];
        for (int y = 0; y < h; y++)
        {
            for (int x = 0; x < w; x++)
            {
                // Set modules become black (0) and unset ones white (255).
                byte c = matrix[x, y] ? (byte)0 : (byte)255;
                //贴图第0行在底部
                pixels[(h - 1 - y) * w + x] = new Color32(c, c, c, 255);
            }
        }
        Texture2D texture = new Texture2D(w, h, TextureFormat.RGB24, false);
        texture.SetPixels32(pixels);
        texture.Apply();
        return texture;
    }

    /// <summary>
    /// 识别贴图中的二维码，没有则返回null
    /// </summary>
    public static string ReadStringForQRTexture(Texture2D texture)
    {
        int w = texture.width;
        int h = texture.height;
        Color32[] pixels = texture.GetPixels32();
        byte[] luminances = new byte[w * h];
        for (int y = 0; y < h; y++)
        {
            for (int x = 0; x < w; x++)
            {
                // Reads source rows from the top, undoing the bottom-up row order, so the plane
                // has the image's upright orientation, as in CreatQRTextureForString.
                Color32 c = pixels[(h - 1 - y) * w + x];
                // Integer luma weights of 0.299, 0.587 and 0.114. Pure red 255 gives 255 * 299 /
                // 1000 = 76, and white gives exactly 255, so the result always fits in a byte.
                luminances[y * w + x] = (byte)((c.r * 299 + c.g * 587 + c.b * 114) / 1000);
            }
        }
        // The plane is given as the Y channel of a YUV source covering the whole image, with no
        // horizontal reversal.
        ZXing.LuminanceSource source = new ZXing.PlanarYUVLuminanceSource(luminances, w, h, 0, 0, w, h, false);
        Dictionary<ZXing.DecodeHintType, object> hints = new Dictionary<ZXing.DecodeHintType, object>();
        hints.Add(ZXing.DecodeHintType.TRY_HARDER, true);
        ZXing.Result result = new ZXing.QrCode.QRCodeReader().decode(new ZXing.BinaryBitmap(new ZXing.Common.HybridBinarizer(source)), hints);
        // Returns null when the reader produces no result.
        return result != null ? result.Text : null;
    }
}

/// <summary>
/// 扫一扫：每0.5秒取一帧相机画面识别二维码，识别到后关闭并回调
/// Camera stand-in: a frame is the image file named by DRAWHOME_CAMERA_IMAGE (no file, no frame).
/// </summary>
public class QRViewer : MonoBehaviour
{
    public static QRViewer Init;
    public GameObject Panel;
    public RawImage CameraImage;                        //相机画面

    void Awake()
    {
        Init = this;
    }

    public static void Show(Action<string> onScanned)
    {
        Init.Panel.SetActive(true);
        Init.StartCoroutine(Init.Scan(onScanned));
    }

    private IEnumerator Scan(Action<string> onScanned)
    {
        // The loop ends when the panel is hidden elsewhere. This is checked before each frame and
        // again after each wait.
        while (Panel.activeSelf)
        {
            Texture2D frame = GetCameraFrame();
            if (frame != null)
            {
                CameraImage.texture = frame;
                string text = QRTool.ReadStringForQRTexture(frame);
                if (text != null)
                {
                    // The panel is hidden and the frame cleared before the callback, so the
                    // callback may call Show again.
                    Panel.SetActive(false);
                    CameraImage.texture = null;
                    onScanned(text);
                    yield break;
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    private static Texture2D GetCameraFrame()
    {
        string path = GlobalClass.Setting("DRAWHOME_CAMERA_IMAGE", string.Empty);
        // An empty setting or a missing file yields no frame. Otherwise the file is reloaded on
        // every poll, so changes to it are picked up.
        return File.Exists(path) ? ImageTool.LoadTexture2DByPath(path, false) : null;
    }
}

/// <summary>
/// 生成二维码图片：白底四周留边。没有字体渲染，标题只作为贴图名称
/// </summary>
public static class CreateImageView
{
    public static void Creat(Texture2D qrTexture, string title, Action<Texture2D> onCreated)
    {
        int border = 20;
        // For example, a 256 by 256 QR texture gives a 296 by 296 image.
        int w = qrTexture.width + border * 2;
        int h = qrTexture.height + border * 2;
        Color32[] pixels = new Color32[w * h];
        Color32[] qr = qrTexture.GetPixels32();
        for (int i = 0; i < pixels.Length; i++)
        {
            // i walks the output row by row. x and y are offsets from the QR corner and are
            // negative inside the border, so i = 0 gives (-20, -20), which is white. Both arrays
            // use the same bottom-up row order, so the code is copied unflipped.
            int x = i % w - border;
            int y = i / w - border;
            bool inQR = x >= 0 && y >= 0 && x < qrTexture.width && y < qrTexture.height;
            pixels[i] = inQR ? qr[y * qrTexture.width + x] : new Color32(255, 255, 255, 255);
        }
        Texture2D texture = new Texture2D(w, h, TextureFormat.RGB24, false);
        texture.SetPixels32(pixels);
        texture.Apply();
        texture.name = title;
        onCreated(texture);
    }
}
