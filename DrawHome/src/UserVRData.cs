using System;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// A user's saved scene entry, linked by SceneNumber. ToString returns Id.
/// </summary>
public struct UserVRData
{
    /// <summary>
    /// 编号
    /// </summary>
    public string Id;
    /// <summary>
    /// 场景编号
    /// </summary>
    public string SceneNumber;
    /// <summary>
    /// 创建时间
    /// </summary>
    public string CreatTime;
    /// <summary>
    /// 场景图片
    /// </summary>
    public string Image;
    /// <summary>
    /// 场景路径
    /// </summary>
    public string Url;
    /// <summary>
    /// 类型
    /// </summary>
    public string Type;

    /// <summary>
    /// Fields are assigned in the same order as the parameters.
    /// </summary>
    public UserVRData(string _id, string _scenenumber, string _creattime, string _image, string _url, string _type)
    {
        Id = _id;
        SceneNumber = _scenenumber;
        CreatTime = _creattime;
        Image = _image;
        Url = _url;
        Type = _type;
    }

    public override string ToString()
    {
        return Id;
    }
}
