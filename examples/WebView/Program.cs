// Plays Unity's part for the web-view library: a scene with one web view on a mesh, frames, a pop-up, a saved page, quit.
using System;
using System.IO;
using Awesomium.Core;
using Awesomium.Unity;
using UnityEngine;

class PopupScript : WebUIScript
{
    protected override void OnShowCreatedWebView(WebUIComponent sender, ShowCreatedWebViewEventArgs e)
    {
        base.OnShowCreatedWebView(sender, e);
        Console.WriteLine("PopupScript: " + sender.name + " asks for a window on " + e.TargetURL + ": " + (e.Cancel ? "refused" : "shown"));
    }
}

static class Program
{
    static void Main(string[] args)
    {
        string png = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "webview-example", "page.png");
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(png)));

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
        screen.AddComponent<PopupScript>();
        Console.WriteLine("scene: 'Screen' carries a MeshRenderer, a WebUIComponent (" + web.source + ", 320x200) and a PopupScript");

        Player.Frame();
        Console.WriteLine("frame 1: WebCore live " + WebCore.IsLive + ", helper " + (GameObject.Find("WebCoreHelperInstance") != null)
            + ", input controller " + (GameObject.Find("WebCoreInputController") != null) + ", target shows " + Texture(web));
        Player.RunUntil(() => screen.GetComponent<Renderer>().material.mainTexture == web.Surface.Texture, 100);
        Console.WriteLine("frame " + Time.frameCount + ": page painted, target shows " + Texture(web) + ", top-left " + Pixel(web, 0) + ", row 16 " + Pixel(web, 16));

        Player.MousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        Player.SetMouseButton(0, true);
        Player.Frames(3);
        Player.SetMouseButton(0, false);
        Console.WriteLine("mouse on the page and clicked: cursor " + (Player.CursorTexture ? "hand " + Player.CursorTexture.width + "x" + Player.CursorTexture.height + " at " + Player.CursorHotspot : "system"));
        string before = Pixel(web, 8);
        Player.SendKey(KeyCode.DownArrow);
        Player.Frame();
        Console.WriteLine("Down key: the page scrolls 40 rows, row 8 " + before + " -> " + Pixel(web, 8));

        Console.WriteLine("the page opens a window: shown " + web.WebView.CreatePopup("popup.html"));
        Console.WriteLine("saved " + png + ": " + web.Surface.SaveToPNG(png) + ", " + new FileInfo(png).Length + " bytes");

        Player.Quit();
        Player.Frame();
        Console.WriteLine("quit: WebCore live " + WebCore.IsLive + ", helper " + (GameObject.Find("WebCoreHelperInstance") != null)
            + ", input controller " + (GameObject.Find("WebCoreInputController") != null));
    }

    static string Texture(WebUIComponent web)
    {
        var t = web.GetComponent<Renderer>().material.mainTexture;
        return (t == web.Surface.Texture ? "the page " : "a placeholder ") + t.width + "x" + t.height;
    }

    static string Pixel(WebUIComponent web, int row)
    {
        var t = web.Surface.Texture;
        return t.GetPixels32()[(t.height - 1 - row) * t.width].ToString();
    }
}
