// Stand-in for UnityEngine.Events (Unity engine): UnityEvent, UnityEvent<T0>, UnityAction; persistent (inspector) and runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>
    /// Persistent listeners are the inspector's (they are serialized, so Instantiate copies them, pointed at the copies);
    /// runtime listeners come from AddListener and are not copied.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> m_PersistentCalls = new List<Delegate>();
        [NonSerialized] internal List<Delegate> m_Calls = new List<Delegate>();

        public int GetPersistentEventCount() => m_PersistentCalls.Count;
        public void RemoveAllListeners() => m_Calls.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => m_Calls.Add(call);
        public void RemoveListener(UnityAction call) => m_Calls.Remove(call);
        public void Invoke()
        {
            var calls = new List<Delegate>(m_PersistentCalls);
            calls.AddRange(m_Calls);
            foreach (UnityAction d in calls) d();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_Calls.Remove(call);
        public void Invoke(T0 arg0)
        {
            var calls = new List<Delegate>(m_PersistentCalls);
            calls.AddRange(m_Calls);
            foreach (UnityAction<T0> d in calls) d(arg0);
        }
    }

    /// <summary>Host: wires listeners as the inspector does (persistent listeners), like the editor's UnityEventTools.</summary>
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) => unityEvent.m_PersistentCalls.Add(call);
        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) => unityEvent.m_PersistentCalls.Add(call);
    }
}
