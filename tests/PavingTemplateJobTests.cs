/*
 * Drives the paving screens end to end: each test feeds a script of UI actions to Run and asserts
 * on the printed trace it returns, on files written under the data folders and on the static
 * controllers' state. Image reads a written picture back, and Photo builds a small coloured photo,
 * points DRAWHOME_PHOTO at it, grants the album permission and opens the DIY album on it. SignOut
 * undoes those settings. Tests that call Photo do so inside try with SignOut in finally, so a
 * failed assert cannot leave the permission or the variable set for the next test.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Regular paving templates (ConventionController), combination paving (CombinationClass), DIY alignment (AlignmentController).
public class PavingTemplateJobTests : DrawHomeStart
{
    static string Bundles => GlobalClass.GetAssetBunlde_Path();

    static Texture2D Image(string file)
    {
        // The 2x2 size is only a placeholder: LoadImage replaces size and pixels with the decoded
        // file, so width and height read afterwards are the file's own.
        Texture2D t = new Texture2D(2, 2);
        t.LoadImage(File.ReadAllBytes(file));
        return t;
    }

    // A 6x3 photo for the album stand-in, each pixel coloured by its place; the album permission granted by the test.
    static Texture2D Photo()
    {
        Texture2D t = new Texture2D(6, 3);
        // Pixel i sits at column i % 6 and row i / 6 and gets red 40 per column and green 80 per
        // row, so all 18 pixels differ and a rotation can be traced exactly; e.g. i = 13 is column
        // 1, row 2, colour (40, 160, 0).
        t.SetPixels32(Enumerable.Range(0, 18).Select(i => new Color32((byte)(i % 6 * 40), (byte)(i / 6 * 80), 0, 255)).ToArray());
        File.WriteAllBytes(Data + "/photo.png", t.EncodeToPNG());
        // The photo path is passed through this environment variable; SignOut sets it back to
        // null.
        Environment.SetEnvironmentVariable("DRAWHOME_PHOTO", Data + "/photo.png");
        UserDataHelper.Permissions = "0100000";
        // Relies on the permission set just above; without it the album click shows the permission
        // message box instead, as the album test shows.
        Run("toggle DIYToggle on", "click DIYPanel/Album", "click TransForm/Ok");
        // The returned texture is the one that was encoded, so callers compare against the exact
        // source pixels.
        return t;
    }

    static void SignOut()
    {
        // Undoes both settings made in Photo; it runs from finally blocks so later tests start
        // without the album permission.
        UserDataHelper.Permissions = "0000000";
        Environment.SetEnvironmentVariable("DRAWHOME_PHOTO", null);
    }

    [Fact]
    public void TemplateTakesTheProductAndGroutAndNamesItsResult()
    {
        // Removing cg03 first makes the template click hit the missing-file message box whatever
        // an earlier run left in the folder.
        File.Delete(Bundles + "/cg03");
        Assert.Contains("[MessageBox] 提示: 缺少文件，加载失败", Run("toggle Xilie/71 on", "click FG6001", "click Templates/cg03", "box ok"));
        string paved = Run("click Templates/cg02", "click ZFBtn", "toggle Colors/2 on", "click ZFPanel/Close", "surface Wall1");
        Transform template = PublicModeClass.UserMode.ConventionCamera.Find("cg02");
        Assert.Equal(ZFController.Init.ZFColor[2], template.Find("ZhuanFeng").GetComponent<MeshRenderer>().material.color);
        Assert.Equal("101", template.Find("Tile1").GetComponent<MeshRenderer>().material.mainTexture.name);
        Assert.Equal((2f, 1f), (ConventionController.UserConvention.WidthScale, ConventionController.UserConvention.HeightScale));
        Assert.Contains("surface Wall1: 常规铺贴@cg02@101 tiling (0.833, 1.667)", paved);

        // A cg03 built from cg02's text with only the name changed does load, but then shows the
        // notice that the template needs two mirrored products instead of paving.
        File.WriteAllText(Bundles + "/cg03", File.ReadAllText(Bundles + "/cg02").Replace("cg02", "cg03"));
        Assert.Contains("[NoticeBox] 这个模版需要两块互为镜像的产品才可以实现效果", Run("click Templates/cg03"));
        // Deleted again so no cg03 is left for other tests.
        File.Delete(Bundles + "/cg03");
    }

    [Fact]
    public void TemplateRenderTargetIsSquareHalfTheScaledTileWithin300To2000()
    {
        TextureController tc = TextureController.UserTexture;
        ConventionController cv = ConventionController.UserConvention;
        Camera camera = PublicModeClass.UserMode.ConventionCamera.GetComponent<Camera>();
        // The expected sides match half the larger of width x WidthScale and height x HeightScale,
        // clamped to 300..2000: 1200 x 2 = 2400 gives 1200; 900 x 2 = 1800 gives 900; 400 gives
        // 200, raised to 300; 5000 gives 2500, cut to 2000.
        foreach ((int w, int h, float sx, float sy, int side) in new[] { (1200, 400, 2f, 1f, 1200), (400, 900, 1f, 2f, 900), (400, 400, 1f, 1f, 300), (3000, 5000, 1f, 1f, 2000) })
        {
            (tc.width, tc.height, cv.WidthScale, cv.HeightScale) = (w, h, sx, sy);
            // Rebuilt on each pass, since the side depends on the sizes and scales set just above.
            tc.CreatConventionRTexture();
            Assert.Equal((side, side), (camera.targetTexture.width, camera.targetTexture.height));
        }
    }

    [Fact]
    public void TemplateResultKeepsAProductNameThatAlreadyHoldsTags()
    {
        // A 40 x 40 combination piece is saved first, so the selected product name already carries
        // combination tags before cg02 is picked.
        string paved = Run("click CombinationBtn", "click Huapian/hp01", "type SizeAndType/Width/WidthInputField 40", "type SizeAndType/Height/HeightInputField 40",
            "click Preview/Save", "click Templates/cg02", "surface Wall1");
        // The surface keeps the combination name, not one built from cg02.
        Assert.Contains("surface Wall1: 组合铺贴@hp01@tile1$tile2@public tiling (12.500, 25.000)", paved);
    }

    [Fact]
    public void CombinationSlotsTakeProductsAndSaveThePieceImages()
    {
        string single = Run("toggle Xilie/71 on", "click FG6001", "click CombinationBtn", "click Huapian/hp01", "click Zjbdx/zjbdx01", "click Huapian/hp01", "toggle ButtonList/1 on",
            "click Huapian/Change", "type SizeAndType/Width/WidthInputField 400", "type SizeAndType/Height/HeightInputField 300", "click Preview/Save", "surface Wall1");
        Assert.Contains("text PeiZhuan/CombinationPanel/ButtonList/1/Number: 2", single);
        Assert.DoesNotContain("ButtonList/2/", single);
        // Toggling slot 1 and clicking Change swaps its tile2 for the selected product 101, so the
        // saved piece name joins tile1$101.
        Assert.Contains("file ZDYHP/hp01@tile1$101@public.jpg", single);
        Texture2D piece = Image(GlobalClass.GetZDYHP_Path() + "/hp01@tile1$101@public.jpg");
        // The saved image takes the typed 400 x 300 size.
        Assert.Equal((400, 300), (piece.width, piece.height));
        Assert.Contains("surface Wall1: 组合铺贴@hp01@tile1$101@public tiling", single);
        // Products picked in the viewer change the piece too, so its image is written.
        Assert.Contains("file ZDYHP/hp01@102$", Run("click CombinationBtn", "click Zjbdx/zjbdx01", "click Huapian/hp01", "click Huapian/Select", "click Viewer/List/102", "click Viewer/Ok", "click Preview/Save"));

        string corner = Run("click CombinationBtn", "click Zjbdx/zjbdx01", "click Huapian/hp01", "click Zjbdx/zjbdx01", "click Zjbdx/Select", "click Viewer/List/102", "click Viewer/List/201", "click Viewer/Ok", "click ZjBdxPanel/Save");
        Assert.Contains("file ZJBDX/zj01@102$201.jpg", corner);
        Texture2D border = Image(GlobalClass.GetZJBDX_Path() + "/bdx01@102$201.jpg");
        Assert.Equal((800, 200), (border.width, border.height));

        // Clear empties the slot buttons and the corner camera's children and hides both save
        // buttons; GameObject.Find returns null for inactive or absent objects, so the ?? checks
        // both at once.
        Run("click CombinationBtn", "click Zjbdx/Clear");
        Assert.Equal(0, GameObject.Find("ButtonList").transform.childCount);
        Assert.Equal(0, PublicModeClass.UserMode.ZhuanjiaoCamera.childCount);
        Assert.Null(GameObject.Find("Preview/Save") ?? GameObject.Find("ZjBdxPanel/Save"));
    }

    [Fact]
    public void RandomFillOnlyReordersTheSlotTextures()
    {
        // A hand-written bundle with four materials where slot 1 alone uses Unlit/Color, giving
        // the shuffle a slot that must never move.
        File.WriteAllText(Bundles + "/hp09", "<AssetBundle><GameObject name=\"hp09\"><Component type=\"CombinationMode\"><Field name=\"Width\" value=\"40\"/><Field name=\"Height\" value=\"40\"/></Component>"
            + "<Component type=\"UnityEngine.MeshRenderer\"><Material shader=\"Unlit/Texture\" texture=\"tile1.png\"/><Material shader=\"Unlit/Color\" texture=\"line.png\"/>"
            + "<Material shader=\"Unlit/Texture\" texture=\"tile2.png\"/><Material shader=\"Unlit/Texture\" texture=\"line.png\"/></Component></GameObject></AssetBundle>");
        Run("click CombinationBtn");
        CombinationClass huapian = GameObject.Find("Huapian").GetComponent<CombinationClass>();
        // Loaded directly, then wait lets the mode object and its buttons appear before the first
        // shuffle.
        huapian.CreatCombinationMode("hp09");
        Run("wait");
        // Eight rounds, since one random order could pass by chance.
        for (int i = 0; i < 8; i++)
        {
            Run("click Huapian/Random");
            string[] slots = huapian.CombinationHuapianMode.GetComponent<MeshRenderer>().materials.Select(m => m.mainTexture.name).ToArray();
            Assert.Equal("line", slots[1]);
            // Sorting makes the check order-free: slots 0, 2 and 3 must still hold exactly line,
            // tile1 and tile2 in some order.
            Assert.Equal(new[] { "line", "tile1", "tile2" }, new[] { slots[0], slots[2], slots[3] }.OrderBy(s => s));
            // Slot 3's button image must follow its material after every shuffle.
            Assert.Equal(slots[3], huapian.ButtonList.Find("3/ProductImage").GetComponent<RawImage>().texture.name);
        }
    }

    [Fact]
    public void AlbumNeedsThePermissionThenTheLayoutIsDraggedAndSaved()
    {
        string shown = Run("toggle DIYToggle on", "click DIYPanel/Album", "box ok");
        Assert.Contains("[MessageBox] 提示: 您的账号没有该功能权限，是否获取权限？", shown);
        // Answering OK in the box opens the update URL.
        Assert.Contains("OpenURL: " + GlobalClass.UpdateUrl, shown);
        try
        {
            Photo();
            string saved = Run("toggle Types/Horizontal on", "drag DIYPanel/Area Area/1", "click DIYPanel/Save");
            Assert.Contains("[NoticeBox] 保存成功", saved);
            // Takes the one printed line for the saved user product and strips the five-character
            // "file " prefix, leaving a path relative to Data.
            string file = saved.Split('\n').Single(l => l.StartsWith("file UserProduct/Default")).Substring(5);
            Texture2D result = Image(Data + "/" + file);
            Assert.Equal((6, 3), (result.width, result.height));
            // Saving clears the layout cells from the area.
            Assert.Equal(0, AlignmentController.Init.Area.childCount);

            string id = Path.GetFileNameWithoutExtension(file);
            // The saved product appears under tree node 99 with its file name as both entry name
            // and label.
            Assert.Contains("ProductPanel/List/" + id + "/Text: " + id, Run("toggle ProductToggle on", "click Tree/Content/99"));
            Assert.Contains("surface Wall1: 常规铺贴@cg01@" + id + " tiling (166.667, 333.333)", Run("click ProductPanel/List/" + id, "click ToPaving", "surface Wall1"));
        }
        finally
        {
            SignOut();
            // Removes the product list the save wrote and rebuilds the menu, so the new product
            // does not show up in later tests.
            File.Delete(GlobalClass.GetUserProduct_Path() + "/ProductData.xml");
            GlobalClass.SetProductMenuAndContent();
        }
    }

    [Fact]
    public void LayoutCellsFitHalfTheAreaAndMirrorAcrossTheSeams()
    {
        try
        {
            Photo();
            RectTransform area = AlignmentController.Init.Area;
            // Invariant culture with up to two decimals, so the expected strings don't depend on
            // the machine's locale.
            string F(float v) => v.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
            // Each cell prints position, size and uvRect, where a negative uv width or height
            // marks a mirrored copy; the layout's width and height fields are appended.
            string Cells() => string.Join(" | ", area.Cast<RectTransform>().Select(c => { Rect uv = c.GetComponent<RawImage>().uvRect;
                return F(c.anchoredPosition.x) + "," + F(c.anchoredPosition.y) + " " + F(c.sizeDelta.x) + "x" + F(c.sizeDelta.y) + " uv " + F(uv.x) + "," + F(uv.y) + "," + F(uv.width) + "," + F(uv.height); }))
                + " | " + AlignmentController.Init.WidthField.text + "x" + AlignmentController.Init.HeightField.text;
            Run("toggle Types/Horizontal on");
            // Horizontal stacks the photo over a vertically flipped copy, so the 6 x 3 photo gives
            // a 6 x 6 layout.
            Assert.Equal("0,50 200x100 uv 0,0,1,1 | 0,-50 200x100 uv 0,0,1,-1 | 6x6", Cells());
            Run("toggle Types/Vertical on");
            // Vertical puts a horizontally flipped copy to the right: 12 x 3.
            Assert.Equal("-100,0 200x100 uv 0,0,1,1 | 100,0 200x100 uv 0,0,-1,1 | 12x3", Cells());
            Run("toggle Types/All on");
            // All uses four cells, each mirrored across the seams it shares with its neighbours:
            // 12 x 6.
            Assert.Equal("-100,50 200x100 uv 0,0,1,1 | 100,50 200x100 uv 0,0,-1,1 | 100,-50 200x100 uv 0,0,-1,-1 | -100,-50 200x100 uv 0,0,1,-1 | 12x6", Cells());
            Run("slide DIYPanel/VerticalSlider 0.5", "type DIYPanel/WidthInputField 9");
            // Width 9 of 12 and height 3 of 6 crop each cell's uv to 0.75 x 0.5 and shrink it from
            // 200 x 100 to 150 x 50; mirrored cells start at the crop's far edge with a negative
            // size, so they show the same cropped part reversed.
            Assert.Equal("-75,25 150x50 uv 0,-0.5,0.75,0.5 | 75,25 150x50 uv 0.75,-0.5,-0.75,0.5 | 75,-25 150x50 uv 0.75,0,-0.75,-0.5 | -75,-25 150x50 uv 0,0,0.75,-0.5 | 9x3", Cells());
        }
        finally { SignOut(); }
    }

    [Fact]
    public void RotatingANonSquarePhotoTurnsItAQuarterAndSwapsItsSides()
    {
        try
        {
            // The source pixels are read before any rotation.
            Color32[] source = Photo().GetPixels32();
            // Ten frames pass between the rotate click and typing the swapped 3 x 6 size.
            Run("click DIYPanel/RightRotation", "frames 10", "type DIYPanel/WidthInputField 3", "type DIYPanel/HeightInputField 6", "click DIYPanel/Apply");
            Texture2D right = TextureController.UserTexture.SelectTexture;
            Assert.Equal((3, 6), (right.width, right.height));
            // The applied result is named as a Default product.
            Assert.StartsWith("Default", right.name);
            // clockwise: the new pixel (x, y) is the source's (5 - y, x), so the source's left column becomes the top row
            for (int y = 0; y < 6; y++)
                for (int x = 0; x < 3; x++)
                    Assert.Equal(source[x * 6 + 5 - y], right.GetPixels32()[y * 3 + x]);

            // A fresh photo, so the left turn starts from the same source pixels.
            Photo();
            Run("click DIYPanel/LeftRotation", "frames 10", "type DIYPanel/WidthInputField 3", "type DIYPanel/HeightInputField 6", "click DIYPanel/Apply");
            Texture2D left = TextureController.UserTexture.SelectTexture;
            // Anticlockwise: the new pixel (x, y) reads the source's row 2 - x, column y; e.g. new
            // (0, 0) is the source's column 0 of row 2.
            for (int y = 0; y < 6; y++)
                for (int x = 0; x < 3; x++)
                    Assert.Equal(source[(2 - x) * 6 + y], left.GetPixels32()[y * 3 + x]);
        }
        finally { SignOut(); }
    }
}
