using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Scene record. ToString returns Scene_ID, not Scene_Number.
/// </summary>
public struct SceneData
{
    /// <summary>
    /// 场景编号
    /// </summary>
    public string Scene_Number;
    /// <summary>
    /// 场景图片
    /// </summary>
    public string Scene_Image;
    /// <summary>
    /// 场景数据
    /// </summary>
    public string Scene_Path;
    /// <summary>
    /// ID
    /// </summary>
    public string Scene_ID;
    /// <summary>
    /// 所属全景
    /// </summary>
    public string Istour;
    /// <summary>
    /// 场景区域
    /// </summary>
    public string Area;
    /// <summary>
    /// VIP
    /// </summary>
    public string VIP;
    public string Scene_Text;
    /// <summary>
    /// 场景类型（0：平铺、1：铺贴）
    /// </summary>
    public int Type;
    /// <summary>
    /// 场景版本
    /// </summary>
    public string Version;

    /// <summary>
    /// 场景数据（主要用于铺贴设计）
    /// </summary>
    /// <param name="id"></param>
    /// <param name="number"></param>
    /// <param name="image"></param>
    /// <param name="path"></param>
    /// <param name="istour"></param>
    /// <param name="area"></param>
    public SceneData(string id, string number, string image, string path, string istour, string area, string vip, string text, int type, string version)
    {
        Scene_ID = id;
        Scene_Number = number;
        Scene_Image = image;
        Scene_Path = path;
        Istour = istour;
        Area = area;
        VIP = vip;
        Scene_Text = text;
        Type = type;
        Version = version;
    }

    /// <summary>
    /// Short form for scenes without paving data: text and version are empty and Type is 0, which
    /// is flat tiling.
    /// </summary>
    public SceneData(string id, string number, string image, string path, string istour, string area, string vip)
    {
        Scene_ID = id;
        Scene_Number = number;
        Scene_Image = image;
        Scene_Path = path;
        Istour = istour;
        Area = area;
        VIP = vip;
        Scene_Text = string.Empty;
        Type = 0;
        Version = string.Empty;
    }

    /// <summary>
    /// This is an instance method, so a SceneData value is needed to call it; the value it returns
    /// does not depend on that instance.
    /// </summary>
    public SceneData GetEmpty()
    {
        return new SceneData(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
    }

    public override string ToString()
    {
        return Scene_ID;
    }
}
