// The rules the web-view jobs rest on: input order and z renumbering, isolation of failing views, z clashes,
// the single input controller, keyboard and modifier mapping, the surface's flip and resize.
using System;
using System.Collections.Generic;
using Awesomium.Core;
using Awesomium.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Unity")]
public class AwesomiumRuleTests : WebViewScene
{
    /// <summary>
    /// Records every MouseOver dispatch as name@z, reading z at the moment of the call so the tests
    /// see any renumbering. When fails is set, it throws right after recording. The calls list is
    /// static, so all probes share it and OneRound has to clear it.
    /// </summary>
    class Probe : WebUIComponent
    {
        public static List<string> calls = new List<string>();
        public bool fails;
        protected override void OnEnable() { InputController.MouseOver += Record; }
        void Record(object sender, EventArgs e)
        {
            calls.Add(name + "@" + transform.position.z);
            if (fails) throw new InvalidOperationException(name);
        }
    }

    /// <summary>
    /// Creates a GameObject at depth z carrying a component of type T and returns the Probe added
    /// to it. The component decides which kind of view the object counts as.
    /// </summary>
    static Probe Add<T>(string name, float z) where T : Component
    {
        var g = new GameObject(name);
        // Only a MeshRenderer gets a material (Unlit/Texture); other component types are added
        // bare.
        if (typeof(T) == typeof(MeshRenderer)) g.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Texture"));
        else g.AddComponent<T>();
        g.transform.position = new Vector3(0, 0, z);
        return g.AddComponent<Probe>();
    }

    /// <summary>
    /// Waits, with the limit 10, for some dispatch to be recorded and then discards it, so the
    /// result starts at a full round. It then waits for the next round and returns a copy, because
    /// the shared list is cleared again later.
    /// </summary>
    static List<string> OneRound()
    {
        Player.RunUntil(() => Probe.calls.Count > 0, 10);
        Probe.calls.Clear();
        Player.RunUntil(() => Probe.calls.Count > 0, 10);
        return new List<string>(Probe.calls);
    }

    [Fact]
    public void ViewsRunGuiFrontToBackThenTexturesRenumberedFromTheTopThenRenderersEvenPastAThrowingView()
    {
        Add<MeshRenderer>("R", 9);
        Add<RawImage>("G2", 2);
        Add<GUITexture>("T7", 7);
        Add<RawImage>("G1", 1.5f);
        Add<GUITexture>("T4a", 4).fails = true;
        Add<GUITexture>("T4b", 4);
        Player.Frame();
        // Auto ordering is turned on after a first frame. The three GUITextures are then numbered
        // 3, 2, 1 downward from the highest original z: T7, then T4a and T4b in creation order.
        // The RawImages run first by their own z (1.5 before 2), and the renderer R keeps 9.
        InputController.AutoZOrder = true;
        // T4a throws: the views after it still run and keep their numbers.
        Assert.Equal(new[] { "G1@1.5", "G2@2", "T7@3", "T4a@2", "T4b@1", "R@9" }, OneRound());
    }

    [Fact]
    public void ZOrderIsUniqueUnlessAnotherViewOnTheSameTargetHasTheSameZ()
    {
        var a = Add<RawImage>("A", 1);
        var b = Add<RawImage>("B", 1);
        Assert.True(InputController.HasUniqueZOrder(a)); // B has the same z on another target
        // A second Probe on A's object puts two views on one target, both at z 1, so A loses
        // uniqueness. B's clash is only with another target, so B stays unique.
        a.gameObject.AddComponent<Probe>();
        Assert.False(InputController.HasUniqueZOrder(a));
        Assert.True(InputController.HasUniqueZOrder(b));
    }

    [Fact]
    public void ASecondInputControllerDestroysItself()
    {
        // The controller is started first so that the one created next is the duplicate. The
        // comparison with null passes after the frame because Unity's equality operator reports a
        // destroyed object as null.
        InputController.StartController();
        var second = new GameObject("Second").AddComponent<InputController>();
        Player.Frame();
        Assert.True(second == null);
        Assert.NotNull(GameObject.Find(InputController.INPUT_CONTROLLER).GetComponent<InputController>());
    }

