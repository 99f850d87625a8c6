// Stand-in for Unity's UnityEngine.Events (Unity can't run here): UnityAction, UnityEvent and UnityEvent<T0> with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners are runtime state: never serialized or copied by Instantiate (a copy starts with none, as in Unity).
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> _calls;

        internal List<Delegate> Calls => _calls ?? (_calls = new List<Delegate>());

        protected void Add(Delegate call) { if (call != null) Calls.Add(call); }

        protected void Remove(Delegate call) { Calls.Remove(call); }

        public void RemoveAllListeners() { Calls.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }

        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
            foreach (var call in Calls.ToArray())
                ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }

        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var call in Calls.ToArray())
                ((UnityAction<T0>)call)(arg0);
        }
    }
}
