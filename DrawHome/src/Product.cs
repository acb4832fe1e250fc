/*
 * Drives a product browsing screen: it lists products from the shared GlobalClass.Products
 * dictionary into PPage, opens a detail view with a column of image-selector toggles, and offers
 * search, favorites, QR share/save/print and order requests. Control enters through tree-menu
 * callbacks, the PPage item-click event and UI button handlers, and the coroutines and WWW
 * callbacks do the actual work. ContentData, ProductImages and ProductShareUrl hold the open
 * product's state. CreatProductContent sets them, ChangeImage, the share, save and print handlers
 * read them, and Back resets them. Free-user behaviour is chosen once in Start from
 * UserDataHelper.Role.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine.Events;

/// <summary>
/// Scene singleton component; other classes reach it through the static Init field.
/// </summary>
public class Product : MonoBehaviour{

    /// <summary>
    /// Set only by the first instance to run Awake, so a later instance never replaces it.
    /// </summary>
    public static Product Init;
    public GameObject ProductPanelObjcet;
    public ProductPage PPage;
    public GameObject ProductContent;                                   //显示具体产品
    public RectTransform ContentBtnList;                                //具体产品左侧的图片选择Tog按钮列表
    public MyTreeView TreeViewMenu;                                     //左侧的产品系列菜单树列表
    public RectTransform FilterPanel;                                   //筛选条件
    public GameObject FilterBlocker;                                    //点击筛选条件外部隐藏筛选条件按钮
    /// <summary>
    /// Guards the filter panel tweens so that a show and a hide cannot overlap; the OnComplete
    /// callbacks clear it.
    /// </summary>
    private bool AnimPlay = false;
    /// <summary>
    /// Name of the selector toggle that is currently on ("product", "xiaoguoN" or "peijianN").
    /// XiaoGuoShow_Click reads it to choose between the gallery and the single-image viewer.
    /// </summary>
    private string ShowImageName;
    /// <summary>
    /// Holds the product whose details are open. Back replaces it with ProductData.GetEmpty() when
    /// the detail view is left.
    /// </summary>
    private ProductData ContentData = ProductData.GetEmpty();
    /// <summary>
    /// Id of the last product opened. It is static so that SceneBtn_Click can pass it to
    /// LoadProduct.ProductId.
    /// </summary>
    public static string ProductId;
    /// <summary>
    /// Main image path first, then the BigPath of each product whose ParentId is "N" plus the open
    /// product's Id. GetProductImages rebuilds it each time a product is opened.
    /// </summary>
    private List<string> ProductImages = new List<string>();            //产品图片
    public InputField SelectInputField;

    //扫一扫显示
    private string ProductShareUrl = string.Empty;
    /// <summary>
    /// Hidden in Start whatever the role.
    /// </summary>
    public GameObject PrintListBtn;

    // >>>免费用户添加
    [Header("免费用户功能")]
    public GameObject EditProductBtn;
    public RectTransform EditProductPanel;
    public GameObject FavoritesBtn;
    public GameObject EditProductWindows;
    // <<<

    public GameObject QRButton;

    void Awake(){
        if (Init == null){
            Init = this;
        }
    }

	void Start () {

        // Frees assets left unreferenced by the previous screen before this one builds its UI.
        Resources.UnloadUnusedAssets();

        // Clicking a product in the paged list calls Product_Click with the clicked button, whose
        // name is the product id.
        PPage.Item_Click += new ProductPage.ItemClickEventHandler(Product_Click);
        ProductContent.SetActive(false);
        // Builds the series tree from the global menu nodes. The tree is expected to call
        // MenuStart and MenuClick back into this class.
        TreeViewMenu.Initialize(GlobalClass.ProductMenuNodes, "6");
        ProductContent.transform.Find("QrCodeImage/Share").gameObject.SetActive(false);
        ProductContent.transform.Find("QrCodeImage/Print").gameObject.SetActive(false);
        PrintListBtn.SetActive(false);
        EditProductWindows.SetActive(false);

        // >>>免费用户添加
        if (UserDataHelper.Role == "5"){
            EditProductBtn.SetActive(true);
            ProductContent.transform.Find("QrCodeImage").gameObject.SetActive(false);
            QRButton.SetActive(false);
            FavoritesBtn.SetActive(false);
            // Delayed by half a second, so the prompt appears after the screen has started up
            // rather than during Start.
            Invoke("Message", 0.5f);
            PrintListBtn.SetActive(false);
        }
        else{
            EditProductBtn.SetActive(false);
        }
        // <<<
    }

    void Message(){
        // The prompt appears only while EditProduct.IsAllDefault is true.
        if (EditProduct.IsAllDefault){
            UguiMessageBox.Show("提示", "您是免费用户，请点击右上角《添加产品》按钮先来添加一款属于您自己的产品吧");
        }
    }

    /// <summary>
    /// 菜单内容开始加载
    /// </summary>
    public void MenuStart(MyTreeView Tree){
        // Loads the products of the tree's first selected item when the menu starts.
        StartCoroutine(GetProduct(Tree.FristSelectItemId));
    }

    /// <summary>
    /// 左侧菜单点击
    /// </summary>
    public void MenuClick(MyTreeView Tree){
        // Only leaf series load a product list; clicking a node with children does nothing here.
        if(!Tree.SelectItem.HaveChild){
            StartCoroutine(GetProduct(Tree.SelectItem.Data.Id));
        }
    }
    
    /// <summary>
    /// 获取指定产品列表
    /// </summary>
    IEnumerator GetProduct(string parentid){
        // Linear scan of every product, keeping those whose ParentId equals the series id. A
        // series with no direct children produces an empty page plus a prompt.
        ArrayList products = new ArrayList();
        foreach(string key in GlobalClass.Products.Keys){
            ProductData data = GlobalClass.Products[key];
            if (data.ParentId == parentid){
                products.Add(data);
            }
        }
        PPage.SetItems(products);
        // Waits one frame after SetItems, so the emptied list is applied before the message box
        // opens.
        yield return null;
        if(products.Count == 0){
            UguiMessageBox.Show("提示", "该系列暂无产品", UguiMessageButtonStyle.Ok);
        }
    }

    //>>>
    public void Help_Click(){
        HelpController.HelpShow("ProductHelp");
    }

    /// <summary>
    /// Closes the editor and rebuilds the product data and menu from scratch. The dictionary is
    /// cleared and nulled before SetProductMenuAndContent repopulates GlobalClass.Products and
    /// ProductMenuNodes, and the tree is then reinitialised from the new nodes.
    /// </summary>
    public void UpdateData(){
        EditProductWindows.SetActive(false);
        GlobalClass.Products.Clear();
        GlobalClass.Products = null;
        GlobalClass.ProductMenuNodes = null;
        GlobalClass.SetProductMenuAndContent();
        TreeViewMenu.Initialize(GlobalClass.ProductMenuNodes,"6");
    }

    public void ShowEditProduct(){
        EditProductWindows.SetActive(true);
        EditProduct.ShowEditProduct(this.EditProductPanel);
    }
    //<<<

    #region 产品详细内容

    /// <summary>
    /// 点击某个产品
    /// </summary>
    public void Product_Click(Button Btn){
        // Swaps the list panel for the detail panel before building the detail content in a
        // coroutine.
        ProductPanelObjcet.gameObject.SetActive(false);
        ProductContent.SetActive(true);
        StartCoroutine(CreatProductContent(Btn.name));
    }

    private void ClearList(RectTransform List){
        // Destroy is deferred until the end of the frame, so childCount stays constant while this
        // loop runs.
        for (int i = 0; i < List.childCount; i++){
            Destroy(List.GetChild(i).gameObject);
        }
        // Detaching right away empties the container in the same frame. The childCount > 2 check
        // in CreatProductContent then counts only the newly added buttons.
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 搜索产品列表
    /// </summary>
    public void SelectProduct(InputField SelectText)
    {
        // An empty search box starts no search.
        if (SelectText.text != string.Empty){
            StartCoroutine(GetSelectProduct(SelectText.text));
        }
    }

    IEnumerator GetSelectProduct(string SelectText)
    {
        yield return null;
        ArrayList products = new ArrayList();
        foreach (string key in GlobalClass.Products.Keys)
        {
            ProductData data = GlobalClass.Products[key];
            // Upper-casing both sides makes this a case-insensitive substring match. For example,
            // "ab" matches the name "XAB-01".
            if (data.Name.ToUpper().Contains(SelectText.ToUpper()))
            {
                products.Add(data);
            }
        }
        // When nothing matches, the previously displayed list stays on the page and only a message
        // is shown.
        if (products.Count == 0)
        {
            UguiMessageBox.Show("提示", "没有搜索到符合条件的产品！", UguiMessageButtonStyle.Ok);
        }
        else
        {
            PPage.SetItems(products);
        }
        Resources.UnloadUnusedAssets();
    }

    //需要协程上场，因为在关闭某一对象的同时开启另一个对象会导致短暂的异常
    IEnumerator CreatProductContent(string id)
    {
        ProductId = id;
        RectTransform Content = ProductContent.GetComponent<RectTransform>();
        ClearList(ContentBtnList);
        // Horizontal scrolling starts off and is re-enabled below only when there are more than
        // two selector buttons.
        Content.Find("ButtonList").GetComponent<ScrollRect>().horizontal = false;
        ContentBtnList.anchoredPosition = new Vector2(0, 0);
        yield return null;
        // An unknown id leaves the panel empty except for the cleared button list.
        if (GlobalClass.Products.ContainsKey(id))
        {
            ContentData = GlobalClass.Products[id];
            GetProductImages();
            // Hides the large image until a selector toggle turns on and ChangeImage fills it.
            Content.FindChild("Image").gameObject.SetActive(false);
            Content.FindChild("ProductText/XilieName").GetComponent<Text>().text =
                TreeViewMenu.SelectItem != null ? TreeViewMenu.SelectItem.Data.Title : string.Empty;

            Content.FindChild("ProductText/ProducnName").GetComponent<Text>().text = ContentData.Name;
            Content.FindChild("ProductText/ProductSize").GetComponent<Text>().text = ContentData.Size;

            // This one URL feeds the on-screen QR code, ShareProduct, SaveQRImage and PrintQR.
            ProductShareUrl = GlobalClass.NetworkUrl + "/front/?a=product&id=" + id + "&brandid=" + UserDataHelper.Brand;
            Content.Find("QrCodeImage").GetComponent<RawImage>().texture = QRTool.CreatQRTextureForString(ProductShareUrl);

            #region 左侧图片选择器
            // Adds the main-image button first, then one button per Xiaoguo entry and one per
            // Peijian entry. Each button's name encodes its kind and its 1-based index, which
            // ChangeImage parses back.
            GameObject productBtn = Instantiate(Resources.Load("Prefabs/ProductContentBtn")) as GameObject;
            productBtn.name = "product";
            productBtn.transform.Find("Label").GetComponent<Text>().text = "产品主图";
            productBtn.transform.SetParent(ContentBtnList, false);
            productBtn.transform.localScale = new Vector3(1, 1, 1);
            // All buttons share the container's ToggleGroup, so only one of them is on at a time.
            productBtn.GetComponent<Toggle>().group = ContentBtnList.GetComponent<ToggleGroup>();
            productBtn.GetComponent<ToggleValueChange>().ValueChange += ChangeImage;
            for (int i = 0; i < ContentData.Xiaoguo.Count; i++){
                GameObject XiaoGuoBtn = Instantiate(Resources.Load("Prefabs/ProductContentBtn")) as GameObject;
                XiaoGuoBtn.name = "xiaoguo" + (i + 1).ToString();
                XiaoGuoBtn.transform.Find("Label").GetComponent<Text>().text = "效果图" + (i + 1).ToString();
                XiaoGuoBtn.transform.SetParent(ContentBtnList, false);
                XiaoGuoBtn.transform.localScale = new Vector3(1, 1, 1);
                XiaoGuoBtn.GetComponent<Toggle>().group = ContentBtnList.GetComponent<ToggleGroup>();
                XiaoGuoBtn.GetComponent<ToggleValueChange>().ValueChange += ChangeImage;
            }
            for (int i = 0; i < ContentData.Peijian.Count; i++){
                GameObject Peijian = Instantiate(Resources.Load("Prefabs/ProductContentBtn")) as GameObject;
                Peijian.name = "peijian" + (i + 1).ToString();
                Peijian.transform.Find("Label").GetComponent<Text>().text = "配件" + (i + 1).ToString();
                Peijian.transform.SetParent(ContentBtnList, false);
                Peijian.transform.localScale = new Vector3(1, 1, 1);
                Peijian.GetComponent<Toggle>().group = ContentBtnList.GetComponent<ToggleGroup>();
                Peijian.GetComponent<ToggleValueChange>().ValueChange += ChangeImage;
            }
            // With the main button, for example, one Xiaoguo entry and no Peijian entries,
            // childCount is 2 and scrolling stays off. A third button turns scrolling on.
            if (ContentBtnList.childCount > 2)
            {
                Content.Find("ButtonList").GetComponent<ScrollRect>().horizontal = true;
            }
            // Switched on last, after every button is in the group, so the main image is the
            // initial selection.
            productBtn.GetComponent<Toggle>().isOn = true;
            #endregion
        }
    }

    #endregion

    /// <summary>
    /// 跳转到应用设置界面
    /// </summary>
    public void SceneBtn_Click(){
        // Hands the open product id to the next scene before switching menus.
        LoadProduct.ProductId = ProductId;
        MenuController.Init.SelectPeiZhuan();
    }

    /// <summary>
    /// 查看主图
    /// </summary>
    public void XiaoGuoShow_Click(Image XG){
        RectTransform Content = ProductContent.GetComponent<RectTransform>();
        // Reads the name and size from the labels rather than from ContentData, so the caption
        // follows whichever selector is on, including an accessory's own name and size.
        string name = Content.FindChild("ProductText/ProducnName").GetComponent<Text>().text;
        string size = Content.FindChild("ProductText/ProductSize").GetComponent<Text>().text;
        string nameString = string.Empty;
        if(!string.IsNullOrEmpty(name)){
            nameString = "产品编号：" + name + "        ";
        }
        if(!string.IsNullOrEmpty(size)){
            nameString += "产品尺寸：" + size;
        }
        // The multi-image gallery opens only for the main image and only when at least one
        // "N"-prefixed child product image exists. It starts at index 0, which is the main image.
        if (ShowImageName == "product" && ProductImages.Count > 1){
            ArrayList ImageList = new ArrayList();
            for (int i = 0; i < ProductImages.Count; i++){
                ImageList.Add(new uguiShowImageList.ImageItem(nameString, ProductImages[i]));
            }       
            uguiShowImageList.Show(ImageList,0);
        }
        else{
            // Every other case shows the sprite of the clicked Image component.
            uguiShowProduct.Show(XG.sprite, nameString);
        }
    }

    /// <summary>
    /// 更换右图图片
    /// </summary>
    public void ChangeImage(Toggle Tog){
        if (Tog.isOn){
            RectTransform Content = ProductContent.GetComponent<RectTransform>();
            // Disabling the active toggle stops a second click from switching it off. It is
            // re-enabled when another toggle in the group turns it off.
            Tog.interactable = false;
            ShowImageName = Tog.name;
            switch (Tog.name){
                case "product":
                    Content.FindChild("ProductText/ProducnName").GetComponent<Text>().text = ContentData.Name;
                    Content.FindChild("ProductText/ProductSize").GetComponent<Text>().text = ContentData.Size;
                    Content.FindChild("Image").GetComponent<Image>().sprite = GetBigImage(ContentData.BigPath);
                    Content.FindChild("Image").gameObject.SetActive(true);
                    // The extra-images indicator is shown only when ProductImages holds more than
                    // the main image.
                    Content.Find("Image/Images").gameObject.SetActive(ProductImages.Count>1);
                    break;
                default:
                    int i = -1;
                    Content.Find("Image/Images").gameObject.SetActive(false);
                    if (Tog.name.Contains("xiaoguo")){
                        // Strips the prefix and converts the 1-based suffix to a list index. For
                        // example, "xiaoguo3" becomes "3", then 3, then index 2 into
                        // ContentData.Xiaoguo.
                        i = int.Parse(Tog.name.Replace("xiaoguo", string.Empty)) - 1;
                        Content.FindChild("ProductText/ProducnName").GetComponent<Text>().text = ContentData.Name;
                        Content.FindChild("ProductText/ProductSize").GetComponent<Text>().text = ContentData.Size;
                        // Effect image entries are stored as names relative to the product path,
                        // whereas BigPath and Peijian Image are passed to GetBigImage as they are.
                        Content.FindChild("Image").GetComponent<Image>().sprite = GetBigImage(GlobalClass.GetProduct_Path() + "/" + ContentData.Xiaoguo[i]);
                        Content.FindChild("Image").gameObject.SetActive(true);
                    }
                    else if (Tog.name.Contains("peijian")){
                        // Same parsing as for effect images. For example, "peijian1" gives index
                        // 0, and the labels then show that accessory's own name and size.
                        i = int.Parse(Tog.name.Replace("peijian", string.Empty)) - 1;
                        Content.FindChild("ProductText/ProducnName").GetComponent<Text>().text = ContentData.Peijian[i].Name;
                        Content.FindChild("ProductText/ProductSize").GetComponent<Text>().text = ContentData.Peijian[i].Size;
                        Content.FindChild("Image").GetComponent<Image>().sprite = GetBigImage(ContentData.Peijian[i].Image);
                        Content.FindChild("Image").gameObject.SetActive(true);
                    }
                    break;
            }
            // Releases the previous sprite's assets after each switch to a new image.
            Resources.UnloadUnusedAssets();
        }
        else{
            Tog.interactable = true;
        }
    }

    private void GetProductImages()
    {
        ProductImages.Clear();
        ProductImages.Add(ContentData.BigPath);
        foreach (string key in GlobalClass.Products.Keys)
        {
            ProductData data = GlobalClass.Products[key];
            // Child images are stored as products whose ParentId is "N" plus the parent's Id. For
            // example, a product with Id "12" collects every product with ParentId "N12".
            if (data.ParentId == "N" + ContentData.Id)
            {
                ProductImages.Add(data.BigPath);
            }
        }
    }

    private Sprite GetBigImage(string fileName){
        try{
            // The 1x1 size is only a placeholder, because LoadImage resizes the texture to the
            // decoded file. Passing true as the second argument marks the texture non-readable
            // after upload.
            Texture2D texture2D = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            texture2D.LoadImage(File.ReadAllBytes(fileName), true);
            // The sprite covers the whole texture, with its pivot at the bottom-left corner.
            return Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0, 0));
        }
        catch{
            return null;
        }
    }

    /// <summary>
    /// 返回按钮
    /// </summary>
    public void Back(){
        // Does nothing on the list page; it only leaves the detail view, clearing its text, image,
        // QR texture and product data.
        if (ProductContent.gameObject.activeSelf){
            
            //点击具体产品的返回（退出具体产品页面）
            ProductShareUrl = string.Empty;
            ProductContent.transform.FindChild("Image").GetComponent<Image>().sprite = null;
            ProductContent.transform.Find("Image/Images").gameObject.SetActive(false);
            ContentData = ProductData.GetEmpty();
            ProductContent.transform.FindChild("ProductText/XilieName").GetComponent<Text>().text = string.Empty;
            ProductContent.transform.FindChild("ProductText/ProducnName").GetComponent<Text>().text = string.Empty;
            ProductContent.transform.FindChild("ProductText/ProductSize").GetComponent<Text>().text = string.Empty;
            ProductContent.transform.Find("QrCodeImage").GetComponent<RawImage>().texture = null;
            ProductPanelObjcet.gameObject.SetActive(true);
            ProductContent.SetActive(false);
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// 显示筛选条件
    /// </summary>
    public void ShowFilterPanel(){
        if (AnimPlay){
            return;
        }
        AnimPlay = true;
        FilterBlocker.SetActive(true);
        // Slides the panel to 50 minus its width. For example, a width of 400 gives an x position
        // of -350. The blocker is turned on first so that an outside click can close the panel.
        FilterPanel.DOAnchorPosX(-FilterPanel.sizeDelta.x + 50, 0.3f).OnComplete(() => { AnimPlay = false; });
    }

    /// <summary>
    /// 隐藏筛选条件
    /// </summary>
    public void HideFilterPanel(){
        if (AnimPlay){
            return;
        }
        AnimPlay = true;
        // The blocker is turned off only after the slide back to x = 50 completes.
        FilterPanel.DOAnchorPosX(50, 0.3f).OnComplete(() => { AnimPlay = false; FilterBlocker.SetActive(false); });
    }

    /// <summary>
    /// 开启计算器
    /// </summary>
    public void ShowJSQ(){
        JSQView.Show();
    }

    /// <summary>
    /// 点击收藏按钮
    /// </summary>
    public void Favorites_Click(){
        // Only login mode "1" requests the list; any other mode shows the offline-login message.
        if (UserDataHelper.Loginway == "1"){
            GetFavorites();
        }
        else{
            UguiMessageBox.Show("提示", "当前是离线登录状态，请打开网络并重新登录！");
        }
    }

    private void GetFavorites(){
        //获取收藏列表
        WWWForm Form = new WWWForm();
        Form.AddField("a", "Get_Userfavorite");
        Form.AddField("username",UserDataHelper.User_Name);
        Form.AddField("brandid", UserDataHelper.Brand);
        WWW WWWRequest = new WWW(GlobalClass.NetworkApi, Form);
        // The waiting box runs the request and calls back with the finished WWW; the box is closed
        // before the result is handled.
        UguiWaitingBox.Show("获取数据...", WWWRequest, (WWW WWWResult) =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                XmlDocument XmlDoc = new XmlDocument();
                // With no resolver, external resources referenced by the returned XML are not
                // fetched during parsing.
                XmlDoc.XmlResolver = null;
                XmlDoc.LoadXml(WWWResult.text);
                // Expects a root element "note" whose children each carry "id" and "proid"
                // attributes, and builds one favorite entry per child.
                XmlNodeList NodeList = XmlDoc.SelectSingleNode("note").ChildNodes;
                ArrayList ProductList = new ArrayList();
                foreach (XmlNode Item in NodeList)
                {
                    ProductList.Add(new ProductFavoriteData(Item.Attributes["id"].Value, Item.Attributes["proid"].Value));
                }
                ProductFavorites.Show(ProductList);
            }
            else
            {
                UguiMessageBox.Show("提示", "获取失败，请重试");
            }
        });
    }

    #region 分享相关

    /// <summary>
    /// 分享
    /// </summary>
    public void ShareProduct()
    {
        // Sharing needs the product's small image path; without it, nothing happens.
        if (!string.IsNullOrEmpty(ContentData.MinPath))
        {
            string ImagePath = ContentData.MinPath;
            ShareController.CreatShare(ProductShareUrl, ImagePath);
        }
    }

    /// <summary>
    /// 保存到本地
    /// </summary>
    public void SaveQRImage()
    {
        if (!string.IsNullOrEmpty(ContentData.Id))
        {
            string ProductName = ContentData.Name;
            string SavePath = ImageViewer.GetBrowseFolderName();
            // An empty folder choice cancels the save.
            if (SavePath != string.Empty)
            {
                // Builds the QR texture for the share URL and composes it with a "brand--product"
                // caption. The callback receives the finished texture.
                CreateImageView.Creat(QRTool.CreatQRTextureForString(ProductShareUrl), UserDataHelper.Brand_Name + "--" + ProductName, (Texture2D texture) => 
                {
                    //保存成图片并加入水印
                    byte[] bytes = texture.EncodeToJPG(100);
                    // Writes to the chosen folder as the product name plus ".jpg", at JPEG quality
                    // 100, overwriting any file already there.
                    File.WriteAllBytes(SavePath + "/" + ProductName + ".jpg", bytes);
                    UguiNoticeBox.Show("二维码保存成功");
                });
            }
        }
    }

    #endregion

    /// <summary>
    /// 扫一扫
    /// </summary>
    public void QRShow(){
        QRViewer.Show((string ResultText) =>
        {
            // Scanned text is used only if it contains the app's network URL. The "id" parameter
            // is then looked up in the product dictionary.
            if (ResultText.Contains(GlobalClass.NetworkUrl))
            {
                string id = GlobalClass.GetUrlParameter(ResultText, "id");
                string productName = string.Empty;
                if (id != string.Empty)
                {
                    if (GlobalClass.Products.ContainsKey(id))
                    {
                        productName = GlobalClass.Products[id].Name;
                    }
                    // An id that is not in the dictionary leaves productName empty, so no search
                    // runs.
                    if (productName != string.Empty)
                    {
                        SelectInputField.text = productName;
                        // Puts the name in the search box and runs the normal name search, which
                        // also lists other products whose names contain it.
                        StartCoroutine(GetSelectProduct(productName));
                    }
                }
            }
        });
    }

    /// <summary>
    /// 语音搜索
    /// </summary>
    public void ASR(InputField CallBackField){
        ASRController.Show(CallBackField);
    }

    /// <summary>
    /// 图片检索
    /// </summary>
    public void ImageSearch(){
        ImageSearchController.Show((string Result) =>
        {
            // The result is expected in the form "status*list". For example, "1*12-a$15-b" splits
            // on '$' into "12-a" and "15-b", and the text before '-' gives the ids 12 and 15.
            string resultState = Result.Split('*')[0];
            switch (resultState)
            {
                case "1":    //检索成功
                    string[] ProductIdList = Result.Split('*')[1].Split('$');
                    ArrayList products = new ArrayList();
                    for(int i = 0; i < ProductIdList.Length; i++)
                    {
                        string ProductId = ProductIdList[i].Split('-')[0];
                        // Ids missing from the dictionary are skipped silently, so a status "1"
                        // result can still end in the no-match message.
                        if (GlobalClass.Products.ContainsKey(ProductId))
                        {
                            ProductData productData = GlobalClass.Products[ProductId];
                            products.Add(productData);
                        }
                    }
                    if (products.Count == 0)
                    {
                        UguiMessageBox.Show("提示", "没有搜索到符合条件的产品！", UguiMessageButtonStyle.Ok);
                    }
                    else
                    {
                        PPage.SetItems(products);
                    }
                    break;
                // Any status other than "1" or "-1" produces no message.
                case "-1":   //检索失败
                    UguiMessageBox.Show("提示", "检索错误");
                    break;
            }
        });
    }

    /// <summary>
    /// 打印
    /// </summary>
    public void PrintQR(){
        // Printing requires an open product with a non-empty Id.
        if (!string.IsNullOrEmpty(ContentData.Id)){
            PrintProductController.Show(this.ProductShareUrl, ContentData.Name, UserDataHelper.Brand_Name, ContentData.Size, null);
        }
    }

    /// <summary>
    /// 打印列表
    /// </summary>
    public void PrintListShow()
    {
        PrintListController.Show();
    }

    /// <summary>
    /// 发起订单按钮
    /// </summary>
    public void AddOrder(){
        WWWForm Form = new WWWForm();
        Form.AddField("a", "ordergetcode");
        Form.AddField("username", UserDataHelper.User_Name);
        // The device id is sent hashed with GlobalClass.MD5Encrypt, not in raw form.
        Form.AddField("uuid", GlobalClass.MD5Encrypt(GlobalClass.GetDeviceId()));
        WWW WWWRequest = new WWW(GlobalClass.NetworkApi, Form);
        UguiWaitingBox.Show("处理中...", WWWRequest, (WWW ResultWWW) =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(ResultWWW.error))
            {
                // The response is expected as "status*payload". With status "-1" the payload is
                // shown as the error text; with "1" the payload is passed to the order view with
                // the open product's Id.
                string[] TotalResultArray = ResultWWW.text.Split('*');
                switch (TotalResultArray[0])
                {
                    case "-1": //连接服务器失败
                        UguiMessageBox.Show("提示", TotalResultArray[1]);
                        break;
                    case "1":   //检测成功，跳转
                        ItemOrderController.Show(TotalResultArray[1], ContentData.Id);
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "服务器连接失败，请重试");
            }
        });
    }
}
