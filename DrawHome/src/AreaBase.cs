/*
 * Base class for an area root. Its Width and Height, in meters, are clamped to MinSize, and
 * DrawMesh runs on every real change. Awake reads the layer from the object name and then lets the
 * subclass fill its mode names. Subclasses supply mesh drawing, XML saving, coroutine-based
 * restoring and the list of mode names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// 区域根物体 "AreaNN*层号"；Width、Height 为米，不小于 MinSize，每次改变重建各部件
/// </summary>
public abstract class AreaBase : MonoBehaviour
{
    /// <summary>
    /// 层号，子物体名称为 "R0"+Layer 等
    /// </summary>
    public int Layer;
    /// <summary>
    /// 每层的高度差，叠放的区域不会重叠
    /// </summary>
    public float LayerValue = 0.001f;
    public Vector2 MinSize;
    public List<string> ModeNames = new List<string>();
    private float width = 1;
    private float height = 1;

    public float Width
    {
        set
        {
            // The clamp comes before the comparison. A value below MinSize.x stores MinSize.x, and
            // a redraw happens only if that differs from the current width.
            value = Mathf.Max(value, MinSize.x);
            if (width != value)
            {
                width = value;
                DrawMesh();
            }
        }
        get { return width; }
    }

    public float Height
    {
        set
        {
            value = Mathf.Max(value, MinSize.y);
            if (height != value)
            {
                height = value;
                DrawMesh();
            }
        }
        get { return height; }
    }

    /// <summary>
    /// 层号取自物体名称 "AreaNN*层号"，方案还原时子物体名称与保存的一致
    /// </summary>
    protected void Awake()
    {
        // Throws if the name has no '*' or the text after it isn't an integer. For example,
        // "Area03*2" gives layer 2.
        Layer = int.Parse(name.Split('*')[1]);
        SetModeNames();
    }

    public abstract void DrawMesh();
    public abstract string GetXMLString(string filepath);
    public abstract IEnumerator Reduction(XmlNode node, string filepath);
    public abstract void SetModeNames();
}
