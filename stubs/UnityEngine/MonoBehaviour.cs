// Stand-in for Unity's MonoBehaviour, coroutines, Invoke and the yield instructions.
using System;
using System.Collections;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool live, awoken, started, onEnabled;

        public Coroutine StartCoroutine(IEnumerator routine) => Player.StartRoutine(this, routine);
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = Player.Method(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return Player.Call(this, m, value) is IEnumerator e ? Player.StartRoutine(this, e) : null;
        }
        public void StopAllCoroutines() => Player.StopRoutines(this);

        public void Invoke(string methodName, float time) => Player.invokes.Add(new Player.Invocation { mb = this, name = methodName, at = Time.time + time, rate = -1, frame = Time.frameCount });
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Player.invokes.Add(new Player.Invocation { mb = this, name = methodName, at = Time.time + time, rate = repeatRate, frame = Time.frameCount });
    }

    public partial class YieldInstruction { }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal IEnumerator it;
        internal MonoBehaviour owner;
        internal bool done;
        internal object wait;
        internal int frame, endFrame;
        internal float at;
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed partial class WaitForEndOfFrame : YieldInstruction { }

    public abstract partial class CustomYieldInstruction
    {
        /// <summary>
        /// Unlike Unity's CustomYieldInstruction, which also implements IEnumerator so it can be
        /// stepped like an iterator, this one only exposes keepWaiting, which the player loop
        /// polls.
        /// </summary>
        public abstract bool keepWaiting { get; }
    }

    public partial class AsyncOperation : YieldInstruction { }
}
