/*
 * Exercises plan upload, opening, caching and deletion on the server, and layout sharing, against
 * a server folder under Data/Server. Each test begins with no server plans and no UserVR renders,
 * so Uploaded can expect exactly one plan folder after one upload. One test points NetworkApi at a
 * local HttpListener whose reply it swaps between requests. The sharing tests write render folders
 * and VRList.xml by hand before clicking through the share panel.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using DrawHomePlayer;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Plans on the server (NetPlanController) and layout sharing (HXShare), against the server stand-in.
public class NetPlanJobTests : DrawHomeStart
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this clearing runs before each one.
    /// </summary>
    public NetPlanJobTests()
    {
        foreach (string d in new[] { Data + "/Server/plans", Data + "/UserVR" })
            if (Directory.Exists(d)) Directory.Delete(d, true);
    }

    /// <summary>
    /// Single throws unless exactly one plan folder exists, so a test may upload only once before
    /// calling this.
    /// </summary>
    static string Uploaded() => Directory.GetDirectories(Data + "/Server/plans").Single();

    [Fact]
    public void UploadOpenAndDeleteAPlanOnTheServer()
    {
        Run("toggle Xilie/71 on", "click FG6001", "surface Wall1", "click NetPlanBtn");
        // The plan id is the server folder's name, and the plan list names its entry by that id.
        string up = Run("click UpLoadBtn"), plan = Uploaded(), id = Path.GetFileName(plan);
        Assert.Contains("text NetPlanUI/Scroll/Viewport/PlanList/" + id + "/MainPanel/Text: ", up);
        Texture2D thumb = new Texture2D(2, 2);
        thumb.LoadImage(File.ReadAllBytes(plan + "/thumb.jpg"));
        Assert.Equal((360, 270), (thumb.width, thumb.height));
        // The plan zip is opened with the brand as password; its plan.xml must be encrypted and
        // carry version 7.0.
        using (ZipFile zip = new ZipFile(plan + "/plan.zip") { Password = UserDataHelper.Brand })
        {
            Assert.True(zip.GetEntry("plan.xml").IsCrypted);
            Assert.Contains("<version content='7.0'/>", new StreamReader(zip.GetInputStream(zip.GetEntry("plan.xml"))).ReadToEnd());
        }

        // A different product is applied first, so the later open has to restore Wall1's saved
        // paving, which the log line shows.
        Run("click NetPlanUI/Close", "toggle Xilie/72 on", "click PG8001", "surface Wall1", "click NetPlanBtn");
        string open = Run("click PlanList/" + id);
        Assert.Contains("下载方案中", open);
        Assert.Contains("surface Wall1: 常规铺贴@cg01@101", open);
        Assert.True(File.Exists(NetPlanController.GetPlanPath() + "/plan_" + id + "/Wall1.jpg"));
        // A second open finds the extracted plan in the cache, so it skips the download message
        // and only shows loading.
        string cached = Run("click PlanList/" + id);
        Assert.DoesNotContain("下载方案中", cached);
        Assert.Contains("加载中", cached);

        // The delete toggle reveals each plan's Close button; clicking it removes the list entry
        // and the server folder.
        Assert.Contains("shown NetPlanUI/Scroll/Viewport/PlanList/" + id + "/Close", Run("toggle DeleteBtn on"));
        Assert.Contains("[NoticeBox] 删除成功", Run("click PlanList/" + id + "/Close"));
        Assert.Null(GameObject.Find("PlanList/" + id));
        Assert.False(Directory.Exists(plan));
    }

    [Fact]
    public void DownloadOnlyPermissionHidesUploadAndDelete()
    {
        try
        {
            // Permissions 0000001 allow only downloading: upload and delete buttons are absent and
            // the plan button uses DownIco. The value is reset to 0000000 in finally.
            UserDataHelper.Permissions = "0000001";
            Commands.Start();
            string ui = Run("click NetPlanBtn", "ui");
            Assert.Contains("Button NetPlanUI/Close", ui);
            Assert.DoesNotContain("UpLoadBtn", ui);
            Assert.DoesNotContain("DeleteBtn", ui);
            NetPlanController net = NetPlanController.Init;
            Assert.Same(net.DownIco, net.NetPlanBtn.transform.Find("BackGround").GetComponent<Image>().sprite);
        }
        finally
        {
            UserDataHelper.Permissions = "0000000";
        }
    }

    [Fact]
    public void OpeningRefusesAZipWithAnEntryLeavingThePlanFolder()
    {
        Run("click NetPlanBtn", "click UpLoadBtn");
        string plan = Uploaded(), id = Path.GetFileName(plan), cache = NetPlanController.GetPlanPath();
        // An entry in a sibling folder whose name starts like the plan folder's.
        using (ZipOutputStream zip = new ZipOutputStream(File.Create(plan + "/plan.zip")))
        {
            zip.PutNextEntry(new ZipEntry("plan.xml"));
            // The path ../plan_<id>2 leaves the plan folder for a sibling whose name merely starts
            // with the plan folder's name. Opening must refuse the zip, leave no waiting box, and
            // leave neither folder nor the zip in the cache.
            zip.PutNextEntry(new ZipEntry("../plan_" + id + "2/x.txt"));
            zip.WriteByte(1);
        }
        string open = Run("click PlanList/" + id);
        Assert.Contains("[MessageBox] 提示: 方案文件错误", open);
        Assert.DoesNotContain("加载中", open);
        Assert.Null(UguiWaitingBox.Last);
        Assert.False(Directory.Exists(cache + "/plan_" + id) || Directory.Exists(cache + "/plan_" + id + "2") || File.Exists(cache + "/plan_" + id + ".zip"));
    }

    [Fact]
    public void UploadShowsTheServersMessageIgnoresOtherCodesAndReportsNetworkErrors()
    {
        // NetworkApi is saved for restoring. reply is read fresh by the listener loop on every
        // request, so the test can change the server's answer between steps.
        string api = GlobalClass.NetworkApi, reply = null;
        int port = FreePort();
        HttpListener fake = new HttpListener();
        fake.Prefixes.Add("http://127.0.0.1:" + port + "/");
        fake.Start();
        // Every request gets the current reply. The loop ends when the listener is stopped,
        // because GetContextAsync then throws.
        Task.Run(async () =>
        {
            while (true)
            {
                HttpListenerContext c = await fake.GetContextAsync();
                c.Response.OutputStream.Write(Encoding.UTF8.GetBytes(reply));
                c.Response.Close();
            }
        });
        try
        {
            Run("click NetPlanBtn");
            GlobalClass.NetworkApi = "http://127.0.0.1:" + port + "/api";
            // Replies take the form code*message. Code -1 shows its message; code 2 shows no
            // message and does not reload the list.
            reply = "-1*空间不足";
            Assert.Contains("[MessageBox] 提示: 空间不足", Run("click UpLoadBtn"));
            reply = "2*空间不足";
            string other = Run("click UpLoadBtn");
            Assert.DoesNotContain("MessageBox", other);
            Assert.DoesNotContain("加载列表中", other);
            // A plan list that isn't XML, or that fails, closes its waiting box.
            Assert.Contains("[WaitingBox] 加载列表中", Run("click NetPlanUI/Close", "click NetPlanBtn"));
            Assert.Null(UguiWaitingBox.Last);
            // With the server gone, upload reports a network error and leaves the plan UI open.
            // Reopening the list reports the same error and leaves no waiting box.
            fake.Stop();
            Assert.Contains("[MessageBox] 提示: 网络连接错误，请重试", Run("click UpLoadBtn"));
            Assert.True(NetPlanController.Init.NetPlanUI.activeSelf);
            Assert.Contains("[MessageBox] 提示: 网络连接错误，请重试", Run("box ok", "click NetPlanUI/Close", "click NetPlanBtn"));
            Assert.Null(UguiWaitingBox.Last);
        }
        finally
        {
            GlobalClass.NetworkApi = api;
            fake.Close();
        }
    }

    // A render as a render service leaves it: Image.jpg and six blank faces in UserVR/<id>/.
    static void Render(string id)
    {
        string dir = GlobalClass.GetUser_VRPath() + "/" + id;
        Directory.CreateDirectory(dir);
        foreach (string f in new[] { "Image", "Front", "Back", "Up", "Down", "Left", "Right" })
            File.WriteAllBytes(dir + "/" + f + ".jpg", new Texture2D(4, 4).EncodeToJPG());
    }

    [Fact]
    public void ShareTheNewestRenderOfEachSceneOfTheLayout()
    {
        foreach (string id in new[] { "0", "1", "2" }) Render(id);
        // Renders 0 and 2 share the title A001, and the newer one, id 2 from 01-03, replaces id 0
        // in the panel. vrindex 3 is the id the next entry takes.
        File.WriteAllText(GlobalClass.GetUser_VRPath() + "/VRList.xml", "<note><index vrindex='3'/>" +
            "<VR id='0' title='A001' url='http://vr/r/a1old' time='2024-01-01' type='0'/>" +
            "<VR id='1' title='A002' url='http://vr/r/a2' time='2024-01-02' type='0'/>" +
            "<VR id='2' title='A001' url='http://vr/r/a1new' time='2024-01-03' type='0'/></note>");
        string panel = Run("click HXShareBtn");
        Assert.Contains("text HXPanel/List/2/Title: 编号：A001 | 风格：现代简约 | 空间：客厅 | 创建时间：2024-01-03", panel);
        Assert.Contains("text HXPanel/List/1/Title: 编号：A002 | 风格：现代简约 | 空间：卫生间 | 创建时间：2024-01-02", panel);
        Assert.DoesNotContain("HXPanel/List/0/", panel);

        Assert.Contains("shown SharePanel", Run("click HXPanel/Submit"));
        string url = PCShare.Init.UrlText.text;
        // The share file is named by the last segment of the shared URL.
        XElement share = XElement.Load(Data + "/Server/shares/" + Path.GetFileName(url));
        // Each scene contributes title*space*last URL segment, joined by $, so A001 uses a1new and
        // not a1old. The address holds one point per space, written with three decimals.
        Assert.Equal("A001*客厅*a1new$A002*卫生间*a2", (string)share.Attribute("content"));
        Assert.Equal("客厅*0.500,0.500", (string)share.Attribute("address"));
        XElement list = XElement.Load(GlobalClass.GetUser_VRPath() + "/VRList.xml");
        // Submitting appends VR entry 3, titled H001, with the shared URL and type 1. It raises
        // vrindex to 4 and writes that entry's Image.jpg.
        Assert.Equal("4", (string)list.Element("index").Attribute("vrindex"));
        XElement added = list.Elements("VR").Last();
        Assert.Equal(("3", "H001", url, "1"), ((string)added.Attribute("id"), (string)added.Attribute("title"), (string)added.Attribute("url"), (string)added.Attribute("type")));
        Assert.True(File.Exists(GlobalClass.GetUser_VRPath() + "/3/Image.jpg"));

        // Opening list entry 2 hides the canvas and loads its faces into SkyBox, which the
        // Panoramic controller then holds as Sky.
        Assert.Contains("hidden Canvas(Clone)", Run("click HXPanel/List/2"));
        Assert.NotNull(GameObject.Find("SkyBox").transform.Find("Front").GetComponent<MeshRenderer>().material.mainTexture);
        Assert.Same(GameObject.Find("SkyBox"), GameObject.Find("Panoramic").GetComponent<UserVRController>().Sky);
        Assert.Contains("hidden HXPanel", Run("click HXPanel/Hide"));
        // Hiding the panel empties its list.
        Assert.Equal(0, HXShare.Init.List.childCount);
    }

    [Fact]
    public void SubmitStartsAMissingVRListAndItsShareIsNoRenderToShare()
    {
        // A layout without points shares with an empty address.
        Run("click HXShareBtn");
        HXShare.Init.HXPoints.Clear();
        Run("click HXPanel/Submit");
        XElement list = XElement.Load(GlobalClass.GetUser_VRPath() + "/VRList.xml");
        // With no VRList.xml, submitting creates one with entry 0 and vrindex 1.
        Assert.Equal("1", (string)list.Element("index").Attribute("vrindex"));
        Assert.Equal(("0", "H001"), ((string)list.Element("VR").Attribute("id"), (string)list.Element("VR").Attribute("title")));
        Assert.True(File.Exists(GlobalClass.GetUser_VRPath() + "/0/Image.jpg"));
        // A second submit finds only the share's own entry, so there is no combination to share
        // and a message says so.
        Assert.Contains("[MessageBox] 提示: 没有可用的分享组合", Run("click HXPanel/Hide", "click HXShareBtn", "click HXPanel/Submit"));
    }
}
