/*
 * Describes catalogue products and their accessories. ProductData keeps image file names in
 * private fields and builds full paths each time they are read. Products whose ParentId equals
 * GlobalClass.UserProductPid resolve under GetUserProduct_Path, and all others resolve under
 * GetProduct_Path. PeiJian images always resolve under GetProduct_Path. Copying the struct copies
 * only the references to its Xiaoguo and Peijian lists, so copies share those lists.
 */
using System.Collections.Generic;
using System;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public struct ProductData
{
    public string Id;    //产品ID

    public string ParentId;     //所属产品菜单ID

    public string Type;    //类型

    public string Name;    //名称

    string _minpath;    //产品小图路径

    string _pavpath;    //铺贴小图路径

    string _bigpath;    //产品大图路径

    public string Size;    //产品尺寸

    public string Ptitle;    //产品展示文字

    public List<string> Xiaoguo;     //产品效果图

    //数据格式：图片名称*长/宽*名称
    public List<PeiJian> Peijian;     //产品配件

    public ProductData(string id, string parentid, string type, string name, string minpath, string pavpath, string bigpath, string size, string ptitle, List<string> xiaoguo, List<PeiJian> peijian)
    {
        Id = id;
        ParentId = parentid;
        Type = type;
        Name = name;
        _minpath = minpath;
        _pavpath = pavpath;
        _bigpath = bigpath;
        Size = size;
        Ptitle = ptitle;
        Xiaoguo = xiaoguo;
        Peijian = peijian;
    }

    public string MinPath
    {
        get
        {
            // The base folder is looked up on every read rather than stored, and MinPath, PavPath
            // and BigPath all choose it in the same way.
            string xPath = ParentId == GlobalClass.UserProductPid ? GlobalClass.GetUserProduct_Path() : GlobalClass.GetProduct_Path();
            return xPath + "/" + _minpath;
        }
    }

    public string PavPath
    {
        get
        {
            string xPath = ParentId == GlobalClass.UserProductPid ? GlobalClass.GetUserProduct_Path() : GlobalClass.GetProduct_Path();
            return xPath + "/" + _pavpath;
        }
    }

    public string BigPath
    {
        get
        {
            string xPath = ParentId == GlobalClass.UserProductPid ? GlobalClass.GetUserProduct_Path() : GlobalClass.GetProduct_Path();
            // An empty big-image name falls back to the paving image. For example, _bigpath "" and
            // _pavpath "p.jpg" give base + "/p.jpg".
            return xPath + "/" + (_bigpath == string.Empty ? _pavpath : _bigpath);
        }
    }

    public override string ToString()
    {
        return Id;
    }

    public static ProductData GetEmpty()
    {
        // Xiaoguo and Peijian are null here, so code that walks those lists needs a null check.
        return new ProductData(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null, null);
    }

}

public class PeiJian
{
    string _image;

    public string Name;

    public string Size;

    public PeiJian(string image, string name, string size)
    {
        _image = image;
        Name = name;
        Size = size;
    }

    public string Image
    {
        get
        {
            // This ignores UserProductPid, unlike the paths on ProductData.
            return GlobalClass.GetProduct_Path() + "/" + _image;
        }
    }

    public override string ToString()
    {
        return Name;
    }
}
