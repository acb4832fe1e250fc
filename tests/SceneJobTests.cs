/*
 * Tests the scene itself: startup registration of grout walls, the grout panel and grout text,
 * StartMode and SetModeShader, building and sizing areas, placing, moving and rotating products,
 * and undo and redo. Mode is the ModeStaticClass instance, Mat reads a surface's material, S and
 * Line format and pick printed output, and Wall adds an extra surface for registration checks.
 * Most tests drive the scene through Run and compare the printed surface lines, read mesh data or
 * shader properties directly, or set area sizes and read the derived band and centre sizes.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneJobTests : DrawHomeStart
{
    /// <summary>
    /// Read on every access, so it always names whichever object holds ModeClass at that moment.
    /// </summary>
    static ModeStaticClass Mode => ModeStaticClass.ModeClass;
    /// <summary>
    /// Uses .material, which in Unity gives the renderer its own material instance, so reads and
    /// writes through it touch only that object.
    /// </summary>
    static Material Mat(string name) => GameObject.Find(name).GetComponent<MeshRenderer>().material;
    /// <summary>
    /// Three decimals, matching the printed trace.
    /// </summary>
    static string S(Vector2 v) => v.ToString("0.000");
    /// <summary>
    /// First throws if no line starts with the prefix, so a missing surface line fails the test at
    /// that point.
    /// </summary>
    static string Line(string printed, string start) => printed.Split('\n').First(l => l.StartsWith(start));

    /// <summary>
    /// Makes an extra surface beside the scene's own under ModeClass's parent, using the
    /// MyShader/Zhuan shader whose grout properties the tests read.
    /// </summary>
    static GameObject Wall(string name, string tag, int layer)
    {
        GameObject go = new GameObject(name) { tag = tag, layer = layer };
        go.transform.SetParent(Mode.transform.parent, false);
        go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("MyShader/Zhuan"));
        return go;
    }

    [Fact]
    public void EnteringTheSceneRegistersPatternedWallsAndShowsVR()
    {
        Assert.Contains("patterned walls Wall1", Started);
        Assert.Contains("VR button shown", Started);
        Assert.Contains("surface Wall1: no texture tiling (1.000, 1.000) grout 1 (6.000, 4.000, 0.000, 0.000)", Started);
        // No Wall1_z object is left once the scene has started.
        Assert.Null(Mode.GetGameObject("Wall1_z"));
        Assert.Equal("(0.000, 0.000) (0.000, -32.005)", S(Mode.FocusToPanoramic["Wall1"]) + " " + S(Mode.FocusToPanoramic["Floor"]));

        // A second scene object starting while the first holds ModeClass removes itself and builds no second UI.
        ModeStaticClass first = Mode, second = ((GameObject)Object.Instantiate(first.gameObject)).GetComponent<ModeStaticClass>();
        // The copy is placed beside the first and then gets two frames to start up.
        second.transform.SetParent(first.transform.parent, false);
        Player.Frames(2);
        Assert.Same(first, Mode);
        // Unity's == reports destroyed objects as null, so this checks that the copy removed
        // itself.
        Assert.True(second == null);
        // Only one PlanController exists, so the copy built no second UI.
        Assert.Single(Object.FindObjectsOfType<PlanController>());
    }

    [Fact]
    public void GroutPanelSetsSurfacesAndAreasAndCloses()
    {
        Assert.Contains("surface Wall2: no texture tiling (1.000, 1.000) grout 1 (1.000, 1.000, 1.000, 1.000) width 1", Started);
        Assert.Contains("shown PeiZhuan/ZFPanel", Run("click ZFBtn"));
        Assert.Contains("ZFWidthUnit: 3", Run("slide ZFWidth 3"));
        // Picking colour, type and direction hides the panel's Block, and the chosen direction
        // toggle can no longer be clicked.
        Assert.Contains("hidden PeiZhuan/ZFPanel/Block", Run("toggle Colors/2 on", "toggle Types/1 on", "toggle Directions/0 on"));
        Assert.Equal(ZFController.Init.ZFColor[2], ConventionController.UserConvention.ZhuanFengColor);
        Assert.False(GameObject.Find("Directions/0").GetComponent<UnityEngine.UI.Toggle>().interactable);
        // SuperCreat on the floor builds an area whose centre takes the same grout.
        Run("toggle Xilie/71 on", "click FG6001", "surface Wall1", "toggle Modes/SuperCreat on", "surface Floor", "toggle Modes/SuperCreat off");
        // Width 3, type 1 and colour 2 from the panel show up as the first, second and fifth
        // numbers.
        Assert.Equal("3,1,0,0,2", Mode.HaveZhuanFeng["Wall1"].ToString());
        Assert.Equal(3, Mat("Wall1").GetFloat("_ZFWidth"));
        AreaEntity centre = (AreaCenter)Object.FindObjectOfType(typeof(AreaCenter));
        Assert.Equal("3,1,0,0,2", centre.ZF.ToString());

        // Turning the type off shows the Block again.
        Assert.Contains("shown PeiZhuan/ZFPanel/Block", Run("slide ZFWidth 5", "toggle Types/1 off"));
        // ApplyAll reprints the walls but not the floor, and the area centre gets width 5 with the
        // type cleared.
        string all = Run("click ZFPanel/ApplyAll");
        Assert.Contains("surface Wall2: no texture tiling (1.000, 1.000) grout 1 (1.000, 1.000, 1.000, 1.000) width 5 colour RGBA(0.20, 0.20, 0.20, 1.00)", all);
        Assert.DoesNotContain("surface Floor", all);
        Assert.Equal("5,0,0,0,2", centre.ZF.ToString());
        Assert.Equal(5, centre.GetComponent<MeshRenderer>().material.GetFloat("_ZFWidth"));
        Assert.Contains("hidden PeiZhuan/ZFPanel", Run("click ZFPanel/Close"));
        // Closing the panel also turns the grout button off.
        Assert.False(ZFController.Init.ZFBtn.isOn);
    }

    [Fact]
    public void GroutTextReadsFiveNumbersElseNone()
    {
        // Five comma-separated numbers round-trip; fewer numbers, or an empty string, give all
        // zeros.
        Assert.Equal("3,1,5,0,2", ZhuanFeng.StringToZhuanFeng("3,1,5,0,2").ToString());
        Assert.Equal("0,0,0,0,0", ZhuanFeng.StringToZhuanFeng("3,1").ToString());
        Assert.Equal("0,0,0,0,0", ZhuanFeng.StringToZhuanFeng("").ToString());
    }

    [Fact]
    public void StartModeAndShaderListRegisterPatternedWallsFeatureWallsWithoutGrout()
    {
        // A feature wall on the House layer, plus a _z companion on the ZhuanFeng layer holding
        // scale (3, 2).
        Wall("Wall4", "beijingqiang", LayerMask.NameToLayer("House"));
        GameObject z = Wall("Wall4_z", "Untagged", LayerMask.NameToLayer("ZhuanFeng"));
        z.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(3, 2);
        // Cleared so the registrations seen come only from the StartMode call.
        Mode.HaveZhuanFeng.Clear();
        Mode.StartMode();
        Run("frames 1");
        Assert.Equal("Wall1 Wall2 Wall3 Wall4", string.Join(" ", Mode.HaveZhuanFeng.Keys.OrderBy(k => k)));
        Assert.Equal(0, Mat("Wall4").GetFloat("_OpenZF"));
        // Wall4 is registered with grout off and takes the companion's scale as its first two
        // grout numbers, and the companion is then destroyed.
        Assert.Equal("(3.000, 2.000, 0.000, 0.000)", Mat("Wall4").GetVector("_ZhuanFeng").ToString("0.000"));
        Assert.False(z);

        Mode.HaveZhuanFeng.Clear();
        // A single shader entry, for the floor reflection object.
        Mode.ShaderNames = new[] { new ModeShaders { Mode = Mode.FloorReflectionGO, ShaderName = "Unlit/Texture" } };
        Mode.SetModeShader();
        Assert.Equal("Unlit/Texture", Mode.FloorReflectionGO.GetComponent<MeshRenderer>().material.shader.name);
        // SetModeShader registers only Wall1 to Wall3, not Wall4, with grout on for Wall1 and
        // Wall2 and off for Wall3.
        Assert.Equal("Wall1 Wall2 Wall3", string.Join(" ", Mode.HaveZhuanFeng.Keys.OrderBy(k => k)));
        Assert.Equal("1 1 0", string.Join(" ", new[] { "Wall1", "Wall2", "Wall3" }.Select(w => Mat(w).GetFloat("_OpenZF"))));
    }

    [Fact]
    public void AreaModeBuildsAreasOnClickedWallsAndFloors()
    {
        Run("toggle Xilie/71 on", "click FG6001", "toggle Modes/5 on");
        string made = Run("surface Wall1");
        foreach (string part in new[] { "R00", "R10", "Center0" }) Assert.Contains("surface Area05*0/" + part + ": no texture", made);
        Area05 area = (Area05)Object.FindObjectOfType(typeof(Area05));
        // The area built on Wall1 faces along negative z.
        Assert.Equal("(0.000, 0.000, -1.000)", area.transform.up.ToString("0.000"));
        // It gets corner and border children as well as its bands.
        Assert.True(area.GetComponentInChildren<AreaZJ>() && area.GetComponentInChildren<AreaBDX>());

        Assert.Contains("surface Area04*1/Center1: 常规铺贴@cg01@101 tiling (1.000, 1.000) grout 1 (1.667, 1.667, 1.000, 1.000)", Run("toggle Modes/SuperCreat on", "surface Floor"));
        // Painting a single band leaves its grout flag at 0.
        Assert.Contains("surface Area05*0/R10: 常规铺贴@cg01@101 tiling (1.000, 1.000) grout 0 (1.667, 1.667, 1.000, 1.000)", Run("toggle Modes/SuperCreat off", "surface Area05*0/R10"));
        area.Width = 2;
        // With width 2 and height 1 the centre is 0.4 smaller on each axis, 1.6 x 0.6, and band
        // R10's grout z and w become 2 and 1.
        Assert.Equal("(1.600, 0.600)", S(area.GetComponentInChildren<AreaCenter>().Size));
        Assert.Equal("(1.667, 1.667, 2.000, 1.000)", Mat("Area05*0/R10").GetVector("_ZhuanFeng").ToString("0.000"));
    }

    [Fact]
    public void AreaBandsFollowWidthHeightAndBandWidthsAndKeepMinSize()
    {
        Run("toggle Modes/1 on", "surface Floor");
        Area01 area = (Area01)Object.FindObjectOfType(typeof(Area01));
        area.Width = 4;
        area.Height = 3;
        AreaRect[] bands = area.GetComponentsInChildren<AreaRect>();
        // Each band is the outer size less twice the outer band's width: 4 - 2 x 0.05 = 3.9, 3.9 -
        // 2 x 0.1 = 3.7, and the centre 3.7 - 2 x 0.05 = 3.6.
        Assert.Equal("(4.000, 3.000) 0.050 (3.900, 2.900) 0.100 (3.700, 2.700) 0.050", string.Join(" ", bands.Select(b => S(b.Size) + " " + b.Width.ToString("0.000"))));
        Assert.Equal("(3.600, 2.600)", S(area.GetComponentInChildren<AreaCenter>().Size));
        // MinSize is twice the three band widths: 2 x (0.05 + 0.1 + 0.05) = 0.4.
        Assert.Equal("(0.400, 0.400)", S(area.MinSize));
        area.R1Width = 300;
        area.Width = 0.1f;
        // R1Width 300 acts as a 0.3 band in these numbers: the minimum becomes 2 x (0.05 + 0.3 +
        // 0.05) = 0.8, so width 0.1 rises to 0.8 with a zero-wide centre, while height 3 leaves 3
        // - 0.8 = 2.2.
        Assert.Equal("0.800 (0.000, 2.200)", area.Width.ToString("0.000") + " " + S(area.GetComponentInChildren<AreaCenter>().Size));
    }

    [Fact]
    public void AreaRectAndCornerMeshesLieInTheAreaWithUVsInMetres()
    {
        Run("toggle Modes/3 on", "surface Floor", "toggle Modes/5 on", "surface Wall1", "frames 1");
        Area03 framed = (Area03)Object.FindObjectOfType(typeof(Area03));
        framed.Width = 2;
        Mesh m = framed.GetComponentInChildren<AreaRect>().GetComponent<MeshFilter>().sharedMesh;
        // Vertices 0 and 2 are the outer corners of the 2 x 1 area, and 4 and 6 the inner corners
        // 0.1 in from them.
        Assert.Equal("(-1.000, 0.000, 0.500) (1.000, 0.000, -0.500) (-0.900, 0.000, 0.400) (0.900, 0.000, -0.400)", string.Join(" ", new[] { 0, 2, 4, 6 }.Select(i => m.vertices[i].ToString("0.000"))));
        // Each UV is the vertex position measured from the (-1, -0.5) corner, in metres.
        for (int i = 0; i < 8; i++) Assert.Equal(S(new Vector2(m.vertices[i].x + 1, m.vertices[i].z + 0.5f)), S(m.uv[i]));

        Area05 area = (Area05)Object.FindObjectOfType(typeof(Area05));
        area.Width = 2;
        Mesh c = area.GetComponentInChildren<AreaZJ>().GetComponent<MeshFilter>().sharedMesh;
        for (int k = 0; k < 4; k++)
        {
            // Each corner piece has four vertices; sorting by |x| + |z| puts its inner corner
            // first and the area's outer corner last.
            int[] q = Enumerable.Range(k * 4, 4).OrderBy(i => Mathf.Abs(c.vertices[i].x) + Mathf.Abs(c.vertices[i].z)).ToArray();
            Assert.Equal("(0.800, 0.300) (0.000, 0.000)", S(new Vector2(Mathf.Abs(c.vertices[q[0]].x), Mathf.Abs(c.vertices[q[0]].z))) + " " + S(c.uv[q[0]]));
            // A 0.2 square corner: the outer vertex at (1, 0.5) has uv (0.2, 0.2), while the inner
            // one at (0.8, 0.3) has uv (0, 0).
            Assert.Equal("(1.000, 0.500) (0.200, 0.200)", S(new Vector2(Mathf.Abs(c.vertices[q[3]].x), Mathf.Abs(c.vertices[q[3]].z))) + " " + S(c.uv[q[3]]));
        }
    }

    [Fact]
    public void ProductsGoOnSurfacesByClickDragAndMove()
    {
        Run("toggle Xilie/71 on", "click FG6001");
        string wall = Run("surface Wall1");
        Assert.Contains("surface Wall1: 常规铺贴@cg01@101 tiling (1.667, 1.667) grout 1 (1.667, 1.667, 0.000, 0.000)", wall);
        // Painting the same product again prints nothing for Wall1.
        Assert.DoesNotContain("surface Wall1", Run("surface Wall1"));
        Assert.NotNull(TextureController.UserTexture.GetPavingPropertie("Wall1"));
        Assert.Contains("surface Wall3: 常规铺贴@cg01@101 tiling (6.667, 5.000) grout 1 (6.667, 5.000, 4000.000, 3000.000)", Run("surface Wall3"));
        // Yaoxian1 refuses this product with a notice.
        Assert.Contains("[NoticeBox] 当前产品不可用于所选位置", Run("surface Yaoxian1"));

        // Dragging a product onto the floor paints it as a click does.
        Assert.Contains("surface Floor: 常规铺贴@cg01@201 tiling (1.250, 1.250)", Run("toggle Xilie/72 on", "drag PG8001 Floor"));
        Assert.Equal(Color.white, Mat("Floor").color);
        Run("click PG8001", "surface Wall2", "toggle Modes/Move on");
        // A drag in move mode shifts Wall2's texture offset and leaves its angle at 0.
        Assert.EndsWith("offset (0.000, 0.563) angle 0", Line(Run("drag Wall2 Yaoxian1"), "surface Wall2"));
        // A strip with grout: the grout repeats once per strip texture width, as the texture does.
        Mode.HaveZhuanFeng["Yaoxian1"] = new ZhuanFeng(0, 0, 0, 0, 0);
        Assert.Contains("surface Yaoxian1: 腰线@@301 tiling (3.333, 1.000) grout 0 (3.333, 1.000,", Run("toggle Modes/Move off", "toggle Xilie/81 on", "click YX3001", "surface Yaoxian1"));
    }

    [Fact]
    public void RotateModeStepsTheAngleBy45DegreesAndTurnsInlays()
    {
        Run("toggle Xilie/71 on", "click FG6001", "surface Wall1", "toggle Modes/Rotate on");
        string steps = "";
        for (int i = 0; i < 4; i++) steps += Line(Run("surface Wall1"), "surface Wall1").Split(' ').Last() + " ";
        // Each click adds 45 degrees in radians, and the fourth wraps from 2.356 back to 0.
        Assert.Equal("0.7854 1.571 2.356 0 ", steps);
        Mat("Wall1").SetFloat("_Angle", 1);
        Run("surface Wall1");
        // From an angle of 1, which lies off the 45 degree steps, one click gives 0.
        Assert.Equal(0, Mat("Wall1").GetFloat("_Angle"));

        // A bare object tagged pinhua on the Pinhua layer, with a collider so a click can hit it.
        GameObject inlay = new GameObject("ph01*0") { tag = "pinhua", layer = LayerMask.NameToLayer("Pinhua") };
        inlay.AddComponent<BoxCollider>();
        Run("surface ph01*0");
        // The first click turns the inlay to 90 degrees, and the second brings it back to 0.
        Assert.Equal(90, System.MathF.Round(inlay.transform.eulerAngles.y));
        Run("surface ph01*0");
        Assert.Equal(0, System.MathF.Round(inlay.transform.eulerAngles.y));
    }

    [Fact]
    public void UndoAndRedoGoBackAndForthOverTheLastChange()
    {
        string first = Line(Run("toggle Xilie/71 on", "click FG6001", "surface Wall2"), "surface Wall2");
        string second = Line(Run("toggle Xilie/72 on", "click PG8001", "surface Wall2"), "surface Wall2");
        Assert.Contains(first, Run("click ChexiaoBtn"));
        // After one undo, redo is enabled and undo is disabled, so only the last change can be
        // stepped over.
        Assert.True(UIController.UIObject.HuanyuanBtn.interactable && !UIController.UIObject.ChexiaoBtn.interactable);
        Assert.Contains(second, Run("click HuanyuanBtn"));
        Assert.Contains(first, Run("click ChexiaoBtn"));
        // A fresh paint after undo uses the product still selected, 201.
        Assert.Contains("surface Wall2: 常规铺贴@cg01@201", Run("surface Wall2"));
    }
}
