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
    /// <summary>
    /// The override only prints, so the base script's Start does not run for this object.
    /// </summary>
    protected override void Start() { Console.WriteLine("PopupScript's Start runs"); }

    // Windows of the page's own site open; others are refused.
    protected override void OnShowCreatedWebView(WebUIComponent sender, ShowCreatedWebViewEventArgs e)
    {
        if (e.TargetURL.Host != "127.0.0.1") base.OnShowCreatedWebView(sender, e);
        // The line reads e.Cancel after the check, so it reports the outcome for local and other
        // hosts alike.
        Console.WriteLine("" + e.TargetURL + " " + (e.Cancel ? "refused" : "shown"));
    }
}

static class Program
{
    static void Main()
    {
        // The camera sits 10 units back on z, facing the Screen quad at the origin.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        var mesh = new GameObject("Screen").AddComponent<MeshRenderer>();
        mesh.material = new Material(Shader.Find("Unlit/Texture"));
        // The box collider gives the mesh a flat 4 by 2.5 area for mouse raycasts.
        mesh.gameObject.AddComponent<BoxCollider>().size = new Vector3(4, 2.5f, 0);
        var screen = View(mesh.gameObject, 320);
        mesh.gameObject.AddComponent<PopupScript>();
        var image = new GameObject("Panel").AddComponent<RawImage>();
        image.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        var panel = View(image.gameObject, 100);

        Player.Frame();
        Console.WriteLine("WebCore live " + WebCore.IsLive + "; start image " + mesh.material.mainTexture.width);
        // Waits up to 100 frames until both pages have replaced the starting textures with their
        // own surfaces.
        Player.RunUntil(() => mesh.material.mainTexture == screen.Surface.Texture && image.texture == panel.Surface.Texture, 100);
        Console.WriteLine("pages shown " + mesh.material.mainTexture.width + ", " + image.texture.width + " wide");

        // The printout takes x 960 at height 580 as the edge of Panel over Screen: 900 falls on
        // Screen alone and 1000 on Panel.
        foreach (int x in new[] { 900, 1000 })
        {
            Player.MousePosition = new Vector3(x, 580, 0);
            Player.Frames(2);
            Console.WriteLine("mouse on " + (x < 960 ? "Screen only" : "Panel, in front of Screen") + ": cursor " + (Player.CursorTexture ? "hand at " + Player.CursorHotspot : "system"));
        }
        // The left and then the right button are each pressed for one frame and released for one,
        // with the pointer still at x 1000 from the loop above.
        foreach (int button in new[] { 0, 1 })
        {
            Player.SetMouseButton(button, true);
            Player.Frame();
            Console.WriteLine("button " + button + " down: Panel holds " + string.Join(", ", panel.WebView.Held) + ", Screen " + screen.WebView.Held.Count);
            Player.SetMouseButton(button, false);
            Player.Frame();
        }
        // The pixels are copied before the key, so the comparison shows whether Down changed the
        // Panel page.
        var px = panel.Surface.Texture.GetPixels32();
        Player.SendKey(KeyCode.DownArrow);
        Player.Frame();
        Console.WriteLine("up, " + panel.WebView.Held.Count + " held; Down scrolls Panel: " + !px.SequenceEqual(panel.Surface.Texture.GetPixels32()));

        // A relative page and one on another host both reach PopupScript's host check.
        screen.WebView.CreatePopup("popup.html");
        screen.WebView.CreatePopup("http://ads.example/");
        string file = Path.Combine(Path.GetTempPath(), "webview-example");
        // Both files go to the temp folder, the JPEG at quality 80.
        Console.WriteLine("saved " + file + ".png " + screen.Surface.SaveToPNG(file + ".png") + ", .jpg " + screen.Surface.SaveToJPEG(file + ".jpg", 80));

        Player.Quit();
        Player.Frame();
        Console.WriteLine("quit: WebCore live " + WebCore.IsLive + ", helper " + (GameObject.Find("WebCoreHelperInstance") != null));
    }

    static WebUIComponent View(GameObject g, int width)
    {
        var web = g.AddComponent<WebUIComponent>();
        web.width = width;
        web.height = 200;
        web.source = "http://127.0.0.1/" + g.name + ".html";
        return web;
    }
}
