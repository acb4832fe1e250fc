/*
 * Pairs a Texture2D with a GameObject. Copying the struct shares both Unity objects rather than
 * duplicating them.
 */
using UnityEngine;

public struct PinhuaData
{
    /// <summary>
    /// 花型贴图
    /// </summary>
    public Texture2D Image;
    /// <summary>
    /// 花型模型
    /// </summary>
    public GameObject PinhuaObject;

    public PinhuaData(Texture2D _image, GameObject _pinhuaObject)
    {
        Image = _image;
        PinhuaObject = _pinhuaObject;
    }
}
