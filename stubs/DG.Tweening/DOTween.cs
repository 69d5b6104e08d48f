// Stand-in for DG.Tweening.DOTween and DG.Tweening.Core getter/setter delegates (DOTween): the tween manager, ticked once a frame by the engine loop.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    /// <summary>
    /// Keeps the running tweens and advances them by the frame's scaled delta time after coroutines. A tween whose
    /// target or linked GameObject is destroyed is killed, as DOTween's safe mode does.
    /// </summary>
    public static class DOTween
    {
        internal static readonly List<Tween> s_Tweens = new List<Tween>();

        static DOTween()
        {
            EngineLoop.Ticked += Tick;
            EngineLoop.Resetting += () =>
            {
                foreach (var t in s_Tweens) t.active = false;
                s_Tweens.Clear();
            };
            EngineLoop.BusyChecks.Add(() => s_Tweens.Any(t => t.active && t.playing && t.loops >= 0));
        }

        static void Tick(float dt)
        {
            foreach (var t in s_Tweens.ToArray())
            {
                if (!t.active || !t.playing || t.sequenced) continue;
                if (t.target is UnityEngine.Object o && o == null || !ReferenceEquals(t.link, null) && t.link == null)
                {
                    t.Kill();
                    continue;
                }
                try { t.Update(dt); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.Kill();
                }
            }
        }

        /// <summary>A new empty Sequence, playing.</summary>
        public static Sequence Sequence() => new Sequence();

        /// <summary>Tweens an int read by getter and written by setter to endValue; each step is rounded to a whole number.</summary>
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => Tweener.Make(null, () => getter(), v => setter(v), endValue, duration, (a, b, e) => (int)Math.Round(a + (b - a) * e));

        /// <summary>Tweens a virtual float from startValue to endValue, handing each value to setter.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
            => Tweener.Make(null, () => startValue, v => setter(v), endValue, duration, Mathf.LerpUnclamped);

        /// <summary>Kills every tween; returns how many.</summary>
        public static int KillAll(bool complete = false)
        {
            var all = s_Tweens.Where(t => !t.sequenced).ToList();
            foreach (var t in all) t.Kill(complete);
            return all.Count;
        }

        /// <summary>Kills the tweens whose target is targetOrId; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            var hit = s_Tweens.Where(t => !t.sequenced && Equals(t.target, targetOrId)).ToList();
            foreach (var t in hit) t.Kill(complete);
            return hit.Count;
        }
    }
}
