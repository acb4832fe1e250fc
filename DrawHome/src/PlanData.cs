/*
 * Holds one saved plan as five strings: id, name, scene number, path and creation time. Each is
 * kept exactly as passed, with no parsing. ToString returns Plan_Id, so formatting or list display
 * shows the id.
 */
using UnityEngine.Networking;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;

public struct PlanData
{
    /// <summary>
    /// 方案ID
    /// </summary>
    public string Plan_Id;
    /// <summary>
    /// 方案名称
    /// </summary>
    public string Plan_Name;
    /// <summary>
    /// 方案场景
    /// </summary>
    public string Scene_Number;
    /// <summary>
    /// 方案路径
    /// </summary>
    public string Plan_Path;
    /// <summary>
    /// 创建时间
    /// </summary>
    public string Plan_Time;
    /// <summary>
    /// Each argument maps one-to-one onto a field, in declaration order.
    /// </summary>
    public PlanData(string plan_id, string plan_name, string scene_number, string plan_path, string plan_time)
    {
        Plan_Id = plan_id;
        Plan_Name = plan_name;
        Scene_Number = scene_number;
        Plan_Path = plan_path;
        Plan_Time = plan_time;
    }

    public override string ToString()
    {
        return Plan_Id;
    }
}
