/*
 * Expands and collapses a grid list inside a scroll view by tweening its LayoutElement preferred
 * height and rotating a state icon. When the expanded list reaches past the viewport, the view
 * scrolls to the bottom. GetListHeight and AdjustSize compute the grid height in the same way.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
public class ListSwitch : MonoBehaviour {

    /// <summary>
    /// 列表
    /// </summary>
    public RectTransform List;

    /// <summary>
    /// 展开图标
    /// </summary>
    public RectTransform StateIco;

    /// <summary>
    /// 滚动列表
    /// </summary>
    public ScrollRect SR;
    /// <summary>
    /// 打开关闭
    /// </summary>
    public void Switch(Toggle Tog)
    {
        // The toggle is locked until the 0.3 s size tween completes, so clicks cannot start
        // overlapping tweens.
        Tog.interactable = false;
        // The list is shown before growing; on collapse it is hidden only after shrinking to zero.
        List.gameObject.SetActive(true);
        LayoutElement Element = List.GetComponent<LayoutElement>();
        if (Tog.isOn)
        {
            float size = GetListHeight();
            StateIco.DOLocalRotate(new Vector3(0, 0, -90), 0.3f);
            Element.DOPreferredSize(new Vector2(Element.preferredWidth, size), 0.3f).OnComplete(() =>
            {
                Tog.interactable = true;
            });
            StartCoroutine(IMoveBottom(size));
        }
        else
        {
            StateIco.DOLocalRotate(Vector3.zero, 0.3f);
            Element.DOPreferredSize(new Vector2(Element.preferredWidth, 0), 0.3f).OnComplete(() =>
            {
                Tog.interactable = true;
                List.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// 获取列表高度
    /// </summary>
    private float GetListHeight()
    {
        GridLayoutGroup glg = List.GetComponent<GridLayoutGroup>();

        // Rows are the ceiling of childCount / constraintCount: 7 children in 3 columns give 2 + 1
        // = 3 rows.
        int SAll = List.childCount / glg.constraintCount;
        if (List.childCount % glg.constraintCount > 0)
        {
            SAll += 1; 
        }
        float p = 0;
        if (SAll > 1)
        {
            // Spacing falls only between rows, so 3 rows have 2 gaps.
            p = (SAll - 1) * glg.spacing.y;
        }
        float Height2 = SAll * glg.cellSize.y;
        // With padding 10 + 10, 3 rows of height 100 and spacing 5, the height is 20 + 10 + 300 =
        // 330.
        return glg.padding.top + glg.padding.bottom + p + Height2;
    }
    private IEnumerator IMoveBottom(float ListHeight)
    {
        yield return null;
        float MaskBottomY = -GlobalClass.GetRectSize(SR.viewport).y;
        // The list's bottom edge in viewport space is its top minus the full target height,
        // shifted by the content's scroll offset. It is compared with the viewport's bottom edge
        // at minus the viewport height.
        float ListBottomY = List.anchoredPosition.y - ListHeight + SR.content.anchoredPosition.y;
        if (ListBottomY < MaskBottomY)
        {
            SR.DOVerticalNormalizedPos(0, 0.3f);
        }
    }
    /// <summary>
    /// Recomputes the same height for any grid list with a LayoutElement and tweens to it, leaving
    /// toggles and icons alone.
    /// </summary>
    public static void AdjustSize(RectTransform List)
    {
        GridLayoutGroup glg = List.GetComponent<GridLayoutGroup>();

        int SAll = List.childCount / glg.constraintCount;
        if (List.childCount % glg.constraintCount > 0)
        {
            SAll += 1;
        }
        float p = 0;
        if (SAll > 1)
        {
            p = (SAll - 1) * glg.spacing.y;
        }
        float Height2 = SAll * glg.cellSize.y;
        float Height = glg.padding.top + glg.padding.bottom + p + Height2;
        LayoutElement Element = List.GetComponent<LayoutElement>();
        Element.DOPreferredSize(new Vector2(Element.preferredWidth, Height), 0.3f);
    }
}
