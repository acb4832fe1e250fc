/*
 * Loads a combination model from an asset bundle into a preview camera and lists each of its
 * "Unlit/Texture" materials as a toggle button in ButtonList. It lets the user swap, load or
 * shuffle the textures in those slots, then renders the preview to JPG files. CreatCombinationMode
 * clears the previous model, then starts LoadCombinationMode. That coroutine branches on Type,
 * builds one model for huapian or a Zhuanjiao and Bodaxian pair for zjbdx, and names each button
 * after its material index. ChangeTexture, RandomTexture and ILoadProduct parse those button names
 * back into material indices. SaveHuaPian_Click reads the camera render textures back through
 * GetRTPixels or GetRTPixelsBDX and writes them to disk.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections;
using System.Collections.Generic;
public class CombinationClass : MonoBehaviour {
    /// <summary>
    /// The model built in huapian mode. ChangeTexture, RandomTexture, ILoadProduct and the huapian
    /// save all read or write its materials.
    /// </summary>
    public GameObject CombinationHuapianMode;                 //素材单一选中贴图 
    [System.NonSerialized]
    public GameObject CombinationZhuanjiaoMode;                //素材转角波导线选中贴图
    [System.NonSerialized]
    public GameObject CombinationBodaxianMode;                 //素材转角波导线选中贴图
    [System.NonSerialized]
    public bool IsChangeTexture;                              //是否更改过贴图
    [System.NonSerialized]
    public GameObject SelectTexture;                           //当前选中图标按钮  
    public Canvas CanvasObject;
    public RectTransform ComBinationObject;                    //组合铺贴素材相机
    public RectTransform ZhuanjiaoObject;                      //转角素材相机
    public RectTransform BodaxianObject;                       //波导线素材相机
    public RectTransform SizeAndType;                          //输入宽度和高度
    public RectTransform ZjBaxPanelObject;                     //转角波导线UI
    public RectTransform ButtonList;                           //要选择材质按钮
    public CombinationType Type;                               //当前模型类型
    /// <summary>
    /// Reset to false on each huapian load and set to true by ChangeTexture or ILoadProduct. The
    /// huapian save writes a JPG into the ZDYHP folder only while this is true.
    /// </summary>
    public bool IsChangedTexture;                              //单一组合中材质是否发生变化

    /// <summary>
    /// The bundle name of the loaded model, so CreatCombinationMode can skip a repeat request.
    /// ClearCombination empties it.
    /// </summary>
    private string ModeName = string.Empty;                     //当前样板名称
    /// <summary>
    /// Assigned in Awake, so it refers to whichever instance woke last.
    /// </summary>
    public static CombinationClass CmbObject;

   
    /// <summary>
    /// These three are looked up under SizeAndType in Start and read only by getHuapianTexture, so
    /// Start must have run before a huapian save.
    /// </summary>
    private InputField WidthInputField;
    private InputField HeightInputField;
    private RectTransform TypeList;

    void Awake()
    {
        CmbObject = this;
    }

    // Use this for initialization
    void Start()
    {
        //把预览材质和相机拍摄到的图片结合起来
        ZhuanjiaoObject.GetComponent<RawImage>().texture = PublicModeClass.UserMode.ZhuanjiaoCamera.GetComponent<Camera>().targetTexture;
        // The Zhuanjiao and Bodaxian previews are bound here once. ComBinationObject is bound in
        // LoadCombinationMode instead, because the CombinationCamera texture can be replaced there
        // to match each model's size.
        BodaxianObject.GetComponent<RawImage>().texture = PublicModeClass.UserMode.BodaxianCamera.GetComponent<Camera>().targetTexture;
        ZjBaxPanelObject.gameObject.SetActive(false);
        ComBinationObject.gameObject.SetActive(false);

        WidthInputField = SizeAndType.Find("Width/WidthInputField").GetComponent<InputField>();
        HeightInputField = SizeAndType.Find("Height/HeightInputField").GetComponent<InputField>();
        TypeList = SizeAndType.Find("List").GetComponent<RectTransform>();
    }

    void OnDestroy()
    {
        // Detaches the camera textures from the RawImages when this object goes away.
        ZhuanjiaoObject.GetComponent<RawImage>().texture = null;
        BodaxianObject.GetComponent<RawImage>().texture = null;
        ComBinationObject.GetComponent<RawImage>().texture = null;
    }


    /// <summary>
    /// Asking again for the current name does nothing. A new name first clears buttons and models
    /// and then loads.
    /// </summary>
    public void CreatCombinationMode(string name)
    {
        if (name != ModeName)
        {
            // ClearCombination empties ModeName on every instance, so the name must be stored
            // after this call, not before it.
            ClearCombination();
            ModeName = name;
            StartCoroutine(LoadCombinationMode(name));
        }
    }

    IEnumerator LoadCombinationMode(string name)
    {
        WWW LoadAsset = null;
        switch (Type)
        {
            case CombinationType.huapian:            //单一组合
                SizeAndType.gameObject.SetActive(true);
                ZjBaxPanelObject.gameObject.SetActive(false);
                IsChangedTexture = false;
                LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetAssetBunlde_Path() + "/" + name));

                yield return LoadAsset;

                // A load error leaves the old UI hidden and only shows a message box.
                if (string.IsNullOrEmpty(LoadAsset.error))
                {
                    //初始化预览模型
                    GameObject go = Instantiate(LoadAsset.assetBundle.LoadAsset(name)) as GameObject;
                    // Unload(false) drops the bundle's file data but keeps the instance just made
                    // and the assets it uses.
                    LoadAsset.assetBundle.Unload(false);
                    go.name = name;
                    // The model's CombinationMode component gives the pixel size of the preview
                    // render texture, and that size sets the resolution of the later capture.
                    int width = go.GetComponent<CombinationMode>().Width;
                    int height = go.GetComponent<CombinationMode>().Height;
                    // The camera's texture is kept when its size already matches. Otherwise a new
                    // ARGB32 texture with a 24-bit depth buffer is made. For example, an existing
                    // 512x512 texture and a 1024x512 model lead to a new 1024x512 texture.
                    if (PublicModeClass.UserMode.CombinationCamera.GetComponent<Camera>().targetTexture != null)
                    {
                        int owidth = PublicModeClass.UserMode.CombinationCamera.GetComponent<Camera>().targetTexture.width;
                        int oheight = PublicModeClass.UserMode.CombinationCamera.GetComponent<Camera>().targetTexture.height;
                        if (owidth != width || oheight != height)
                        {
                            PublicModeClass.UserMode.CombinationCamera.GetComponent<Camera>().targetTexture = new RenderTexture(width, height, 24, RenderTextureFormat.ARGB32);
                            PublicModeClass.UserMode.CombinationCamera.GetComponent<Camera>().targetTexture.anisoLevel = 16;
                            PublicModeClass.UserMode.CombinationCamera.GetComponent<Camera>().targetTexture.filterMode = FilterMode.Trilinear;
                        }
                    }
                    else
                    {
                        PublicModeClass.UserMode.CombinationCamera.GetComponent<Camera>().targetTexture = new RenderTexture(width, height, 24, RenderTextureFormat.ARGB32);
                        PublicModeClass.UserMode.CombinationCamera.GetComponent<Camera>().targetTexture.anisoLevel = 16;
                        PublicModeClass.UserMode.CombinationCamera.GetComponent<Camera>().targetTexture.filterMode = FilterMode.Trilinear;
                    }
                    // Bound after the size check, so the RawImage always shows the texture the
                    // camera is now using.
                    ComBinationObject.GetComponent<RawImage>().texture = PublicModeClass.UserMode.CombinationCamera.GetComponent<Camera>().targetTexture;
                    CombinationHuapianMode = go;
                    // Passing false keeps the prefab's local values. The model then sits 5 units
                    // along the camera's local z axis at unit scale.
                    go.transform.SetParent(PublicModeClass.UserMode.CombinationCamera, false);
                    go.transform.localPosition = new Vector3(0f, 0f, 5f);
                    go.transform.localScale = new Vector3(1f, 1f, 1f);

                    // Only materials using the "Unlit/Texture" shader get a button, named by
                    // material index and labelled index+1. If materials 0 and 2 qualify, the
                    // buttons are named "0" and "2" and labelled "1" and "3".
                    for (int i = 0; i < go.GetComponent<MeshRenderer>().materials.Length; i++)
                    {
                        if (go.GetComponent<MeshRenderer>().materials[i].shader.name == "Unlit/Texture")
                        {
                            GameObject btn = Instantiate(Resources.Load("Prefabs/CombinationUIBtnBase")) as GameObject;
                            btn.name = i.ToString();
                            btn.transform.SetParent(ButtonList, false);
                            btn.transform.localScale = new Vector3(1f, 1f, 1f);
                            btn.transform.Find("Number").GetComponent<Text>().text = (i + 1).ToString();
                            RawImage ProductImage = btn.transform.Find("ProductImage").GetComponent<RawImage>();
                            ProductImage.texture = go.GetComponent<MeshRenderer>().materials[i].mainTexture;
                            // Fits the thumbnail into an 80x80 box while keeping its aspect ratio.
                            // A 400x200 texture gives Scale 5 and 80x40; a 40x20 texture gives
                            // Scale 0.5 and is also enlarged to 80x40.
                            float Scale = Mathf.Max(ProductImage.texture.width / 80f, ProductImage.texture.height / 80f);
                            ProductImage.GetComponent<RectTransform>().sizeDelta = new Vector2(ProductImage.texture.width / Scale, ProductImage.texture.height / Scale);
                            // The shared ToggleGroup keeps one button on at a time, and each
                            // change is routed to Texture_Click.
                            btn.GetComponent<Toggle>().group = ButtonList.GetComponent<ToggleGroup>();
                            btn.GetComponent<ToggleValueChange>().ValueChange += Texture_Click;
                            // Only the index-0 material starts selected. If material 0 does not
                            // use the listed shader, no button is turned on here and SelectTexture
                            // is not set.
                            if (i == 0)
                            {
                                btn.GetComponent<Toggle>().isOn = true;
                                SelectTexture = btn;
                            }
                            else
                            {
                                btn.GetComponent<Toggle>().isOn = false;
                            }
                        }
                    }
                    ComBinationObject.gameObject.SetActive(true);
                }
                else
                {
                    UguiMessageBox.Show("提示", "缺少文件，加载失败");
                }
                break;
            case CombinationType.zjbdx:              //转角波导线

                SizeAndType.gameObject.SetActive(false);
                ComBinationObject.gameObject.SetActive(false);
                LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetAssetBunlde_Path() + "/" + name));

                yield return LoadAsset;

                if (string.IsNullOrEmpty(LoadAsset.error))
                {
                    // The bundle name minus "zjbdx" is the shared suffix. For example, "zjbdx3"
                    // loads assets "Zhuanjiao3" and "Bodaxian3" and names the objects "zj3" and
                    // "bdx3".
                    string Id = name.Replace("zjbdx", string.Empty);
                    //转角
                    GameObject zj = Instantiate(LoadAsset.assetBundle.LoadAsset("Zhuanjiao" + Id)) as GameObject;
                    zj.name = "zj" + Id;                //名称不能包含 ()
                    CombinationZhuanjiaoMode = zj;
                    // This SetParent keeps the world transform, so only the local position is
                    // reset afterward; scale is not set here.
                    zj.transform.SetParent(PublicModeClass.UserMode.ZhuanjiaoCamera);
                    zj.transform.localPosition = new Vector3(0f, 0f, 5f);             //重置为0位置
                    // Buttons come from the Zhuanjiao model alone. Their indices are later applied
                    // to the Bodaxian materials too, so both models must share the same material
                    // slot order.
                    for (int i = 0; i < zj.GetComponent<MeshRenderer>().materials.Length; i++)
                    {
                        if (zj.GetComponent<MeshRenderer>().materials[i].shader.name == "Unlit/Texture")
                        {
                            // Assigns the shader that Shader.Find returns for that name back to
                            // the material.
                            zj.GetComponent<MeshRenderer>().materials[i].shader = Shader.Find("Unlit/Texture");             //材质是否要更新
                            GameObject btn = Instantiate(Resources.Load("Prefabs/CombinationUIBtnBase")) as GameObject;
                            btn.name = i.ToString();
                            btn.transform.SetParent(ButtonList, false);
                            btn.transform.localScale = new Vector3(1f, 1f, 1f);
                            RawImage ProductImage = btn.transform.Find("ProductImage").GetComponent<RawImage>();
                            ProductImage.texture = zj.GetComponent<MeshRenderer>().materials[i].mainTexture;
                            float Scale = Mathf.Max(ProductImage.texture.width / 80f, ProductImage.texture.height / 80f);
                            ProductImage.GetComponent<RectTransform>().sizeDelta = new Vector2(ProductImage.texture.width / Scale, ProductImage.texture.height / Scale);
                            btn.GetComponent<Toggle>().group = ButtonList.GetComponent<ToggleGroup>();
                            btn.GetComponent<ToggleValueChange>().ValueChange += Texture_Click;
                            if (i == 0)
                            {
                                btn.GetComponent<Toggle>().isOn = true;
                                SelectTexture = btn;
                            }
                            else
                            {
                                btn.GetComponent<Toggle>().isOn = false;
                            }
                        }
                    }

                    //波导线
                    GameObject bdx = Instantiate(LoadAsset.assetBundle.LoadAsset("Bodaxian" + Id)) as GameObject;
                    bdx.name = "bdx" + Id;
                    for (int i = 0; i < bdx.GetComponent<MeshRenderer>().materials.Length; i++)
                    {
                        // Every Bodaxian material gets its shader looked up again by its own name,
                        // whatever the shader is.
                        bdx.GetComponent<MeshRenderer>().materials[i].shader = Shader.Find(bdx.GetComponent<MeshRenderer>().materials[i].shader.name);
                    }
                    CombinationBodaxianMode = bdx;
                    bdx.transform.SetParent(PublicModeClass.UserMode.BodaxianCamera);
                    bdx.transform.localPosition = new Vector3(0f, 0f, 5f);

                    // The bundle is unloaded only after both assets have been taken from it,
                    // because the Bodaxian asset is loaded from the same bundle after the
                    // Zhuanjiao one.
                    LoadAsset.assetBundle.Unload(false);
                    ZjBaxPanelObject.gameObject.SetActive(true);

                }
                else
                {
                    UguiMessageBox.Show("提示", "缺少文件，加载失败");
                }


                break;
        }
        // Runs after either branch, whether the load succeeded or not.
        LoadAsset = null;
        Resources.UnloadUnusedAssets();
    }


    /// <summary>
    /// Places TextureController.UserTexture.SelectTexture into the selected slot, using the button
    /// name as the material index, and resizes the thumbnail to fit the 80x80 box. Nothing happens
    /// when no button is selected.
    /// </summary>
    public void ChangeTexture()
    {
        if (SelectTexture != null)
        {
            RawImage ProductImage = SelectTexture.GetComponent<RectTransform>().Find("ProductImage").GetComponent<RawImage>();
            ProductImage.texture = TextureController.UserTexture.SelectTexture;               //先更新按钮图片
            float Scale = Mathf.Max(ProductImage.texture.width / 80f, ProductImage.texture.height / 80f);
            ProductImage.GetComponent<RectTransform>().sizeDelta = new Vector2(ProductImage.texture.width / Scale, ProductImage.texture.height / Scale);
            switch (Type)
            {
                case CombinationType.huapian:
                    IsChangedTexture = true;                                                        //设置贴图改变(主要是为了刷新组合列表)
                    // Only huapian marks the change. A zjbdx save writes its files without
                    // checking any flag.
                    CombinationHuapianMode.GetComponent<MeshRenderer>().materials[int.Parse(SelectTexture.name)].mainTexture = TextureController.UserTexture.SelectTexture;
                    break;
                case CombinationType.zjbdx:
                    CombinationZhuanjiaoMode.GetComponent<MeshRenderer>().materials[int.Parse(SelectTexture.name)].mainTexture = TextureController.UserTexture.SelectTexture;
                    // Both zjbdx models receive the same texture at the same index.
                    CombinationBodaxianMode.GetComponent<MeshRenderer>().materials[int.Parse(SelectTexture.name)].mainTexture = TextureController.UserTexture.SelectTexture;
                    break;

            }
        }
    }

    /// <summary>
    /// Only turn-on events update the selection. The turn-off event of the old toggle in the group
    /// is ignored, so it cannot override the new choice.
    /// </summary>
    public void Texture_Click(Toggle Tog)
    {
        if (Tog.isOn)
        {
            SelectTexture = Tog.gameObject;
        }
    }

    //保存铺贴
    public void SaveHuaPian_Click()
    {
        // Both save coroutines are started from here according to Type.
        float screenzoom = Screen.height / 768f;
        switch (Type)
        {
            case CombinationType.huapian:
                StartCoroutine(getHuapianTexture(screenzoom));
                break;
            case CombinationType.zjbdx:
                StartCoroutine(getZjBdxTexture(screenzoom));
                break;
        }

    }

    //保存单一组合铺贴结果
    IEnumerator getHuapianTexture(float screenzoom)
    {
        // Checks run in order: width present, height present, then each from 1 to 4000. Each
        // failure shows its own message and stops the save.
        if (WidthInputField.text != string.Empty)
        {
            if (HeightInputField.text != string.Empty)
            {
                //先检验参数需要符合规范
                // A value that isn't a whole number reads as 0 and gets the range message.
                int width, height;
                int.TryParse(WidthInputField.text, out width);
                int.TryParse(HeightInputField.text, out height);
                if (width > 0 && width <= 4000)
                {
                    if (height > 0 && height <= 4000)
                    {
                        // The category is the name of the first active toggle under TypeList, or
                        // "public" if none is on.
                        string type = "public";
                        for (int i = 0; i < TypeList.childCount; i++)
                        {
                            if (TypeList.GetChild(i).GetComponent<Toggle>().isOn)            //更新种类
                            {
                                type = TypeList.GetChild(i).name;
                                break;
                            }
                        }
                        // Waits one frame before reading the camera's render texture.
                        yield return null;
                        // The capture is taken at the render texture's size and then resized by
                        // ImageTool to the width and height the user entered.
                        Texture2D result = GetRTPixels(PublicModeClass.UserMode.CombinationCamera.GetComponent<Camera>().targetTexture);
                        result = ImageTool.ZoomTextureByTexture(result, width, height, false, false);
                        byte[] byt = result.EncodeToJPG();
                        if (!Directory.Exists(GlobalClass.GetZDYHP_Path()))
                        {
                            Directory.CreateDirectory(GlobalClass.GetZDYHP_Path());
                        }
                        DirectoryInfo dir = new DirectoryInfo(GlobalClass.GetZDYHP_Path());
                        FileInfo[] files = dir.GetFiles();
                        // A save goes ahead only while the ZDYHP folder holds fewer than 20 files.
                        if (files.Length < 20)
                        {
                            // Joins with "$" the texture names of the listed-shader materials that
                            // IsNotDefaultTextrue accepts. Textures "P01", "Default_a" and "P02"
                            // give "P01$P02".
                            string ProductNames = string.Empty;
                            for (int i = 0; i < CombinationHuapianMode.GetComponent<MeshRenderer>().materials.Length; i++)
                            {
                                if (CombinationHuapianMode.GetComponent<MeshRenderer>().materials[i].shader.name == "Unlit/Texture")
                                {
                                    if (IsNotDefaultTextrue(CombinationHuapianMode.GetComponent<MeshRenderer>().materials[i].mainTexture.name))
                                    {
                                        if (ProductNames == string.Empty)
                                        {
                                            ProductNames += CombinationHuapianMode.GetComponent<MeshRenderer>().materials[i].mainTexture.name;
                                        }
                                        else
                                        {
                                            ProductNames = ProductNames + "$" + CombinationHuapianMode.GetComponent<MeshRenderer>().materials[i].mainTexture.name;
                                        }
                                    }
                                }
                            }
                            string HpName = "组合铺贴@" + CombinationHuapianMode.name + "@" + ProductNames + "@" + type;
                            if (IsChangedTexture)
                            {
                                File.WriteAllBytes(GlobalClass.GetZDYHP_Path() + "/" + CombinationHuapianMode.name + "@" + ProductNames + "@" + type + ".jpg", byt);
                                // The product list is refreshed only when it is currently showing
                                // the ZDYHP series.
                                if (LoadProduct.LoadProductObject.XilieName == "ZDYHP")
                                {
                                    LoadProduct.LoadProductObject.RefreshZDYHP();
                                }
                            }
                            // The UI is closed and the capture is handed to TextureController as
                            // the selected texture even when no file was written.
                            UIController.UIObject.Combination_Canel();
                            TextureController.UserTexture.PavingType = PavingMethod.Convention;
                            LoadProduct.LoadProductObject.ProductType = type;
                            TextureController.UserTexture.SelectTextureName = HpName;          //为保存或分享使用
                            TextureController.UserTexture.SetSelectTexture(result, result.width, result.height);     //保存或分享组合图片(分享不需要)
                        }
                        else
                        {
                            UguiMessageBox.Show("提醒", "您只能保存20张组合图片，请您删除一部分组合图片，并重新保存", UguiMessageButtonStyle.Ok);
                        }
                        Resources.UnloadUnusedAssets();
                    }
                    else
                    {
                        UguiMessageBox.Show("提示", "高度范围（0-4000）");
                    }
                }
                else
                {
                    UguiMessageBox.Show("提示", "宽度范围（0-4000）");
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "请输入高度");
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "请输入宽度");
        }
    }

    /// <summary>
    /// Case-sensitive: any name containing "Default", or an empty name, counts as default and is
    /// left out of saved file names.
    /// </summary>
    bool IsNotDefaultTextrue(string name)
    {
        bool isnotDefault = true;
        if (name.Contains("Default") || name == string.Empty)
        {
            isnotDefault = false;
        }
        return isnotDefault;
    }



    //保存转角波导结果
    IEnumerator getZjBdxTexture(float screenzoom)
    {
        // Waits one frame before reading both preview render textures.
        yield return null;
        // The Zhuanjiao capture is resized to 200x200. The Bodaxian strip is resized to 800x200,
        // matching the 4:1 shape that GetRTPixelsBDX cuts. Both are encoded at JPG quality 100.
        Texture2D zj = GetRTPixels(PublicModeClass.UserMode.ZhuanjiaoCamera.GetComponent<Camera>().targetTexture);
        byte[] zjByte = ImageTool.ZoomTextureByTexture(zj, 200, 200, false, false).EncodeToJPG(100);
        Texture2D bdx = GetRTPixelsBDX(PublicModeClass.UserMode.BodaxianCamera.GetComponent<Camera>().targetTexture);
        byte[] bdxByte = ImageTool.ZoomTextureByTexture(bdx, 800, 200, false, false).EncodeToJPG(100);
        if (!Directory.Exists(GlobalClass.GetZJBDX_Path()))
        {
            Directory.CreateDirectory(GlobalClass.GetZJBDX_Path());
        }
        DirectoryInfo dir = new DirectoryInfo(GlobalClass.GetZJBDX_Path());
        FileInfo[] files = dir.GetFiles();
        // Each accepted save adds two files, and the check only lets a save go ahead while fewer
        // than 19 files exist.
        if (files.Length < 19)
        {
            string ProductNames = string.Empty;
            for (int i = 0; i < CombinationZhuanjiaoMode.GetComponent<MeshRenderer>().materials.Length; i++)
            {
                if (CombinationZhuanjiaoMode.GetComponent<MeshRenderer>().materials[i].shader.name == "Unlit/Texture")
                {
                    if (IsNotDefaultTextrue(CombinationZhuanjiaoMode.GetComponent<MeshRenderer>().materials[i].mainTexture.name))
                    {
                        if (ProductNames == string.Empty)
                        {
                            ProductNames += CombinationZhuanjiaoMode.GetComponent<MeshRenderer>().materials[i].mainTexture.name;
                        }
                        else
                        {
                            ProductNames = ProductNames + "$" + CombinationZhuanjiaoMode.GetComponent<MeshRenderer>().materials[i].mainTexture.name;
                        }
                    }
                }
            }
            // Both file names use the product names from the Zhuanjiao model, for example
            // "zj3@P01$P02.jpg" and "bdx3@P01$P02.jpg".
            string ZJName = CombinationZhuanjiaoMode.name + "@" + ProductNames;
            string BDXName = CombinationBodaxianMode.name + "@" + ProductNames;
            File.WriteAllBytes(GlobalClass.GetZJBDX_Path() + "/" + ZJName + ".jpg", zjByte);
            File.WriteAllBytes(GlobalClass.GetZJBDX_Path() + "/" + BDXName + ".jpg", bdxByte);
            UIController.UIObject.Combination_Canel();
            if (LoadProduct.LoadProductObject.XilieName == "ZJBDX")
            {
                LoadProduct.LoadProductObject.RefreshZJBDX();
            }
        }
        else
        {
            UguiMessageBox.Show("提醒", "您只能保存20张转角波导线组合图片，请您删除一部分图片，并重新保存", UguiMessageButtonStyle.Ok);
        }
        Resources.UnloadUnusedAssets();
    }


    /// <summary>
    /// Reads a full-width strip whose height is a quarter of the width, centred vertically. A
    /// 1024x1024 texture gives h = 256 and starts at y = (1024 - 256) / 2 = 384.
    /// </summary>
    Texture2D GetRTPixelsBDX(RenderTexture rt)
    {
        //激活临时过渡渲染纹理读取信息
        RenderTexture.active = rt;
        int zoom = rt.width;
        int h = Mathf.FloorToInt(rt.width / 4f);
        Texture2D t2d = new Texture2D(zoom, h, TextureFormat.RGB24, false);
        t2d.ReadPixels(new Rect(0, (rt.height - h) / 2f, zoom, h), 0, 0);
        RenderTexture.active = null;
        t2d.anisoLevel = 16;
        t2d.mipMapBias = -1.5f;
        t2d.filterMode = FilterMode.Trilinear;
        t2d.Apply();
        return t2d;
    }

    /// <summary>
    /// ReadPixels copies from RenderTexture.active, so it is set before the read and cleared after.
    /// RGB24 drops the alpha channel.
    /// </summary>
    Texture2D GetRTPixels(RenderTexture rt)
    {
        //激活临时过渡渲染纹理读取信息
        RenderTexture.active = rt;
        Texture2D t2d = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
        t2d.ReadPixels(new Rect(0, 0, t2d.width, t2d.height), 0, 0);
        RenderTexture.active = null;
        t2d.anisoLevel = 16;
        t2d.filterMode = FilterMode.Trilinear;

        t2d.Apply();

        return t2d;
    }

    /// <summary>
    /// 清空组合选择材质的按钮列表
    /// </summary>
    void ClearList(RectTransform List)
    {
        // Destroy only takes effect at the end of the frame. DetachChildren empties the list at
        // once, so childCount and GetChild no longer see the old buttons while the new ones are
        // added.
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        List.DetachChildren();      //防止重力影响无法立即删除
        Resources.UnloadUnusedAssets();
    }

    //清空所有组合信息
    public void ClearCombination()
    {
        ClearList(ButtonList);
        ComBinationObject.gameObject.SetActive(false);
        ZjBaxPanelObject.gameObject.SetActive(false);
        // Every kind shares the preview cameras and the list, so each forgets its name and can load again.
        foreach (CombinationClass kind in FindObjectsOfType<CombinationClass>()) kind.ModeName = string.Empty;

        // Only child 0 of each camera is destroyed, which matches the single model the load
        // coroutine parents under each one.
        if (PublicModeClass.UserMode.CombinationCamera.childCount > 0)
        {
            Destroy(PublicModeClass.UserMode.CombinationCamera.GetChild(0).gameObject);
        }

        if (PublicModeClass.UserMode.ZhuanjiaoCamera.childCount > 0)
        {
            Destroy(PublicModeClass.UserMode.ZhuanjiaoCamera.GetChild(0).gameObject);
        }
        if (PublicModeClass.UserMode.BodaxianCamera.childCount > 0)
        {
            Destroy(PublicModeClass.UserMode.BodaxianCamera.GetChild(0).gameObject);
        }
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Shuffles textures among the listed-shader slots and updates the matching thumbnails. With
    /// fewer than two slots it does nothing, and with exactly two it swaps them.
    /// </summary>
    public void RandomTexture()
    {
        List<int> indexs;
        #region adjustment

        List<Texture2D> textures;
        List<Texture2D> newTextures = new List<Texture2D>();

        switch (Type)
        {
            case CombinationType.huapian:
                if (CombinationHuapianMode != null)
                {
                    textures = GetTextures(CombinationHuapianMode, out indexs);
                    if (indexs.Count < 2)
                        return;
                    if (indexs.Count == 2)
                    {
                        newTextures.Add(textures[1]);
                        newTextures.Add(textures[0]);
                    }
                    else if (indexs.Count > 2)
                    {
                        // Draws without replacement, giving a random order that may equal the
                        // current one. For example, [A,B,C] with draws 1, 0, 0 becomes [B,A,C].
                        for (int i = 0; i < indexs.Count; i++)
                        {
                            int index = UnityEngine.Random.Range(0, textures.Count);
                            newTextures.Add(textures[index]);
                            textures.RemoveAt(index);
                        }
                    }

                    for (int i = 0; i < indexs.Count; i++)
                    {
                        CombinationHuapianMode.GetComponent<MeshRenderer>().materials[indexs[i]].mainTexture = newTextures[i];

                        // Buttons are found by name, which is the material index stored in
                        // indexs[i].
                        RawImage ProductImage = ButtonList.Find(indexs[i].ToString()).transform.FindChild("ProductImage").GetComponent<RawImage>();
                        ProductImage.texture = newTextures[i];
                        float Scale = Mathf.Max(ProductImage.texture.width / 80f, ProductImage.texture.height / 80f);
                        ProductImage.GetComponent<RectTransform>().sizeDelta = new Vector2(ProductImage.texture.width / Scale, ProductImage.texture.height / Scale);
                    }
                }
                break;
            case CombinationType.zjbdx:
                if (CombinationZhuanjiaoMode != null)
                {
                    textures = GetTextures(CombinationZhuanjiaoMode, out indexs);
                    if (indexs.Count < 2)
                        return;
                    if (indexs.Count == 2)
                    {
                        newTextures.Add(textures[1]);
                        newTextures.Add(textures[0]);
                    }
                    else if (indexs.Count > 2)
                    {
                        for (int i = 0; i < indexs.Count; i++)
                        {
                            int index = UnityEngine.Random.Range(0, textures.Count);
                            newTextures.Add(textures[index]);
                            textures.RemoveAt(index);
                        }
                    }

                    for (int i = 0; i < indexs.Count; i++)
                    {
                        CombinationZhuanjiaoMode.GetComponent<MeshRenderer>().materials[indexs[i]].mainTexture = newTextures[i];
                        // In zjbdx mode the shuffled order is written to the Bodaxian model at the
                        // same indices.
                        CombinationBodaxianMode.GetComponent<MeshRenderer>().materials[indexs[i]].mainTexture = newTextures[i];

                        RawImage ProductImage = ButtonList.Find(indexs[i].ToString()).transform.FindChild("ProductImage").GetComponent<RawImage>();
                        ProductImage.texture = newTextures[i];
                        float Scale = Mathf.Max(ProductImage.texture.width / 80f, ProductImage.texture.height / 80f);
                        ProductImage.GetComponent<RectTransform>().sizeDelta = new Vector2(ProductImage.texture.width / Scale, ProductImage.texture.height / Scale);
                    }
                }
                break;
        }
        #endregion
    }

    /// <summary>
    /// Returns parallel lists: textures[k] belongs to material indexs[k]. A main texture that is
    /// not a Texture2D becomes null in the list.
    /// </summary>
    public List<Texture2D> GetTextures(GameObject go, out List<int> indexs)
    {
        List<Texture2D> textures = new List<Texture2D>();
        indexs = new List<int>();
        for (int i = 0; i < go.GetComponent<MeshRenderer>().materials.Length; i++)
        {
            if (go.GetComponent<MeshRenderer>().materials[i].shader.name == "Unlit/Texture")
            {
                textures.Add(go.GetComponent<MeshRenderer>().materials[i].mainTexture as Texture2D);
                indexs.Add(i);
            }
        }
        return textures;
    }



    //选择铺贴材质(继续添加到组合方案按钮列表中实现调换材质)
    public void SelectProduct()
    {
        // Passes the current button count and a callback that receives the chosen product ids.
        ProductViewer.Show(ButtonList.childCount, SelectProduct_CallBack);
    }

    private void SelectProduct_CallBack(ArrayList Items)
    {
        // Started by method name with one argument, so the coroutine must keep the name
        // "ILoadProduct" for this call to find it.
        StartCoroutine("ILoadProduct", Items);
    }

    /// <summary>
    /// The i-th chosen product goes to the i-th button in list order, and that button's name gives
    /// the material index. The textures load one after another, each waiting for its own file.
    /// </summary>
    IEnumerator ILoadProduct(ArrayList Items)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            int Index = int.Parse(ButtonList.GetChild(i).name);
            string ProductId = Items[i].ToString();
            // Ids missing from GlobalClass.Products, and files that fail to load, are skipped
            // without any message, leaving that slot unchanged.
            if (GlobalClass.Products.ContainsKey(ProductId))
            {
                ProductData data = GlobalClass.Products[ProductId];
                WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(data.PavPath));
                yield return LoadTexture;
                if (string.IsNullOrEmpty(LoadTexture.error))
                {
                    Texture2D texture = LoadTexture.texture;
                    // The texture is named by product Id, so a later save records that Id in
                    // ProductNames.
                    texture.name = data.Id;

                    switch (Type)
                    {
                        case CombinationType.huapian:
                            CombinationHuapianMode.GetComponent<MeshRenderer>().materials[Index].mainTexture = texture;
                            IsChangedTexture = true;
                            break;
                        case CombinationType.zjbdx:
                            CombinationZhuanjiaoMode.GetComponent<MeshRenderer>().materials[Index].mainTexture = texture;
                            CombinationBodaxianMode.GetComponent<MeshRenderer>().materials[Index].mainTexture = texture;
                            break;
                    }

                    // The path finds the button named by the material index and then its
                    // ProductImage child.
                    RawImage ProductImage = ButtonList.Find(Index.ToString() + "/ProductImage").GetComponent<RawImage>();
                    ProductImage.texture = texture;
                    float Scale = Mathf.Max(ProductImage.texture.width / 80f, ProductImage.texture.height / 80f);
                    ProductImage.GetComponent<RectTransform>().sizeDelta = new Vector2(ProductImage.texture.width / Scale, ProductImage.texture.height / Scale);
                }
            }
        }
        Resources.UnloadUnusedAssets();
    }
}
