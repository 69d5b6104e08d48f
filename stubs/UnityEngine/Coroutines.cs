// Stand-in for Unity's coroutine scheduler and yield instructions (Unity engine): WaitForSeconds, WaitUntil, WaitWhile, WaitForEndOfFrame, Coroutine, CustomYieldInstruction; MonoBehaviour.Invoke's delayed calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A yield whose keepWaiting the scheduler polls once a frame; it resumes the coroutine at once when false.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal int m_ResumeFrame;
        internal float m_ResumeTime = float.NegativeInfinity;
        internal bool m_EndOfFrame;
        internal Coroutine m_WaitFor;
        internal AsyncOperation m_WaitOp;
        /// <summary>
        /// Several coroutines may wait on one here; Unity logs an error when a second coroutine
        /// yields a Coroutine already being waited on.
        /// </summary>
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner; m_Routine = routine; m_Stack.Push(routine);
        }

        internal bool Ready(bool endOfFramePhase)
        {
            if (m_Done || m_WaitFor != null) return false;
            if (m_EndOfFrame) return endOfFramePhase;
            if (endOfFramePhase) return false;
            if (m_WaitOp != null) return m_WaitOp.isDone;
            return Time.frameCount >= m_ResumeFrame && Time.time >= m_ResumeTime;
        }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string method, float time)> s_Invokes = new List<(MonoBehaviour, string, float)>();

        internal static void Schedule(MonoBehaviour mb, string method, float time) => s_Invokes.Add((mb, method, time));

        /// <summary>Runs the Invoke calls that are due; those of destroyed scripts are dropped.</summary>
        internal static void RunInvokes()
        {
            var due = s_Invokes.Where(i => i.time <= Time.time).ToList();
            s_Invokes.RemoveAll(i => i.time <= Time.time || i.mb == null);
            foreach (var i in due) if (i.mb != null) Engine.Invoke(i.mb, i.method);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            s_Running.Add(c);
            Advance(c);
            return c;
        }

        /// <summary>Runs a coroutine up to its next yield and records what it waits for.</summary>
        static void Advance(Coroutine c)
        {
            c.m_EndOfFrame = false; c.m_WaitOp = null; c.m_ResumeTime = float.NegativeInfinity;
            while (!c.m_Done)
            {
                var top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                c.m_ResumeFrame = Time.frameCount + 1;
                switch (y)
                {
                    case IEnumerator nested: c.m_Stack.Push(nested); continue;
                    case WaitForSeconds w: c.m_ResumeTime = Time.time + w.m_Seconds; return;
                    case WaitForEndOfFrame _: c.m_EndOfFrame = true; return;
                    case Coroutine other:
                        if (other.m_Done) continue;
                        c.m_WaitFor = other; other.m_Waiters.Add(c); return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        c.m_WaitOp = op; return;
                    default: return;
                }
            }
        }

        static void Finish(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_Done = true;
            s_Running.Remove(c);
            foreach (var w in c.m_Waiters.ToArray())
            {
                w.m_WaitFor = null;
                if (!w.m_Done) Advance(w);
            }
        }

        /// <summary>Resumes every coroutine whose wait is over; endOfFrame selects the WaitForEndOfFrame ones.</summary>
        internal static void Tick(bool endOfFrame)
        {
            foreach (var c in s_Running.ToArray())
                if (c.Ready(endOfFrame)) Advance(c);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.m_Owner == owner) Kill(routine);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in s_Running.Where(c => c.m_Owner == owner && c.m_Routine == routine).ToArray()) Kill(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in s_Running.Where(c => c.m_Owner == owner).ToArray()) Kill(c);
        }

        static void Kill(Coroutine c)
        {
            c.m_Done = true;
            s_Running.Remove(c);
        }

        internal static void Clear() { s_Running.Clear(); s_Invokes.Clear(); }

        internal static bool AnyRunning => s_Running.Count > 0 || s_Invokes.Count > 0;
    }
}
