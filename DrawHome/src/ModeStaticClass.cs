/*
 * Prepares a loaded room scene and maps its focus points onto a panorama. Start closes the waiting
 * box, unloads a pending scene, and lets only the first instance claim ModeClass. That instance
 * then makes the opened scene active, hides the hidden scene's roots and swaps shaders. The
 * ShaderNames list picks the swap path: SetModeShader when entries exist, otherwise StartMode,
 * which re-resolves every material's shader. Either path records pattern-capable House-layer walls
 * in HaveZhuanFeng, keyed by object name, each starting from an all-zero ZhuanFeng. Start then
 * loads the shared prefabs and a Canvas, and finally fills FocusToPanoramic.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Holds five integer pattern settings; ToString writes them comma-separated in field order and
/// StringToZhuanFeng reads them back in that order, so (3,1,2,0,4) becomes "3,1,2,0,4" and back.
/// </summary>
[System.Serializable]
public struct ZhuanFeng
{
    public int ZFWidth; //花纹墙面花纹大小
    public int ZFType;  //花纹墙面纹理类型
    public int TypeWidth;   //花纹墙面纹理大小
    public int TypeDirection;   //花纹墙面花纹方向
    public int ColorIndex;  //花纹墙面纹理颜色索引
    public ZhuanFeng(int _zfwidth, int _zftype, int _typewidth, int _typedirection, int _colorindex)
    {
        ZFWidth = _zfwidth;
        ZFType = _zftype;
        TypeWidth = _typewidth;
        TypeDirection = _typedirection;
        ColorIndex = _colorindex;
    }
    public override string ToString()
    {
        return string.Format("{0},{1},{2},{3},{4}"
        , ZFWidth.ToString(), ZFType.ToString(), TypeWidth.ToString()
        , TypeDirection.ToString(), ColorIndex.ToString());
    }

    /// <summary>
    /// 将string转换成花纹
    /// </summary>
    /// <param name="ZFString"></param>
    /// <returns></returns>
    public static ZhuanFeng StringToZhuanFeng(string ZFString)
    {
        // The all-zero value is returned for null or empty text and whenever parsing throws. For
        // example, "3,1,2" has too few fields and "3,x,2,0,4" is not numeric, so both yield zeros.
        // Fields after the fifth are ignored.
        ZhuanFeng ZF = new ZhuanFeng(0, 0, 0, 0,0);
        if (!string.IsNullOrEmpty(ZFString))
        {
            string[] Info = ZFString.Split(',');
            try
            {
                ZF = new ZhuanFeng(int.Parse(Info[0]), int.Parse(Info[1]), int.Parse(Info[2]), int.Parse(Info[3]),int.Parse(Info[4]));
            }
            catch
            {

            }

        }
        return ZF;
    }
}

/// <summary>
/// Per-scene setup: prepares shaders and patterned walls, and maps focus points onto the panorama.
/// </summary>
public class ModeStaticClass : MonoBehaviour
{
    /// <summary>
    /// FocusBtnClick forwards a button to Focus_Click subscribers and does nothing when none are
    /// attached.
    /// </summary>
    public delegate void FocusClickEventHandler(Button Btn);
    public event FocusClickEventHandler Focus_Click;
    public void FocusBtnClick(Button Btn)
    {
        if (Focus_Click != null)
        {
            Focus_Click(Btn);
        }
    }
    /// <summary>
    /// Set by the first instance to run Start; NetPlanController reads the panorama flag and
    /// LocationObject through it.
    /// </summary>
    public static ModeStaticClass ModeClass;
    /// <summary>
    /// Its direct children are the focus points mapped in FocusPositionToPanoramic, and StartMode
    /// treats its grandparent as the panorama root.
    /// </summary>
    public GameObject LocationObject;
    [Header("记录模型使用的shader名称")]
    public ModeShaders[] ShaderNames;
    [Header("平面场景阴影")]
    public RawImage Shadow;
    [Header("平面场景地面反射")]
    public RawImage Reflection;
    [Header("平面场景墙面反射")]
    public RawImage WallReflection;
    [Header("场景漫游焦点")]
    public GameObject[] MoveFocusList = new GameObject[0];
    [Header("720场景阴影")]
    public GameObject ShadowGO;
    [Header("720场景地板反射")]
    public GameObject FloorReflectionGO;
    [Header("720场景墙面反射")]
    public GameObject WallReflectionGO;
    [Header("720场景地面反射强度")]
    public float ReflectionDepth = 0.5f;
    [Header("720场景墙面反射强度")]
    public float WallReflectionDepth = 0.5f;

    [Header("是否启用阴影")]
    public bool IsEnableShadow = true;

    [Header("是否是全景场景（勾选为全景，不勾选不是全景）")]
    public bool IsPanoramic = false;
    [Header("是否是配石宝场景（勾选为配石宝场景，不勾选不是配石宝场景）")]
    public bool IsPSB = false;
    //存储支持花纹墙面的模型
    //key为名称 value为花纹
    public Dictionary<string, ZhuanFeng> HaveZhuanFeng = new Dictionary<string, ZhuanFeng>();
	
    /// <summary>
    /// A null controller counts as panorama mode for wall shaders, but it turns off both VR and
    /// focus mapping.
    /// </summary>
    public CameraOrbit CameraOrbitController;

    /// <summary>
    /// GetGameObject searches this transform, so it only works after Start has assigned it.
    /// </summary>
    public Transform ModeParent;

    //保存焦点位置转换到全景的坐标
    public Dictionary<string, Vector2> FocusToPanoramic;

    /// <summary>
    /// The waiting box close and ClearScene run before the singleton check, so a duplicate instance
    /// still performs both before destroying itself.
    /// </summary>
    void Start()
    {
        //方案父物体
        ModeParent = this.transform.parent;

        UguiWaitingBox.Close();
        ClearScene();
        // Only the first instance keeps ModeClass; a later one destroys its own object and stops.
        if (ModeClass == null)
            ModeClass = this;
        else
        {
            Destroy(this.gameObject);
            return;
        }
        HideOldScene();
        //如果Shader数组是空的，不切换Shader
        if (ShaderNames == null || ShaderNames.Length == 0)
        {
            // Only this path also registers walls marked by an "_z" sibling and destroys
            // ZhuanFeng-layer objects.
            StartMode();
        }
        else
        {
            SetModeShader();
        }
        Instantiate(Resources.Load("PublicMode"));
        // VR is offered only for an inside-orbit panorama with VR enabled; in both branches a
        // Canvas is created.
        if (IsPanoramic && CameraOrbitController != null && CameraOrbitController.RotationType == CameraRotationType.Inside && GlobalClass.IsEnableVR())
        {
            GameObject VRController = Instantiate(Resources.Load("VRShowController")) as GameObject;
            // The new Canvas becomes the VR controller's UI, the orbit camera becomes its main
            // camera, and the VR button's click is routed to ShowVR.
            VRController.GetComponent<VRShowController>().UI = Instantiate(Resources.Load("Canvas")) as GameObject;
            VRController.GetComponent<VRShowController>().MainCamera = CameraOrbitController.gameObject;
            UIController.UIObject.VRButton.SetActive(true);
            UIController.UIObject.VRButton.GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(VRController.GetComponent<VRShowController>().ShowVR);
        }
        else
        {
            Instantiate(Resources.Load("Canvas"));
            UIController.UIObject.VRButton.SetActive(false);
        }
        // Runs last so the focus map is rebuilt after the scene and camera are set up.
        FocusPositionToPanoramic();
    }
    /// <summary>
    /// 焦点位置转换到全景坐标
    /// </summary>
    void FocusPositionToPanoramic()
    {
        // A fresh dictionary on every call; outside an inside-orbit panorama it stays empty, so
        // every lookup misses.
        FocusToPanoramic = new Dictionary<string, Vector2>();
        if (IsPanoramic && CameraOrbitController != null && CameraOrbitController.RotationType == CameraRotationType.Inside)
        {
            // Only direct children of LocationObject are read, and a child whose conversion throws
            // is skipped without an entry.
            for (int i = 0; i < LocationObject.transform.childCount; i++)
            {
                Transform Focus = LocationObject.transform.GetChild(i);
                try
                {
                    // A duplicate name keeps only its first focus point.
                    if (!FocusToPanoramic.ContainsKey(Focus.name))
                    {
                        // Converts the focus point's world position using the orbit camera object
                        // as reference.
                        Vector2 Pos = FocusPosition.PositionToPanoramic(Focus.position, CameraOrbitController.gameObject);
                        Debug.Log(Focus.name + ":" + Focus.position + ":" + CameraOrbitController.gameObject.transform.position);
                        FocusToPanoramic.Add(Focus.name, Pos);
                    }
                }
                catch
                {

                }
            }
        }
    }
    #region 切换场景预处理
    /// <summary>
    /// 清理场景
    /// </summary>
    void ClearScene()
    {
        // Unloads only when a scene with the stored name is loaded, then clears the name so later
        // Start calls skip it.
        if (SceneManager.GetSceneByName(GlobalClass.UnLoadSceneName).isLoaded)
        {
            Debug.Log(GlobalClass.UnLoadSceneName);
            SceneManager.UnloadScene(GlobalClass.UnLoadSceneName);
            GlobalClass.UnLoadSceneName = string.Empty;
        }
    }

    /// <summary>
    /// Makes the open scene active and hides only the root objects of the hidden scene, leaving
    /// their own active flags intact.
    /// </summary>
    void HideOldScene()
    {
        //原场景不是空
        if (GlobalClass.OpenSceneName != string.Empty)
        {
            try
            {

                // Both steps share one try block, so an exception while activating the open scene
                // also skips the hiding.
                SceneManager.SetActiveScene(SceneManager.GetSceneByName(GlobalClass.OpenSceneName));
                Scene HS = SceneManager.GetSceneByName(GlobalClass.HideSceneName);

                // IsValid is false when no scene has HideSceneName, in which case nothing is
                // hidden.
                if (HS.IsValid())
                {
                    //只隐藏根物体
                    GameObject[] RootObj = HS.GetRootGameObjects();
                    for (int i = 0; i < RootObj.Length; i++)
                    {
                        RootObj[i].SetActive(false);
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }
    }
    #endregion

    /// <summary>
    /// 利用Shader数组 替换方案中用到的Shader
    /// </summary>
    public void SetModeShader()
    {
        //替换场景中Shader数组记录的Shader
        for (int i = 0; i < ShaderNames.Length; i++)
        {
            // A MeshRenderer takes precedence over a RawImage; an entry with neither is skipped.
            // Reading .material gives the renderer its own material instance.
            GameObject Mode = ShaderNames[i].Mode;
            if (Mode.GetComponent<MeshRenderer>() != null)
            {
                Material ReplaceMaterial = Mode.GetComponent<MeshRenderer>().material;
                ReplaceMaterial.shader = Shader.Find(ShaderNames[i].ShaderName);
            }
            else if (Mode.GetComponent<RawImage>() != null)
            {
                Mode.GetComponent<RawImage>().material.shader = Shader.Find(ShaderNames[i].ShaderName);
            }
        }
        //循环场景里的模型
        Transform parent = this.transform.parent;
        // Only direct children of the parent are scanned, so walls nested deeper keep their
        // shaders.
        for (int i = 0; i < parent.childCount; i++)
        {
            GameObject child = parent.GetChild(i).gameObject;
            //找到墙模型
            if (child.layer == LayerMask.NameToLayer("House"))
            {
                // Null controller or inside orbit gives MyShader/Zhuan; an outside orbit gives
                // MyShader/ZhuanDiffuse. StartMode applies the same rule.
                if (CameraOrbitController == null)
                {//720图模式
                    child.GetComponent<MeshRenderer>().material.shader = Shader.Find("MyShader/Zhuan");
                }
                else
                {
                    if (CameraOrbitController.RotationType == CameraRotationType.Inside)
                    {//720图模式
                        child.GetComponent<MeshRenderer>().material.shader = Shader.Find("MyShader/Zhuan");
                    }
                    else
                    {//支持平面场景
                        child.GetComponent<MeshRenderer>().material.shader = Shader.Find("MyShader/ZhuanDiffuse");
                    }
                }
                //检测此模型是否打开了花纹 模型材质球上有_openZF的属性
                //有属性则确认为有花纹
                Material ModeMaterial = child.GetComponent<MeshRenderer>().material;
                //如果确认有花纹 则记录此模型 方便花纹设置
                if (ModeMaterial.GetFloat("_OpenZF") == 1 && !HaveZhuanFeng.ContainsKey(child.name))
                {
                    // A background wall tagged "beijingqiang" is still registered, but its pattern
                    // flag is switched off.
                    if (child.tag == "beijingqiang")
                    {
                        ModeMaterial.SetFloat("_OpenZF", 0);
                    }
                    // The ContainsKey test in the condition keeps a repeated wall name from making
                    // Add throw here.
                    HaveZhuanFeng.Add(child.name, new ZhuanFeng(0, 0, 0, 0, 0));
                }
            }
        }
        //复原天空盒 让天空盒真实渲染
        RenderSettings.skybox.shader = Shader.Find("Skybox/Procedural");
    }

    /// <summary>
    /// 将用到的Shader的模型的Shader替换为真正想要的Shader
    /// </summary>
    public void StartMode()
    {
        //如果原场景为全景场景
        if (IsPanoramic)
        {//全景场景
            // The panorama root is two levels above LocationObject, so that object must be nested
            // at least that deep.
            Transform Panorama = LocationObject.transform.parent.parent;
            // Direct children with a MeshRenderer are switched: the floor and wall reflection
            // objects get Sprites/Default, all others Unlit/Transparent.
            for (int i = 0; i < Panorama.childCount; i++)
            {
                GameObject com = Panorama.GetChild(i).gameObject;
                if (com.GetComponent<MeshRenderer>() != null)
                {
                    if (com == FloorReflectionGO || com == WallReflectionGO)
                    {
                        Panorama.GetChild(i).GetComponent<MeshRenderer>().material.shader = Shader.Find("Sprites/Default");
                    }
                    else
                    {
                        Panorama.GetChild(i).GetComponent<MeshRenderer>().material.shader = Shader.Find("Unlit/Transparent");
                    }

                }
            }
        }

        RenderSettings.skybox.shader = Shader.Find("Skybox/Procedural");//添加新天空盒材质
        Transform parent = this.transform.parent;
        for (int i = 0; i < parent.childCount; i++)
        {
            GameObject child = parent.GetChild(i).gameObject;
            //墙模型
            if (child.layer == LayerMask.NameToLayer("House"))
            {
                if (CameraOrbitController == null)
                {//720图模式
                    child.GetComponent<MeshRenderer>().material.shader = Shader.Find("MyShader/Zhuan");
                }
                else
                {
                    if (CameraOrbitController.RotationType == CameraRotationType.Inside)
                    {//720图模式
                        child.GetComponent<MeshRenderer>().material.shader = Shader.Find("MyShader/Zhuan");
                    }
                    else
                    {//支持平面场景
                        child.GetComponent<MeshRenderer>().material.shader = Shader.Find("MyShader/ZhuanDiffuse");
                    }
                }
                // A sibling named wall name plus "_z" marks a patterned wall; its texture scale
                // becomes the pattern size.
                GameObject HasZF = GetGameObject(child.name + "_z");
                //检测墙板面
                if (HasZF != null)
                {
                    // Dictionary.Add throws on a repeated wall name, which stops the rest of
                    // StartMode.
                    HaveZhuanFeng.Add(child.name, new ZhuanFeng(0, 0, 0, 0,0));
                    // With an "_z" sibling, every wall except a background wall gets its pattern
                    // flag forced on.
                    if (child.tag == "beijingqiang")
                    {
                        child.GetComponent<MeshRenderer>().material.SetFloat("_OpenZF", 0);
                    }
                    else
                        child.GetComponent<MeshRenderer>().material.SetFloat("_OpenZF", 1);
                    // The sibling's Vector2 scale widens to a Vector4 with zero z and w, so a
                    // scale of (2,3) becomes (2,3,0,0).
                    child.GetComponent<MeshRenderer>().material.SetVector("_ZhuanFeng", HasZF.GetComponent<MeshRenderer>().material.mainTextureScale);
                }
                else if (child.GetComponent<MeshRenderer>().material.GetFloat("_OpenZF") == 1)
                {
                    // A wall already flagged on in its material is recorded even without an "_z"
                    // sibling.
                    HaveZhuanFeng.Add(child.name, new ZhuanFeng(0, 0, 0, 0,0));
                }
            }
            else
            {//其它模型立刻设置shader
				
                // Non-wall children have their whole subtree processed by SetShader.
                SetShader(child.transform);
            }
        }
		
        //清除花纹组
        for (int i = 0; i < parent.childCount; i++)
        {
            // These objects are removed only after the walls have read their texture scale above.
            GameObject obj = parent.GetChild(i).gameObject;
            if (obj.layer == LayerMask.NameToLayer("ZhuanFeng"))
            {
                // Destroy takes effect after the current frame, so childCount and the indices stay
                // stable during this loop.
                Destroy(obj);
            }
        }

    }
    /// <summary>
    /// 循环设置模型对应shader
    /// </summary>
    /// <param name="Target"></param>
    /// <returns></returns>
    void SetShader(Transform Target)
    {
        //target先设置
        if (Target.GetComponent<MeshRenderer>() != null)
        {
            // Each material's shader is looked up again by the name it already carries, and the
            // result is assigned back.
            Material[] Materials = Target.GetComponent<MeshRenderer>().materials;
            for (int i = 0; i < Materials.Length; i++)
            {
                Materials[i].shader = Shader.Find(Materials[i].shader.name);
            }
        }

        // The recursion is depth-first, reaching every descendant of the target.
        for (int a = 0; a < Target.childCount; a++)
        {
            SetShader(Target.GetChild(a));
        }
    }


    void OnDestroy()
    {
        Shadow = null;
        Reflection = null;
        FloorReflectionGO = null;
        WallReflectionGO = null;
        ShadowGO = null;
    }
	

    //查找模型
    public GameObject GetGameObject(string GOName)
    {
        // Returns null when no direct child of ModeParent has the given name.
        if (ModeParent.FindChild(GOName))
        {
            // FindChild behaves like Transform.Find, so a name containing "/" is treated as a path
            // below ModeParent.
            return ModeParent.FindChild(GOName).gameObject;
        }
        else
            return null;
    }
}
