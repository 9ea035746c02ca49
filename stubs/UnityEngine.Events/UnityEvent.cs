// Stand-in for Unity's UnityEvent (not the engine): listeners added from script, called in the order added on Invoke.
// Listeners are not serialized, so a cloned event starts with none, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] List<Delegate> calls;

        internal List<Delegate> Calls { get { return calls ?? (calls = new List<Delegate>()); } }

        internal void Add(Delegate call) { Calls.Add(call); }
        internal void Remove(Delegate call) { Calls.RemoveAll(d => d.Equals(call)); }

    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
            foreach (Delegate call in Calls.ToArray()) ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Calls.ToArray()) ((UnityAction<T0>)call)(arg0);
        }
    }
}
