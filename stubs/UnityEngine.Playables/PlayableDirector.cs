// Stand-in for UnityEngine.Playables.PlayableDirector (Unity engine): plays a timeline for its duration in simulated time, then raises stopped.
using System;

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing
    }

    /// <summary>
    /// Plays a timeline. Nothing is shown: time runs with the frames, and once it reaches duration
    /// the director stops and raises stopped, where the timeline's end would act.
    /// </summary>
    public class PlayableDirector : MonoBehaviour
    {
        public event Action<PlayableDirector> stopped;

        /// <summary>
        /// Length of the timeline in seconds. Set by the host, as the timeline asset gives it.
        /// </summary>
        public double duration { get; set; }

        public double time { get; set; }

        public PlayState state { get; private set; }

        public void Play()
        {
            state = PlayState.Playing;
        }

        /// <summary>
        /// Stops and rewinds, raising stopped.
        /// </summary>
        public void Stop()
        {
            state = PlayState.Paused;
            time = 0;
            stopped?.Invoke(this);
        }

        private void Update()
        {
            if (state != PlayState.Playing)
            {
                return;
            }

            time += Time.deltaTime;
            if (time >= duration)
            {
                Stop();
            }
        }
    }
}
