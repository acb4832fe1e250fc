/*
 * Fills the paving screen's product list from one of two sources and hands the chosen texture to
 * TextureController.UserTexture. A series toggle either lists the catalogue products whose
 * ParentId equals the toggle's name, or, for ZDYHP and ZJBDX, lists the .jpg files in a folder.
 * Each entry is a ProductBase prefab whose click calls SelectProduct with a product id or
 * SelectFile with a file path. Both set ProductType and the selected texture name before
 * SetSelectTexture. The static instance set in Awake lets other screens call SelectProduct.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 铺贴界面的产品列表：产品系列、保存的组合(ZDYHP)或转角波打线(ZJBDX)；点击选择贴图去铺贴
/// </summary>
public class LoadProduct : MonoBehaviour
{
    public static LoadProduct LoadProductObject;
    /// <summary>
    /// 产品库中选择去铺贴的产品
    /// </summary>
    public static string ProductId;
    /// <summary>
    /// public、yaoxian、beijingqiang 或组合铺贴的种类
    /// </summary>
    public string ProductType = "public";
    /// <summary>
    /// 当前打开的系列
    /// </summary>
    public string XilieName = string.Empty;
    public RectTransform ProductList;

    void Awake()
    {
        LoadProductObject = this;
    }

    /// <summary>
    /// 系列按钮，按钮名称为系列ID或 ZDYHP、ZJBDX
    /// </summary>
    public void Xilie_ValueChange(Toggle Tog)
    {
        // A toggle group also fires for the toggle being turned off, so only the newly selected
        // toggle rebuilds the list.
        if (Tog.isOn)
        {
            XilieName = Tog.name;
            if (XilieName == "ZDYHP") RefreshZDYHP();
            else if (XilieName == "ZJBDX") RefreshZJBDX();
            else
            {
                // The list is cleared before filling so entries from the previously open series do
                // not remain.
                GlobalClass.ClearList(ProductList);
                foreach (ProductData data in GlobalClass.Products.Values)
                {
                    if (data.ParentId == XilieName)
                    {
                        // data is the foreach variable, so each listener captures its own
                        // product's id.
                        AddItem(data.Name, data.MinPath).onClick.AddListener(() => SelectProduct(data.Id));
                    }
                }
            }
        }
    }

    public void RefreshZDYHP()
    {
        ShowFolder(GlobalClass.GetZDYHP_Path());
    }

    public void RefreshZJBDX()
    {
        ShowFolder(GlobalClass.GetZJBDX_Path());
    }

    void ShowFolder(string path)
    {
        GlobalClass.ClearList(ProductList);
        // A missing folder leaves the list empty instead of throwing from Directory.GetFiles.
        if (!Directory.Exists(path)) return;
        foreach (string file in Directory.GetFiles(path, "*.jpg"))
        {
            string name = Path.GetFileNameWithoutExtension(file);
            // file and name are declared inside the loop, so each listener keeps its own path and
            // name.
            AddItem(name, file).onClick.AddListener(() => SelectFile(file, name));
        }
    }

    Button AddItem(string title, string imagePath)
    {
        GameObject item = Instantiate(Resources.Load("PeiZhuan/ProductBase")) as GameObject;
        item.name = title;
        item.transform.SetParent(ProductList, false);
        item.transform.Find("Name").GetComponent<Text>().text = title;
        item.GetComponent<RawImage>().texture = ImageTool.LoadTexture2DByPath(imagePath, false);
        return item.GetComponent<Button>();
    }

    /// <summary>
    /// 选择产品：尺寸取产品尺寸中的前两个数字(mm)
    /// </summary>
    public void SelectProduct(string id)
    {
        ProductData data = GlobalClass.Products[id];
        // Takes the first two runs of digits in Size and passes them as width and height. For
        // example, "600x1200mm" gives 600 and 1200. Size must contain at least two numbers for
        // size[1] to exist.
        MatchCollection size = Regex.Matches(data.Size, @"\d+");
        ProductType = data.Type;
        TextureController.UserTexture.SelectTextureName = data.Id;
        TextureController.UserTexture.SetSelectTexture(ImageTool.LoadTexture2DByPath(data.PavPath, false), int.Parse(size[0].Value), int.Parse(size[1].Value));
    }

    /// <summary>
    /// 选择保存的组合图片，名称与保存时的 "组合铺贴@模型@产品@种类" 一致
    /// </summary>
    void SelectFile(string file, string name)
    {
        Texture2D tex = ImageTool.LoadTexture2DByPath(file, false);
        string[] parts = name.Split('@');
        // The type is the third '@' field, so "a@b@yaoxian" gives "yaoxian". Names with fewer than
        // three fields fall back to "public".
        ProductType = parts.Length > 2 ? parts[2] : "public";
        TextureController.UserTexture.PavingType = PavingMethod.Convention;
        TextureController.UserTexture.SelectTextureName = "组合铺贴@" + name;
        // The image's pixel width and height are passed as the size, unlike the millimetre sizes
        // that SelectProduct reads from the catalogue.
        TextureController.UserTexture.SetSelectTexture(tex, tex.width, tex.height);
    }
}
