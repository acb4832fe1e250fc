// Stand-in for Unity's MonoBehaviour, coroutines, Invoke and the yield instructions.
using System;
using System.Collections;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool live, awoken, started, onEnabled;

        public Coroutine StartCoroutine(IEnumerator routine) => Player.StartRoutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = Player.Method(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return Player.Call(this, m, value) is IEnumerator e ? Player.StartRoutine(this, e, methodName) : null;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Player.routines) if (c.it == routine) c.done = true; }
        public void StopCoroutine(string methodName) { foreach (var c in Player.routines) if (c.owner == this && c.name == methodName) c.done = true; }
        public void StopAllCoroutines() => Player.StopRoutines(this);

        public void Invoke(string methodName, float time) => Player.invokes.Add(new Player.Invocation { mb = this, name = methodName, at = Time.time + time, rate = -1, frame = Time.frameCount });
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Player.invokes.Add(new Player.Invocation { mb = this, name = methodName, at = Time.time + time, rate = repeatRate, frame = Time.frameCount });
        public void CancelInvoke() { foreach (var i in Player.invokes) if (i.mb == this) i.done = true; }
        public void CancelInvoke(string methodName) { foreach (var i in Player.invokes) if (i.mb == this && i.name == methodName) i.done = true; }
        public bool IsInvoking() => Player.invokes.Exists(i => i.mb == this && !i.done);
        public bool IsInvoking(string methodName) => Player.invokes.Exists(i => i.mb == this && i.name == methodName && !i.done);
    }

    public partial class YieldInstruction { }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal IEnumerator it;
        internal MonoBehaviour owner;
        internal string name;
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

    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() => throw new NotSupportedException();
    }

    public partial class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress => isDone ? 1 : 0;
    }
}