    [Fact]
    public void KeyEventsMapToWebKeyboardEvents()
    {
        var up = new Event { type = EventType.KeyUp, keyCode = KeyCode.Tab, shift = true }.GetKeyboardEvent();
        Assert.Equal((WebKeyboardEventType.KeyUp, VirtualKey.Tab, "U+0009", Modifiers.ShiftKey), (up.Type, up.VirtualKeyCode, up.KeyIdentifier, up.Modifiers));
        var down = new Event { type = EventType.KeyDown, keyCode = KeyCode.Tab }.GetKeyboardEvent();
        Assert.Equal((WebKeyboardEventType.KeyDown, VirtualKey.Tab, "U+0009"), (down.Type, down.VirtualKeyCode, down.KeyIdentifier));
        // Return with a newline character and Control held becomes a Char event. Its text is a
        // carriage return padded with three NULs to four characters, and it carries no virtual
        // key.
        var enter = new Event { type = EventType.KeyDown, keyCode = KeyCode.Return, character = '\n', control = true }.GetKeyboardEvent();
        Assert.Equal((WebKeyboardEventType.Char, "\r\0\0\0", VirtualKey.None, Modifiers.ControlKey), (enter.Type, enter.Text, enter.VirtualKeyCode, enter.Modifiers));
        Assert.Equal(Modifiers.ShiftKey | Modifiers.ControlKey | Modifiers.AltKey, Utilities.MapModifiers(new Event { shift = true, control = true, alt = true }));
        Assert.Equal(Modifiers.AltKey, Utilities.MapModifiers(new Event { alt = true }));
    }

    /// <summary>
    /// An IWebView that adds nothing, enough to pass to Initialize.
    /// </summary>
    class NoView : IWebView { }

    /// <summary>
    /// Exposes the surface's protected Initialize and Paint so a test can size it and paint raw
    /// BGRA bytes.
    /// </summary>
    class ProbeSurface : TextureSurface
    {
        public void Size(IWebView view, int width, int height) { Initialize(view, width, height); }
        public unsafe void PaintAll(byte[] bgra, int width, int height)
        {
            // The stride is width * 4 bytes because each BGRA pixel takes four bytes. Both
            // rectangles cover the whole page.
            fixed (byte* p = bgra) Paint((IntPtr)p, width * 4, new AweRect(0, 0, width, height), new AweRect(0, 0, width, height));
        }
    }

    [Fact]
    public void SurfaceFlipsRowsIntoRgbaAndRebuildsTheTextureOnlyOnResize()
    {
        var s = new ProbeSurface();
        var view = new NoView();
        s.Size(view, 2, 2);
        var texture = s.Texture;
        // page rows top first, BGRA: red, green / blue, half-transparent white
        s.PaintAll(new byte[] { 0, 0, 255, 255, 0, 255, 0, 255, 255, 0, 0, 255, 255, 255, 255, 128 }, 2, 2);
        // Texture rows run bottom first, so px[0] is the page's lower-left blue: BGRA 255,0,0,255
        // becomes RGBA 0,0,255,255. px[1] is the half-transparent white and px[2] is the top-left
        // red.
        var px = texture.GetPixels32();
        Assert.Equal(new Color32(0, 0, 255, 255), px[0]);
        Assert.Equal(new Color32(255, 255, 255, 128), px[1]);
        Assert.Equal(new Color32(255, 0, 0, 255), px[2]);
        // The point (1,1) is taken in page coordinates with the top row first, so it reads the
        // lower-right pixel's alpha of 128.
        Assert.Equal(128, s.GetAlphaAtPoint(1, 1));

        // Sizing again to 2 x 2 keeps the same texture; 3 x 1 builds a new one. Its row span is 3
        // pixels * 4 bytes = 12.
        s.Size(view, 2, 2);
        Assert.Same(texture, s.Texture);
        s.Size(view, 3, 1);
        Assert.NotSame(texture, s.Texture);
        Assert.Equal(new[] { 3, 1, 12 }, new[] { s.Texture.width, s.Texture.height, s.RowSpan });
    }
}
