// Plays Unity's part for the web-view library: a camera, a page on a mesh, one on a RawImage in front, frames, input, quit.
using System;
using System.IO;
using System.Linq;
using Awesomium.Core;
using Awesomium.Unity;
using UnityEngine;
using UnityEngine.UI;

class PopupScript : WebUIScript
{
    protected override void Start() { Console.WriteLine("W6: PopupScript's Start runs"); }

    // Windows of the page's own site open; others are refused.
    protected override void OnShowCreatedWebView(WebUIComponent sender, ShowCreatedWebViewEventArgs e)
    {
        if (e.TargetURL.Host != "127.0.0.1") base.OnShowCreatedWebView(sender, e);
        Console.WriteLine("W4: " + sender.name + " opens " + e.TargetURL + ": " + (e.Cancel ? "refused" : "shown"));
    }
}

static class Program
{
    static void Main()
    {
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        var mesh = new GameObject("Screen").AddComponent<MeshRenderer>();
        mesh.material = new Material(Shader.Find("Unlit/Texture"));
        mesh.gameObject.AddComponent<BoxCollider>().size = new Vector3(4, 2.5f, 0);
        var screen = View(mesh.gameObject, 320, 200);
        mesh.gameObject.AddComponent<PopupScript>();
        var image = new GameObject("Panel").AddComponent<RawImage>();
        image.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        var panel = View(image.gameObject, 100, 100);

        Player.Frame();
        Console.WriteLine("W1: WebCore live " + WebCore.IsLive + "; W5: Screen shows the start image " + Size(mesh.material.mainTexture));
        Player.RunUntil(() => mesh.material.mainTexture == screen.Surface.Texture && image.texture == panel.Surface.Texture, 100);
        Console.WriteLine("W2: Screen shows its page " + Size(mesh.material.mainTexture) + ", Panel its page " + Size(image.texture));

        Mouse(900, 500, "Screen only");
        Mouse(1000, 580, "Panel, in front of Screen");
        foreach (int button in new[] { 0, 1 })
        {
            Player.SetMouseButton(button, true);
            Player.Frame();
            string down = Held(panel) + ", " + Held(screen);
            Player.SetMouseButton(button, false);
            Player.Frame();
            Console.WriteLine("W3: button " + button + " down: " + down + "; up: " + Held(panel));
        }
        var px = panel.Surface.Texture.GetPixels32();
        Player.SendKey(KeyCode.DownArrow);
        Player.Frame();
        Console.WriteLine("W3: Down scrolls the clicked Panel: " + !px.SequenceEqual(panel.Surface.Texture.GetPixels32()));

        screen.WebView.CreatePopup("popup.html");
        screen.WebView.CreatePopup("http://ads.example/");
        string png = Path.Combine(Path.GetTempPath(), "webview-example.png");
        Console.WriteLine("W2: saved " + png + " " + screen.Surface.SaveToPNG(png) + ", .jpg " + screen.Surface.SaveToJPEG(Path.ChangeExtension(png, ".jpg"), 80));

        Player.Quit();
        Player.Frame();
        Console.WriteLine("W1: quit: WebCore live " + WebCore.IsLive + ", helper " + (GameObject.Find("WebCoreHelperInstance") != null));
    }

    static WebUIComponent View(GameObject g, int width, int height)
    {
        var web = g.AddComponent<WebUIComponent>();
        web.width = width;
        web.height = height;
        web.source = "http://127.0.0.1/" + g.name + ".html";
        return web;
    }

    static void Mouse(int x, int y, string over)
    {
        Player.MousePosition = new Vector3(x, y, 0);
        Player.Frames(2);
        Console.WriteLine("W3: mouse on " + over + ": cursor " + (Player.CursorTexture ? "hand at " + Player.CursorHotspot : "system"));
    }

    static string Held(WebUIComponent web) { return web.name + " holds [" + string.Join(", ", web.WebView.Held) + "]"; }

    static string Size(Texture t) { return t.width + "x" + t.height; }
}
