/*
 * Manages the tiling template shown to the ConventionCamera and captures its output as a texture.
 * SetConvention chooses a template by name, where "cg01" creates only an empty placeholder and any
 * other name loads a prefab of that name from an asset bundle file. InstantiateMode places the
 * prefab and pushes the currently selected texture, ZhuanFeng colour and scale values into its
 * ConventionMode. Changes to the template, the texture or the colour null ConventionTexture, and
 * CreatConventionTexture reads the camera's render texture back into a new ConventionTexture.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// 铺贴效果控制
/// </summary>

public class ConventionController : MonoBehaviour
{
    /// <summary>
    /// Each Awake overwrites this, so the most recently woken instance is the one reached.
    /// </summary>
    public static ConventionController UserConvention;                  //当前对象
    public float WidthScale;                                            //缩放数值
    public float HeightScale;                                           //缩放数值
    /// <summary>
    /// Copied from the loaded template's ConventionMode; it is not serialised, so it starts true in
    /// each session.
    /// </summary>
    [System.NonSerialized]public bool ModeNoZhuanFeng = true;           //不允许转缝旋转
    public Texture2D ConventionTexture;                                  //铺贴效果图
    private string ProductName;                                         //产品名称
    private Color _zhuanfengcolor;
    public GameObject CvMode;
    /// <summary>
    /// 转缝颜色
    /// </summary>
    public Color ZhuanFengColor
    {
        set
        {
            _zhuanfengcolor = value;
            // The placeholder "cg01" has no ConventionMode, so the colour is only stored for it; a
            // real template gets the colour at once and the stored result is dropped.
            if (CvMode != null && CvMode.name != "cg01")
            {
                CvMode.GetComponent<ConventionMode>().SetZhuanfengcolor(_zhuanfengcolor);
                ConventionTexture = null;
            }
        }
        get
        {
            return _zhuanfengcolor;
        }
    }

    void Awake()
    {
        UserConvention = this;
    }
    void Start()
    {
        // The starting colour comes from ZFController before the first template is made.
        _zhuanfengcolor = ZFController.Init.Color;
        // Every instance starts with the empty placeholder and no loaded template.
        SetConvention("cg01");
    }
    void OnDestroy()
    {
        ConventionTexture = null;
    }

    /// <summary>
    /// 生成模版
    /// </summary>
    public void SetConvention(string name)
    {
        //销毁不规则贴图临时生成的主对象
        if (IrregularController.UserIrregular.IrregularTexture != null)
        {
            IrregularController.UserIrregular.IrregularTexture = null;
        }
        if (CvMode != null)
        {
            // Choosing the template that is already shown returns at once; otherwise the old
            // template is destroyed and its assets released before the new one loads.
            if (CvMode.name != name)
            {
                Object.Destroy(CvMode);
                CvMode = null;
                ConventionTexture = null;
                Resources.UnloadUnusedAssets();
            }
            else
            {
                return;
            }
        }

        // A load still running for an earlier request is dropped, so only the newest choice lands.
        StopAllCoroutines();
        if (name != "cg01")
        {
            // The bundle file is expected at the asset-bundle folder joined with the template
            // name.
            StartCoroutine(LoadAssetMode(name, GlobalClass.GetAssetBunlde_Path() + "/" + name));
        }
        else
        {
            CvMode = new GameObject("cg01");
            WidthScale = HeightScale = 1;
        }
    }
    private IEnumerator LoadAssetMode(string realName, string path)
    {
        WWW LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(path));
        yield return LoadAsset;

        if (string.IsNullOrEmpty(LoadAsset.error))
        {
            // The bundle's asset is looked up by the same name as the file; Unload(false) frees
            // the bundle but keeps the instantiated object.
            InstantiateMode(LoadAsset.assetBundle.LoadAsset(realName), realName);
            LoadAsset.assetBundle.Unload(false);
        }
        else
        {
            // A failed load of "cg01" falls back to the empty placeholder; any other name only
            // shows a message and leaves CvMode null.
            if (realName == "cg01")
            {
                CvMode = new GameObject("cg01");
                WidthScale = HeightScale = 1;
            }
            else
            {
                UguiMessageBox.Show("提示", "缺少文件，加载失败");
            }
        }
        LoadAsset.Dispose();
    }
    private void InstantiateMode(UnityEngine.Object ObjectBase, string realName)
    {
        // The loaded asset must be a GameObject prefab whose root has a ConventionMode, or the
        // later GetComponent calls fail.
        GameObject obj = Instantiate(ObjectBase) as GameObject;
        obj.name = realName;
        obj.transform.SetParent(PublicModeClass.UserMode.ConventionCamera);
        obj.transform.localScale = new Vector3(1, 1, 1);                      //设置位置
        // The template sits 5 units in front of the camera, at unit scale under it.
        obj.transform.localPosition = new Vector3(0, 0, 5);
        ModeNoZhuanFeng = obj.GetComponent<ConventionMode>().NoZhuanFeng;     //判断是否允许转缝旋转
        CvMode = obj;

        // A texture is applied only if a product is already selected; the camera's render texture
        // is created on first use.
        if (TextureController.UserTexture.SelectTexture != null)
        {
            CvMode.GetComponent<ConventionMode>().SetTexture(TextureController.UserTexture.SelectTexture);   //必须选择的产品
            ProductName = TextureController.UserTexture.SelectTexture.name;
            ConventionTexture = null;
            if (PublicModeClass.UserMode.ConventionCamera.GetComponent<Camera>().targetTexture == null)
            {
                TextureController.UserTexture.CreatConventionRTexture();
            }
        }
        //默认转缝值
        CvMode.GetComponent<ConventionMode>().SetZhuanfengcolor(_zhuanfengcolor);
        // The output scale comes from the template, unlike the placeholder's fixed 1 and 1.
        WidthScale = CvMode.GetComponent<ConventionMode>().WidthScale;
        HeightScale = CvMode.GetComponent<ConventionMode>().HeightScale;
        // These two templates show a notice that they need two mirrored products to look right.
        if (realName == "cg03" || realName == "cg04")
        {
            UguiNoticeBox.Show("这个模版需要两块互为镜像的产品才可以实现效果");
        }
    }

    /// <summary>
    /// 设置模版显示的贴图
    /// </summary>
    public void setModeTexture()
    {
        // Only a real template is re-textured; the placeholder ignores new selections.
        if (CvMode != null)
        {
            if (CvMode.name != "cg01")
            {
                CvMode.GetComponent<ConventionMode>().SetTexture(TextureController.UserTexture.SelectTexture);
                ProductName = TextureController.UserTexture.SelectTexture.name;
                ConventionTexture = null;
            }
        }
    }

    /// <summary>
    /// 创建铺贴结果图
    /// </summary>
    public Texture2D CreatConventionTexture()
    {
        // A result is captured only when a template exists and the camera has a render texture;
        // otherwise null is returned.
        if (CvMode != null && PublicModeClass.UserMode.ConventionCamera.GetComponent<Camera>().targetTexture != null)
        {
            ConventionTexture = GetRTPixels(PublicModeClass.UserMode.ConventionCamera.GetComponent<Camera>().targetTexture);
            if (!string.IsNullOrEmpty(ProductName))
            {
                // A product name with no '@' is wrapped as "常规铺贴@template@name", so "oak" under
                // cg02 becomes "常规铺贴@cg02@oak"; names that already contain '@' are kept as they
                // are.
                if (ProductName.Split('@').Length == 1)
                {
                    ConventionTexture.name = "常规铺贴@" + CvMode.name + "@" + ProductName;
                }
                else
                {
                    ConventionTexture.name = ProductName;
                }
            }
            return ConventionTexture;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// 更新RenderTexture到贴图上
    /// </summary>
    private Texture2D GetRTPixels(RenderTexture rt)
    {
        // ReadPixels copies from the active render texture, so it is set first and cleared
        // afterwards.
        RenderTexture.active = rt;
        // RGB24 drops alpha; mipmaps are enabled and rebuilt by ReadPixels.
        Texture2D result = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, true);
        result.ReadPixels(new Rect(0f, 0f, result.width, result.height), 0, 0, true);
        RenderTexture.active = null;

        // Trilinear filtering, the highest anisotropy and a negative mip bias keep the captured
        // tiles sharp at a distance, and Apply uploads the pixels.
        result.anisoLevel = 16;
        result.mipMapBias = -1.5f;
        result.filterMode = FilterMode.Trilinear;
        result.Apply();
        return result;
    }
}
