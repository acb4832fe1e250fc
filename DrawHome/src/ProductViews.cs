/*
 * Panels for the main UI, each reached through a static Init set in Awake and shown by activating
 * its Panel. They cover an image browser, a single-image viewer, a tile calculator, help pages, a
 * print list, an order view and the main menu's jump to paving. EditProduct saves a photo with a
 * name and size as a user product. It writes a JPEG and a product element into the user product
 * folder's ProductData.xml, then reloads the catalogue through Product.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.IO;
using System.Xml;

/// <summary>
/// 图片列表查看(从startIndex项开始，上一张/下一张翻看)
/// </summary>
public class uguiShowImageList : MonoBehaviour
{
    public class ImageItem
    {
        public string Caption;
        public string ImagePath;

        public ImageItem(string caption, string imagePath)
        {
            Caption = caption;
            ImagePath = imagePath;
        }
    }

    public static uguiShowImageList Init;
    public GameObject Panel;
    public Image ShowImage;
    public Text Caption;
    private ArrayList Items;
    private int Index;

    void Awake()
    {
        Init = this;
    }

    public static void Show(ArrayList items, int startIndex)
    {
        Init.Items = items;
        Init.Index = startIndex;
        // Turn(0) brings startIndex into range and shows that item before the panel appears.
        Init.Turn(0);
        Init.Panel.SetActive(true);
    }

    /// <summary>
    /// 翻看：step为1显示下一张，-1显示上一张(首尾相接)
    /// </summary>
    public void Turn(int step)
    {
        // Adding Items.Count keeps the value non-negative before the modulo. With 5 items, index 0
        // and step -1 give (0 - 1 + 5) % 5 = 4. A startIndex of 7 with step 0 gives 2. Items must
        // not be empty.
        Index = (Index + step + Items.Count) % Items.Count;
        ImageItem item = (ImageItem)Items[Index];
        ShowImage.sprite = ImageTool.LoadSpritByPath(item.ImagePath, true);
        Caption.text = item.Caption;
    }
}

/// <summary>
/// 查看单张大图
/// </summary>
public class uguiShowProduct : MonoBehaviour
{
    public static uguiShowProduct Init;
    public GameObject Panel;
    public Image ShowImage;
    public Text Caption;

    void Awake()
    {
        Init = this;
    }

    public static void Show(Sprite image, string caption)
    {
        Init.ShowImage.sprite = image;
        Init.Caption.text = caption;
        Init.Panel.SetActive(true);
    }
}

/// <summary>
/// 计算器：铺贴的长、宽(米)与瓷砖的长、宽(毫米)得出所需瓷砖数
/// </summary>
public class JSQView : MonoBehaviour
{
    public static JSQView Init;
    public GameObject Panel;
    public InputField LengthField;                      //长(米)
    public InputField WidthField;                       //宽(米)
    public InputField TileLengthField;                  //瓷砖长(毫米)
    public InputField TileWidthField;                   //瓷砖宽(毫米)
    public Text ResultText;                             //所需瓷砖数

    void Awake()
    {
        Init = this;
    }

    public static void Show()
    {
        Init.Panel.SetActive(true);
    }

    /// <summary>
    /// 计算：每边整块瓷砖(向上取整)，长边块数×宽边块数
    /// </summary>
    public void Calculate_Click()
    {
        decimal length, width, tileLength, tileWidth;
        ResultText.text = string.Empty;
        if (!decimal.TryParse(LengthField.text, out length) || !decimal.TryParse(WidthField.text, out width)
            || !decimal.TryParse(TileLengthField.text, out tileLength) || !decimal.TryParse(TileWidthField.text, out tileWidth)
            || tileLength <= 0 || tileWidth <= 0)
        {
            UguiMessageBox.Show("提示", "请输入正确的数字");
            return;
        }
        // Metres become millimetres by multiplying by 1000, and any part tile counts as a whole
        // one on each side. For example, 3.3 m by 2 m with 600 by 600 tiles gives ceil(5.5) = 6
        // times ceil(3.33) = 4, which is 24. Using decimal keeps 3.3 * 1000 / 600 exactly 5.5.
        ResultText.text = (Math.Ceiling(length * 1000 / tileLength) * Math.Ceiling(width * 1000 / tileWidth)).ToString();
    }
}

/// <summary>
/// 帮助：Panel下与帮助名同名的子物体显示
/// </summary>
public class HelpController : MonoBehaviour
{
    public static HelpController Init;
    public GameObject Panel;

    void Awake()
    {
        Init = this;
    }

    public static void HelpShow(string helpName)
    {
        Init.Panel.SetActive(true);
        for (int i = 0; i < Init.Panel.transform.childCount; i++)
        {
            Transform help = Init.Panel.transform.GetChild(i);
            // Only children named helpName are shown. An unknown name leaves the panel open with
            // every child hidden.
            help.gameObject.SetActive(help.name == helpName);
        }
    }
}

/// <summary>
/// 打印列表
/// </summary>
public class PrintListController : MonoBehaviour
{
    public static PrintListController Init;
    public GameObject Panel;

    void Awake()
    {
        Init = this;
    }

    public static void Show()
    {
        Init.Panel.SetActive(true);
    }
}

/// <summary>
/// 发起订单
/// </summary>
public class ItemOrderController : MonoBehaviour
{
    public static ItemOrderController Init;
    public GameObject Panel;
    public Text OrderText;                              //订单信息
    public Text ProductText;                            //产品名称

    void Awake()
    {
        Init = this;
    }

    public static void Show(string orderInfo, string productId)
    {
        Init.OrderText.text = orderInfo;
        // productId must be a key in GlobalClass.Products.
        Init.ProductText.text = GlobalClass.Products[productId].Name;
        Init.Panel.SetActive(true);
    }
}

/// <summary>
/// 主菜单
/// </summary>
public class MenuController : MonoBehaviour
{
    public static MenuController Init;
    public Canvas UICanvas;                             //主界面
    public Toggle PeiZhuanToggle;                       //铺贴界面

    void Awake()
    {
        Init = this;
    }

    /// <summary>
    /// 进入铺贴界面(产品为LoadProduct.ProductId)
    /// </summary>
    public void SelectPeiZhuan()
    {
        PeiZhuanToggle.isOn = true;
        // LoadProduct.ProductId must already hold a catalogue id when this runs.
        LoadProduct.LoadProductObject.SelectProduct(LoadProduct.ProductId);
    }
}

/// <summary>
/// 免费用户产品编辑：名称、尺寸与相册图片存为"我的产品"(用户产品目录下的ProductData.xml)，再刷新产品目录
/// </summary>
public class EditProduct : MonoBehaviour
{
    public InputField NameField;
    public InputField SizeField;

    /// <summary>
    /// 没有用户自己添加的产品
    /// </summary>
    public static bool IsAllDefault
    {
        get
        {
            // Returns true when no product's ParentId is UserProductPid, including when the
            // catalogue is empty.
            foreach (ProductData data in GlobalClass.Products.Values)
            {
                if (data.ParentId == GlobalClass.UserProductPid)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public static void ShowEditProduct(RectTransform panel)
    {
        panel.gameObject.SetActive(true);
    }

    public void Save_Click()
    {
        // Saving and the catalogue reload happen only inside the callback, after a photo has been
        // chosen.
        ImageViewer.GetImageForPhoto((Texture2D texture) =>
        {
            if (texture == null)
            {
                UguiMessageBox.Show("提示", "操作失败");
                return;
            }
            // The id is "U" plus the current tick count, which differs for saves made at least one
            // 100 ns tick apart.
            SaveUserProduct("U" + DateTime.Now.Ticks, NameField.text, SizeField.text, texture);
            Product.Init.UpdateData();
        }, gameObject);
    }

    /// <summary>
    /// 存为用户产品：图片(min与pav)写入用户产品目录并记入其ProductData.xml
    /// </summary>
    public static void SaveUserProduct(string id, string name, string size, Texture2D texture)
    {
        // One JPEG at quality 100 serves as both the thumbnail (min) and the paving image (pav).
        File.WriteAllBytes(GlobalClass.GetUserProduct_Path() + "/" + id + ".jpg", texture.EncodeToJPG(100));
        string path = GlobalClass.GetUserProduct_Path() + "/ProductData.xml";
        XmlDocument doc = new XmlDocument();
        // A null resolver stops the document from fetching external DTDs or entities while
        // loading.
        doc.XmlResolver = null;
        // A missing file starts from an empty <note/> root, and each product is appended to
        // whatever the root element is.
        doc.LoadXml(File.Exists(path) ? File.ReadAllText(path) : "<note/>");
        XmlElement product = doc.CreateElement("product");
        product.SetAttribute("id", id);
        product.SetAttribute("parentid", GlobalClass.UserProductPid);
        product.SetAttribute("type", "public");
        product.SetAttribute("name", name);
        product.SetAttribute("min", id + ".jpg");
        product.SetAttribute("pav", id + ".jpg");
        // The size text is stored as typed. SelectProduct later reads only its first two numbers.
        product.SetAttribute("size", size);
        doc.DocumentElement.AppendChild(product);
        doc.Save(path);
    }
}
