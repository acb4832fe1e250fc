/*
 * Lets a user upload the current scene's plan to a server, list the plans stored there for this
 * user and scene, delete them, and download and restore one. Show opens the panel and calls
 * GetPlanList, which posts a request, parses the XML reply into Datas keyed by id, and starts
 * LoadPlanList to build one list item per entry. Each item's click goes to ShowPlan and its button
 * click goes to DeletePlan. UpLoad captures a 4:3 screenshot, writes the plan XML, zips it with a
 * password and posts both. Downloaded plans are cached as extracted folders under a per-user temp
 * directory, which ShowPlan reuses on later clicks.
 */
using System.Collections;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Collections.Generic;
using UnityEngine.Events;
using System.Text;

public class NetPlanController : MonoBehaviour {
    /// <summary>
    /// Holds one server plan entry, as read from the id, title, thumb and file attributes of the
    /// list reply.
    /// </summary>
    public struct NetPlanData
    {
        public string Id;
        public string Title;
        public string ImagePath;
        public string FilePath;
        public NetPlanData(string _id, string _title, string _imagepath, string _filepath)
        {
            Id = _id;
            Title = _title;
            ImagePath = _imagepath;
            FilePath = _filepath;
        }
    }
    /// <summary>
    /// Per-user cache folder for downloaded plans, set in Awake; it is the same path that
    /// GetPlanPath builds.
    /// </summary>
    private string TempPath;
    public GameObject NetPlanUI;
    public GameObject WindowUI;
    public GameObject QuanJingBtn;
    public RectTransform ButtonPanel;
    public RectTransform Logo;
    public UICanvesScaler UICS;
    public Sprite DownIco;
    public Button NetPlanBtn;
    public RectTransform PlanList;
    public bool IsShow;
    public GameObject UpLoadBtn;
    public GameObject DeleteBtn;
    public Toggle DeleteTog;
    /// <summary>
    /// Plans from the last list reply, keyed by id; item GameObjects are named by the same id so a
    /// click can look up its entry.
    /// </summary>
    Dictionary<string, NetPlanData> Datas = new Dictionary<string, NetPlanData>();
    /// <summary>
    /// Set by the first instance to wake; later instances leave it, and all of their own setup,
    /// untouched.
    /// </summary>
    public static NetPlanController Init;
    private void Awake()
    {
        if(Init == null)
        {
            Init = this;
            TempPath=Application.persistentDataPath+"/Temp/"+UserDataHelper.User_Name+"_netplan";
            if(!Directory.Exists(TempPath))
                Directory.CreateDirectory(TempPath);
            // When the seventh character of the permission string is "1", the button icon is
            // swapped and the upload and delete buttons are hidden.
            if (UserDataHelper.Permissions.Substring(6, 1) == "1")
            {
                NetPlanBtn.transform.Find("BackGround").GetComponent<Image>().sprite = DownIco;
                UpLoadBtn.SetActive(false);
                DeleteBtn.SetActive(false);
            }
        }
    }
    public void Show()
    {
        
        NetPlanUI.SetActive(true);
        WindowUI.SetActive(false);
        // Outside panoramic mode the panorama button is hidden and the button panel is shrunk to
        // fit.
        if (!ModeStaticClass.ModeClass.IsPanoramic)
        {
            QuanJingBtn.gameObject.SetActive(false);
            ButtonPanel.sizeDelta = new Vector2(65, 60);
        }
        UIController.UIObject.QuanjingBtn.isOn = false;
        IsShow = true;
        GetPlanList();
    }
    public void Close()
    {
        QuanJingBtn.GetComponent<Toggle>().isOn = false;
        GlobalClass.ClearList(PlanList);
        IsShow = false;
        WindowUI.SetActive(true);
        NetPlanUI.SetActive(false);
        // Frees thumbnails and other assets that are no longer referenced once the list items are
        // cleared.
        Resources.UnloadUnusedAssets();
    }
    public void UpLoad()
    {
        StartCoroutine(SavePlan());
    }
    /// <summary>
    /// The panel is hidden first so it does not appear in the screenshot, and it is shown again in
    /// the reply callback.
    /// </summary>
    IEnumerator SavePlan()
    {
        string Temppath = Application.persistentDataPath + "/Temp";
        string Dirpath = Temppath + "/Plan";
        NetPlanUI.SetActive(false);
        bool LocationShow = false;
        Vector2 UIAreaSize = UICS.GetUIAreaSize();
        float h = UIAreaSize.y;
        // The capture area is 4:3 at full height: for a UI area 1000 high, w is 1333, and the logo
        // moves to the left edge of that centred area plus 5.
        float w = h / 0.75f;
        float sx = (UIAreaSize.x - w) / 2 + 5;
        Logo.anchoredPosition = new Vector2(sx, Logo.anchoredPosition.y);
        if (ModeStaticClass.ModeClass.LocationObject != null)
            LocationShow = ModeStaticClass.ModeClass.LocationObject.activeSelf;
        if (LocationShow)
            ModeStaticClass.ModeClass.LocationObject.SetActive(false);
        // Waits until rendering ends so that ReadPixels reads a finished frame without the hidden
        // panel and location object.
        yield return new WaitForEndOfFrame();
        // The plan folder is emptied each time so the zip holds only this plan.
        if (Directory.Exists(Dirpath))
        {
            Directory.Delete(Dirpath, true);
        }
        Directory.CreateDirectory(Dirpath);
        int Textureheight = Screen.height;
        // Screen pixels follow the same 4:3 rule: on 1920x1080 the width is 1440 and StartX is
        // 240; on a screen narrower than 4:3, StartX is clamped to 0.
        int Texturewidth = Mathf.FloorToInt(Screen.height / 0.75f);
        int StartX = Mathf.FloorToInt((Screen.width - Texturewidth) / 2);
        if (StartX < 0)
            StartX = 0;
        Texture2D SceneImage = new Texture2D(Texturewidth, Textureheight, TextureFormat.RGB24, false);
        SceneImage.ReadPixels(new Rect(StartX, 0, Texturewidth, Textureheight), 0, 0, false);
        // The capture is scaled to a 360x270 thumbnail before JPEG encoding.
        SceneImage = ImageTool.ZoomTextureByTexture(SceneImage, 360, 270, false, false);
        byte[] SceneImageBtyes = SceneImage.EncodeToJPG();
        if (LocationShow)
            ModeStaticClass.ModeClass.LocationObject.SetActive(true);
        PlanController.UserPlan.CreatPlanXml(Dirpath,false);//生成本地方案xml文件
        // Zipping runs on a worker thread and the coroutine resumes when it finishes; entry names
        // use UTF-8 and the archive is password protected.
        yield return new WaitForThreadedTask(delegate () {
            ZipConstants.DefaultCodePage = Encoding.UTF8.CodePage;
            FastZip Fz = new FastZip();
            Fz.Password = UserDataHelper.Brand;
            Fz.CreateZip(Temppath + "/plan.zip", Dirpath, true, null);
        }, System.Threading.ThreadPriority.Normal);
        WWWForm message = new WWWForm();
        message.AddField("a", "userPostPlan");
        message.AddField("username", UserDataHelper.User_Name);
        message.AddField("scene_number", GlobalClass.OpenSceneName);
        message.AddBinaryData("thumb", SceneImageBtyes);
        message.AddBinaryData("file",File.ReadAllBytes(Temppath + "/plan.zip"));
        WWW NetWorkObject = new WWW(GlobalClass.NetworkApi,message);
        // The reply is a '*'-separated string: "1" reloads the list, "-1" shows the second field
        // as a message, and any other code only restores the panel and logo.
        UguiWaitingBox.Show("上传中...", NetWorkObject, delegate (WWW WWWResult) {
            UguiWaitingBox.Close();
            NetPlanUI.SetActive(true);
            Logo.anchoredPosition = new Vector2(5, Logo.anchoredPosition.y);
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                string[] Infos = WWWResult.text.Split('*');
                Debug.Log(WWWResult.text);
                switch (Infos[0])
                {
                    case ("1"):
                        GetPlanList();
                        break;
                    case ("-1"):
                        UguiMessageBox.Show("提示", Infos[1]);
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "网络连接错误，请重试");
            }
        });
    }
    /// <summary>
    /// Shows or hides the Close button on every current item, and colours the toggle text red while
    /// delete mode is on.
    /// </summary>
    public void DeleteToggle(Toggle Tog)
    {
        if (Tog.isOn)
        {
            Tog.transform.Find("Text").GetComponent<Text>().color = Color.red;
            for (int i = 0; i < PlanList.childCount; i++)
            {
                PlanList.GetChild(i).Find("Close").gameObject.SetActive(true);
            }
        }
        else
        {
            Tog.transform.Find("Text").GetComponent<Text>().color = Color.white;
            for (int i = 0; i < PlanList.childCount; i++)
            {
                PlanList.GetChild(i).Find("Close").gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// The button name is the plan id. On success, the entry and its item are removed locally
    /// without reloading the list.
    /// </summary>
    void DeletePlan(Button Btn)
    {
        WWWForm message = new WWWForm();
        message.AddField("a", "userDelPlan");
        message.AddField("id", Btn.name);
        WWW WWWDeletePlan = new WWW(GlobalClass.NetworkApi, message);
        UguiWaitingBox.Show("删除中...", WWWDeletePlan, delegate (WWW WWWResult) {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                string[] Infos = WWWResult.text.Split('*');
                switch (Infos[0])
                {
                    case ("-1"):
                        UguiMessageBox.Show("提示", Infos[1]);
                        break;
                    case ("1"):
                        UguiNoticeBox.Show("删除成功", 1);
                        Datas.Remove(Btn.name);
                        Destroy(Btn.gameObject);
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "网络连接错误，请重试");
            }
        });
    }
    public void GetPlanList()
    {
        // Turns delete mode off before the list is rebuilt.
        DeleteTog.isOn = false;
        WWWForm message = new WWWForm();
        message.AddField("a", "userGetPlan");
        message.AddField("username", UserDataHelper.User_Name);
        message.AddField("scene_number", GlobalClass.OpenSceneName);
        WWW WWWPlanList = new WWW(GlobalClass.NetworkApi, message);
        UguiWaitingBox.Show("加载列表中...", WWWPlanList, delegate (WWW WWWResult) {
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                string plan = WWWResult.text;
                // Only an XML reply is parsed; anything else leaves the old list as it is and closes
                // the waiting box.
                if (plan != null && plan.StartsWith("<?xml"))
                {
                    var doc = new XmlDocument();
                    doc.LoadXml(plan);
                    // Expects a root "note" element whose children each carry id, title, thumb and
                    // file attributes; a missing root or attribute throws here.
                    XmlNodeList nodes = doc.SelectSingleNode("note").ChildNodes;
                    Datas.Clear();
                    foreach (XmlNode node in nodes)
                    {
                        string id = node.Attributes["id"].Value;
                        string title = node.Attributes["title"].Value;
                        string imagepath = node.Attributes["thumb"].Value;
                        string filepath = node.Attributes["file"].Value;
                        // Duplicate ids keep the first entry.
                        if (!Datas.ContainsKey(id))
                            Datas.Add(id, new NetPlanData(id, title, imagepath, filepath));
                    }
                    Debug.Log(plan);
                    // Stops every coroutine on this component, including a list build still
                    // running, so two builds do not add items to the same list.
                    StopAllCoroutines();
                    StartCoroutine(LoadPlanList());
                }
                else
                {
                    UguiWaitingBox.Close();
                }
            }
            else
            {
                UguiWaitingBox.Close();
                UguiMessageBox.Show("提示", "网络连接错误，请重试");
            }
        });
    }

    /// <summary>
    /// Builds the items one per frame. The ScrollViewGrid stays disabled during the build and is
    /// enabled once five items exist, or at the end if there are fewer.
    /// </summary>
    IEnumerator LoadPlanList()
    {
        GlobalClass.ClearList(PlanList);
        ScrollViewGrid SVG = PlanList.transform.parent.parent.GetComponent<ScrollViewGrid>();
        ScrollRect SR = PlanList.transform.parent.parent.GetComponent<ScrollRect>();
        SVG.enabled = false;
        SR.velocity = Vector2.zero;
        // Scrolling is stopped and reset horizontally before items are added.
        PlanList.anchoredPosition=new Vector2(0,PlanList.anchoredPosition.y);
        UnityEngine.Object Base = Resources.Load("NetPlan/PlanBase");
        foreach (string key in Datas.Keys)
        {
            NetPlanData data = Datas[key];
            GameObject go = Instantiate(Base) as GameObject;
            go.name = data.Id;
            go.transform.Find("MainPanel/Text").GetComponent<Text>().text = data.Title;
            go.GetComponent<ImageItem>().ImagePath = data.ImagePath;
            go.GetComponent<ImageItem>().TempPath = TempPath;

            // Item clicks pass the item GameObject, whose name is the id used by ShowPlan; button
            // clicks pass the Button, whose name DeletePlan uses as the id.
            go.GetComponent<UIEvent>().OnClick += ShowPlan;
            go.GetComponent<UIEvent>().OnButtonClick += DeletePlan;
            go.transform.SetParent(PlanList, false);
            yield return null;
            if (PlanList.childCount == 5)
            {
                SVG.enabled = true;
            }
        }
        if (!SVG.enabled)
        {
            SVG.enabled = true;
        }
        // After an XML reply, the waiting box opened by GetPlanList is closed here, once the list is
        // built.
        UguiWaitingBox.Close();
    }

    /// <summary>
    /// Restores the clicked plan from its cached folder if one exists; otherwise it first downloads
    /// and extracts the plan's zip.
    /// </summary>
    void ShowPlan(GameObject go)
    {
        Debug.Log(go.name);
        NetPlanData data = Datas[go.name];
        string planpath = TempPath + "/plan_" + data.Id;
        Debug.Log(planpath);
        // Rejects an id that would resolve outside the cache folder, such as one containing "..".
        if (!IsInsideFolder(TempPath, planpath))
        {
            UguiMessageBox.Show("提示", "方案文件错误");
            return;
        }
        if (!Directory.Exists(TempPath + "/plan_" + data.Id))
        {
            string PlanPath = data.FilePath;
            WWW DownLoadPlan = new WWW(PlanPath);
            UguiWaitingBox.Show("下载方案中...", DownLoadPlan, delegate (WWW WWWResult){
                UguiWaitingBox.Close();
                if (string.IsNullOrEmpty(WWWResult.error))
                {
                    string savepath = TempPath + "/plan_" + data.Id + ".zip";
                    // The zip is written next to its target folder as plan_<id>.zip and removed
                    // after extraction or rejection.
                    File.WriteAllBytes(savepath, WWWResult.bytes);
                    ZipConstants.DefaultCodePage = Encoding.UTF8.CodePage;
                    // Every entry name must resolve inside the target folder before extraction;
                    // otherwise the zip is deleted and nothing is extracted.
                    if (!EntriesStayInside(savepath, planpath))
                    {
                        File.Delete(savepath);
                        UguiMessageBox.Show("提示", "方案文件错误");
                        return;
                    }
                    FastZip Fz = new FastZip();
                    Fz.Password = UserDataHelper.Brand;
                    Fz.ExtractZip(savepath, planpath,null);
                    // Only the extracted folder is kept, so the next click on this plan takes the
                    // cached branch.
                    File.Delete(savepath);
                    PlanController.UserPlan.RestoreNetPlan(planpath);
                }
                else
                {
                    UguiMessageBox.Show("提示", "网络连接错误，请重试");
                }
            });
        }
        else
        {
            PlanController.UserPlan.RestoreNetPlan(planpath);
        }
    }

    /// <summary>
    /// Compares full paths. The added trailing separator makes a sibling such as "x_netplan2" fail
    /// against "x_netplan", and the base folder itself also fails because it lacks that separator.
    /// </summary>
    private static bool IsInsideFolder(string baseDir, string path)
    {
        string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
    }

    private static bool EntriesStayInside(string zipPath, string targetDir)
    {
        // Opens the zip only to read entry names; it is disposed before extraction starts.
        using (ZipFile zf = new ZipFile(zipPath))
        {
            foreach (ZipEntry entry in zf)
            {
                if (!IsInsideFolder(targetDir, Path.Combine(targetDir, entry.Name)))
                    return false;
            }
        }
        return true;
    }
    /// <summary>
    /// 返回本户型已下载方案名称
    /// </summary>
    /// <param name="Scene_Number"></param>
    /// <returns></returns>
    public static string GetPlanName(string Scene_Number)
    {
        // Returns the first cache folder whose name contains the scene number, in GetDirectories
        // order, or an empty string when none does; an empty scene number matches the first
        // folder.
        string PlanPath=GetPlanPath();
        DirectoryInfo dir = new DirectoryInfo(PlanPath);
        DirectoryInfo[] fileArray = dir.GetDirectories();
        //遍历文件夹里方案
        for (int i = 0; i < fileArray.Length; i++)
        {
            //找到对应此户型的方案
            if (fileArray[i].Name.Contains(Scene_Number))
            {
                return fileArray[i].Name;//返回方案名
            }
        }
        Debug.Log("ok");
        return string.Empty;
    }

    /// <summary>
    /// 返回本地方案文件存储根目录路径
    /// </summary>
    /// <returns></returns>
    public static string GetPlanPath()
    {
        // Creates the folder if needed, so callers can list it at once.
        string PlanPath = Application.persistentDataPath + "/Temp/" + UserDataHelper.User_Name + "_netplan";
        if (!Directory.Exists(PlanPath))
        {
            Directory.CreateDirectory(PlanPath);
        }
        return PlanPath;
    }
}
