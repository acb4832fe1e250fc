/*
 * Tests drive a Unity web-view integration through a simulated Player. Each test builds
 * GameObjects that carry a RawImage and a WebUIComponent, then advances frames with Player.Frame
 * or Frames. Loaded waits until a view is live and its surface texture is what the RawImage shows.
 * The base class resets the Player for every test and, on disposal, quits it and stops WebCore if
 * it is still running. The "Unity" collection keeps these tests from running in parallel with one
 * another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Awesomium.Core;
using Awesomium.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public abstract class WebViewScene : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so Player.Reset runs before every test.
    /// </summary>
    protected WebViewScene() { Player.Reset(); }

    public void Dispose()
    {
        Player.Quit();
        // The guard is needed because a test may already have stopped WebCore, as the first test
        // does through Player.Quit.
        if (WebCore.IsLive) WebCore.Shutdown();
    }

    // A web view shown on a RawImage covering width x height screen pixels from (x, 0).
    protected static WebUIComponent View(string name, string url, int width = 16, int height = 8, float x = 0)
    {
        var g = new GameObject(name);
        g.AddComponent<RawImage>();
        g.transform.position = new Vector3(x, 0, 0);
        var web = g.AddComponent<WebUIComponent>();
        web.width = width;
        web.height = height;
        web.source = url;
        return web;
    }

    protected static void Loaded(WebUIComponent web)
    {
        // The texture identity check also covers resizes, where the surface swaps in a new texture
        // and the RawImage has to catch up. RunUntil's limit is 60.
        Assert.True(Player.RunUntil(() => web.IsLive && web.GetComponent<RawImage>().texture == web.Surface.Texture, 60));
    }
}

[Collection("Unity")]
public class WebViewJobTests : WebViewScene
{
    [Fact]
    public void HelperTicksWebCoreEveryPeriodAndQuitShutsItDown()
    {
        var web = View("Page", "http://127.0.0.1/one");
        // The helper object exists only after a frame has run with a view present.
        Player.Frame();
        Assert.NotNull(GameObject.Find(WebCoreHelper.CORE_HELPER));
        Loaded(web);

        // Unity's overloaded equality reports a destroyed object as null, so this checks that a
        // second helper is removed within one frame.
        var manual = new GameObject("Manual").AddComponent<WebCoreHelper>();
        Player.Frame();
        Assert.True(manual == null);

        // WebCore stopped and started again in the same session gets a helper that ticks again.
        WebCore.Shutdown();
        // After a shutdown, a fresh view must still reach the loaded state, which proves the
        // helper ticks WebCore again.
        Player.Frame();
        Loaded(View("Again", "http://127.0.0.1/two"));

        Player.Quit();
        Player.Frame();
        Assert.False(WebCore.IsLive);
        Assert.Null(GameObject.Find(WebCoreHelper.CORE_HELPER));
        Assert.Null(GameObject.Find(InputController.INPUT_CONTROLLER));
    }

    [Fact]
    public void PageBecomesTheTargetTextureAndIsSaved()
    {
        var web = View("Page", "http://127.0.0.1/page", 16, 40);
        Loaded(web);
        var surface = web.Surface;
        Assert.Equal(new[] { 16, 40 }, new[] { surface.Texture.width, surface.Texture.height });

        // The temporary directory is removed in the finally block even when an assertion fails.
        string dir = Directory.CreateTempSubdirectory("webview-tests-").FullName;
        try
        {
            Assert.True(surface.SaveToPNG(Path.Combine(dir, "page.png"), true));
            // The 2x2 size is only a start, because LoadImage resizes the texture to the decoded
            // image.
            var png = new Texture2D(2, 2);
            png.LoadImage(File.ReadAllBytes(Path.Combine(dir, "page.png")));
            // PNG is lossless, so the pixels must round-trip exactly. The lossy JPEG is only
            // checked for its 16x40 size.
            Assert.Equal(surface.Texture.GetPixels32(), png.GetPixels32());
            Assert.True(surface.SaveToJPEG(Path.Combine(dir, "page.jpg"), 80));
            var jpg = new Texture2D(2, 2);
            Assert.True(jpg.LoadImage(File.ReadAllBytes(Path.Combine(dir, "page.jpg"))) && jpg.width == 16 && jpg.height == 40);
            // Saving into a directory that does not exist throws rather than creating the
            // directory.
            Assert.Throws<DirectoryNotFoundException>(() => surface.SaveToPNG(Path.Combine(dir, "missing", "page.png")));
        }
        finally { Directory.Delete(dir, true); }

        // The old reference is kept to prove that a new texture is allocated rather than the
        // existing one being resized.
        var old = surface.Texture;
        web.width = 24;
        Loaded(web);
        Player.Frames(2);
        Assert.NotSame(old, surface.Texture);
        Assert.Equal(24, web.GetComponent<RawImage>().texture.width);
    }

    [Fact]
    public void MouseKeyboardAndFocusReachTheViewUnderTheMouse()
    {
        var focus = new List<string>();
        ComponentFocusedEventHandler onFocus = e => focus.Add(e.View.name + (e.Unfocus ? "-" : "+"));
        InputController.Focus += onFocus;
        var a = View("A", "http://127.0.0.1/a", 16, 40);
        // A covers x 0..16. B covers x 8..24 and sits at z 1, so at x 12 the mouse is over both
        // and A is in front, while at x 20 it is over B alone.
        var b = View("B", "http://127.0.0.1/b", 16, 40, 8);
        b.transform.position = new Vector3(8, 0, 1); // behind A's right half
        Loaded(a);
        Loaded(b);
        try
        {
            Player.MousePosition = new Vector3(20, 5, 0);
            Player.Frames(2);
            Player.MousePosition = new Vector3(12, 5, 0);
            Player.Frames(2);
            // Pointing at A's content gives the hand cursor, whose 32-pixel texture and (8, 0)
            // hotspot match BuiltInImagesLoad.
            Assert.Equal(new Vector2(8, 0), Player.CursorHotspot);
            Assert.Equal(32, Player.CursorTexture.width);

            Player.SetMouseButton(0, true);
            Player.Frame();
            // Screen y 5 becomes view y 35 (40 - 5), because the view counts rows from the top of
            // its 40-pixel height.
            Assert.Equal((12, 35), a.WebView.Held[MouseButton.Left]);
            Assert.Empty(b.WebView.Held);
            Player.SetMouseButton(0, false);
            Player.Frame();
            Player.SetMouseButton(1, true);
            Player.Frame();
            Assert.Equal(new[] { MouseButton.Right }, a.WebView.Held.Keys);
            Player.SetMouseButton(1, false);
            Player.Frame();
            Assert.Empty(a.WebView.Held);

            Player.MousePosition = new Vector3(20, 5, 0);
            Player.SetMouseButton(0, true);
            Player.Frames(2);
            // Focus changes only on a button press. The first press focused A, and pressing over B
            // unfocuses A and then focuses B.
            Assert.Equal(new[] { "A+", "A-", "B+" }, focus);

            // GetPixels32 runs row-major from the bottom, so top row 8 at column 0 is at index (40
            // - 1 - 8) * 16 = 496.
            var row8 = b.Surface.Texture.GetPixels32()[(40 - 1 - 8) * 16];
            var aRow8 = a.Surface.Texture.GetPixels32()[(40 - 1 - 8) * 16];
            // Only the focused view B should scroll, so A's pixel must stay the same.
            Player.SendKey(KeyCode.DownArrow);
            Player.Frame();
            Assert.NotEqual(row8, b.Surface.Texture.GetPixels32()[(40 - 1 - 8) * 16]);
            Assert.Equal(aRow8, a.Surface.Texture.GetPixels32()[(40 - 1 - 8) * 16]);

            // Disabling the view under the mouse clears the custom cursor.
            b.enabled = false;
            Player.Frame();
            Assert.Null(Player.CursorTexture);
        }
        finally { InputController.Focus -= onFocus; }
    }

    /// <summary>
    /// Overriding OnShowCreatedWebView is what accepts a popup. RefusingScript has no override and
    /// so refuses.
    /// </summary>
    class AcceptingScript : WebUIScript
    {
        public WebUIComponent sender;
        protected override void OnShowCreatedWebView(WebUIComponent sender, ShowCreatedWebViewEventArgs e) { this.sender = sender; }
    }

    class RefusingScript : WebUIScript { }

    [Fact]
    public void PopupsAreRefusedUnlessAScriptAcceptsThem()
    {
        var web = View("Page", "http://127.0.0.1/page");
        var refusing = web.gameObject.AddComponent<RefusingScript>();
        Loaded(web);
        Assert.True(refusing.hasLiveWebUI);
        Assert.False(web.WebView.CreatePopup("pop.html"));

        var other = View("Other", "http://127.0.0.1/other");
        var accepting = other.gameObject.AddComponent<AcceptingScript>();
        Loaded(other);
        Assert.True(other.WebView.CreatePopup("pop.html"));
        Assert.Same(other, accepting.sender);

        // Destroying only the component, not its GameObject, is enough to clear the script's live
        // flag.
        UnityEngine.Object.Destroy(web);
        Player.Frame();
        Assert.False(refusing.hasLiveWebUI);
    }

    [Fact]
    public void BuiltInImagesLoad()
    {
        Assert.Equal(FilterMode.Point, InternalTextures.GetLogo().filterMode);
        Vector2 hotspot;
        var hand = InternalTextures.GetCursorTexture(CursorType.Hand, out hotspot);
        Assert.Equal(new Vector2(8, 0), hotspot);
        Assert.Equal(32, hand.width);
        Assert.Null(InternalTextures.GetCursorTexture(CursorType.Pointer, out hotspot));
        Assert.Equal(Vector2.zero, hotspot);
        // Requests of different sizes return the same object.
        Assert.Same(InternalTextures.GetPNG(64, 32), InternalTextures.GetPNG(20, 10));
    }

    class MessageProbe : MonoInternal.Component
    {
        public int updates;
        protected override void Update() { updates++; }
        /// <summary>
        /// Reset raises MonoInternal.Added on the next frame with the component as sender, not
        /// immediately.
        /// </summary>
        public void Added() { Reset(); }
    }

    [Fact]
    public void MessagesAreOverridableAndResetSendsAdded()
    {
        var probe = new GameObject("Probe").AddComponent<MessageProbe>();
        object sender = null;
        EventHandler added = (s, e) => sender = s;
        MonoInternal.Added += added;
        try
        {
            Player.Frames(2);
            Assert.Equal(2, probe.updates);
            probe.Added();
            Assert.Null(sender);
            Player.Frame();
            Assert.Same(probe, sender);
        }
        finally { MonoInternal.Added -= added; }
    }
}
