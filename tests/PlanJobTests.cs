/*
 * Covers saving and restoring plans. Save clicks the save button, takes the plan folder from the
 * printed file line and reads its plan.xml, while WritePlan hand-writes plan folders in the old
 * 4.0 and current 7.0 formats. Texture names a surface's texture so the save sees a chosen
 * product. A typical test paints surfaces through Run, saves, restarts the scene with
 * Commands.Start, restores with PlanController.RestorePlan and then compares the printed surface
 * state, or saves again and compares the XML. Dispose puts the role and parent name back after
 * each test.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DrawHomePlayer;
using Microsoft.Data.Sqlite;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit builds a new instance per test and calls Dispose after it, so the resets run after every
/// test.
/// </summary>
public class PlanJobTests : DrawHomeStart, System.IDisposable
{
    // What a restore or a test's call leaves in statics goes back to the signed-in free user's state.
    public void Dispose()
    {
        // Role goes back to "5" after tests that set "1" directly, and ParentName is emptied so a
        // psbparent taken from one test's plan cannot appear in another test's save.
        UserDataHelper.Role = "5";
        PSBLoadProduct.ParentName = string.Empty;
    }

    // Saves through the save button; returns the plan folder and its plan.xml.
    static (string name, string xml, string printed) Save()
    {
        string printed = Run("click SaveBtn");
        // With no matching line Groups[1].Value is empty, so the read below then targets plan.xml
        // directly under UserPlan.
        string name = Regex.Match(printed, @"file UserPlan/(\w+)/plan\.xml").Groups[1].Value;
        return (name, File.ReadAllText(GlobalClass.GetUserPlan_Path() + "/" + name + "/plan.xml"), printed);
    }

    /// <summary>
    /// Only the name matters here: it holds the paving@template@products text that the save reads.
    /// </summary>
    static void Texture(string surface, string name) => GameObject.Find(surface).GetComponent<MeshRenderer>().material.mainTexture = new Texture2D(4, 4) { name = name };

    static void WritePlan(string name, string version, string elements)
    {
        string dir = GlobalClass.GetUserPlan_Path() + "/" + name;
        Directory.CreateDirectory(dir);
        // Copies tile1.png in as w.png so every texturename='w.png' in the written elements
        // resolves; names not copied, such as gone.png, stay missing.
        File.Copy(GlobalClass.GetAssetBunlde_Path() + "/tile1.png", dir + "/w.png", true);
        // Scene number A001 and psbparent P1 are fixed, and the elements go inside the note root
        // as given, with no XML declaration.
        File.WriteAllText(dir + "/plan.xml", "<note><scenenumber psbparent='P1'>A001</scenenumber><version content='" + version + "'/>" + elements + "</note>");
    }

    [Fact]
    public void SavePlanKeepsItLocalForAFreeUserAndOrdersForOthers()
    {
        // With no product on any surface the save stops at this message.
        Assert.Contains("必须使用一种产品才可以保存方案", Run("click SaveBtn", "box ok"));
        // A typed action can't make the free user a customer.
        Run("call UserDataHelper.Role 1", "toggle Xilie/71 on", "click FG6001", "surface Wall1", "surface Bodaxian1");
        var plan = Save();
        Assert.Contains("[NoticeBox] 方案已经保存到本地，请前往个人中心查看", plan.printed);
        Assert.Contains("file Server/counters/order.txt", plan.printed);
        // The main window is still present after the save.
        Assert.True(GameObject.Find("PeiZhuan"));
        foreach (string f in new[] { "SceneImage.jpg", "paving.xml", "Wall1.jpg", "Bodaxian1.jpg", "bodaxian0.jpg" })
            Assert.True(File.Exists(GlobalClass.GetUserPlan_Path() + "/" + plan.name + "/" + f), f);
        // The file starts with an XML declaration, an empty psbparent, version 7.0 and then the
        // reject element, each on its own line.
        Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?><note><scenenumber psbparent=''>A001</scenenumber>\n<version content='7.0'/>\n<xml type='reject'", plan.xml);
        Assert.Contains("<xml type='bodaxian' modename='Bodaxian1' texturename='bodaxian0.jpg' productname='101'/>", plan.xml);
        // The plan row in UserData.db records scene number A001 under the folder name.
        using (SqliteConnection db = new SqliteConnection("Data Source=" + Application.persistentDataPath + "/UserData.db"))
        {
            db.Open();
            SqliteCommand q = db.CreateCommand();
            q.CommandText = "SELECT Scene_Number FROM UserPlan WHERE Plan_Name = $n";
            q.Parameters.AddWithValue("$n", plan.name);
            Assert.Equal("A001", q.ExecuteScalar());
        }
        // With the server unreachable the save says so and the main window comes back.
        string api = GlobalClass.NetworkApi;
        // Points the API at a local port so the save cannot reach the server; the finally puts the
        // address back for later steps.
        GlobalClass.NetworkApi = "http://127.0.0.1:" + FreePort() + "/api";
        try
        {
            Assert.Contains("[MessageBox] 提示: 服务器连接失败，请重试", Run("click SaveBtn"));
            Assert.True(GameObject.Find("PeiZhuan"));
        }
        finally { GlobalClass.NetworkApi = api; }
        // Set directly rather than through a typed action; now the save opens the order panel and
        // hides the main window.
        UserDataHelper.Role = "1";
        string order = Run("click SaveBtn");
        Assert.Contains("shown OrderPanel", order);
        Assert.Contains("hidden PeiZhuan", order);
        // The panel shows a plan number starting with A001, then the scene number.
        Assert.Matches(@"text OrderPanel/Plan: A001\w+ \| A001", order);
        Assert.Contains("hidden OrderPanel", Run("click OrderPanel/Close"));
    }

    [Fact]
    public void RestorePlanBringsBackTexturesGroutBorderLinesAndAreas()
    {
        // Sets grout width 3 and colour 1 for all surfaces, paints Wall1 and Bodaxian1, turns
        // Wall1 once, builds an area on the floor with width 2 and R0Width 80, and paints its
        // centre.
        Run("click ZFBtn", "slide ZFWidth 3", "toggle Colors/1 on", "click ZFPanel/ApplyAll", "click ZFPanel/Close",
            "toggle Xilie/71 on", "click FG6001", "surface Wall1", "surface Bodaxian1", "toggle Modes/Rotate on", "surface Wall1", "toggle Modes/Rotate off",
            "toggle Modes/1 on", "surface Floor", "toggle Modes/1 off", "call Area01.set_Width 2", "call Area01.set_R0Width 80", "surface Area01*0/Center0");
        // An offset no action here sets, so the round trip has to carry it.
        GameObject.Find("Wall1").GetComponent<MeshRenderer>().material.mainTextureOffset = new Vector2(0.25f, -0.5f);
        var saved = Save();
        // A fresh scene, so everything printed next comes from the restore.
        Commands.Start();
        // A hundred frames pass before the output is read.
        string restored = Run("call PlanController.RestorePlan " + saved.name, "frames 100");
        // Angle 0.785 is the single 45 degree turn in radians.
        Assert.Contains("surface Wall1: 常规铺贴@cg01@101 tiling (1.667, 1.667) grout 1 (1.667, 1.667, 0.000, 0.000) width 3 colour RGBA(0.50, 0.50, 0.50, 1.00) offset (0.250, -0.500) angle 0.785", restored);
        Assert.Contains("surface Area01*0/Center0: 常规铺贴@cg01@101 tiling (1.000, 1.000) grout 1 (1.667, 1.667, 1.540, 0.540) width 3", restored);
        Assert.Equal(2, AreaController.Init.Areas[0].Width);
        Assert.Equal("101", BodaxianController.Init.BodaxianList.Single().LineTexture.name);
        // Saving the restored scene gives the same XML, so the restore keeps everything the save
        // writes.
        Assert.Equal(saved.xml, Save().xml);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void APlanSetBeforeTheSceneStartsIsRestoredOnce(bool byName)
    {
        Run("toggle Xilie/71 on", "click FG6001", "surface Wall1");
        var saved = Save();
        // By name sets the local-plan flag and name; otherwise the folder path is given as a net
        // plan.
        if (byName) { PlanController.IsLoadPlan = true; PlanController.LoadPlanName = saved.name; }
        else PlanController.LoadNetPlanPath = GlobalClass.GetUserPlan_Path() + "/" + saved.name;
        // The plan is picked up while the scene starts, before any action runs.
        string started = Commands.Start() + Run("wait");
        Assert.Contains("surface Wall1: 常规铺贴@cg01@101", started);
        // Grout defaults reach the registered walls only when no local plan loads.
        Assert.Contains("surface Wall2: no texture tiling (1.000, 1.000) grout 1 (1.000, 1.000, 1.000, 1.000) width " + (byName ? "0" : "1"), started);
        // The flag, name and path are all cleared after use, and the next start below paints
        // nothing, so the plan loads only once.
        Assert.False(PlanController.IsLoadPlan);
        Assert.Equal("", PlanController.LoadPlanName + PlanController.LoadNetPlanPath);
        Assert.Contains("surface Wall1: no texture", Commands.Start());
    }

    [Fact]
    public void Version40PlanRestoresGroutAreaAndInlaysAndSavesAs70()
    {
        // A 4.0 plan with a reject element, a zhuan surface whose texture file is absent, another
        // with grout and chamfer, a housepinhua element and three pinhua inlays of different
        // kinds.
        WritePlan("old40", "4.0",
            "<xml type='reject' floorReflection='0.3' wallReflection='0.2' isEnableShadow='False'/>" +
            "<xml type='zhuan' modename='Wall2' texturename='gone.png' productname='x' tiling='(1.000, 1.000)' offset='(0.000, 0.000)' angle='0' openzf='1' zftiling='(1.000, 1.000)' zfindex='1' zfcolorindex='0'/>" +
            "<xml type='zhuan' modename='Wall1' texturename='w.png' productname='常规铺贴@cg01@101' tiling='(2.000, 3.000)' offset='(0.100, 0.200)' angle='0.785' openzf='1' zftiling='(2.000, 3.000)' zfindex='2' zfcolorindex='1' chamferzfid='2'/>" +
            "<xml type='housepinhua' modename='Product3' texturename='w.png' productname='常规铺贴@cg01@102' scale='(1.500, 1.000, 0.800)' position='(0.000, 0.000, 0.500)' rotation='(0.000, 0.000, 0.000)' iszhuanfeng='True' angle='0' zfindex='5' zfcolorindex='0' chamferzfid='1'/>" +
            "<xml type='pinhua' modename='ph01*1' huapian='w.png' hpproductname='常规铺贴@cg01@103' dazhuancut='False' position='(1.000, 0.002, 1.000)' rotation='(0.000, 90.000, 0.000)' size='(1.200, 0.800)' angle='0' zhuanfengindex='3' zhuanfengcolorindex='2' chamferzfid='1' bodaxianwidth='0.080'/>" +
            "<xml type='pinhua' modename='ph02*2' zhuanjiao='w.png' zjproductname='常规铺贴@cg01@104' dazhuancut='True' position='(-1.000, 0.002, 1.000)' rotation='(0.000, 0.000, 0.000)' size='(1.000, 1.000)' angle='0' zhuanfengindex='4' zhuanfengcolorindex='1'/>" +
            "<xml type='pinhua' modename='dt01*3' texture-2='w.png' productname2='常规铺贴@cg01@105' position='(0.000, 0.002, -1.000)' rotation='(0.000, 0.000, 0.000)' size='0.600'/>");
        string restored = Run("call PlanController.RestorePlan old40", "frames 100");
        // gone.png is absent, so a message box reports it, yet the other elements still restore.
        Assert.Contains("[MessageBox] 提示: Couldn't open file " + GlobalClass.GetUserPlan_Path() + "/old40/gone.png", restored);
        Assert.Contains("surface Wall1: 常规铺贴@cg01@101 tiling (2.000, 3.000) grout 1 (2.000, 3.000, 0.000, 0.000) width 6 colour RGBA(0.50, 0.50, 0.50, 1.00) offset (0.100, 0.200) angle 0.785", restored);
        // The housepinhua element comes back as area Area04*3 with its product on Center3.
        Assert.Contains("surface Area04*3/Center3: 常规铺贴@cg01@102", restored);
        // zfindex 2 with chamferzfid 2 and zfcolorindex 1 reads as 6,1,10,0,1.
        Assert.Equal("6,1,10,0,1", ModeStaticClass.ModeClass.HaveZhuanFeng["Wall1"].ToString());
        // Reflection depths and the shadow flag come from the reject element.
        Assert.Equal((0.3f, 0.2f, false), (ModeStaticClass.ModeClass.ReflectionDepth, ModeStaticClass.ModeClass.WallReflectionDepth, ModeStaticClass.ModeClass.IsEnableShadow));
        // Inlays come back in file order under their saved names.
        Assert.Equal(new[] { "ph01*1", "ph02*2", "dt01*3" }, PinhuaController.UserController.PinhuaList.Select(p => p.PinhuaObject.name));
        GameObject ph01 = PinhuaController.UserController.PinhuaList[0].PinhuaObject, dt01 = PinhuaController.UserController.PinhuaList[2].PinhuaObject;
        // ph01 keeps its 1.2 x 0.8 size and 90 degree turn and gets grout 10,1,10,2,2 from
        // zhuanfengindex 3, colour index 2 and chamferzfid 1.
        Assert.Equal("10,1,10,2,2 1.2x0.8 90", ph01.GetComponent<PinhuaChildPosition>().ZF + " " + ph01.GetComponent<PinhuaChildPosition>().w + "x" + ph01.GetComponent<PinhuaChildPosition>().h + " " + ph01.transform.eulerAngles.y.ToString("0"));
        // dt01's third material takes productname2 as its texture name, and size 0.6 becomes its x
        // scale.
        Assert.Equal("常规铺贴@cg01@105 0.6", dt01.GetComponent<MeshRenderer>().materials[2].mainTexture.name + " " + dt01.transform.localScale.x);
        var saved = Save();
        // The P1 parent read from the old plan is written into the new save.
        Assert.Contains("<scenenumber psbparent='P1'>", saved.xml);
        Commands.Start();
        Run("call PlanController.RestorePlan " + saved.name, "frames 100");
        Assert.Equal(3, PinhuaController.UserController.PinhuaList.Count);
        // The 7.0 save of the converted plan restores all three inlays and saves to the same XML
        // again.
        Assert.Equal(saved.xml, Save().xml);
    }

    [Fact]
    public void AnAreaChildNamedForAnotherLayerIsSkippedAndTheRestOfTheAreaRestores()
    {
        // Starts with a closing quote so it completes the modename attribute of whichever child it
        // follows.
        string child = "' texturename='w.png' productname='常规铺贴@cg01@101' tiling='(1.000, 1.000)' offset='(0.000, 0.000)' angle='0.0000' color='RGBA(1.000, 1.000, 1.000, 1.000)' zf='1,0,0,2,0' zfscale='(1.00, 1.00)' defaultTextureScale='(1.667, 1.667)' zhuanfeng='(1.667, 1.667, 0.800, 0.800)' openzf='1'";
        WritePlan("layers", "7.0", "<xml modename='Area03*2' position='(0.0000, 0.0010, 0.0000)' rotation='(0.0000, 0.0000, 0.0000)' scale='(1.0000, 1.0000, 1.0000)' type='area' layout='2' width='1.000' height='1.000' r0width='100'>" +
            "<xml modename='Center0" + child + " single='False'/><xml modename='R02" + child + "/></xml>");
        // Area03*2 holds both a Center0 and an R02 child, and R02 still gets its product.
        Assert.Contains("surface Area03*2/R02: 常规铺贴@cg01@101", Run("call PlanController.RestorePlan layers", "frames 100"));
    }

    [Fact]
    public void OnlyReadablePlansOfVersions40And70AreRead()
    {
        // A missing plan.xml gives the open-file box and leaves no waiting box behind.
        Assert.Contains("[MessageBox] 提示: Couldn't open file " + GlobalClass.GetUserPlan_Path() + "/nothere/plan.xml", Run("call PlanController.RestorePlan nothere"));
        Assert.Null(UguiWaitingBox.Last);

        // Version written as "7" rather than "7.0".
        WritePlan("v7", "7", "<xml type='zhuan' modename='Wall1' texturename='w.png' productname='常规铺贴@cg01@101' tiling='(2.000, 3.000)' offset='(0.000, 0.000)' angle='0' openzf='0' zhuanfeng='(1.000, 1.000, 1.000, 1.000)' zf=''/>");
        string printed = Run("call PlanController.RestorePlan v7");
        Assert.Contains("[MessageBox] 提示: 由于系统功能更新，您当前的方案已经不可用！", printed);
        // Nothing is painted when the version is refused.
        Assert.DoesNotContain("surface Wall1", printed);
    }

    /// <summary>
    /// Rows give zfindex and chamferzfid in and the five grout numbers out; zfcolorindex is 2 in
    /// every row and lands as the last number.
    /// </summary>
    [Theory]
    [InlineData("2", "1", "6,1,10,2,2")]
    [InlineData("3", "2", "10,1,10,0,2")]
    [InlineData("5", "3", "1,0,10,2,2")]
    [InlineData("0", "", "0,0,10,2,2")]
    public void Version40GroutIndexAndChamferMapToGrout(string zfindex, string chamfer, string zf)
    {
        // chamferzfid is left out when empty, as in the last row.
        WritePlan("zf" + zfindex, "4.0", "<xml type='zhuan' modename='Floor' texturename='w.png' productname='p' tiling='(1.000, 1.000)' offset='(0.000, 0.000)' angle='0' openzf='1' zftiling='(1.000, 1.000)' zfindex='" + zfindex + "' zfcolorindex='2'" + (chamfer == "" ? "" : " chamferzfid='" + chamfer + "'") + "/>");
        Run("call PlanController.RestorePlan zf" + zfindex);
        Assert.Equal(zf, ModeStaticClass.ModeClass.HaveZhuanFeng["Floor"].ToString());
    }

    [Theory]
    [InlineData("组合铺贴@x@Default1$B", true)]
    [InlineData("组合铺贴@x@Default1$Irregular2$", false)]
    [InlineData("拼花@ph01@A", false)]
    public void ASavedPlanNeedsAProductThatIsNotDefaultOrIrregular(string textureName, bool saves)
    {
        Texture("Wall1", textureName);
        string printed = Run("click SaveBtn", "box ok");
        // A save that goes ahead shows the waiting box; one that is refused shows the
        // must-use-a-product message instead.
        Assert.Equal(saves, printed.Contains("[WaitingBox] 处理中..."));
        Assert.Equal(!saves, printed.Contains("必须使用一种产品才可以保存方案"));
    }

    [Fact]
    public void PavingXmlListsThePavingCategoriesBorderLinesAndInlays()
    {
        // Each of these surfaces gets a texture named for a different paving kind.
        Texture("Floor", "不规则铺贴@yx01@A$B");
        Texture("Wall1", "背景墙@bj02@C");
        Texture("Wall2", "腰线@yx03@D");
        Texture("Wall3", "拼花@ph01@E");
        Run("toggle Xilie/71 on", "click FG6001", "surface Bodaxian1");
        var plan = Save();
        string paving = File.ReadAllText(GlobalClass.GetUserPlan_Path() + "/" + plan.name + "/paving.xml");
        // The part after the second @ becomes productnames, still joined by $.
        Assert.Contains("<xml objectname='Floor' pavingname='不规则铺贴' pavingnum='yx01' productnames='A$B' hv='(", paving);
        Assert.Contains("<xml objectname='Wall1' pavingname='背景墙' pavingnum='bj02' productnames='C' hv='", paving);
        Assert.Contains("<xml objectname='Wall2' pavingname='腰线' pavingnum='yx03' productnames='D' hv=''/>", paving);
        Assert.Contains("<xml objectname='Bodaxian1' pavingname='常规铺贴' pavingnum='cg01' productnames='101' />", paving);
        // A surface named as an inlay is left out of paving.xml.
        Assert.DoesNotContain("Wall3", paving);
    }
}
