using UnityEngine;

/// <summary>
/// Shared sound outputs: the UI source that systems play one-shot clips on, the narrator voice for
/// cards, and the fixed map sounds.
/// </summary>
public class SoundSystem : Singleton<SoundSystem>
{
    public AudioSource ui_audioAS;
    [SerializeField] private AudioSource narratorAS;

    [Header("Map Sounds")]
    [SerializeField] private AudioClip unlockDoorClip;
    [SerializeField] private AudioClip endTurnClip;

    /// <summary>
    /// Only one narration plays at a time: a new clip cuts off the one playing.
    /// </summary>
    public void Narrator(AudioClip clip)
    {
        narratorAS.Stop();
        narratorAS.clip = clip;
        narratorAS.Play();
    }

    public void StopNarrator()
    {
        narratorAS.Stop();
    }

    public void UnlockDoorSound()
    {
        ui_audioAS.PlayOneShot(unlockDoorClip);
    }

    public void EndTurnSound()
    {
        ui_audioAS.PlayOneShot(endTurnClip);
    }
}
