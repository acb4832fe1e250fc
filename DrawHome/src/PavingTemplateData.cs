/*
 * Holds a paving template's name, path and type as strings. ToString returns Mode_Name rather than
 * an id, so list display shows the name.
 */
using UnityEngine.Networking;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public struct PavingTemplateData
{
    public string Mode_Name;

    public string Mode_Ipath;

    public string Mode_Type;

    public PavingTemplateData(string mode_name, string mode_ipath, string mode_type)
    {
        Mode_Name = mode_name;
        Mode_Ipath = mode_ipath;
        Mode_Type = mode_type;
    }
    public override string ToString()
    {
        return Mode_Name;
    }
}
