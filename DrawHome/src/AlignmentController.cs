/*
 * Lets the user load a product image, mirror it into a two-cell or four-cell tile, crop that tile,
 * and hand the result on for upload or as the selected texture. An image arrives from the album
 * through TransFormController, or from a rotation, and goes through SetTexture, which stores it as
 * OriginalTexture and shows it in ProductImage. Picking a toggle sets Type, and each assignment
 * rebuilds the preview children under Area through CreatTypeUI. Sliders, drags on Area and the
 * size fields all feed the same two slider values, which UpdateAreaChild turns into cell sizes, UV
 * rects and pixel sizes. Save and Apply pass those values to DIYProcessApplyTexture and then clear
 * the state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// 摆放
/// </summary>

public class AlignmentController : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake is stored here, and later instances leave it unchanged.
    /// </summary>
    public static AlignmentController Init;

    /// <summary>
    /// Horizontal stacks two copies top and bottom, Vertical puts two side by side, All builds a
    /// two-by-two grid, and None builds nothing.
    /// </summary>
    public enum AlignmentType
    {
        Horizontal,         //水平
        Vertical,           //垂直
        All,                //全部
        None,
    }

    [Header("产品区")]
    public Image ProductImage;           //产品

    [Header("显示区域")]
    public RectTransform Area;           //区域
    public Slider HorizontalSlider;      //水平比例
    public Slider VerticalSlider;        //垂直比例
    [Header("类型")]
    public RectTransform TypePanel;      //类型
    [Header("尺寸")]
    public InputField WidthField;        //宽度
    public InputField HeightField;       //高度

    private Texture2D OriginalTexture;                //原始贴图
    public bool IsChangeTexture = false;             //是否改动原始贴图
    /// <summary>
    /// The size of one preview cell at full slider value, set by CreatTypeUI; drags and slider
    /// updates scale from it, so it must be set before they run.
    /// </summary>
    private Vector2 CellSize;                         //当前子物体大小
    public Texture2D ApplyTexture;
    public UICanvesScaler UICS;

    private AlignmentType _type = AlignmentType.None;
    /// <summary>
    /// The setter calls CreatTypeUI on every assignment, even when the value does not change, so
    /// assigning a type always rebuilds the preview and resets its sliders.
    /// </summary>
    public AlignmentType Type
    {
        get
        {
            return _type;
        }
        set
        {
            _type = value;
            CreatTypeUI();
        }
    }

    /// <summary>
    /// Only the instance that claims Init starts both sliders at 1, meaning a full, uncropped cell.
    /// </summary>
    void Awake()
    {
        if (Init == null)
        {
            Init = this;
            HorizontalSlider.value = VerticalSlider.value = 1;
        }
    }

    /// <summary>
    /// 重置
    /// </summary>
    public void Reset()
    {
        // The type, sprite and OriginalTexture are left as they are; Clear nulls those before
        // calling this.
        ProductImage.gameObject.SetActive(false);
        GlobalClass.ClearList(Area);
        HorizontalSlider.gameObject.SetActive(false);
        VerticalSlider.gameObject.SetActive(false);
        // Assumes every child of TypePanel carries a Toggle, or GetComponent returns null and this
        // line throws.
        for (int i = 0; i < TypePanel.childCount; i++)
        {
            TypePanel.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
        WidthField.text = HeightField.text = string.Empty;
        IsChangeTexture = false;
    }

    /// <summary>
    /// 打开相机
    /// </summary>
    public void OpenCamera()
    {
    }
    /// <summary>
    /// 打开相册
    /// </summary>
    public void OpenAlbum(GameObject go)
    {
        // The album is allowed only when the second character of the permissions string is "1"; a
        // string shorter than two characters makes Substring throw.
        if (UserDataHelper.Permissions.Substring(1, 1) == "1")
        {
            ImageViewer.GetImageForPhoto((Tex) =>
            {
                if (Tex != null)
                {
                    SuccessLoadImage(Tex);
                }
                else
                {
                    UguiMessageBox.Show("提示", "操作失败");
                }
            }, go);
        }
        else
        {
            // Only the left button of the OK and cancel box opens the update page; any other
            // answer just closes it.
            UguiMessageBox.Show("提示", "您的账号没有该功能权限，是否获取权限？", UguiMessageButtonStyle.OkAndCanel, (Ubtn) =>
            {
                if (Ubtn == UguiMessageButton.LeftButton)
                {
                    Application.OpenURL(GlobalClass.UpdateUrl);
                }
            });
        }
    }
    /// <summary>
    /// 加载成功
    /// </summary>
    /// <param name="Tex">原始贴图</param>
    private void SuccessLoadImage(Texture2D Tex)
    {
        // The loaded image goes through TransFormController first, and only the texture it returns
        // reaches SetTexture.
        TransFormController.Show(Tex, (ResultTexture) =>
        {
            // A timestamp to the second names the texture, and Save and Apply later copy this name
            // onto their output.
            ResultTexture.name = "Default" + DateTime.Now.ToString("yyyyMMddHHmmss");
            SetTexture(ResultTexture);
        });
    }
    /// <summary>
    /// 设置贴图
    /// </summary>
    public void SetTexture(Texture2D Tex)
    {
        Debug.Log("set");
        OriginalTexture = Tex;
        // The sprite is built from the new texture, and CreatTypeUI then reads its texture for the
        // cells while the field sizes still come from OriginalTexture.
        ProductImage.sprite = ImageTool.LoadSpritSelfZoomByPath(Tex, 150, 150, true, true, false);
        ProductImage.gameObject.SetActive(true);
        // The preview is rebuilt with whatever Type is already set, so a rotated or newly loaded
        // image keeps the current layout.
        CreatTypeUI();
    }

    /// <summary>
    /// Toggle改变事件 
    /// </summary>
    public void Type_ValueChange(Toggle Tog)
    {
        // A toggle that is on cannot be clicked again, so the user cannot turn off the active
        // layout and leave no layout chosen.
        Tog.interactable = !Tog.isOn;
        if (Tog.isOn)
        {
            // The toggle's GameObject name picks the type; any other name leaves Type unchanged.
            switch (Tog.name)
            {
                case "Horizontal":      //水平
                    Type = AlignmentType.Horizontal;
                    break;
                case "Vertical":        //垂直
                    Type = AlignmentType.Vertical;
                    break;
                case "All":             //全部
                    Type = AlignmentType.All;
                    break;
            }
        }
    }
    /// <summary>
    /// 创建类型显示UI
    /// </summary>
    private void CreatTypeUI()
    {
        // Old cells and both sliders are always removed first, so an empty sprite or the None type
        // leaves an empty area.
        GlobalClass.ClearList(Area);
        HorizontalSlider.gameObject.SetActive(false);
        VerticalSlider.gameObject.SetActive(false);
        //贴图为null
        if (ProductImage.sprite == null)
        {
            return;
        }
        // Both fields are unlocked here, and each case then locks the one dimension its layout
        // does not let change.
        Vector2 AreaSize = Area.sizeDelta;
        WidthField.readOnly = HeightField.readOnly = false;
        switch (_type)
        {
            case AlignmentType.Horizontal:      //水平
                for (int i = 0; i < 2; i++)     //只会创建两份
                {
                    GameObject image = new GameObject(i.ToString());
                    Texture texture = ProductImage.sprite.texture;
                    image.AddComponent<RawImage>().texture = texture;
                    image.transform.SetParent(Area, false);
                    // The scale fits one cell into a quarter of Area. For a 300x200 texture in a
                    // 400x300 area: max(300/200, 200/150) = 1.5, so the cell is 200x133.3.
                    float multiple = Mathf.Max(texture.width / (AreaSize.x * 0.5f), texture.height / (AreaSize.y * 0.5f));
                    Vector2 CelSize = new Vector2(texture.width / multiple, texture.height / multiple);
                    this.CellSize = CelSize;
                    image.GetComponent<RectTransform>().sizeDelta = CelSize;
                    // Cell 0 sits above the centre line and cell 1 below it, so the two meet at
                    // the middle of Area.
                    if (i == 0)
                    {
                        image.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, CelSize.y * 0.5f);
                    }
                    else
                    {
                        image.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -CelSize.y * 0.5f);
                        // A negative UV height draws the second copy upside down, mirroring it
                        // about the seam.
                        image.GetComponent<RawImage>().uvRect = new Rect(0, 0, 1, -1);
                    }
                }
                // Width stays the original width and is locked, while height doubles; only the
                // vertical slider is offered for cropping.
                WidthField.text = OriginalTexture.width.ToString();
                WidthField.readOnly = true;
                HeightField.text = (OriginalTexture.height * 2).ToString();

                VerticalSlider.value = 1;
                VerticalSlider.gameObject.SetActive(true);
                break;
            case AlignmentType.Vertical:        //垂直
                for (int i = 0; i < 2; i++)     //只会创建两份
                {
                    GameObject image = new GameObject(i.ToString());
                    Texture texture = ProductImage.sprite.texture;
                    image.AddComponent<RawImage>().texture = texture;
                    image.transform.SetParent(Area, false);
                    float multiple = Mathf.Max(texture.width / (AreaSize.x * 0.5f), texture.height / (AreaSize.y * 0.5f));
                    Vector2 CelSize = new Vector2(texture.width / multiple, texture.height / multiple);
                    this.CellSize = CelSize;
                    image.GetComponent<RectTransform>().sizeDelta = CelSize;
                    if (i == 0)
                    {
                        // Cell 0 sits left of centre and cell 1 right of it, and the negative UV
                        // width in the else branch mirrors cell 1 left to right.
                        image.GetComponent<RectTransform>().anchoredPosition = new Vector2(-CelSize.x * 0.5f, 0);
                    }
                    else
                    {
                        image.GetComponent<RectTransform>().anchoredPosition = new Vector2(CelSize.x * 0.5f, 0);
                        image.GetComponent<RawImage>().uvRect = new Rect(0, 0, -1, 1);
                    }
                }
                // Width doubles and height is locked at the original height, so only the
                // horizontal slider is offered.
                WidthField.text = (OriginalTexture.width * 2).ToString();
                HeightField.text = OriginalTexture.height.ToString();
                HeightField.readOnly = true;

                HorizontalSlider.value = 1;
                HorizontalSlider.gameObject.SetActive(true);
                break;
            case AlignmentType.All:             //全部
                for (int i = 0; i < 4; i++)     //创建四份
                {
                    GameObject image = new GameObject(i.ToString());
                    Texture texture = ProductImage.sprite.texture;
                    image.AddComponent<RawImage>().texture = texture;
                    image.transform.SetParent(Area, false);
                    float multiple = Mathf.Max(texture.width / (AreaSize.x * 0.5f), texture.height / (AreaSize.y * 0.5f));
                    Vector2 CelSize = new Vector2(texture.width / multiple, texture.height / multiple);
                    this.CellSize = CelSize;
                    image.GetComponent<RectTransform>().sizeDelta = CelSize;
                    // Quadrants go clockwise from top left: cell 0 is unflipped, cell 1 is flipped
                    // across, cell 2 is flipped both ways and cell 3 is flipped top to bottom.
                    switch (i)
                    {
                        case 0:
                            image.GetComponent<RectTransform>().anchoredPosition = new Vector2(-CelSize.x * 0.5f, CelSize.y * 0.5f);
                            break;
                        case 1:
                            image.GetComponent<RectTransform>().anchoredPosition = new Vector2(CelSize.x * 0.5f, CelSize.y * 0.5f);
                            image.GetComponent<RawImage>().uvRect = new Rect(0, 0, -1, 1);
                            break;
                        case 2:
                            image.GetComponent<RectTransform>().anchoredPosition = new Vector2(CelSize.x * 0.5f, -CelSize.y * 0.5f);
                            image.GetComponent<RawImage>().uvRect = new Rect(0, 0, -1, -1);
                            break;
                        case 3:
                            image.GetComponent<RectTransform>().anchoredPosition = new Vector2(-CelSize.x * 0.5f, -CelSize.y * 0.5f);
                            image.GetComponent<RawImage>().uvRect = new Rect(0, 0, 1, -1);
                            break;
                    }
                }
                // Both sizes double and both sliders are shown, so either side can be cropped.
                WidthField.text = (OriginalTexture.width * 2).ToString();
                HeightField.text = (OriginalTexture.height * 2).ToString();

                HorizontalSlider.value = VerticalSlider.value = 1;
                VerticalSlider.value = 1;
                HorizontalSlider.gameObject.SetActive(true);
                VerticalSlider.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// 旋转
    /// </summary>
    public void RotateTexture(GameObject Btn)
    {
        // Rotation needs a loaded image; without one the buttons do nothing.
        if (OriginalTexture == null)
        {
            return;
        }
        // The button's GameObject name picks the direction: 1 for clockwise, -1 for
        // counterclockwise. Other names start nothing.
        switch (Btn.name)
        {
            case "RightRotation":        //右
                StartCoroutine(RotationTexture(OriginalTexture, 1));
                break;
            case "LeftRotation":         //左
                StartCoroutine(RotationTexture(OriginalTexture, -1));
                break;
        }
    }
    /// <summary>
    /// 旋转贴图
    /// </summary>
    private IEnumerator RotationTexture(Texture2D Texture, int Direction)
    {
        // The short wait lets the waiting box draw before the pixel work begins.
        UguiWaitingBox.Show("处理中...");
        yield return new WaitForSeconds(0.2f);
        int width = Texture.width;
        int height = Texture.height;
        // Width and height are swapped because a quarter turn turns a W by H image into an H by W
        // image; the name is kept so later outputs keep it.
        Texture2D NewTexture2d = new Texture2D(height, width, Texture.format, false);
        NewTexture2d.name = Texture.name;
        // GetPixels runs on the main thread before the worker starts, because Unity texture calls
        // are not allowed off the main thread; the worker touches only the two arrays.
        Color[] colors = Texture.GetPixels();
        Color[] ncolors = new Color[width * height];
        if (Direction == 1)     //顺时针旋转
        {
            int nwidth = height;
            int nheight = width;
            // GetPixels is row-major from the bottom row, so old pixel (x, y) moves to new (y,
            // W-1-x). In a 3x2 image, old (2,0) at bottom right becomes new (0,0) at bottom left.
            yield return new WaitForThreadedTask(() =>
            {
                for (int i = 0; i < nwidth; i++)
                {
                    for (int j = 0; j < nheight; j++)
                    {
                        ncolors[i + j * nwidth] = colors[i * width + nheight - 1 - j];
                    }
                }
            }, System.Threading.ThreadPriority.Normal);   //启动线程池
            // The pixels are written back and uploaded only after the threaded task has finished,
            // on the main thread.
            NewTexture2d.SetPixels(ncolors);
            NewTexture2d.Apply();
        }
        else                    //逆时针旋转
        {
            int nwidth = height;
            int nheight = width;
            yield return new WaitForThreadedTask(() =>
            {
                for (int i = 0; i < nwidth; i++)
                {
                    for (int j = 0; j < nheight; j++)
                    {
                        // Old pixel (x, y) moves to new (H-1-y, x). In a 3x2 image, old top left
                        // (0,1) becomes new (0,0).
                        ncolors[i + j * nwidth] = colors[(height - 1 - i) * width + j];
                    }
                }
            }, System.Threading.ThreadPriority.Normal);   //启动线程池
            NewTexture2d.SetPixels(ncolors);
            NewTexture2d.Apply();
        }
        // SetTexture replaces OriginalTexture and rebuilds the preview, which resets the sliders
        // to 1.
        SetTexture(NewTexture2d);
        UguiWaitingBox.Close();
    }

    /// <summary>
    /// 保存
    /// </summary>
    public void Save()
    {
        // Save does nothing until both size fields hold numbers.
        float Width, Height;
        if (float.TryParse(WidthField.text, out Width) && float.TryParse(HeightField.text, out Height))
        {
            // The field values in pixels, the layout and both slider fractions go to
            // DIYProcessApplyTexture, which produces the final texture in the callback.
            DIYProcessApplyTexture.ShowAlignment(OriginalTexture, new Vector2(Width,Height), Type, HorizontalSlider.value, VerticalSlider.value, (Tex) =>
            {
                // The result takes the source's name before upload; the DIY panel is then closed
                // and all state cleared.
                Tex.name = OriginalTexture.name;
                DIYProcess.Init.UpLoadImage(Tex);
                //退出
                DIYProcess.Init.DIYProcessToggle.isOn = false;
                Clear();
            });
        }
    }
    /// <summary>
    /// 应用提交
    /// </summary>
    public void Apply()
    {
        float Width, Height;
        if (float.TryParse(WidthField.text, out Width) && float.TryParse(HeightField.text, out Height))
        {
            DIYProcessApplyTexture.ShowAlignment(OriginalTexture, new Vector2(Width, Height), Type, HorizontalSlider.value, VerticalSlider.value, (Tex) =>
            {
                // The output becomes the selected texture under the source's name, instead of
                // being uploaded as Save does.
                TextureController.UserTexture.SelectTextureName = OriginalTexture.name;
                TextureController.UserTexture.SetSelectTexture(Tex,Tex.width,Tex.height);
                // Resources are unloaded before Clear, and Clear unloads them again after dropping
                // its own references.
                Resources.UnloadUnusedAssets();
                //退出
                DIYProcess.Init.DIYProcessToggle.isOn = false;
                Clear();
            });
        }
    }
    /// <summary>
    /// 退出
    /// </summary>
    public void Cancel()
    {
        // Only the DIY toggle is turned off, so the image and layout stay for the next time the
        // panel opens.
        DIYProcess.Init.DIYProcessToggle.isOn = false;
    }
    /// <summary>
    /// 清除
    /// </summary>
    private void Clear()
    {
        // The sprite is nulled before Reset and before any later rebuild, so CreatTypeUI returns
        // early and creates no cells.
        OriginalTexture = null;
        ProductImage.sprite = null;
        GlobalClass.ClearList(Area);
        Reset();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 拖动
    /// </summary>
    public void AreaDrag(BaseEventData data)
    {
        // With no cells there is no UV to read and CellSize may be stale, so the drag is ignored.
        if (Area.childCount == 0)
        {
            return;
        }
        //真实拖动大小
        Vector2 PointerDelta = UICS.PointToScreenPoint(((PointerEventData)data).delta);
        //子物体尺寸历史拖动大小
        Vector2 MoveRatio = new Vector2(PointerDelta.x / CellSize.x, PointerDelta.y / CellSize.y);
        //更新UV值
        VerticalSlider.value = Mathf.Clamp(Area.GetChild(0).GetComponent<RawImage>().uvRect.height + MoveRatio.y, 0.1f, 1);
        // The drag distance as a fraction of a full cell is added to cell 0's current UV size and
        // clamped to 0.1..1. With a 200-pixel-tall cell, a 20-pixel drag adds 0.1. In the
        // Horizontal type, cell 0's UV width is always 1, so the horizontal slider stays at 1.
        HorizontalSlider.value = Mathf.Clamp(Area.GetChild(0).GetComponent<RawImage>().uvRect.width + MoveRatio.x, 0.1f, 1);
        // The children are updated directly after both slider values are written.
        UpdateAreaChild();
    }
    /// <summary>
    /// 更新Area的子物体
    /// </summary>
    private void UpdateAreaChild()
    {
        // With no cells, the fields and sliders keep their last values.
        if (Area.childCount == 0)
        {
            return;
        }
        // Unlocked again here for the same reason as in CreatTypeUI: each case relocks its fixed
        // side.
        WidthField.readOnly = HeightField.readOnly = false;
        switch (Type)
        {
            case AlignmentType.Horizontal:      //水平
                for (int i = 0; i < Area.childCount; i++)
                {
                    RectTransform Child = Area.GetChild(i).GetComponent<RectTransform>();
                    RawImage ChildRawImage = Area.GetChild(i).GetComponent<RawImage>();
                    float VerticalSliderValue = VerticalSlider.value;
                    switch (i)
                    {
                        case 0:
                            // Cell 0 samples v from -s up to 0 and cell 1 samples from 0 down to
                            // -s, so both cells show v = -s at the seam and mirror each other.
                            // Each cell is s of the full height and is placed to touch the centre
                            // line.
                            ChildRawImage.uvRect = new Rect(0f, 0f - VerticalSliderValue, 1f, VerticalSliderValue);
                            Child.sizeDelta = new Vector2(CellSize.x, CellSize.y * VerticalSliderValue);
                            Child.anchoredPosition = new Vector2(0, Child.sizeDelta.y * 0.5f);
                            break;
                        case 1:
                            ChildRawImage.uvRect = new Rect(0f, 0f, 1f, -VerticalSliderValue);
                            Child.sizeDelta = new Vector2(CellSize.x, CellSize.y * VerticalSliderValue);
                            Child.anchoredPosition = new Vector2(0, -Child.sizeDelta.y * 0.5f);
                            break;
                    }
                }

                WidthField.text = OriginalTexture.width.ToString();
                WidthField.readOnly = true;
                // Height is twice the original height times the slider, rounded. For an
                // 800-pixel-tall image at 0.5, that gives 800.
                HeightField.text = (OriginalTexture.height * 2 * VerticalSlider.value).ToString("0");
                break;
            case AlignmentType.Vertical:        //垂直
                for (int i = 0; i < Area.childCount; i++)
                {
                    RectTransform Child = Area.GetChild(i).GetComponent<RectTransform>();
                    RawImage ChildRawImage = Area.GetChild(i).GetComponent<RawImage>();
                    float HorizontalSliderValue = HorizontalSlider.value;
                    switch (i)
                    {
                        case 0:
                            // Cell 0 samples u from 0 to s and cell 1 from s back to 0, so both
                            // cells show u = s at the shared seam.
                            ChildRawImage.uvRect = new Rect(0f, 0f, HorizontalSliderValue, 1);
                            Child.sizeDelta = new Vector2(CellSize.x * HorizontalSliderValue, CellSize.y);
                            Child.anchoredPosition = new Vector2(-Child.sizeDelta.x * 0.5f, 0);
                            break;
                        case 1:
                            ChildRawImage.uvRect = new Rect(HorizontalSliderValue, 0, -HorizontalSliderValue, 1);
                            Child.sizeDelta = new Vector2(CellSize.x * HorizontalSliderValue, CellSize.y);
                            Child.anchoredPosition = new Vector2(Child.sizeDelta.x * 0.5f, 0);
                            break;
                    }
                }

                // Width is twice the original width times the slider, rounded; height stays fixed
                // and locked.
                WidthField.text = (OriginalTexture.width * 2 * HorizontalSlider.value).ToString("0");
                HeightField.text = OriginalTexture.height.ToString();
                HeightField.readOnly = true;
                break;
            case AlignmentType.All:             //全部
                for (int i = 0; i < Area.childCount; i++)
                {
                    RectTransform Child = Area.GetChild(i).GetComponent<RectTransform>();
                    RawImage ChildRawImage = Area.GetChild(i).GetComponent<RawImage>();
                    float HorizontalSliderValue = HorizontalSlider.value;
                    float VerticalSliderValue = VerticalSlider.value;
                    switch (i)
                    {
                        case 0:
                            // Each quadrant is scaled by both sliders and keeps the same flips as
                            // in CreatTypeUI, so all four cells meet at the centre of Area.
                            ChildRawImage.uvRect = new Rect(0f, 0f - VerticalSliderValue, HorizontalSliderValue, VerticalSliderValue);
                            Child.sizeDelta = new Vector2(CellSize.x * HorizontalSliderValue, CellSize.y * VerticalSliderValue);
                            Child.anchoredPosition = new Vector2(-Child.sizeDelta.x * 0.5f, Child.sizeDelta.y * 0.5f);
                            break;
                        case 1:
                            ChildRawImage.uvRect = new Rect(HorizontalSliderValue, 0f - VerticalSliderValue, -HorizontalSliderValue, VerticalSliderValue);
                            Child.sizeDelta = new Vector2(CellSize.x * HorizontalSliderValue, CellSize.y * VerticalSliderValue);
                            Child.anchoredPosition = new Vector2(Child.sizeDelta.x * 0.5f, Child.sizeDelta.y * 0.5f);
                            break;
                        case 2:
                            ChildRawImage.uvRect = new Rect(HorizontalSliderValue, 0f, -HorizontalSliderValue, -VerticalSliderValue);
                            Child.sizeDelta = new Vector2(CellSize.x * HorizontalSliderValue, CellSize.y * VerticalSliderValue);
                            Child.anchoredPosition = new Vector2(Child.sizeDelta.x * 0.5f, -Child.sizeDelta.y * 0.5f);
                            break;
                        case 3:
                            ChildRawImage.uvRect = new Rect(0, 0, HorizontalSliderValue, -VerticalSliderValue);
                            Child.sizeDelta = new Vector2(CellSize.x * HorizontalSliderValue, CellSize.y * VerticalSliderValue);
                            Child.anchoredPosition = new Vector2(-Child.sizeDelta.x * 0.5f, -Child.sizeDelta.y * 0.5f);
                            break;
                    }
                }

                // Both sizes scale with their sliders, so at 1 and 1 they equal the doubled sizes
                // that CreatTypeUI set.
                WidthField.text = (OriginalTexture.width * 2 * HorizontalSlider.value).ToString("0");
                HeightField.text = (OriginalTexture.height * 2 * VerticalSlider.value).ToString("0");
                break;
        }
    }

    /// <summary>
    /// 输入框改变事件
    /// </summary>
    public void InputFieldEndEdit(InputField field)
    {
        // The field edits turn into slider values only when there is an image to measure against.
        if (OriginalTexture == null)
        {
            return;
        }
        switch (field.name)
        {
            // Fields are matched by GameObject name; the typed size is halved to one cell and
            // divided by the original size. For an original width of 1000, typing 1200 gives
            // 600/1000 = 0.6.
            case "WidthInputField":
                float Width;
                if (!float.TryParse(field.text, out Width))
                {
                    break;
                }
                Width *= 0.5f;
                HorizontalSlider.value = Mathf.Clamp(Width / OriginalTexture.width, 0.1f, 1);
                Debug.Log("widthInputfield：" + Width + ":" + Width / OriginalTexture.width);
                break;
            case "HeightInputField":
                float Height;
                if (!float.TryParse(field.text, out Height))
                {
                    break;
                }
                Height *= 0.5f;
                // As with width, the value is clamped to 0.1..1, so sizes beyond twice the
                // original fall back to full size.
                VerticalSlider.value = Mathf.Clamp(Height / OriginalTexture.height, 0.1f, 1);
                break;
        }
    }

    /// <summary>
    /// 滑动条监听
    /// </summary>
    public void Slider_ValueChange(Slider slider)
    {
        // Every slider change, including those made in code by drags and field edits, re-lays out
        // the cells and rewrites the size fields.
        UpdateAreaChild();
    }
}
