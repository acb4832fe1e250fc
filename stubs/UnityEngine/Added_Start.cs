// Stand-in for the Unity player's host side: whether the app still waits on a web request or a yield instruction (a start waits for that).
using System.Linq;

namespace UnityEngine
{
    public static partial class Player
    {
        public static bool Busy => WWW.pending > 0 || routines.Any(c => !c.done && c.wait is CustomYieldInstruction u && u.keepWaiting);
    }
}
