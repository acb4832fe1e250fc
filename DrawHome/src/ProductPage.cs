/*
 * Product list pages and two panels that reuse them. ProductPage fills a list from ProductData
 * entries and raises Item_Click with the clicked button, whose name is the product id.
 * ProductViewer collects up to a set number of clicked products and passes them to a callback on
 * OK. ProductFavorites shows the favourited products still in the catalogue and opens a clicked
 * one through Product.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections;

/// <summary>
/// 产品列表(项为预设"Prefabs/ProductItem"：按钮名为产品ID，子物体Image、Text)
/// </summary>
public class ProductPage : MonoBehaviour
{
    public delegate void ItemClickEventHandler(Button Btn);
    public event ItemClickEventHandler Item_Click;
    public RectTransform List;                          //产品列表

    public void SetItems(ArrayList products)
    {
        GlobalClass.ClearList(List);
        foreach (ProductData data in products)
        {
            GameObject go = Instantiate(Resources.Load("Prefabs/ProductItem")) as GameObject;
            go.name = data.Id;
            go.transform.SetParent(List, false);
            go.transform.Find("Text").GetComponent<Text>().text = data.Name;
            // Items without a thumbnail file keep the prefab's default image.
            if (File.Exists(data.MinPath))
            {
                go.transform.Find("Image").GetComponent<RawImage>().texture = ImageTool.LoadTexture2DByPath(data.MinPath, true);
            }
            Button btn = go.GetComponent<Button>();
            // The event is checked on each click, so handlers subscribed after the items were
            // built still run.
            btn.onClick.AddListener(() => { if (Item_Click != null) Item_Click(btn); });
        }
    }
}

/// <summary>
/// 选择产品：点击产品依次选入(最多count个)，确定后回调
/// </summary>
public class ProductViewer : MonoBehaviour
{
    public static ProductViewer Init;
    public GameObject Panel;
    public ProductPage Page;
    private int Count;
    private ArrayList Selected;
    private Action<ArrayList> OnSelected;

    void Awake()
    {
        Init = this;
    }

    void Start()
    {
        // Subscribed in Start, so clicks are routed here only after this object's first frame.
        Page.Item_Click += Item_Click;
    }

    public static void Show(int count, Action<ArrayList> onSelected)
    {
        Init.Count = count;
        Init.OnSelected = onSelected;
        Init.Selected = new ArrayList();
        Init.Panel.SetActive(true);
        Init.Page.SetItems(new ArrayList(GlobalClass.Products.Values));
    }

    private void Item_Click(Button Btn)
    {
        // Clicks beyond Count are ignored. Clicking the same product twice adds it twice.
        if (Selected.Count < Count)
        {
            Selected.Add(GlobalClass.Products[Btn.name]);
        }
    }

    public void Ok_Click()
    {
        Panel.SetActive(false);
        // The callback receives the list that was filled, and a new list is made only by the next
        // Show.
        OnSelected(Selected);
    }
}

/// <summary>
/// 收藏列表
/// </summary>
public class ProductFavorites : MonoBehaviour
{
    public static ProductFavorites Init;
    public GameObject Panel;
    public ProductPage Page;

    void Awake()
    {
        Init = this;
    }

    void Start()
    {
        Page.Item_Click += Item_Click;
    }

    /// <summary>
    /// 点击收藏的产品：关闭收藏列表，显示该产品的详细内容
    /// </summary>
    private void Item_Click(Button Btn)
    {
        Panel.SetActive(false);
        Product.Init.Product_Click(Btn);
    }

    public static void Show(ArrayList favorites)
    {
        ArrayList products = new ArrayList();
        foreach (ProductFavoriteData favorite in favorites)
        {
            // Favourites whose product is no longer in the catalogue are skipped, so the page can
            // show fewer items than favorites.
            if (GlobalClass.Products.ContainsKey(favorite.Product_Id))
            {
                products.Add(GlobalClass.Products[favorite.Product_Id]);
            }
        }
        Init.Panel.SetActive(true);
        Init.Page.SetItems(products);
    }
}
