// Stand-in for UnityEngine.Events (Unity engine, not available here): runtime listeners only.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        readonly List<Delegate> listeners = new List<Delegate>();

        private protected void Add(Delegate call)
        {
            if (call != null) listeners.Add(call);
        }
        private protected void Remove(Delegate call) => listeners.RemoveAll(d => d.Equals(call));
        private protected Delegate[] Snapshot() => listeners.ToArray();
        public void RemoveAllListeners() => listeners.Clear();
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke()
        {
            foreach (UnityAction call in Snapshot()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Snapshot()) call(arg0);
        }
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in Snapshot()) call(arg0, arg1);
        }
    }
}
