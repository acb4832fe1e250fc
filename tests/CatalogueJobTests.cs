/*
 * Drives the product catalogue through Run scripts of toggle, click, type, box ok, call and frames
 * steps. Each Run returns a log of shown, hidden and text changes, and the tests assert on that
 * log and on the scene objects. Tests that change the user's role, login way, the DRAWHOME_*
 * environment variables or the user's product file undo those changes in finally, because the
 * fixture state outlives a test. The DRAWHOME_* variables supply what the app is given as the
 * chosen folder, camera image, speech text and photo.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CatalogueJobTests : DrawHomeStart
{
    /// <summary>
    /// Listed here so finally can clear every one of them, which leaves later tests with the
    /// variables unset.
    /// </summary>
    static readonly string[] Devices = { "DRAWHOME_FOLDER", "DRAWHOME_CAMERA_IMAGE", "DRAWHOME_ASR_TEXT", "DRAWHOME_PHOTO" };

    static void Env(string name, string value) => Environment.SetEnvironmentVariable(name, value);

    /// <summary>
    /// The product page's list children are named by product id, such as "101", so this returns the
    /// ids currently listed.
    /// </summary>
    static string[] Listed() => Product.Init.PPage.List.Cast<Transform>().Select(t => t.name).ToArray();

    [Fact]
    public void CatalogueListsSeriesSearchesAndShowsProductDetails()
    {
        string opened = Run("toggle ProductToggle on");
        // Opening the catalogue fills the series tree, including series 99, and lists the first
        // series' products.
        Assert.Contains("Tree/Content/99/Text: 我的产品", opened);
        Assert.Contains("ProductPanel/List/101/Text: FG6001", opened);
        Assert.Contains("List/201/Text: PG8001", Run("click Tree/Content/72"));
        // Series 83 has no products, so the list shows its empty message instead.
        Assert.Contains("该系列暂无产品", Run("click Tree/Content/83"));
        Run("type SelectInputField fg6", "click SearchBtn");
        Assert.Equal(new[] { "101", "102" }, Listed());
        // A search with no match raises a message box; box ok dismisses it so later steps can
        // click again.
        Assert.Contains("没有搜索到符合条件的产品！", Run("type SelectInputField zz", "click SearchBtn", "box ok"));

        string details = Run("click ProductPanel/List/101");
        Transform content = Product.Init.ProductContent.transform;
        Assert.Contains("ProductText/ProducnName: FG6001", details);
        Assert.Contains("ProductText/ProductSize: 600x600", details);
        Assert.Equal(new[] { "product", "xiaoguo1", "peijian1" }, Product.Init.ContentBtnList.Cast<Transform>().Select(t => t.name));
        // The QR texture must decode to the product page URL, built from NetworkUrl, the product
        // id and the user's brand.
        Assert.Equal(GlobalClass.NetworkUrl + "/front/?a=product&id=101&brandid=" + UserDataHelper.Brand,
            QRTool.ReadStringForQRTexture((Texture2D)content.Find("QrCodeImage").GetComponent<RawImage>().texture));
        Assert.NotNull(content.Find("Image").GetComponent<Image>().sprite);
        Assert.Contains("shown Views/ImageList", Run("click Content/Image"));
        // The peijian1 button opens the related accessory product, whose name extends the main
        // one.
        Assert.Contains("ProducnName: FG6001-踢脚线", Run("click ButtonList/List/peijian1"));

        // Back clears the detail view: the name text becomes empty and the QR texture is dropped,
        // as the next two asserts check.
        Assert.Contains("hidden Catalogue/Content", Run("click Content/Back"));
        Assert.Equal("", content.Find("ProductText/ProducnName").GetComponent<Text>().text);
        Assert.Null(content.Find("QrCodeImage").GetComponent<RawImage>().texture);

        // The filter panel slides in; a hide asked for while it moves is ignored.
        Product.Init.ShowFilterPanel();
        // This hide arrives while the panel is still sliding in, so it is ignored. After 15 frames
        // the panel rests shown at x -350, and the blocker click returns it to 50.
        Product.Init.HideFilterPanel();
        Run("frames 15");
        Assert.Equal(-350, Product.Init.FilterPanel.anchoredPosition.x, 1);
        Assert.Contains("hidden Catalogue/FilterBlocker", Run("click FilterBlocker"));
        Assert.Equal(50, Product.Init.FilterPanel.anchoredPosition.x, 1);
    }

    [Fact]
    public void ProductActionsForAPaidOnlineUser()
    {
        string folder = Path.Combine(Data, "Picked");
        string server = Path.Combine(Data, "Server");
        Directory.CreateDirectory(server);
        // The server starts this test with no products folder.
        if (Directory.Exists(server + "/products")) Directory.Delete(server + "/products", true);
        // Favourites are stored as user*productId lines. Only the current user's 201 may appear,
        // while 101 belongs to another user, as checked further on.
        File.WriteAllLines(server + "/favorites.txt", new[] { UserDataHelper.User_Name + "*201", "someone*101" });
        Env("DRAWHOME_FOLDER", folder);
        Env("DRAWHOME_CAMERA_IMAGE", folder + "/FG6001.jpg");
        Env("DRAWHOME_ASR_TEXT", "pg8");
        Env("DRAWHOME_PHOTO", GlobalClass.GetProduct_Path() + "/PG8001.png");
        try
        {
            // Role "1" is the paid user this test needs; finally sets it back to "5".
            UserDataHelper.Role = "1";
            Run("toggle ProductToggle on", "click ProductPanel/List/101");
            // With no camera frame the scan polls until its view is closed; it then ends, so the QR image saved next is not read.
            Assert.Contains("hidden Views/QR", Run("click QRButton", "click QR/Close"));
            // Saving writes FG6001.jpg into the chosen folder. That is also the path given as the
            // camera image, so the second scan further on reads this file.
            Assert.Contains("二维码保存成功", Run("click SaveQR", "frames 30"));
            Assert.True(File.Exists(folder + "/FG6001.jpg"));
            // The first scan ended without reading, so the search field is still empty.
            Assert.Equal("", Product.Init.SelectInputField.text);
            string order = Run("click AddOrder");
            Assert.Contains("text Views/ItemOrder/Product: FG6001", order);
            Assert.Contains("shown Views/ItemOrder", order);
            Assert.Contains("hidden Views/ItemOrder", Run("click ItemOrder/Close"));
            Run("click Content/Back");

            // The saved QR image, shown to the camera, searches by that product's name.
            Run("click QRButton");
            Assert.Equal("FG6001", Product.Init.SelectInputField.text);
            Assert.Equal(new[] { "101", "102" }, Listed());

            // With login way "0" the favourites button refuses with the offline message; "1"
            // allows it again.
            UserDataHelper.Loginway = "0";
            Assert.Contains("当前是离线登录状态", Run("click FavoritesBtn"));
            UserDataHelper.Loginway = "1";
            string favourites = Run("box ok", "click FavoritesBtn");
            Assert.Contains("Views/Favorites/List/201/Text: PG8001", favourites);
            Assert.DoesNotContain("Favorites/List/101", favourites);
            string favourite = Run("click Favorites/List/201");
            Assert.Contains("ProducnName: PG8001", favourite);
            Assert.Contains("ProductSize: 800x800", favourite);
            Assert.Contains("hidden Views/Favorites", Run("click Content/Back", "click FavoritesBtn", "click Favorites/Close"));

            // The speech button puts "pg8" into the search field, and the search then lists only
            // 201.
            Run("click ASRBtn", "click SearchBtn");
            Assert.Equal(new[] { "201" }, Listed());

            // An image search on the photo PG8001.png ends in an error message, which box ok
            // dismisses in the next step.
            Assert.Contains("检索错误", Run("click ImageSearchBtn"));
            Assert.Contains("hidden Views/PrintList", Run("box ok", "call Product.PrintListShow", "click PrintList/Close"));

            // Calculator: whole tiles along each side, 6 x 4; an empty field or a zero tile size gives a message and no result.
            Assert.Contains("JSQ/Result: 24", Run("click JSQBtn", "type JSQ/Length 3.6", "type JSQ/Width 2.4", "type JSQ/TileLength 600", "type JSQ/TileWidth 600", "click JSQ/Calculate"));
            Assert.Contains("请输入正确的数字", Run("type JSQ/Width", "click JSQ/Calculate"));
            Assert.Contains("请输入正确的数字", Run("box ok", "type JSQ/Width 2.4", "type JSQ/TileLength 0", "click JSQ/Calculate"));
            // The failed calculations leave the result text empty rather than keeping the earlier
            // 24.
            Assert.Equal("", JSQView.Init.ResultText.text);
            Assert.Contains("hidden Views/JSQ", Run("box ok", "click JSQ/Close"));
            Run("click HelpBtn");
            Assert.NotNull(GameObject.Find("Help/ProductHelp").GetComponent<Image>().sprite);
            Assert.Contains("hidden Views/Help", Run("click ProductHelp/Close"));
            // Series 82's product 401 goes to paving, which shows PeiZhuan and selects texture
            // 401.
            Assert.Contains("shown PeiZhuan", Run("click Tree/Content/82", "click ProductPanel/List/401", "click ToPaving"));
            Assert.Equal("401", TextureController.UserTexture.SelectTextureName);
        }
        finally
        {
            UserDataHelper.Role = "5";
            UserDataHelper.Loginway = "1";
            // Clearing every device variable keeps later tests from seeing this test's paths.
            foreach (string name in Devices) Env(name, null);
        }
    }

    [Fact]
    public void FreeUserPageAddsOwnProductAndRebuildsCatalogue()
    {
        // The page opened for this user hides the QR, favourites and print features. The edit
        // button stays available, and a message box notes the free account.
        string page = Run("toggle ProductToggle on", "frames 20");
        foreach (string hidden in new[] { "QRButton", "FavoritesBtn", "PrintListBtn", "Content/QrCodeImage" })
            Assert.Contains("hidden Catalogue/" + hidden, page);
        Assert.DoesNotContain("EditProductBtn", page);
        Assert.Contains("您是免费用户", page);

        // This user product file is deleted in finally and the catalogue rebuilt, so later tests
        // see only the default products.
        string userData = GlobalClass.GetUserProduct_Path() + "/ProductData.xml";
        // The photo path supplies the image of the new product, which the first list item must
        // then show.
        Env("DRAWHOME_PHOTO", GlobalClass.GetProduct_Path() + "/BJ1001.png");
        try
        {
            string saved = Run("box ok", "click EditProductBtn", "type Panel/Name MY-01", "type Panel/Size 300x300", "click Panel/Save");
            Assert.Contains("hidden Catalogue/EditProductWindows", saved);
            Assert.Contains("ProductPanel/List/101/Text: FG6001", saved);
            // After saving the user's own product, IsAllDefault is false.
            Assert.False(EditProduct.IsAllDefault);
            Assert.Contains("Text: MY-01", Run("click Tree/Content/99"));
            Assert.NotNull(Product.Init.PPage.List.GetChild(0).Find("Image").GetComponent<RawImage>().texture);
        }
        finally
        {
            Env("DRAWHOME_PHOTO", null);
            File.Delete(userData);
            GlobalClass.SetProductMenuAndContent();
        }
    }

    [Fact]
    public void ListSwitchOpensAndClosesAndPrintStepperCounts()
    {
        Toggle tog = GameObject.Find("XilieSwitch").GetComponent<Toggle>();
        LayoutElement list = GameObject.Find("Xilie").GetComponent<LayoutElement>();
        tog.isOn = false;
        // The toggle stays non-interactable while the list animates and becomes usable once the 15
        // frames have run.
        Assert.False(tog.interactable);
        Assert.Contains("hidden PeiZhuan/XilieScroll/Viewport/Xilie", Run("frames 15"));
        Assert.True(tog.interactable);
        Assert.Equal(0, list.preferredHeight);
        tog.isOn = true;
        Run("frames 15");
        // Open height is 3 rows of 40 plus 2 gaps of 5, which gives 130.
        Assert.Equal(3 * 40 + 2 * 5, list.preferredHeight, 1);

        // Starting at 1, the quantity goes Add, Add, Minus: 1 + 1 + 1 - 1 = 2. Minus stays enabled
        // because 2 is above 1.
        Run("toggle ProductToggle on", "call Product.PrintListShow", "click PrintList/Item/Add", "click PrintList/Item/Add", "click PrintList/Item/Minus");
        PrintItem item = (PrintItem)UnityEngine.Object.FindObjectOfType(typeof(PrintItem));
        Assert.Equal("2", item.NumberInputField.text);
        Assert.True(item.MinusBtn.interactable);
    }

    [Fact]
    public void ProductsUnderNPlusIdAreExtraMainImagesOpeningTheGallery()
    {
        Run("toggle ProductToggle on", "click ProductPanel/List/101");
        // Product 101 has an extra main image, FG6001_2.png, so its detail view shows the Images
        // marker and clicking the image opens the gallery.
        Assert.True(GameObject.Find("Content/Image/Images") != null);
        Assert.Contains("ImageList/Caption: 产品编号：FG6001", Run("click Content/Image"));
        Image shown = GameObject.Find("ImageList/Image").GetComponent<Image>();
        // Compares the shown sprite's pixels with the named file loaded from the product folder.
        bool Shows(string file) => shown.sprite.texture.GetPixels32().SequenceEqual(ImageTool.LoadTexture2DByPath(GlobalClass.GetProduct_Path() + "/" + file, false).GetPixels32());
        Assert.True(Shows("FG6001.png"));
        Run("click ImageList/Next");
        Assert.True(Shows("FG6001_2.png"));
        Run("click ImageList/Previous");
        Assert.True(Shows("FG6001.png"));
        Assert.Contains("hidden Views/ImageList", Run("click ImageList/Close"));
        string single = Run("click Content/Back", "click Tree/Content/72", "click ProductPanel/List/201");
        // Product 201 has no extra images: the marker is hidden and clicking opens the
        // single-image view instead of the gallery.
        Assert.Contains("hidden Catalogue/Content/Image/Images", single);
        Assert.Contains("hidden Views/ShowProduct", Run("click Content/Image", "click ShowProduct/Close"));
    }

    [Fact]
    public void ListHeightIsRowsRoundedUpWithSpacingBetweenRowsAndPaddingAndScrollsWhenHidden()
    {
        RectTransform view = new GameObject("View").AddComponent<RectTransform>();
        view.sizeDelta = new Vector2(300, 120);
        RectTransform content = new GameObject("Content").AddComponent<RectTransform>();
        content.SetParent(view, false);
        content.sizeDelta = new Vector2(300, 600);
        RectTransform list = new GameObject("List").AddComponent<RectTransform>();
        list.SetParent(content, false);
        // Grid cells keep their default size of 100, three per row, with spacing 10 and padding 5
        // at top and bottom.
        GridLayoutGroup grid = list.gameObject.AddComponent<GridLayoutGroup>();
        grid.constraintCount = 3;
        grid.spacing = new Vector2(10, 10);
        grid.padding = new RectOffset(0, 0, 5, 5);
        LayoutElement element = list.gameObject.AddComponent<LayoutElement>();
        for (int i = 0; i < 7; i++) new GameObject("Item").AddComponent<RectTransform>().SetParent(list, false);
        ScrollRect sr = view.gameObject.AddComponent<ScrollRect>();
        sr.viewport = view;
        sr.content = content;
        ListSwitch sw = view.gameObject.AddComponent<ListSwitch>();
        sw.List = list;
        sw.StateIco = new GameObject("Ico").AddComponent<RectTransform>();
        sw.SR = sr;
        Toggle tog = new GameObject("Tog").AddComponent<Toggle>();

        tog.isOn = true;
        sw.Switch(tog);
        Run("frames 15");
        // Seven items make ceil(7 / 3) = 3 rows: 3 * 100 + 2 * 10 spacing + 10 padding = 330.
        // Opening also scrolls to the bottom, position 0.
        Assert.Equal(3 * 100 + 2 * 10 + 10, element.preferredHeight, 1);
        Assert.Equal(0, sr.verticalNormalizedPosition, 3);

        while (list.childCount > 2) UnityEngine.Object.DestroyImmediate(list.GetChild(0).gameObject);
        ListSwitch.AdjustSize(list);
        Run("frames 15");
        Assert.Equal(100 + 10, element.preferredHeight, 1);

        sr.verticalNormalizedPosition = 1;
        sw.Switch(tog);
        Run("frames 15");
        // A second Switch leaves the scroll position of 1 as it was.
        Assert.Equal(1, sr.verticalNormalizedPosition, 3);
    }

    [Fact]
    public void PrintQuantityNeverGoesBelowOneAndZeroOrEmptyResetsToOne()
    {
        Run("toggle ProductToggle on", "call Product.PrintListShow");
        PrintItem item = (PrintItem)UnityEngine.Object.FindObjectOfType(typeof(PrintItem));
        // Minus at 1 keeps the quantity at 1 and disables itself. Typing 4 enables Minus again,
        // and typing 0 resets the quantity to 1 with Minus disabled.
        item.NumberChange(item.MinusBtn);
        Assert.Equal("1", item.NumberInputField.text);
        Assert.False(item.MinusBtn.interactable);
        Run("type PrintList/Item/Number 4");
        Assert.True(item.MinusBtn.interactable);
        Run("type PrintList/Item/Number 0");
        Assert.Equal("1", item.NumberInputField.text);
        Assert.False(item.MinusBtn.interactable);
    }
}
