// Stand-in for Unity's UnityEvent/UnityAction so button and slider listeners run without the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        // Runtime listeners only; they are not serialized, so a cloned component starts without them.
        protected readonly List<Delegate> calls = new List<Delegate>();

        public void RemoveAllListeners() { calls.Clear(); }

        // A throwing listener is logged and the remaining listeners still run.
        protected void InvokeEach(Action<Delegate> invoke)
        {
            foreach (Delegate call in calls.ToArray())
            {
                try { invoke(call); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { calls.Add(call); }

        public void RemoveListener(UnityAction call) { calls.Remove(call); }

        public void Invoke() { InvokeEach(call => ((UnityAction)call)()); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }

        public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }

        public void Invoke(T0 arg0) { InvokeEach(call => ((UnityAction<T0>)call)(arg0)); }
    }
}
