// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent, whose Invoke
// calls its listeners in the order they were added.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase CopyFor(Dictionary<object, object> map);
        /// <summary>
        /// Always 0 in this stub, which keeps no persistent listeners; Unity counts the listeners
        /// set up in the Inspector.
        /// </summary>
        public int GetPersistentEventCount() => 0;
    }

    public abstract class UnityEventBase<TDelegate> : UnityEventBase where TDelegate : Delegate
    {
        protected List<TDelegate> listeners = new List<TDelegate>();

        public void AddListener(TDelegate call) { if (call != null) listeners.Add(call); }
        public void RemoveListener(TDelegate call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public int ListenerCount => listeners.Count;

        internal override UnityEventBase CopyFor(Dictionary<object, object> map)
        {
            UnityEventBase<TDelegate> copy = (UnityEventBase<TDelegate>)MemberwiseClone();
            copy.listeners = listeners.Select(l => l.Target != null && map.TryGetValue(l.Target, out object t)
                ? (TDelegate)Delegate.CreateDelegate(typeof(TDelegate), t, l.Method) : l).ToList();
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in listeners.ToArray()) a(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>>
    {
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> a in listeners.ToArray()) a(arg0, arg1, arg2); }
    }
}
