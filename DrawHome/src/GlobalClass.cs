/*
 * Central static state: server addresses and storage paths from environment variables with
 * fallbacks, the product menu and catalog parsed from XML, and the layout table. The static
 * constructor loads products and layouts on first use of any member. A missing data file therefore
 * surfaces as a TypeInitializationException at that point. Helpers cover hashing, URL parameters,
 * clearing UI lists and parsing vector and color text written with three decimals.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Globalization;
using System.Xml;
using System.Security.Cryptography;

/// <summary>
/// 全局设置、路径与数据；设置取自环境变量，默认为本机
/// </summary>
public static class GlobalClass
{
    /// <summary>
    /// The port setting only matters when DRAWHOME_URL is unset. The derived addresses are fixed
    /// once, at type initialization.
    /// </summary>
    public static string NetworkUrl = Setting("DRAWHOME_URL", "http://127.0.0.1:" + Setting("DRAWHOME_PORT", "5080"));   //网站地址
    public static string NetworkApi = NetworkUrl + "/api";                                       //接口地址
    public static string UpdateUrl = NetworkUrl + "/front/?a=update";                            //获取权限页面

    public static string OpenSceneName = string.Empty;      //当前场景
    public static string HideSceneName = string.Empty;      //隐藏的场景
    public static string UnLoadSceneName = string.Empty;    //待卸载的场景

    public static Color SelectModeColor = new Color(0.6f, 0.8f, 1f, 1f);     //拖动产品时选中物体的颜色

    public static string UserProductPid = "99";             //用户添加产品所属的菜单ID

    public static Dictionary<string, ProductData> Products;
    public static List<TreeNode> ProductMenuNodes;
    public static Hashtable HXLayout = new Hashtable();     //户型ID -> 户型节点（子节点 scene、title）

    /// <summary>
    /// The field initializers above run before this constructor, so the addresses exist before data
    /// loads.
    /// </summary>
    static GlobalClass()
    {
        SetProductMenuAndContent();
        foreach (XmlNode node in LoadData("SceneData.xml").SelectNodes("note/layout"))
        {
            // A later layout node with the same id overwrites an earlier one.
            HXLayout[node.Attributes["id"].Value] = node;
        }
    }

    public static string Setting(string name, string defaultValue)
    {
        string value = Environment.GetEnvironmentVariable(name);
        // A variable that is present but empty also falls back to the default.
        return string.IsNullOrEmpty(value) ? defaultValue : value;
    }

    #region 路径
    static string Folder(string path)
    {
        // CreateDirectory does nothing when the folder exists, so the getters that use this both
        // create and return their path.
        Directory.CreateDirectory(path);
        return path;
    }

    public static string GetProduct_Path()
    {
        return Setting("DRAWHOME_PRODUCT_PATH", AppContext.BaseDirectory + "Resources/Product");
    }

    public static string GetUserProduct_Path()
    {
        return Folder(Application.persistentDataPath + "/UserProduct");
    }

    public static string GetAssetBunlde_Path()
    {
        return Folder(Setting("DRAWHOME_ASSETBUNDLE_PATH", Application.persistentDataPath + "/AssetBundle"));
    }

    public static string GetPinhuaImage_Path()
    {
        return GetAssetBunlde_Path() + "/PinhuaImage";
    }

    public static string GetUserPlan_Path()
    {
        return Folder(Application.persistentDataPath + "/UserPlan");
    }

    public static string GetUser_VRPath()
    {
        return Folder(Application.persistentDataPath + "/UserVR");
    }

    /// <summary>
    /// Unlike most path getters, this one and the ZJBDX getter do not create their folder.
    /// </summary>
    public static string GetZDYHP_Path()
    {
        return Application.persistentDataPath + "/ZDYHP";
    }

    public static string GetZJBDX_Path()
    {
        return Application.persistentDataPath + "/ZJBDX";
    }
    #endregion

    public static bool IsEnableVR()
    {
        // VR stays on unless DRAWHOME_VR is set to something other than "1".
        return Setting("DRAWHOME_VR", "1") == "1";
    }

    public static string GetDeviceId()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    public static string MD5Encrypt(string text)
    {
        StringBuilder sb = new StringBuilder();
        foreach (byte b in MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text)))
        {
            // Lowercase hex with two characters per byte, giving 32 characters.
            sb.Append(b.ToString("x2"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// 转义本地路径（保留 / 分隔符），用于 "file://" + 路径
    /// </summary>
    public static string EscapeURL(string path)
    {
        string[] parts = path.Split('/');
        for (int i = 0; i < parts.Length; i++)
        {
            // Each segment is escaped separately so the slashes survive. For example, "/data/my
            // files/a.png" becomes "/data/my%20files/a.png".
            parts[i] = Uri.EscapeDataString(parts[i]);
        }
        return string.Join("/", parts);
    }

    public static string GetUrlParameter(string url, string name)
    {
        // Only the text after the first '?' is searched. The first matching name returns its
        // unescaped value, and an absent name gives an empty string.
        int start = url.IndexOf('?');
        if (start >= 0)
        {
            foreach (string pair in url.Substring(start + 1).Split('&'))
            {
                // Splits into at most two parts, so a value that contains '=' keeps it.
                string[] kv = pair.Split(new char[] { '=' }, 2);
                if (kv.Length == 2 && kv[0] == name)
                {
                    return Uri.UnescapeDataString(kv[1]);
                }
            }
        }
        return string.Empty;
    }

    public static void ClearList(RectTransform list)
    {
        for (int i = 0; i < list.childCount; i++)
        {
            UnityEngine.Object.Destroy(list.GetChild(i).gameObject);
        }
        // Destroy takes effect later, at frame end, so detaching empties the list immediately for
        // code that runs before then.
        list.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    public static Vector2 GetRectSize(RectTransform rect)
    {
        return rect.rect.size;
    }

    #region 字符串转换（读取 ToString("0.000") 的结果）
    /// <summary>
    /// "(1.000, 2.000)" 或 "RGBA(1.000, 0.000, 0.000, 1.000)"，数字为不变区域格式
    /// </summary>
    static float[] ParseValues(string text)
    {
        // Takes everything after the first '(', drops trailing ')', and splits on commas. Leading
        // spaces are accepted by float.Parse, so "RGBA(1.000, 0.000, 0.000, 1.000)" gives four
        // floats.
        string[] parts = text.Substring(text.IndexOf('(') + 1).TrimEnd(')').Split(new char[] { ',' });
        return Array.ConvertAll(parts, part => float.Parse(part, CultureInfo.InvariantCulture));
    }

    public static Vector2 StringToVector2(string text)
    {
        float[] v = ParseValues(text);
        // Extra values are ignored, and too few values throw IndexOutOfRangeException.
        return new Vector2(v[0], v[1]);
    }

    public static Vector3 StringToVector3(string text)
    {
        float[] v = ParseValues(text);
        return new Vector3(v[0], v[1], v[2]);
    }

    public static Vector4 StringToVector4(string text)
    {
        float[] v = ParseValues(text);
        return new Vector4(v[0], v[1], v[2], v[3]);
    }

    public static Color StringToColor(string text)
    {
        float[] v = ParseValues(text);
        return new Color(v[0], v[1], v[2], v[3]);
    }
    #endregion

    #region 产品数据
    public static XmlDocument LoadData(string fileName)
    {
        XmlDocument doc = new XmlDocument();
        // With no resolver, external entities and DTD references are not fetched.
        doc.XmlResolver = null;
        doc.Load(AppContext.BaseDirectory + "Resources/" + fileName);
        return doc;
    }

    /// <summary>
    /// 读取产品菜单与产品：随程序发布的 ProductData.xml，再加上用户产品目录下同格式的 ProductData.xml
    /// </summary>
    public static void SetProductMenuAndContent()
    {
        // Both collections are replaced, so calling this again, as happens after saving a user
        // product, rebuilds them instead of appending.
        Products = new Dictionary<string, ProductData>();
        ProductMenuNodes = new List<TreeNode>();
        ReadProductData(LoadData("ProductData.xml"));
        string userData = GetUserProduct_Path() + "/ProductData.xml";
        if (File.Exists(userData))
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(userData);
            // User data is read second, so a user product with an existing id replaces the bundled
            // one. Menu nodes are appended even when they repeat.
            ReadProductData(doc);
        }
    }

    static string Attr(XmlNode node, string name)
    {
        // A missing attribute reads as an empty string instead of throwing.
        return node.Attributes[name] == null ? string.Empty : node.Attributes[name].Value;
    }

    static void ReadProductData(XmlDocument doc)
    {
        foreach (XmlNode node in doc.SelectNodes("note/menu"))
        {
            ProductMenuNodes.Add(new TreeNode(Attr(node, "id"), Attr(node, "parentid"), Attr(node, "name")));
        }
        foreach (XmlNode node in doc.SelectNodes("note/product"))
        {
            List<string> xiaoguo = new List<string>();
            foreach (XmlNode item in node.SelectNodes("xiaoguo"))
            {
                xiaoguo.Add(Attr(item, "image"));
            }
            List<PeiJian> peijian = new List<PeiJian>();
            foreach (XmlNode item in node.SelectNodes("peijian"))
            {
                peijian.Add(new PeiJian(Attr(item, "image"), Attr(item, "name"), Attr(item, "size")));
            }
            Products[Attr(node, "id")] = new ProductData(Attr(node, "id"), Attr(node, "parentid"), Attr(node, "type"), Attr(node, "name"),
                Attr(node, "min"), Attr(node, "pav"), Attr(node, "big"), Attr(node, "size"), Attr(node, "ptitle"), xiaoguo, peijian);
        }
    }
    #endregion
}
