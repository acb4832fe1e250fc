using System;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Product category record. The source gives id and parentid as int, but they are held here as
/// strings.
/// </summary>
public struct ProductMenuData
{

    /// <summary>
    /// id	产品类别对应的编号	int
    /// </summary>
    public string Id;

    /// <summary>
    /// name	产品类别名称	String
    /// </summary>
    public string Name;

    /// <summary>
    /// parentid	父ID	int
    /// </summary>
    public string ParentId;

    /// <summary>
    /// prodiy	提示	String
    /// </summary>
    public string Prodiy;

    /// <summary>
    /// type	类型	String
    /// </summary>
    public string Type;

    public ProductMenuData(string _id, string _name, string _parentid, string _prodiy, string _type)
    {
        Id = _id;
        Name = _name;
        ParentId = _parentid;
        Prodiy = _prodiy;
        Type = _type;
    }

    public override string ToString()
    {
        return Id;
    }
    /// <summary>
    /// Empty placeholder category, with string.Empty in every field.
    /// </summary>
    public static ProductMenuData GetEmpty()
    {
        return new ProductMenuData(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
    }
}
