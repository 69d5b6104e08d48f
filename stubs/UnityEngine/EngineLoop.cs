// Stand-in for Unity's player loop and clock (Unity engine): Time, the host-driven frame loop EngineLoop, AsyncOperation.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float deltaTime { get; internal set; } = EngineLoop.FrameTime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

        internal static void Advance()
        {
            frameCount++;
            deltaTime = EngineLoop.FrameTime * timeScale;
            unscaledTime += EngineLoop.FrameTime;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = unscaledTime = 0; frameCount = 0; timeScale = 1f;
            deltaTime = EngineLoop.FrameTime;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Action m_Work;
        internal int m_DueFrame;
        public bool isDone { get; private set; }
        public float progress => isDone ? 1f : 0f;
        public event Action<AsyncOperation> completed;

        internal AsyncOperation(Action work, int frames)
        {
            m_Work = work; m_DueFrame = Time.frameCount + frames;
            EngineLoop.s_Pending.Add(this);
        }

        internal void Complete()
        {
            m_Work?.Invoke();
            isDone = true;
            completed?.Invoke(this);
        }
    }

    /// <summary>
    /// The host's handle on the stand-in engine: runs frames of simulated time and resets all engine state.
    /// One frame: time advances by FrameTime; Destroy calls made between frames; due scene loads and async operations; Start; rigid bodies;
    /// pointer messages; Update; Invoke calls; coroutines; tweens (Ticked); LateUpdate;
    /// canvases (Canvas.willRenderCanvases); WaitForEndOfFrame coroutines; due Destroy calls.
    /// </summary>
    public static class EngineLoop
    {
        public const float FrameTime = 1f / 30f;

        internal static readonly List<AsyncOperation> s_Pending = new List<AsyncOperation>();

        /// <summary>Raised once a frame after coroutines with the scaled frame time; the tween engine ticks here.</summary>
        internal static event Action<float> Ticked;
        /// <summary>Raised by Reset so other stand-ins drop their state.</summary>
        internal static event Action Resetting;
        /// <summary>Stand-ins with pending work (running tweens) report it here for RunUntilIdle.</summary>
        internal static readonly List<Func<bool>> BusyChecks = new List<Func<bool>>();

        /// <summary>Set when the game called Application.Quit; the host ends the program.</summary>
        public static bool QuitRequested { get; internal set; }
        /// <summary>The last URL the game opened with Application.OpenURL.</summary>
        public static string LastOpenedUrl { get; internal set; }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.Advance();
            Engine.FlushDestroyQueue();
            foreach (var op in s_Pending.Where(o => o.m_DueFrame <= Time.frameCount).ToList())
            {
                s_Pending.Remove(op);
                op.Complete();
            }
            Engine.RunStarts();
            Rigidbody.Simulate(Time.deltaTime);
            Input.BeginFrame();
            Engine.Broadcast("Update");
            Coroutines.RunInvokes();
            Coroutines.Tick(false);
            Ticked?.Invoke(Time.deltaTime);
            Engine.Broadcast("LateUpdate");
            Canvas.UpdateCanvases();
            Coroutines.Tick(true);
            Engine.FlushDestroyQueue();
            Input.EndFrame();
        }

        /// <summary>Runs frames until the given simulated seconds have passed.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4));
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>Runs frames until no coroutine, async operation, queued Destroy or tween is left, at most maxFrames; returns the frames run.</summary>
        public static int RunUntilIdle(int maxFrames = 3000)
        {
            int n = 0;
            while (n < maxFrames && (Coroutines.AnyRunning || s_Pending.Count > 0 || Engine.HasQueuedDestroy || BusyChecks.Any(b => b())))
            {
                Step();
                n++;
            }
            return n;
        }

        /// <summary>
        /// Host: runs build while new GameObjects go to the prefab store instead of a scene: they get no Awake,
        /// Start or Update and Find* does not see them; Instantiate makes live copies. Returns what build returns.
        /// </summary>
        public static T BuildPrefab<T>(Func<T> build)
        {
            var outer = SceneManager.BuildingScene;
            SceneManager.BuildingScene = SceneManager.PrefabHolder;
            try { return build(); }
            finally { SceneManager.BuildingScene = outer; }
        }

        /// <summary>Destroys every object and scene, clears input, rereads PlayerPrefs, and resets time, screen and the random seed (GAME_RANDOM_SEED, else the clock).</summary>
        public static void Reset()
        {
            Coroutines.Clear();
            s_Pending.Clear();
            Engine.DestroyAll();
            SceneManager.ResetScenes();
            Time.Reset();
            Input.Reset();
            Random.InitState(Random.LaunchSeed());
            Screen.Reset();
            QualitySettings.vSyncCount = 1;
            QuitRequested = false;
            LastOpenedUrl = null;
            PlayerPrefs.Reload();
            Resetting?.Invoke();
        }
    }
}
