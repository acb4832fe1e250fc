/*
 * Holds an editable product record as nine strings, covering the names of its three images and its
 * parent's id and name. ToString returns Id.
 */
using System;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public struct EditProductData
{
    public string Id;

    public string Name;

    public string MinImage;

    public string PutieImage;

    public string BigImage;

    public string Type;

    public string ParentId;

    public string Size;

    public string ParentName;

    /// <summary>
    /// The parameters put _parentname before _size, the reverse of the field order, so callers must
    /// pass the parent name first and the size last.
    /// </summary>
    public EditProductData(string _id, string _name, string _minimage, string _putieimage, string _bigimage, string _type, string _parendid, string _parentname, string _size)
    {
        Id = _id;
        Name = _name;
        MinImage = _minimage;
        PutieImage = _putieimage;
        BigImage = _bigimage;
        Type = _type;
        ParentId = _parendid;
        ParentName = _parentname;
        Size = _size;
    }

    public override string ToString()
    {
        return Id;
    }
}
