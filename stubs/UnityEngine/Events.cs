// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners and persistent (inspector-wired) calls; Instantiate
// copies the persistent calls, pointed at the copies, and drops the runtime listeners, as Unity does.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        [NonSerialized] internal List<(Object target, string method)> persistent = new List<(Object, string)>();

        /// <summary>Scene data: what an inspector would wire, a call of <paramref name="method"/> on <paramref name="target"/>.</summary>
        public void AddPersistentListener(Object target, string method) { persistent.Add((target, method)); }

        protected void InvokePersistent()
        {
            foreach (var (target, method) in persistent.ToArray())
                if (target != null) Engine.Call(target, method);
        }

        internal UnityEventBase CloneRemapped(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var (target, method) in persistent) copy.persistent.Add((remap(target), method));
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            InvokePersistent();
            foreach (var l in listeners.ToArray()) l();
        }
    }
}
