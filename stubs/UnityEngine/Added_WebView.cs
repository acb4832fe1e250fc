// Stand-in for Unity's cursor and legacy GUITexture, as the web-view library uses them.
namespace UnityEngine
{
    public enum CursorMode { Auto }

    public static class Cursor
    {
        // A null texture brings back the system cursor.
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Player.CursorTexture = texture;
            Player.CursorHotspot = hotspot;
        }
    }

    public partial class GUITexture : Behaviour
    {
        public Texture texture { get; set; }
    }

    public static partial class Player
    {
        public static Texture2D CursorTexture { get; internal set; }
        public static Vector2 CursorHotspot { get; internal set; }
    }
}
