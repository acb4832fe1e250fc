using UnityEngine;
using System.Collections.Generic;

// Holds the inlays placed in the scene. Object names are "<type>*<id>" (ph01, ph02 or a bundle name).
public class PinhuaController : MonoBehaviour
{
    public static PinhuaController UserController;
    //正在放置拼花时为true，场景点击被忽略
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
