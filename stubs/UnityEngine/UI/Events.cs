// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract partial class UnityEventBase
    {
        /// <summary>
        /// Holds only listeners added at runtime. Unlike Unity's UnityEvent, it keeps no persistent
        /// calls and offers no RemoveListener.
        /// </summary>
        private readonly List<Delegate> m_Calls = new List<Delegate>();

        protected void AddCall(Delegate call) { m_Calls.Add(call); }
        protected Delegate[] PrepareInvoke() { return m_Calls.ToArray(); }
    }

    public partial class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void Invoke()
        {
            foreach (UnityAction call in PrepareInvoke()) call();
        }
    }

    public partial class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in PrepareInvoke()) call(arg0);
        }
    }
}
