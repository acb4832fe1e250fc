/*
 * Handles the DIY panel, saving an image as a user product, a preview panel that returns its image
 * unchanged on confirm, and a mirrored tiling generator. ShowAlignment samples one input texture
 * into a new RGB texture of the requested size using nearest pixels. It reflects around a center
 * seam on the chosen axes and hands the result to a callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// DIY界面
/// </summary>
public class DIYProcess : MonoBehaviour
{
    public static DIYProcess Init;
    public Toggle DIYProcessToggle;                     //DIY界面开关
    public GameObject DIYPanel;                         //DIY界面

    void Awake()
    {
        Init = this;
    }

    void Start()
    {
        DIYProcessToggle.onValueChanged.AddListener((bool isOn) => DIYPanel.SetActive(isOn));
    }

    /// <summary>
    /// 保存为用户产品(以图片名为编号和名称，尺寸取图片大小)，刷新产品目录
    /// </summary>
    public void UpLoadImage(Texture2D texture)
    {
        // The number, name and size all come from the texture. For example, a 600 by 300 image
        // named tile gives number and name tile with size 600x300.
        EditProduct.SaveUserProduct(texture.name, texture.name, texture.width + "x" + texture.height, texture);
        GlobalClass.SetProductMenuAndContent();
        UguiNoticeBox.Show("保存成功");
    }
}

/// <summary>
/// 图片变换：显示图片，确定后原样传回
/// </summary>
public class TransFormController : MonoBehaviour
{
    public static TransFormController Init;
    public GameObject Panel;
    public RawImage ShowImage;
    private Texture2D Source;
    private Action<Texture2D> OnResult;

    void Awake()
    {
        Init = this;
    }

    public static void Show(Texture2D source, Action<Texture2D> onResult)
    {
        // There is one static instance, so calling Show again before confirming replaces the
        // pending callback.
        Init.Source = source;
        Init.OnResult = onResult;
        Init.ShowImage.texture = source;
        Init.Panel.SetActive(true);
    }

    public void Ok_Click()
    {
        Panel.SetActive(false);
        ShowImage.texture = null;
        // The callback is invoked after the panel hides, and it receives the source texture
        // itself.
        OnResult(Source);
    }
}

/// <summary>
/// 按摆放类型生成镜像拼接图：水平为上下两块，垂直为左右两块，全部为四块；
/// horizontal/vertical为每块所取原图宽/高的比例(从接缝处量起)，结果缩放到size
/// </summary>
public static class DIYProcessApplyTexture
{
    public static void ShowAlignment(Texture2D original, Vector2 size, AlignmentController.AlignmentType type, float horizontal, float vertical, Action<Texture2D> onResult)
    {
        int w = original.width;
        int h = original.height;
        bool mirrorX = type == AlignmentController.AlignmentType.Vertical || type == AlignmentController.AlignmentType.All;
        bool mirrorY = type == AlignmentController.AlignmentType.Horizontal || type == AlignmentController.AlignmentType.All;
        // Only mirrored axes are cropped. cellW is the part of the width next to the seam; for
        // example, w 400 with horizontal 0.5 gives 200 pixels.
        float cellW = mirrorX ? w * horizontal : w;
        float cellH = mirrorY ? h * vertical : h;
        int ow = Mathf.RoundToInt(size.x);
        int oh = Mathf.RoundToInt(size.y);
        Color32[] source = original.GetPixels32();
        Color32[] result = new Color32[ow * oh];
        for (int y = 0; y < oh; y++)
        {
            // When mirrored, fy runs from 0 to 2 and the seam sits at fy = 1.
            float fy = (y + 0.5f) / oh * (mirrorY ? 2 : 1);
            //下半块为上半块的镜像，接缝在中间
            float sy = mirrorY ? h - cellH + Mathf.Abs(fy - 1) * cellH : fy * h;
            int row = Mathf.Clamp((int)sy, 0, h - 1);
            for (int x = 0; x < ow; x++)
            {
                float fx = (x + 0.5f) / ow * (mirrorX ? 2 : 1);
                //右半块为左半块的镜像
                float sx = mirrorX ? (1 - Mathf.Abs(fx - 1)) * cellW : fx * w;
                int col = Mathf.Clamp((int)sx, 0, w - 1);
                // Both arrays store rows bottom-up, so the index is row times width plus column.
                result[y * ow + x] = source[row * w + col];
            }
        }
        // RGB24 drops the source alpha.
        Texture2D texture = new Texture2D(ow, oh, TextureFormat.RGB24, false);
        texture.SetPixels32(result);
        texture.Apply();
        onResult(texture);
    }
}
