// Plays Unity's part for the web-view library: a scene of web views (mesh, RawImage, GUITexture), frames, input, pop-ups, saved pages, quit.
using System;
using System.Collections.Generic;
using System.IO;
using Awesomium.Core;
using Awesomium.Unity;
using UnityEngine;
using UnityEngine.UI;

class PopupScript : WebUIScript
{
    public bool allow;

    protected override void OnShowCreatedWebView(WebUIComponent sender, ShowCreatedWebViewEventArgs e)
    {
        if (!allow) base.OnShowCreatedWebView(sender, e);
        Console.WriteLine("PopupScript: " + sender.name + " (hasLiveWebUI " + hasLiveWebUI + ") asks for a window on " + e.TargetURL + ": " + (e.Cancel ? "refused" : "shown"));
    }

    // The editor resets the component.
    public void EditorReset() { Reset(); }
}

// Its page is never created, so its input throws.
class Broken : WebUIComponent
{
    protected override void Start() { }
}

static class Program
{
    static Texture start;

    static void Main(string[] args)
    {
        string png = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "webview-example", "page.png");
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(png)));
        Player.DeltaTime = 0.005f;

        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);

        var screen = new GameObject("Screen");
        screen.AddComponent<BoxCollider>().size = new Vector3(4, 2.5f, 0);
        screen.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Texture"));
        var web = screen.AddComponent<WebUIComponent>();
        web.width = 320;
        web.height = 200;
        web.source = "http://127.0.0.1/welcome.html";
        var script = screen.AddComponent<PopupScript>();
        Console.WriteLine("scene: 'Screen' carries a MeshRenderer, a WebUIComponent (" + web.source + ", 320x200) and a PopupScript; frames of 5 ms");

        Player.Frame();
        start = Shown(web);
        Console.WriteLine("frame 1: WebCore live " + WebCore.IsLive + ", helper " + (GameObject.Find("WebCoreHelperInstance") != null)
            + ", input controller hidden: " + GameObject.Find("WebCoreInputController").hideFlags + ", target shows " + Describe(web));
        Player.RunUntil(() => Shown(web) == web.Surface.Texture, 100);
        Console.WriteLine("frame " + Time.frameCount + ": page painted, target shows " + Describe(web) + ", top-left " + Pixel(web, 0) + ", row 16 " + Pixel(web, 16));

        Repaint(web, "http://127.0.0.1/two.html");
        Console.WriteLine("two new pages in a row are painted " + Repaint(web, "http://127.0.0.1/three.html") * 5 + " ms apart: WebCore ticks every AutoUpdatePeriod (" + WebCore.AutoUpdatePeriod + " ms)");
        var manual = new GameObject("Manual").AddComponent(Type.GetType("Awesomium.Unity.WebCoreHelper, AwesomiumUnity"));
        Player.Frame();
        Console.WriteLine("a WebCoreHelper added by hand (as a scene would) removed itself: " + (manual == null));

        var s = web.Surface;
        var old = s.Texture;
        Console.WriteLine("surface: Buffer " + (s.Buffer != IntPtr.Zero ? "allocated" : "none") + ", RowSpan " + s.RowSpan + ", IsDirty " + s.IsDirty + ", alpha at (3, 3) " + s.GetAlphaAtPoint(3, 3));
        web.width = 400;
        Player.RunUntil(() => Shown(web).width == 400 && Pixel(web, 0) != "RGBA(0, 0, 0, 0)", 20);
        Console.WriteLine("width 320 -> 400: new texture " + (s.Texture != old) + ", target shows " + Describe(web) + ", RowSpan " + s.RowSpan);

        Player.MousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        Player.SetMouseButton(0, true);
        Player.Frames(3);
        Player.SetMouseButton(0, false);
        Console.WriteLine("mouse on the page and clicked: cursor " + CursorName());
        string before = Pixel(web, 8);
        Player.SendKey(KeyCode.DownArrow);
        Player.Frame();
        Console.WriteLine("Down key: the page scrolls 40 rows, row 8 " + before + " -> " + Pixel(web, 8));
        Console.WriteLine("the page opens a window: shown " + web.WebView.CreatePopup("popup.html"));

        View("Broken", typeof(RawImage), 0, 0, typeof(Broken));
        var g1 = View("G1", typeof(RawImage), 930, 1);
        var t4 = View("T4", typeof(GUITexture), 930, 4);
        var stack = new[] { g1, View("G2", typeof(RawImage), 930, 2), View("T7", typeof(GUITexture), 930, 7), t4, web };
        t4.source = "file:///missing/t4.html";
        g1.gameObject.AddComponent<PopupScript>().allow = true;
        Player.RunUntil(() => g1.IsLive && Shown(g1) == g1.Surface.Texture && Shown(t4) != start, 20);
        Console.WriteLine("views of 64x64 at the centre: RawImage G1 (z 1), G2 (z 2), GUITexture T7 (z 7), T4 (z 4, a missing file: shows "
            + Describe(t4) + "); at (0, 0) RawImage 'Broken' (z 0)");
        Console.WriteLine("G1 opens a window: shown " + g1.WebView.CreatePopup("popup.html"));

        string taker = null;
        foreach (var v in stack) v.WebView.CursorChanged += (o, e) => { if (e.CursorType == CursorType.Hand) taker = v.name; };
        Player.MousePosition = new Vector3(10, 10, 0);
        Player.Frames(2);
        Player.MousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        Player.Frames(2);
        string g1Row = Pixel(g1, 8), webRow = Pixel(web, 8);
        Player.SetMouseButton(0, true);
        Player.Frames(2);
        Player.SetMouseButton(0, false);
        Player.SendKey(KeyCode.DownArrow);
        Player.Frame();
        Console.WriteLine("click at the centre: focus leaves Screen for G1; Down scrolls G1 (row 8 " + g1Row + " -> " + Pixel(g1, 8) + "), Screen keeps " + (webRow == Pixel(web, 8) ? "its rows" : "nothing"));
        var order = new List<string>();
        int thrown = 0, frame = Time.frameCount;
        AppDomain.CurrentDomain.FirstChanceException += (o, e) => thrown += e.Exception is NullReferenceException ? 1 : 0;
        foreach (var v in stack) { Player.Frames(2); order.Add(taker); if (v != web) v.gameObject.SetActive(false); }
        Console.WriteLine("'Broken' had the mouse at (10, 10) and now throws in every round (" + thrown + " NullReferenceExceptions in " + (Time.frameCount - frame)
            + " frames), yet the mouse at the centre, front view hidden each time, goes to " + string.Join(" > ", order) + " (GUI z up, textures z down, renderers)");
        Player.MousePosition = new Vector3(Screen.width - 10, 10, 0);
        Player.Frames(2);
        Console.WriteLine("mouse off every view: the page's cursor is a pointer, cursor " + CursorName());

        object added = null;
        MonoInternal.Added += (o, e) => added = o;
        script.EditorReset();
        bool atOnce = added != null;
        Player.Frame();
        Console.WriteLine("the editor resets Screen's PopupScript: MonoInternal.Added sent at once " + atOnce + ", a frame later by " + added.GetType().Name + " on " + ((Component)added).name);

        string jpg = Path.ChangeExtension(png, ".jpg");
        Console.WriteLine("saved " + png + ": " + web.Surface.SaveToPNG(png) + ", " + new FileInfo(png).Length + " bytes; " + jpg + ": " + web.Surface.SaveToJPEG(jpg, 80) + ", " + new FileInfo(jpg).Length + " bytes");

        Player.Quit();
        Player.Frame();
        Console.WriteLine("quit: WebCore live " + WebCore.IsLive + ", helper " + (GameObject.Find("WebCoreHelperInstance") != null)
            + ", input controller " + (GameObject.Find("WebCoreInputController") != null) + ", PopupScript hasLiveWebUI " + script.hasLiveWebUI);
    }

    static WebUIComponent View(string name, Type target, float x, float z, Type kind = null)
    {
        var g = new GameObject(name);
        g.AddComponent(target);
        g.transform.position = new Vector3(x, x > 0 ? 510 : 0, z);
        var w = (WebUIComponent)g.AddComponent(kind ?? typeof(WebUIComponent));
        w.width = w.height = 64;
        w.source = "http://127.0.0.1/" + name + ".html";
        return w;
    }

    static int Repaint(WebUIComponent web, string url)
    {
        string px = Pixel(web, 0);
        web.WebView.Source = new Uri(url);
        int n = 0;
        while (Pixel(web, 0) == px && n++ < 50) Player.Frame();
        return n;
    }

    static Texture Shown(WebUIComponent web)
    {
        var t = web.Target;
        return t is Material m ? m.mainTexture : t is RawImage r ? r.texture : ((GUITexture)t).texture;
    }

    static string Describe(WebUIComponent web)
    {
        var t = Shown(web);
        return (t == web.Surface.Texture ? "the page " : t == start ? "the start image " : "the error image ") + t.width + "x" + t.height;
    }

    static string CursorName()
    {
        return Player.CursorTexture ? "hand " + Player.CursorTexture.width + "x" + Player.CursorTexture.height + " at " + Player.CursorHotspot : "system";
    }

    static string Pixel(WebUIComponent web, int row)
    {
        var t = web.Surface.Texture;
        return t.GetPixels32()[(t.height - 1 - row) * t.width].ToString();
    }
}
