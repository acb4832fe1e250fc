using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the inlays placed in the scene. Object names are "<type>*<id>" (ph01, ph02 or a bundle name).
/// </summary>
public class PinhuaController : MonoBehaviour
{
    public static PinhuaController UserController;
    /// <summary>
    /// 正在放置拼花时为true，场景点击被忽略
    /// </summary>
    public bool CreatPinhua = false;
    public List<PinhuaData> PinhuaList = new List<PinhuaData>();
    private void Awake()
    {
        if (UserController == null)
        {
            UserController = this;
        }
    }
}
