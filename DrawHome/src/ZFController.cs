/*
 * Keeps the current ZF settings: width, type, type width, direction, and a colour index into
 * ZFColor. UI slider and toggle callbacks update them, and they are written into the material
 * shader properties _ZFWidth, _TypeWidth, _ZFType, _TypeDirection and _ZFColor. Each set that is
 * applied is also recorded as a ZhuanFeng, either in ModeStaticClass.ModeClass.HaveZhuanFeng under
 * the object's name or on an AreaEntity. Start pushes the default settings onto every
 * HaveZhuanFeng entry unless PlanController.IsLoadPlan is true. ChamferZFData is a separate
 * four-string record.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ToString returns Id, so lists and string formatting show the id.
/// </summary>
public struct ChamferZFData
{
    public string Id;

    public string Title;

    public string Src;

    public string BigImage;

    public ChamferZFData(string _id, string _title, string _src, string _bigimage)
    {
        Id = _id;
        Title = _title;
        Src = _src;
        BigImage = _bigimage;
    }

    public override string ToString()
    {
        return Id;
    }
}

public class ZFController : MonoBehaviour
{
    [Header("功能面板")]
    #region

    /// <summary>
    /// 操作面板
    /// </summary>
    public RectTransform UIWindow;

    /// <summary>
    /// 转缝开关
    /// </summary>
    bool OpenChamfer = false;
    /// <summary>
    /// Close switches this toggle off once the hide animation ends.
    /// </summary>
    public Toggle ZFBtn = null;

    /// <summary>
    /// 转缝颜色集合
    /// </summary>
    [Header("砖缝颜色")]
    public Color[] ZFColor;

    /// <summary>
    /// 当前转缝颜色
    /// </summary>
    int ColorIndex = 0;

    /// <summary>
    /// 转缝宽度
    /// </summary>
    int ZFWidth = 1;

    /// <summary>
    /// 模型范围宽度
    /// </summary>
    int TypeWidth = 0;

    /// <summary>
    /// 模型范围，0、表示全部显示，1、显示上面一半，2、显示下面一半
    /// </summary>
    int ZFType = 0;

    /// <summary>
    /// 转缝方向，0、水平，2、垂直
    /// </summary>
    int TypeDirection = 2;

    /// <summary>
    /// 边角属性遮挡
    /// </summary>
    [Header("边角属性遮挡")]
    public GameObject Block;

    #endregion

    #region 转缝参数

    /// <summary>
    /// 转缝颜色
    /// </summary>
    public Color Color
    {
        // This throws IndexOutOfRangeException if ColorIndex is outside ZFColor. The same holds
        // for every ZFColor[ColorIndex] lookup below.
        get { return ZFColor[ColorIndex]; }
    }
    #endregion

    /// <summary>
    /// 显示转缝宽度的文本
    /// </summary>
    public Text ZFWidthUnit, TypeWidthUnit;

    /// <summary>
    /// Awake assigns this only while it is null, so with several controllers the first to wake is
    /// the one other code reaches.
    /// </summary>
    public static ZFController Init;

    void Awake()
    {
        if (Init == null) Init = this;
    }

    /// <summary>
    /// Applies the field defaults (width 1, type 0, type width 0, direction 2, colour 0) to the
    /// existing HaveZhuanFeng objects.
    /// </summary>
    private void Start()
    {
        //初始化转缝参数信息
        RestZhuanFeng();
    }

    /// <summary>
    /// The string format comes from ZhuanFeng.ToString. Every constructor call here uses the same
    /// argument order: width, type, type width, direction, colour index, with ZFType before
    /// TypeWidth.
    /// </summary>
    public string GetZFString()
    {
        return new ZhuanFeng(ZFWidth, ZFType, TypeWidth, TypeDirection, ColorIndex).ToString();
    }
    /// <summary>
    /// Builds a new ZhuanFeng from the current int fields, so later UI changes do not reach one
    /// that was already returned.
    /// </summary>
    public ZhuanFeng GetZhuanFeng()
    {
        return new ZhuanFeng(ZFWidth, ZFType, TypeWidth, TypeDirection, ColorIndex);
    }

    /// <summary>
    /// 转缝宽度滑动条事件
    /// </summary>
    /// <param name="sld"></param>
    public void ZFWidth_ValueChange(Slider sld)
    {
        // Floors the slider value, so 2.7 gives 2. Only the field and the label change; materials
        // are updated only when SetZhuanFeng or SetAllZhuanFeng runs.
        ZFWidth = Mathf.FloorToInt(sld.value);
        ZFWidthUnit.text = ZFWidth.ToString();
    }

    public void Color_ValueChange(Toggle Tog)
    {
        // Only a toggle turning on acts; a toggle turning off is ignored, so ColorIndex follows
        // the latest selected toggle.
        if (Tog.isOn)
        {
            // The toggle's GameObject name must be an integer index into ZFColor, so a toggle
            // named "3" selects ZFColor[3]. A name that is not a number throws FormatException.
            ColorIndex = int.Parse(Tog.name);
            // Keeps the user convention colour in step with the selected index.
            ConventionController.UserConvention.ZhuanFengColor = ZFColor[ColorIndex];
        }
    }

    public void TypeWidth_ValueChange(Slider sld)
    {
        // Floored like ZFWidth, so 0.9 gives 0.
        TypeWidth = Mathf.FloorToInt(sld.value);
        TypeWidthUnit.text = TypeWidth.ToString();
    }

    /// <summary>
    /// Toggle names carry ZFType values. A toggle turning off resets ZFType to 0 and shows Block
    /// only if its own type is still the current one. Example: with ZFType 1, toggle "2" turning on
    /// sets 2, and toggle "1" turning off then changes nothing. In the reverse order, the value
    /// goes 0 then 2. Either order ends with ZFType 2 and Block hidden.
    /// </summary>
    public void Type_ValueChange(Toggle Tog)
    {
        if (Tog.isOn)
        {
            Block.SetActive(false);
            ZFType = int.Parse(Tog.name);
        }
        else
        {
            if (ZFType == int.Parse(Tog.name))
            {
                Block.SetActive(true);
                ZFType = 0;
            }
        }

    }

    public void Direction_ValueChange(Toggle Tog)
    {
        // While a toggle is on, it cannot be clicked off, so one direction stays selected. It
        // becomes clickable again when something else turns it off.
        Tog.interactable = !Tog.isOn;
        if (Tog.isOn)
        {
            // The name is parsed as in Color_ValueChange, and a name that is not a number throws.
            TypeDirection = int.Parse(Tog.name);
        }
    }

    #region 操作界面的显示和隐藏 - public RectTransform Show()/Close()

    /// <summary>
    /// 显示操作界面
    /// </summary>
    public RectTransform Show()
    {
        // The panel is activated before the tween so it is visible while it slides to
        // ShowPanelPosY over AnimSpeed.
        UIWindow.gameObject.SetActive(true);
        UIWindow.DOAnchorPos(new Vector2(0, UIController.UIObject.ShowPanelPosY), UIController.UIObject.AnimSpeed);
        return UIWindow;
    }

    /// <summary>
    /// 关闭操作界面
    /// </summary>
    public void Close()
    {
        // Deactivation waits for OnComplete, so the panel stays visible while it slides to y 700.
        UIWindow.DOAnchorPos(new Vector2(0, 700), UIController.UIObject.AnimSpeed).OnComplete(() =>
        {
            UIWindow.gameObject.SetActive(false);
            // Setting isOn to false fires ZFBtn's onValueChanged if the toggle was on, so its
            // listeners run after the panel is hidden.
            ZFBtn.isOn = false;
        });
    }
    #endregion

    #region 转砖参数以及应用 - public void RestZhuanFeng()/SetZhuanFeng(GameObject Target)

    void RestZhuanFeng()
    {
        // While a plan is loading, HaveZhuanFeng entries and their materials keep whatever values
        // they already hold.
        if (!PlanController.IsLoadPlan)
        {
            // The keys are copied first because the loop assigns HaveZhuanFeng[Key]. The loop then
            // reads a separate list rather than the collection it changes.
            List<string> Keys = new List<string>();
            Keys.AddRange(ModeStaticClass.ModeClass.HaveZhuanFeng.Keys);
            foreach (string Key in Keys)
            {
                // Renderer.material gives the renderer its own material instance, so only this
                // object's look changes. A key whose object has no MeshRenderer throws and stops
                // the remaining keys.
                Material TempMaterials = ModeStaticClass.ModeClass.GetGameObject(Key).GetComponent<MeshRenderer>().material;
                TempMaterials.SetFloat("_ZFWidth", ZFWidth);
                TempMaterials.SetFloat("_TypeWidth", TypeWidth);
                TempMaterials.SetFloat("_ZFType", ZFType);
                TempMaterials.SetFloat("_TypeDirection", TypeDirection);
                TempMaterials.SetColor("_ZFColor", ZFColor[ColorIndex]);
                ModeStaticClass.ModeClass.HaveZhuanFeng[Key] = new ZhuanFeng(ZFWidth, ZFType, TypeWidth, TypeDirection, ColorIndex);
            }
        }
    }

    /// <summary>
    /// 给目标设置转缝参数
    /// </summary>
    /// <param name="Target"></param>
    public void SetZhuanFeng(GameObject Target)
    {
        // Applies the current settings and then records them. An existing HaveZhuanFeng key
        // matching the object's name is updated; otherwise an AreaEntity receives them. An object
        // with neither keeps the material change, but nothing records it. No new keys are added
        // here.
        Material TempMaterials = Target.GetComponent<MeshRenderer>().material;

        TempMaterials.SetFloat("_ZFWidth", ZFWidth);
        TempMaterials.SetFloat("_TypeWidth", TypeWidth);
        TempMaterials.SetFloat("_ZFType", ZFType);
        TempMaterials.SetFloat("_TypeDirection", TypeDirection);
        TempMaterials.SetColor("_ZFColor", ZFColor[ColorIndex]);

        //储存转缝参数，以供加载方案时使用。
        if (ModeStaticClass.ModeClass.HaveZhuanFeng.ContainsKey(Target.name)) ModeStaticClass.ModeClass.HaveZhuanFeng[Target.name] = new ZhuanFeng(ZFWidth, ZFType, TypeWidth, TypeDirection, ColorIndex);
        else if (Target.GetComponent<AreaEntity>() != null) Target.GetComponent<AreaEntity>().ZF = new ZhuanFeng(ZFWidth, ZFType, TypeWidth, TypeDirection, ColorIndex);

    }

    /// <summary>
    /// Applies a given ZhuanFeng without touching the controller fields or any record. Its
    /// ColorIndex is looked up in this controller's ZFColor array.
    /// </summary>
    public void SetZhuanFeng(GameObject Target, ZhuanFeng ZF)
    {
        Material TempMaterials = Target.GetComponent<MeshRenderer>().material;

        TempMaterials.SetFloat("_ZFWidth", ZF.ZFWidth);
        TempMaterials.SetFloat("_TypeWidth", ZF.TypeWidth);
        TempMaterials.SetFloat("_ZFType", ZF.ZFType);
        TempMaterials.SetFloat("_TypeDirection", ZF.TypeDirection);
        TempMaterials.SetColor("_ZFColor", ZFColor[ZF.ColorIndex]);
    }

    /// <summary>
    /// Works on the material passed in, with no renderer lookup. If that material is shared, every
    /// renderer using it changes.
    /// </summary>
    public void SetZhuanFeng(Material TempMaterial, ZhuanFeng ZF)
    {
        TempMaterial.SetFloat("_ZFWidth", ZF.ZFWidth);
        TempMaterial.SetFloat("_TypeWidth", ZF.TypeWidth);
        TempMaterial.SetFloat("_ZFType", ZF.ZFType);
        TempMaterial.SetFloat("_TypeDirection", ZF.TypeDirection);
        TempMaterial.SetColor("_ZFColor", ZFColor[ZF.ColorIndex]);
    }

    /// <summary>
    /// 给选中的材质设置转缝参数
    /// </summary>
    /// <param name="TempMaterial"></param>
    public ZhuanFeng SetZhuanFeng(Material TempMaterial)
    {
        // Writes the current settings and returns them, leaving storage to the caller.
        TempMaterial.SetFloat("_ZFWidth", ZFWidth);
        TempMaterial.SetFloat("_TypeWidth", TypeWidth);
        TempMaterial.SetFloat("_ZFType", ZFType);
        TempMaterial.SetFloat("_TypeDirection", TypeDirection);
        TempMaterial.SetColor("_ZFColor", ZFColor[ColorIndex]);
        return new ZhuanFeng(ZFWidth, ZFType, TypeWidth, TypeDirection, ColorIndex);
    }

    /// <summary>
    /// 给所有开启转缝模型设置转缝参数
    /// </summary>
    public void SetAllZhuanFeng()
    {
        // The keys are copied for the same reason as in RestZhuanFeng.
        List<string> Keys = new List<string>();
        Keys.AddRange(ModeStaticClass.ModeClass.HaveZhuanFeng.Keys);
        foreach (string Key in Keys)
        {
            Material TempMaterials = ModeStaticClass.ModeClass.GetGameObject(Key).GetComponent<MeshRenderer>().material;
            
            // Only materials whose _OpenZF is exactly 1 are updated and re-recorded. Others keep
            // their material values and their stored entry.
            if (TempMaterials.GetFloat("_OpenZF") == 1)
            {
                TempMaterials.SetFloat("_ZFWidth", ZFWidth);
                TempMaterials.SetFloat("_TypeWidth", TypeWidth);
                TempMaterials.SetFloat("_ZFType", ZFType);
                TempMaterials.SetFloat("_TypeDirection", TypeDirection);
                TempMaterials.SetColor("_ZFColor", ZFColor[ColorIndex]);
                ModeStaticClass.ModeClass.HaveZhuanFeng[Key] = new ZhuanFeng(ZFWidth, ZFType, TypeWidth, TypeDirection, ColorIndex);
            }

        }
        // Area surfaces are always updated, whatever their _OpenZF value, and their AreaEntity.ZF
        // records the values for saving.
        for (int i = 0; i < AreaController.Init.Areas.Count; i++)
        {
            // GetComponentsInChildren also returns an AreaEntity on the area object itself and, by
            // default, skips inactive children.
            AreaEntity[] Objs = AreaController.Init.Areas[i].GetComponentsInChildren<AreaEntity>();
            for (int j = 0; j < Objs.Length; j++)
            {
                Material TempMaterials = Objs[j].GetComponent<MeshRenderer>().material;
                TempMaterials.SetFloat("_ZFWidth", ZFWidth);
                TempMaterials.SetFloat("_TypeWidth", TypeWidth);
                TempMaterials.SetFloat("_ZFType", ZFType);
                TempMaterials.SetFloat("_TypeDirection", TypeDirection);
                TempMaterials.SetColor("_ZFColor", ZFColor[ColorIndex]);
                // Each entity gets its own new ZhuanFeng built from the current fields.
                Objs[j].ZF = GetZhuanFeng();
            }
        }
    }
    #endregion
}
