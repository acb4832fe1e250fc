/*
 * Small components that the scene's click handling consults, plus drag-to-pave for the product
 * list. ARPavingController and DrawWaveLineController expose static instances. IPointerOverUI
 * raycasts the EventSystem at the mouse, and MouseMoveClass keeps a move cursor until the left
 * button is released. ProductDrag selects a list item when a drag starts and asks
 * TextureController.UserTexture to pave when it ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// AR铺贴面板，打开时场景点击无效
/// </summary>
public class ARPavingController : MonoBehaviour
{
    public static ARPavingController Init;
    public GameObject ARPanel;

    public bool IsShow
    {
        // Reads only the panel's own active flag, not whether its parents are active.
        get { return ARPanel.activeSelf; }
    }

    void Awake()
    {
        Init = this;
    }
}

/// <summary>
/// 画波浪线工具，存在时场景点击无效
/// </summary>
public class DrawWaveLineController : MonoBehaviour
{
    public static DrawWaveLineController Init;

    void Awake()
    {
        Init = this;
    }

    void OnDestroy()
    {
        // Cleared on destroy so that a null Init means the tool no longer exists.
        Init = null;
    }
}

/// <summary>
/// 鼠标是否在UI上
/// </summary>
public class IPointerOverUI : MonoBehaviour
{
    public static IPointerOverUI Instance;

    void Awake()
    {
        Instance = this;
    }

    public bool IsPointerOverUIObject()
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = Input.mousePosition;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);
        // Any hit from any raycaster registered with the EventSystem counts.
        return results.Count > 0;
    }
}

/// <summary>
/// 移动贴图时显示移动光标(Resources "Cursor/Move")，松开鼠标后恢复
/// </summary>
public class MouseMoveClass : MonoBehaviour
{
    public static void Initialize()
    {
        Cursor.SetCursor(Resources.Load<Texture2D>("Cursor/Move"), new Vector2(16, 16), CursorMode.Auto);
        // The helper object restores the default cursor and destroys itself on the first frame the
        // left button is up.
        new GameObject("MouseMove").AddComponent<MouseMoveClass>();
    }

    void Update()
    {
        if (!Input.GetMouseButton(0))
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            Destroy(gameObject);
        }
    }
}

/// <summary>
/// 产品列表项拖到场景中铺贴：开始拖动时选中该产品，松开时铺到鼠标下的模型
/// </summary>
public class ProductDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public static bool IsDrag;

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Invokes the item's own click so the product is selected through the same listener a
        // normal click uses.
        GetComponent<Button>().onClick.Invoke();
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Set on each drag movement, so a press without movement leaves it false.
        IsDrag = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        IsDrag = false;
        TextureController.UserTexture.EndProductDrag();
    }
}
