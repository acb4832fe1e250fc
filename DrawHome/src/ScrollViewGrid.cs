using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lays the items of the scroll view's content out column by column, Rows items per column,
/// and sizes the content to them (horizontal scrolling).
/// </summary>
public class ScrollViewGrid : MonoBehaviour
{
    public Vector2 CellSize = new Vector2(240, 200);
    public Vector2 Spacing = new Vector2(10, 10);
    public int Rows = 1;
    void LateUpdate()
    {
        RectTransform Content = GetComponent<ScrollRect>().content;
        for (int i = 0; i < Content.childCount; i++)
        {
            Content.GetChild(i).GetComponent<RectTransform>().anchoredPosition = new Vector2((i / Rows) * (CellSize.x + Spacing.x), -(i % Rows) * (CellSize.y + Spacing.y));
        }
        int Columns = (Content.childCount + Rows - 1) / Rows;
        Content.sizeDelta = new Vector2(Columns * (CellSize.x + Spacing.x), Content.sizeDelta.y);
    }
}
