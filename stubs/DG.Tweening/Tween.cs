// Stand-in for DG.Tweening.Tween, Tweener and Sequence (DOTween): timed value changes with delay, easing, loops and callbacks.
using System;
using System.Collections.Generic;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
    }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast }

    /// <summary>
    /// A tween: after its delay it runs its loops, each lasting duration, and renders each position it reaches.
    /// A top-level tween is advanced by DOTween every frame; one placed in a Sequence is driven by that Sequence.
    /// </summary>
    public abstract class Tween
    {
        internal object target;
        internal GameObject link;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;
        internal bool autoKill = true;
        internal bool active = true;
        internal bool playing = true;
        internal bool isComplete;
        internal bool startedUp;
        internal bool sequenced;
        internal float elapsed;
        internal TweenCallback onPlay, onComplete, onKill;

        internal Tween()
        {
            DOTween.s_Tweens.Add(this);
        }

        /// <summary>Delay plus every loop; infinite for endless loops.</summary>
        internal float FullDuration => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        /// <summary>Captures start values the first time the tween runs past its delay.</summary>
        internal abstract void Startup();

        /// <summary>Shows the tween at a position inside one of its loops.</summary>
        internal abstract void Render(int loop, float position);

        /// <summary>Moves to time t since the start (delay included), firing start and completion callbacks as they are reached.</summary>
        internal void Goto(float t)
        {
            if (t < delay) return;
            if (!startedUp)
            {
                startedUp = true;
                Startup();
                onPlay?.Invoke();
            }
            float p = t - delay;
            bool done = loops >= 0 && p >= duration * loops;
            if (done) Render(loops - 1, duration);
            else if (duration <= 0f) Render(0, 0f);
            else
            {
                int loop = (int)(p / duration);
                Render(loop, p - loop * duration);
            }
            if (!done) isComplete = false;
            else if (!isComplete)
            {
                isComplete = true;
                onComplete?.Invoke();
            }
        }

        /// <summary>One frame of a top-level tween.</summary>
        internal void Update(float dt)
        {
            elapsed += dt;
            Goto(elapsed);
            if (isComplete && active)
            {
                playing = false;
                if (autoKill) Kill();
            }
        }

        /// <summary>Stops and removes the tween; with complete it first jumps to its end, firing OnComplete.</summary>
        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete && loops >= 0 && !isComplete)
            {
                elapsed = FullDuration;
                Goto(elapsed);
                if (!active) return;
            }
            active = false;
            playing = false;
            DOTween.s_Tweens.Remove(this);
            OnKilled();
            onKill?.Invoke();
        }

        internal virtual void OnKilled() { }

        /// <summary>Jumps to the end and completes; an auto-kill tween is then killed.</summary>
        public void Complete()
        {
            if (!active || loops < 0) return;
            elapsed = FullDuration;
            Goto(elapsed);
            playing = false;
            if (active && autoKill) Kill();
        }

        /// <summary>Rewinds to the start and plays again.</summary>
        public void Restart()
        {
            if (!active) return;
            Rewind();
            elapsed = 0f;
            isComplete = false;
            playing = true;
            if (startedUp) onPlay?.Invoke();
        }

        internal virtual void Rewind()
        {
            if (startedUp) Render(0, 0f);
        }

        public bool IsActive() => active;
        public bool IsPlaying() => active && playing;
        public bool IsComplete() => isComplete;

        /// <summary>A yield instruction that keeps a coroutine waiting until the tween completes or is killed.</summary>
        public CustomYieldInstruction WaitForCompletion() => new WaitForTweenCompletion(this);

        sealed class WaitForTweenCompletion : CustomYieldInstruction
        {
            readonly Tween m_Tween;
            public WaitForTweenCompletion(Tween tween) { m_Tween = tween; }
            public override bool keepWaiting => m_Tween.active && !m_Tween.isComplete;
        }
    }

    /// <summary>A tween of one value from where it is when the tween starts to an end value.</summary>
    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> apply;

        internal Tweener(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
        }

        /// <summary>A tweener that reads the start value with get on startup and writes lerp(start, end, eased progress) with set.</summary>
        internal static Tweener Make<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            var tw = new Tweener(target, duration);
            T start = default;
            tw.startup = () => start = get();
            tw.apply = e => set(lerp(start, end, e));
            return tw;
        }

        internal override void Startup() => startup();

        internal override void Render(int loop, float position)
        {
            float t = loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - position : position;
            apply(EaseManager.Evaluate(easeType, t, duration));
        }
    }

    /// <summary>
    /// A timeline of tweens and callbacks. Tweens placed in it leave DOTween's own update and run at their place.
    /// </summary>
    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback callback)> m_Items = new List<(float, Tween, TweenCallback)>();
        float m_LastInsertAt;
        bool m_Rendered;
        int m_Loop;
        float m_Position;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        /// <summary>Adds a tween after everything already in the sequence.</summary>
        public Sequence Append(Tween t) => Insert(duration, t);

        /// <summary>Adds a tween starting with the one added last.</summary>
        public Sequence Join(Tween t) => Insert(m_LastInsertAt, t);

        /// <summary>Adds a tween at a given time.</summary>
        public Sequence Insert(float atPosition, Tween t)
        {
            t.sequenced = true;
            t.playing = true;
            DOTween.s_Tweens.Remove(t);
            m_Items.Add((atPosition, t, null));
            m_LastInsertAt = atPosition;
            duration = Math.Max(duration, atPosition + t.FullDuration);
            return this;
        }

        /// <summary>Adds an empty interval at the end.</summary>
        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        /// <summary>Adds a callback at the end.</summary>
        public Sequence AppendCallback(TweenCallback callback) => InsertCallback(duration, callback);

        /// <summary>Adds a callback at a given time.</summary>
        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            m_Items.Add((atPosition, null, callback));
            duration = Math.Max(duration, atPosition);
            return this;
        }

        internal override void Startup() { }

        float Rendered(int loop, float position) => loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - position : position;

        internal override void Render(int loop, float position)
        {
            if (!m_Rendered)
            {
                m_Rendered = true;
                m_Loop = 0;
                m_Position = 0f;
                Span(0f, 0f, true);
            }
            int skip = (loop - m_Loop - 2) & ~1;
            if (skip > 0) m_Loop += skip;
            while (m_Loop < loop)
            {
                float end = Rendered(m_Loop, duration);
                Span(m_Position, end, false);
                m_Loop++;
                if (loopType == LoopType.Yoyo) m_Position = end;
                else
                {
                    Span(duration, 0f, false);
                    m_Position = 0f;
                    Span(0f, 0f, true);
                }
            }
            float r = Rendered(loop, position);
            Span(m_Position, r, false);
            m_Position = r;
        }

        /// <summary>
        /// Renders the timeline from a to b: forward, each tween overlapping the span goes to its place at b and the
        /// callbacks passed fire; backward, the tweens are rewound in reverse order. fresh includes what sits at a.
        /// </summary>
        void Span(float a, float b, bool fresh)
        {
            if (b >= a)
            {
                foreach (var item in m_Items.ToArray())
                {
                    if (!active) return;
                    if (item.tween == null)
                    {
                        if ((item.at > a || fresh && item.at == a) && item.at <= b) item.callback?.Invoke();
                        continue;
                    }
                    float end = item.at + item.tween.FullDuration;
                    if (item.at <= b && (end > a || fresh && end >= a))
                        item.tween.Goto(Math.Min(b - item.at, end - item.at));
                }
            }
            else
            {
                for (int i = m_Items.Count - 1; i >= 0; i--)
                {
                    var item = m_Items[i];
                    if (item.tween != null && item.at <= a && item.at + item.tween.FullDuration >= b)
                        item.tween.Goto(Math.Max(b - item.at, 0f));
                }
            }
        }

        internal override void Rewind()
        {
            if (m_Rendered) Span(m_Position, 0f, false);
            m_Rendered = false;
        }

        internal override void OnKilled()
        {
            foreach (var item in m_Items) item.tween?.Kill();
        }
    }
}
