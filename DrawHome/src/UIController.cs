/*
 * Gathers the tiling screen's shared UI objects and a few small event relays. UIController
 * publishes itself through the static UIObject in Awake, so other code reaches its buttons, panels
 * and bundle cache there, and it passes the move and rotate toggles on to
 * TextureController.UserTexture. UICanvesScaler converts screen pixels to UI units using the
 * screen height only. UIEvent, ToggleValueChange and ButtonClick each hook their component's Unity
 * event in Awake and re-raise it as a C# event carrying the sender, doing nothing while no handler
 * is attached.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// 铺贴界面UI
/// </summary>
public class UIController : MonoBehaviour
{
    /// <summary>
    /// Holds the instance whose Awake ran last, and is null until one has woken.
    /// </summary>
    public static UIController UIObject;
    public float AnimSpeed = 0.3f;                      //面板动画时间
    public float ShowPanelPosY;                         //面板显示位置
    public Button ChexiaoBtn;                           //撤销
    public Button HuanyuanBtn;                          //还原
    public Toggle QuanjingBtn;                          //全景
    public GameObject VRButton;                         //VR按钮(带ButtonClick)
    public GameObject CombinationPanel;                 //组合铺贴面板
    public Dictionary<string, AssetBundle> TextureAssetBundles = new Dictionary<string, AssetBundle>();

    void Awake()
    {
        UIObject = this;
    }

    /// <summary>
    /// 移动、旋转贴图开关
    /// </summary>
    public void Move_ValueChange(bool isOn)
    {
        TextureController.UserTexture.IsMove = isOn;
    }

    public void Rotate_ValueChange(bool isOn)
    {
        TextureController.UserTexture.IsRotate = isOn;
    }

    /// <summary>
    /// 关闭组合铺贴
    /// </summary>
    public void Combination_Canel()
    {
        CombinationPanel.SetActive(false);
    }
}

/// <summary>
/// 画布缩放：屏幕像素与UI单位的换算(与CanvasScaler按高度匹配相同)
/// </summary>
public class UICanvesScaler : MonoBehaviour
{
    public float ReferenceHeight = 768;

    private float Scale
    {
        // With the default 768, a 1536-pixel-tall screen gives a scale of 2, so one UI unit covers
        // two pixels; the width plays no part.
        get { return Screen.height / ReferenceHeight; }
    }

    public Vector2 GetUIAreaSize()
    {
        // At 1920×1080 with ReferenceHeight 768 the scale is 1.40625, so the area is about
        // 1365×768 units: the height always comes out as ReferenceHeight.
        return new Vector2(Screen.width, Screen.height) / Scale;
    }

    public Vector2 PointToScreenPoint(Vector2 point)
    {
        return point / Scale;
    }
}

/// <summary>
/// 列表项事件：自身按钮点击(OnClick)，子按钮(如Close)点击时传出自身按钮(OnButtonClick)
/// </summary>
public class UIEvent : MonoBehaviour
{
    public event Action<GameObject> OnClick;
    public event Action<Button> OnButtonClick;

    void Awake()
    {
        Button self = GetComponent<Button>();
        // Passing true includes inactive children, and the object's own Button is in this list
        // too; the comparison below routes that one to OnClick.
        foreach (Button btn in GetComponentsInChildren<Button>(true))
        {
            if (btn == self)
            {
                btn.onClick.AddListener(() => { if (OnClick != null) OnClick(gameObject); });
            }
            else
            {
                // Child buttons pass on the item's own Button, not themselves, so a handler learns
                // which item a Close belonged to.
                btn.onClick.AddListener(() => { if (OnButtonClick != null) OnButtonClick(self); });
            }
        }
    }
}

/// <summary>
/// Toggle值改变事件
/// </summary>
public class ToggleValueChange : MonoBehaviour
{
    public event Action<Toggle> ValueChange;

    void Awake()
    {
        Toggle tog = GetComponent<Toggle>();
        tog.onValueChanged.AddListener((bool isOn) => { if (ValueChange != null) ValueChange(tog); });
    }
}

/// <summary>
/// 按钮点击事件
/// </summary>
public class ButtonClick : MonoBehaviour
{
    public delegate void ButtonClickEventHandler(Button Btn);
    public event ButtonClickEventHandler ButtonOnClick;

    void Awake()
    {
        Button btn = GetComponent<Button>();
        btn.onClick.AddListener(() => { if (ButtonOnClick != null) ButtonOnClick(btn); });
    }
}
