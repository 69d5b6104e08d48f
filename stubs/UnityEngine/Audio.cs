// Stand-in for UnityEngine.AudioClip and AudioSource (Unity engine): no sound; a source knows what it plays and for how long.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>A silent clip lasting lengthSamples / frequency seconds.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        [NonSerialized] float m_EndTime = float.NegativeInfinity;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        /// <summary>Plays the clip when the object becomes active.</summary>
        public bool playOnAwake { get; set; } = true;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>The clip this source last started with Play or PlayOneShot, for the host to read.</summary>
        [field: NonSerialized] public AudioClip lastPlayedClip { get; private set; }

        /// <summary>True while the clip has time left (real time, as audio ignores timeScale), or while looping.</summary>
        public bool isPlaying => clip != null && (loop ? m_EndTime > float.NegativeInfinity : Time.unscaledTime < m_EndTime);

        public void Play()
        {
            if (clip == null) return;
            m_EndTime = Time.unscaledTime + clip.length;
            lastPlayedClip = clip;
        }

        public void Stop() => m_EndTime = float.NegativeInfinity;

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
        {
            if (oneShot != null) lastPlayedClip = oneShot;
        }
    }
}
