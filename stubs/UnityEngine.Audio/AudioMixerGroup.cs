// Stand-in for UnityEngine.Audio.AudioMixerGroup (Unity engine): a mixer group an AudioSource can route to.
namespace UnityEngine.Audio
{
    /// <summary>
    /// A group of a mixer. AudioSource.outputAudioMixerGroup refers to it.
    /// </summary>
    public class AudioMixerGroup : Object
    {
    }
}
