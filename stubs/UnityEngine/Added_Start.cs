// Stand-in for the Unity player's host side: what a start needs to know to wait for the app's web requests.
namespace UnityEngine
{
    public static partial class Player
    {
        public static int PendingRequests => WWW.pending;
    }
}
