/*
 * Renders a web page into a texture, shows it on whatever display this object carries, and feeds
 * the page Unity mouse and keyboard input. Start creates the view and shows a placeholder. Load
 * events then swap in the live surface texture or an error image, and Update resizes the view when
 * width or height change. All instances share two statics: the focused component receives
 * keystrokes in OnGUI, and only the mouse holder may change the system cursor. Each frame,
 * UpdateInput runs for every enabled component, and the shared InputController flags let only the
 * first one under the mouse take move, up and down events.
 */
using System;
using Awesomium.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Awesomium.Unity
{
    /// <summary>
    /// Shows a web view on this object's RawImage (IsGUI), GUITexture (IsGUITexture) or renderer material (IsRenderer).
    /// </summary>
    public class WebUIComponent : MonoInternal.Component
    {
        public int width = 512;
        public int height = 512;
        public string source = "about:blank";

        /// <summary>
        /// Shared by all instances. focused is the component that receives keys, and mouseHolder is
        /// the component the mouse was last over. Each is null when no component holds that role.
        /// </summary>
        static WebUIComponent focused, mouseHolder;

        WebView view;
        /// <summary>
        /// loaded is true only after a completed frame load and before a failed one. mouseInside
        /// records that a move was injected, so leaving sends exactly one off-page move.
        /// </summary>
        bool loaded, mouseInside;

        static WebUIComponent()
        {
            // The static constructor hooks the focus event once for the whole type, so every
            // OnFocus call updates the shared focused field. An unfocus call clears it to null.
            InputController.Focus += e => focused = e.Unfocus ? null : e.View;
        }

        public event EventHandler<ShowCreatedWebViewEventArgs> ShowCreatedWebView;

        public WebView WebView { get { return view; } }

        /// <summary>
        /// The cast holds because Start always assigns a TextureSurface. view is null before Start,
        /// which is why Update checks IsLive first.
        /// </summary>
        public TextureSurface Surface { get { return (TextureSurface)view.Surface; } }

        public bool IsLive { get { return view != null && view.IsLive; } }

        public UnityEngine.Object Target
        {
            get
            {
                // A renderer wins over a RawImage, which wins over a GUITexture. A renderer yields
                // its material, which is why IsRenderer tests for Material.
                Renderer renderer = GetComponent<Renderer>();
                if (renderer != null) return renderer.material;
                RawImage image = GetComponent<RawImage>();
                if (image != null) return image;
                return GetComponent<GUITexture>();
            }
        }

        public bool IsGUI { get { return Target is RawImage; } }

        public bool IsGUITexture { get { return Target is GUITexture; } }

        public bool IsRenderer { get { return Target is Material; } }

        protected override void OnEnable()
        {
            // The handler is subscribed only while enabled. OnDisable removes it and releases the
            // mouse, so a disabled view stops taking input.
            InputController.MouseOver += UpdateInput;
        }

        protected override void OnDisable()
        {
            InputController.MouseOver -= UpdateInput;
            LetMouseGo();
        }

        protected override void Start()
        {
            // Touching WebCoreHelper first subscribes it to WebCore's timer events.
            WebCoreHelper.Initialize();
            InputController.StartController();
            // Shows a placeholder of the configured size until the first frame load completes.
            Show(InternalTextures.GetPNG(width, height));

            view = WebCore.CreateWebView(width, height);
            view.Surface = new TextureSurface();
            view.ShowCreatedWebView += OnShowCreatedWebView;
            view.LoadingFrameComplete += OnLoadingFrameComplete;
            view.LoadingFrameFailed += OnLoadingFrameFailed;
            view.CursorChanged += OnCursorChanged;
            // The source is set last, so every handler is attached before loading starts. A
            // malformed source string throws UriFormatException here.
            view.Source = new Uri(source);
        }

        protected override void Update()
        {
            // Returns early when the view isn't ready or the surface already matches the requested
            // size. For example, changing width to 1024 resizes the view on the next frame.
            if (!IsLive || (Surface.Width == width && Surface.Height == height)) return;

            view.Resize(width, height);
            // Reassigns the surface texture after a resize. While nothing has loaded, the
            // placeholder or error image stays visible.
            if (loaded) Show(Surface.Texture);
        }

        protected override void OnGUI()
        {
            Event e = Event.current;
            // Only key events reach the page, and only for the focused, live view. Mouse input
            // arrives through UpdateInput instead.
            if (focused == this && IsLive && (e.type == EventType.KeyDown || e.type == EventType.KeyUp))
                view.InjectKeyboardEvent(e.GetKeyboardEvent());
        }

        protected override void OnDestroy()
        {
            // Gives up focus before disposing, so the shared focused field is not left pointing at
            // a destroyed component.
            if (focused == this) InputController.OnFocus(this, true);
            if (view != null) view.Dispose();
        }

        void Show(Texture texture)
        {
            UnityEngine.Object target = Target;
            // Checks targets in the same order as Target, so the texture lands on the display that
            // Target reports.
            if (target is Material) ((Material)target).mainTexture = texture;
            else if (target is RawImage) ((RawImage)target).texture = texture;
            else if (target is GUITexture) ((GUITexture)target).texture = texture;
        }

        void OnLoadingFrameComplete(object sender, EventArgs e)
        {
            loaded = true;
            Show(Surface.Texture);
        }

        void OnLoadingFrameFailed(object sender, EventArgs e)
        {
            loaded = false;
            // A failed load shows the error image and clears loaded. A later resize therefore
            // leaves the error image in place.
            Show(InternalTextures.GetError(width, height));
        }

        void OnShowCreatedWebView(object sender, ShowCreatedWebViewEventArgs e)
        {
            // Copies the handler to a local first, so it cannot become null between the check and
            // the call. The event is forwarded with this component as the sender.
            EventHandler<ShowCreatedWebViewEventArgs> handler = ShowCreatedWebView;
            if (handler != null) handler(this, e);
        }

        void OnCursorChanged(object sender, CursorChangedEventArgs e)
        {
            // Only the view under the mouse drives the system cursor, so pages in the background
            // cannot change it.
            if (mouseHolder != this) return;
            Vector2 hotspot;
            Cursor.SetCursor(InternalTextures.GetCursorTexture(e.CursorType, out hotspot), hotspot, CursorMode.Auto);
        }

        /// <summary>
        /// Called by the InputController once a frame; the first view under the mouse takes it.
        /// </summary>
        void UpdateInput(object sender, EventArgs e)
        {
            Vector2 point;
            // If an earlier component already claimed the mouse this frame, or the pointer isn't
            // over this one, the view lets the mouse go.
            if (InputController.IsMouseOverHandled || !IsMouseOver(out point))
            {
                LetMouseGo();
                return;
            }
            InputController.IsMouseOverHandled = true;
            mouseInside = true;
            mouseHolder = this;
            // point is in page pixels, as computed by IsMouseOver.
            view.InjectMouseMove((int)point.x, (int)point.y);

            // A button release is handled before a press, and each is taken by at most one view
            // per frame.
            if (!InputController.IsMouseUpHandled && (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1)))
            {
                InputController.IsMouseUpHandled = true;
                view.InjectMouseUp(Utilities.GetMouseButton());
            }
            // A press also moves keyboard focus. The previously focused view gets an unfocus call
            // first, so only one view ever reports focus, and the static handler then stores this
            // one.
            if (InputController.IsMouseDownHandled || !(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))) return;
            InputController.IsMouseDownHandled = true;
            view.InjectMouseDown(Utilities.GetMouseButton());
            if (focused == this) return;
            if (focused) InputController.OnFocus(focused, true);
            InputController.OnFocus(this);
        }

        /// <summary>
        /// Tells the page the mouse left it; the cursor it answers with still shows if this view held the mouse.
        /// </summary>
        void LetMouseGo()
        {
            // The point (-1, -1) lies outside the page, so it tells the page the mouse left.
            // mouseInside makes sure it is sent only once.
            if (mouseInside) view.InjectMouseMove(-1, -1);
            mouseInside = false;
            if (mouseHolder == this) mouseHolder = null;
        }

        /// <summary>
        /// Screen views cover width x height pixels from their position; a renderer view is hit by a ray
        /// from the main camera. The point is in page pixels, top row first.
        /// </summary>
        bool IsMouseOver(out Vector2 point)
        {
            Vector3 mouse = Input.mousePosition;
            if (!IsRenderer)
            {
                Vector3 p = transform.position;
                // Screen y grows upward but page rows grow downward. Example: an object at (100,
                // 50) with height 512 and the mouse at (150, 300) gives page point (50, 262).
                point = new Vector2(mouse.x - p.x, p.y + height - mouse.y);
                return new Rect(p.x, p.y, width, height).Contains(mouse);
            }
            RaycastHit hit;
            // A hit counts only when the ray's first collider belongs to this object. textureCoord
            // is only meaningful when that collider is a MeshCollider.
            bool over = Physics.Raycast(Camera.main.ScreenPointToRay(mouse), out hit) && hit.transform.gameObject == gameObject;
            // v is flipped to make rows run top-down. On a view 512 high, v = 0.25 gives row 384.
            point = new Vector2(hit.textureCoord.x * width, (1 - hit.textureCoord.y) * height);
            return over;
        }
    }
}
