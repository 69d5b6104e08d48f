// Stand-in for the Unity engine's native object registry and script lifecycle: Awake, OnEnable, Start, OnDisable, OnDestroy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly List<(Object obj, float time)> s_DestroyQueue = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The scene a builder is filling, else the active scene.</summary>
        internal static SceneData SceneForNewObjects => SceneManager.BuildingScene ?? SceneManager.ActiveSceneData;

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out var m)) return m;
            // Only a method with no parameters matches here; Unity also sends messages such as
            // OnCollisionEnter to methods that take the message's argument.
            for (var t = type; t != null && m == null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
            return s_Methods[(type, name)] = m;
        }

        internal static bool HasMethod(object target, string name) => FindMethod(target.GetType(), name) != null;

        /// <summary>Calls a message method if the script has it; an exception is logged, as Unity does.</summary>
        internal static object Invoke(object target, string name)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        static void Awake(MonoBehaviour mb)
        {
            mb.m_Awoken = true;
            Invoke(mb, "Awake");
        }

        static void Enable(MonoBehaviour mb)
        {
            mb.m_OnEnableCalled = true;
            if (!mb.m_Started) mb.m_StartQueued = true;
            Invoke(mb, "OnEnable");
        }

        static void Disable(MonoBehaviour mb)
        {
            mb.m_OnEnableCalled = false;
            Invoke(mb, "OnDisable");
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy)
            {
                Awake(mb);
                if (mb.m_Enabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy && !mb.m_OnEnableCalled) Enable(mb);
            }
        }

        internal static void RefreshEnabled(MonoBehaviour mb)
        {
            if (!mb.gameObject.m_ActiveApplied) return;
            if (mb.m_Enabled && !mb.m_OnEnableCalled) Enable(mb);
            else if (!mb.m_Enabled && mb.m_OnEnableCalled) Disable(mb);
        }

        /// <summary>Brings an object and its descendants to their due active state, sending Awake/OnEnable/OnDisable.</summary>
        internal static void RefreshActive(GameObject go)
        {
            if (go.m_Destroyed) return;
            bool should = go.activeInHierarchy;
            if (should != go.m_ActiveApplied)
            {
                go.m_ActiveApplied = should;
                foreach (var c in go.ComponentList.ToArray())
                {
                    if (should && c is AudioSource a && a.enabled && a.playOnAwake) a.Play();
                    if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                    if (go.m_ActiveApplied != should) break;
                    if (should)
                    {
                        if (!mb.m_Awoken) Awake(mb);
                        if (mb.m_Enabled && !mb.m_OnEnableCalled && go.m_ActiveApplied && !mb.m_Destroyed) Enable(mb);
                    }
                    else
                    {
                        if (mb.m_OnEnableCalled) Disable(mb);
                        Coroutines.StopAll(mb);
                    }
                }
            }
            foreach (var child in go.transform.m_Children.ToArray()) RefreshActive(child.gameObject);
        }

        internal static bool HasQueuedDestroy => s_DestroyQueue.Count > 0;

        internal static void QueueDestroy(Object obj, float time)
        {
            if (!s_DestroyQueue.Any(e => ReferenceEquals(e.obj, obj))) s_DestroyQueue.Add((obj, time));
        }

        /// <summary>Carries out the Destroy calls that are due.</summary>
        internal static void FlushDestroyQueue()
        {
            var due = s_DestroyQueue.Where(e => e.time <= Time.time).ToList();
            s_DestroyQueue.RemoveAll(e => e.time <= Time.time);
            foreach (var e in due) if (!e.obj.m_Destroyed) DestroyNow(e.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go, true); break;
                case Transform t: DestroyGameObject(t.gameObject, true); break;
                case Component c: DestroyComponent(c); break;
                default: Invoke(obj, "OnDisable"); Invoke(obj, "OnDestroy"); obj.m_Destroyed = true; break;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.m_OnEnableCalled) Disable(mb);
                Coroutines.StopAll(mb);
                if (mb.m_Awoken) Invoke(mb, "OnDestroy");
            }
            c.m_Destroyed = true;
            c.gameObject.ComponentList.Remove(c);
        }

        static void DestroyGameObject(GameObject go, bool detach)
        {
            if (go.m_Destroyed) return;
            if (go.m_ActiveApplied)
            {
                go.m_ActiveSelf = false;
                RefreshActive(go);
            }
            foreach (var child in go.transform.m_Children.ToArray()) DestroyGameObject(child.gameObject, false);
            foreach (var c in go.ComponentList.ToArray().Reverse())
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    Coroutines.StopAll(mb);
                    if (mb.m_Awoken) Invoke(mb, "OnDestroy");
                }
            if (detach) go.transform.m_Parent?.m_Children.Remove(go.transform);
            foreach (var c in go.ComponentList) c.m_Destroyed = true;
            go.m_Destroyed = true;
            Objects.Remove(go);
        }

        /// <summary>Sends Start to enabled scripts on active objects that have not started yet.</summary>
        internal static void RunStarts()
        {
            foreach (var mb in LiveBehaviours().Where(b => b.m_StartQueued).ToList())
                if (!mb.m_Started && mb.isActiveAndEnabled)
                {
                    mb.m_Started = true;
                    mb.m_StartQueued = false;
                    var r = Invoke(mb, "Start");
                    if (r is System.Collections.IEnumerator routine && mb.isActiveAndEnabled) mb.StartCoroutine(routine);
                }
        }

        internal static void Broadcast(string message)
        {
            foreach (var mb in LiveBehaviours().ToList())
                if (mb.m_Started && mb.isActiveAndEnabled && HasMethod(mb, message)) Invoke(mb, message);
        }

        internal static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            foreach (var go in Objects.ToArray())
                if (go.m_ActiveApplied)
                    foreach (var c in go.ComponentList.ToArray())
                        if (c is MonoBehaviour mb && !mb.m_Destroyed) yield return mb;
        }

        internal static void DestroyAll()
        {
            foreach (var go in Objects.ToArray()) if (go.transform.parent == null) DestroyGameObject(go, true);
            Objects.Clear();
            s_DestroyQueue.Clear();
        }
    }
}
