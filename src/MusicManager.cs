using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;


/// <summary>
/// Music plays through one main source that steps through shuffled tracks for the current state.
/// Jingles play on a second source. Nothing plays until the first Exploration tracks are
/// registered.
/// </summary>
public class MusicManager : Singleton<MusicManager>
{
    [Header("Audio Sources")] [SerializeField]
    private AudioSource mainMusicSource;

    [SerializeField] private AudioSource jingleSource;

    [Header("Fade Settings")] [SerializeField]
    private float fadeOutTime = 2f;

    [SerializeField] private float fadeInTime = 2f;
    [SerializeField] private float jingleVolume = 0.8f;

    [Header("Mixer Groups")] [SerializeField]
    private AudioMixerGroup musicMixerGroup;

    private Dictionary<MusicState, List<AudioClip>> _musicTracks = new Dictionary<MusicState, List<AudioClip>>();
    private Dictionary<MusicState, Queue<AudioClip>> _shuffleQueues = new Dictionary<MusicState, Queue<AudioClip>>();
    private Dictionary<MusicState, List<AudioClip>> _jingles = new Dictionary<MusicState, List<AudioClip>>();

    private MusicState _currentState = MusicState.Exploration;
    private Coroutine _currentFadeCoroutine;
    private Coroutine _currentTransitionCoroutine;
    private float _baseVolume;
    private bool _isInitialized = false;

    protected override void Awake()
    {
        base.Awake();
        InitializeAudioSources();
        // The volume is read after the sources exist, so a source created here supplies its
        // default volume. Every fade-in returns to this value.
        _baseVolume = mainMusicSource.volume;
        InitializeJingles();
    }

    private void InitializeAudioSources()
    {
        // –°–æ–∑–¥–∞–µ–º –æ—Å–Ω–æ–≤–Ω–æ–π –∏—Å—Ç–æ—á–Ω–∏–∫, –µ—Å–ª–∏ –Ω–µ –Ω–∞–∑–Ω–∞—á–µ–Ω –≤—Ä—É—á–Ω—É—é
        if (mainMusicSource == null)
        {
            mainMusicSource = gameObject.AddComponent<AudioSource>();
            // Looping is off because Update starts the next track once a clip ends. A looping clip
            // would keep isPlaying true and never advance.
            mainMusicSource.loop = false;
            mainMusicSource.playOnAwake = false;
        }

        // –°–æ–∑–¥–∞–µ–º –∏—Å—Ç–æ—á–Ω–∏–∫ –¥–ª—è –¥–∂–∏–Ω–≥–ª–æ–≤
        if (jingleSource == null)
        {
            jingleSource = gameObject.AddComponent<AudioSource>();
            jingleSource.loop = false;
            jingleSource.playOnAwake = false;
            // jingleVolume applies only to a source created here. A source assigned in the
            // inspector keeps its own volume.
            jingleSource.volume = jingleVolume;
        }

        // –ù–∞–∑–Ω–∞—á–∞–µ–º –≥—Ä—É–ø–ø—É –º–∏–∫—à–µ—Ä–∞ –µ—Å–ª–∏ –Ω—É–∂–Ω–æ
        if (musicMixerGroup != null)
        {
            mainMusicSource.outputAudioMixerGroup = musicMixerGroup;
            jingleSource.outputAudioMixerGroup = musicMixerGroup;
        }
    }

    private void InitializeJingles()
    {
        // –ò–Ω–∏—Ü–∏–∞–ª–∏–∑–∏—Ä—É–µ–º —Å–ª–æ–≤–∞—Ä–∏ –¥–ª—è –¥–∂–∏–Ω–≥–ª–æ–≤
        foreach (MusicState state in System.Enum.GetValues(typeof(MusicState)))
        {
            // Every state gets an empty list so that later lookups always find a key.
            _jingles[state] = new List<AudioClip>();
        }
    }

    public void RegisterLevelTracks(MusicState state, List<AudioClip> tracks)
    {
        // The list is copied, so later changes to the caller's list have no effect. Registering
        // also restarts that state's shuffle.
        _musicTracks[state] = new List<AudioClip>(tracks);
        ReshuffleTracks(state);
        // –ï—Å–ª–∏ —ç—Ç–æ –ø–µ—Ä–≤–∞—è —Ä–µ–≥–∏—Å—Ç—Ä–∞—Ü–∏—è –∏ –µ—ë —Ç—Ä–µ–∫–∏ –¥–ª—è Exploration, –∑–∞–ø—É—Å–∫–∞–µ–º –º—É–∑—ã–∫—É
        if (!_isInitialized && state == MusicState.Exploration && tracks.Count > 0)
        {
            // Only the first Exploration registration that has tracks starts playback. Later calls
            // only replace the track pool.
            _isInitialized = true;
            StartExplorationMusic();
        }
    }

    private void StartExplorationMusic()
    {
        // –í—ã–∑—ã–≤–∞–µ–º –ø–µ—Ä–µ—Ö–æ–¥ –Ω–∞ –ú–∏—Ä –µ—â–µ —Ä–∞–∑ –Ω–æ —Ç–æ–ª—å–∫–æ –ø–æ—Å–ª–µ —Ç–æ–≥–æ, –∫–∞–∫ —É–∂–µ –∑–∞–≥—Ä—É–∑–∏–ª–∞—Å—å –º—É–∑—ã–∫–∞ –ø–µ—Ä–≤–æ–≥–æ —É—Ä–æ–≤–Ω—è
        _currentState = MusicState.Exploration;

        AudioClip firstTrack = GetNextTrack(MusicState.Exploration);
        if (firstTrack != null)
        {
            mainMusicSource.clip = firstTrack;
            mainMusicSource.volume = _baseVolume;
            mainMusicSource.Play();
        }
    }

    public void RegisterJingles(MusicState state, List<AudioClip> jingles)
    {
        _jingles[state] = new List<AudioClip>(jingles);
    }

    private void ReshuffleTracks(MusicState state)
    {
        // A state with no registered tracks gets no queue, and GetNextTrack then returns null.
        if (!_musicTracks.ContainsKey(state)) return;

        var tracks = new List<AudioClip>(_musicTracks[state]);
        ShuffleList(tracks);
        _shuffleQueues[state] = new Queue<AudioClip>(tracks);
    }

    private void ShuffleList(List<AudioClip> list)
    {
        // Each slot swaps with a random slot at or after it; Random.Range with int arguments
        // excludes the max. With 3 clips, i=0 picks 0..2, i=1 picks 1..2, and i=2 swaps with
        // itself.
        for (int i = 0; i < list.Count; i++)
        {
            var temp = list[i];
            int randomIndex = Random.Range(i, list.Count);
            list[i] = list[randomIndex];
            list[randomIndex] = temp;
        }
    }

    public void ChangeMusicState(MusicState newState)
    {
        // Asking for the current state does nothing, so re-entering Combat does not restart its
        // track.
        if (_currentState == newState) return;

        // –û—Å—Ç–∞–Ω–∞–≤–ª–∏–≤–∞–µ–º —Ç–µ–∫—É—â–∏–µ –ø—Ä–æ—Ü–µ—Å—Å—ã
        if (_currentFadeCoroutine != null)
            StopCoroutine(_currentFadeCoroutine);

        if (_currentTransitionCoroutine != null)
            StopCoroutine(_currentTransitionCoroutine);

        // The state is set before branching. FadeToNewState reads _currentState after its
        // fade-out, so the latest state decides which track follows.
        _currentState = newState;

        // –ü–∞—Ä–∞–ª–ª–µ–ª—å–Ω–∞—è –ª–æ–≥–∏–∫–∞ –¥–ª—è –±–æ–µ–≤–æ–π –º—É–∑—ã–∫–∏
        if (newState == MusicState.Combat)
        {
            // For Combat, the jingle starts at once while the main music fades out at the same
            // time. Update does not advance tracks while the jingle plays.
            PlayCombatTransitionParallel();
            return;
        }

        // –î–ª—è –¥—Ä—É–≥–∏—Ö —Å–æ—Å—Ç–æ—è–Ω–∏–π –æ—Å—Ç–∞–≤–ª—è–µ–º –ø—Ä–µ–∂–Ω—é—é –ª–æ–≥–∏–∫—É
        if (newState == MusicState.Victory || newState == MusicState.Defeat)
        {
            PlayJingleTransition(newState);
            return;
        }

        if (newState == MusicState.NoMusic)
        {
            _currentFadeCoroutine = StartCoroutine(FadeToSilence());
        }
        else
        {
            _currentFadeCoroutine = StartCoroutine(FadeToNewState());
        }
    }

    private void PlayCombatTransitionParallel()
    {
        // –ó–∞–ø—É—Å–∫–∞–µ–º –¥–∂–∏–Ω–≥–ª –Ω–µ–º–µ–¥–ª–µ–Ω–Ω–æ
        AudioClip jingle = GetRandomJingle(MusicState.Combat);
        if (jingle != null)
        {
            jingleSource.clip = jingle;
            jingleSource.Play();
        }

        // –ü–∞—Ä–∞–ª–ª–µ–ª—å–Ω–æ –Ω–∞—á–∏–Ω–∞–µ–º –ø–µ—Ä–µ—Ö–æ–¥ –º—É–∑—ã–∫–∏ - –ù–ï –∂–¥–µ–º –∫–æ–Ω–µ—Ü –¥–∂–∏–Ω–≥–ª–∞
        _currentTransitionCoroutine = StartCoroutine(TransitionToCombatParallel());
    }

    private IEnumerator TransitionToCombatParallel()
    {
        // –ë—ã—Å—Ç—Ä—ã–π —Ñ–µ–π–¥ –æ—Å–Ω–æ–≤–Ω–æ–π –º—É–∑—ã–∫–∏
        yield return FadeAudioSource(mainMusicSource, fadeOutTime, 0f);

        // –ó–∞–ø—É—Å–∫–∞–µ–º –±–æ–µ–≤—É—é –º—É–∑—ã–∫—É
        AudioClip nextTrack = GetNextTrack(MusicState.Combat);
        if (nextTrack != null)
        {
            mainMusicSource.clip = nextTrack;
            mainMusicSource.Play();
            yield return FadeAudioSource(mainMusicSource, fadeInTime, _baseVolume);
        }
    }

    public void PlayJingle(MusicState jingleType)
    {
        if (_jingles.ContainsKey(jingleType) && _jingles[jingleType].Count > 0)
        {
            // Random.Range excludes the max, so any index from 0 to Count-1 can be picked.
            AudioClip jingle = _jingles[jingleType][Random.Range(0, _jingles[jingleType].Count)];
            if (jingle != null)
            {
                StartCoroutine(PlayJingleRoutine(jingle));
            }
        }
    }

    /// <summary>
    /// If the state has no jingle, this falls back to a plain fade into that state's tracks.
    /// </summary>
    private void PlayJingleTransition(MusicState newState)
    {
        // –î–ª—è –ø–æ–±–µ–¥—ã/–ø–æ—Ä–∞–∂–µ–Ω–∏—è –æ—Å—Ç–∞–≤–ª—è–µ–º —Å—Ç–∞—Ä—É—é –ª–æ–≥–∏–∫—É
        AudioClip jingle = GetRandomJingle(newState);
        if (jingle != null)
        {
            _currentTransitionCoroutine = StartCoroutine(PlayJingleTransitionRoutine(jingle, newState));
        }
        else
        {
            _currentFadeCoroutine = StartCoroutine(FadeToNewState());
        }
    }

    private IEnumerator PlayJingleTransitionRoutine(AudioClip jingle, MusicState targetState)
    {
        // –ë—ã—Å—Ç—Ä—ã–π —Ñ–µ–π–¥ –æ—Å–Ω–æ–≤–Ω–æ–π –º—É–∑—ã–∫–∏
        yield return FadeAudioSource(mainMusicSource, fadeOutTime, 0f);

        // –ó–∞–ø—É—Å–∫–∞–µ–º –¥–∂–∏–Ω–≥–ª
        jingleSource.clip = jingle;
        // The following wait uses the clip length in scaled time, so it stretches or stops with
        // Time.timeScale.
        jingleSource.Play();

        // –ñ–¥–µ–º –æ–∫–æ–Ω—á–∞–Ω–∏—è –¥–∂–∏–Ω–≥–ª–∞
        yield return new WaitForSeconds(jingle.length);

        // –ó–∞–ø—É—Å–∫–∞–µ–º –º—É–∑—ã–∫—É –Ω–æ–≤–æ–≥–æ —Å–æ—Å—Ç–æ—è–Ω–∏—è
        AudioClip nextTrack = GetNextTrack(targetState);
        if (nextTrack != null)
        {
            mainMusicSource.clip = nextTrack;
            mainMusicSource.Play();
            yield return FadeAudioSource(mainMusicSource, fadeInTime, _baseVolume);
        }
    }

    private IEnumerator PlayJingleRoutine(AudioClip jingle)
    {
        // –í—Ä–µ–º–µ–Ω–Ω–æ –ø—Ä–∏–≥–ª—É—à–∞–µ–º –æ—Å–Ω–æ–≤–Ω—É—é –º—É–∑—ã–∫—É
        float originalVolume = _baseVolume;
        // The main music ducks to 30% of the base volume over 0.3 s and then fades back to it,
        // e.g. 0.8 to 0.24 and back to 0.8, even when an earlier jingle still holds it ducked.
        yield return StartCoroutine(FadeAudioSource(mainMusicSource, 0.3f, originalVolume * 0.3f));

        // –ó–∞–ø—É—Å–∫–∞–µ–º –¥–∂–∏–Ω–≥–ª
        jingleSource.clip = jingle;
        jingleSource.Play();

        // –ñ–¥–µ–º –æ–∫–æ–Ω—á–∞–Ω–∏—è
        yield return new WaitForSeconds(jingle.length);

        // –í–æ–∑–≤—Ä–∞—â–∞–µ–º –≥—Ä–æ–º–∫–æ—Å—Ç—å –æ—Å–Ω–æ–≤–Ω–æ–π –º—É–∑—ã–∫–µ
        yield return StartCoroutine(FadeAudioSource(mainMusicSource, 0.3f, originalVolume));
    }

    private IEnumerator FadeToNewState()
    {
        // –ë—ã—Å—Ç—Ä—ã–π —Ñ–µ–π–¥ –æ—Å–Ω–æ–≤–Ω–æ–π –º—É–∑—ã–∫–∏
        yield return FadeAudioSource(mainMusicSource, fadeOutTime, 0f);

        // –ï—Å–ª–∏ –Ω–æ–≤–æ–µ —Å–æ—Å—Ç–æ—è–Ω–∏–µ - –Ω–µ —Ç–∏—à–∏–Ω–∞, –∑–∞–ø—É—Å–∫–∞–µ–º –º—É–∑—ã–∫—É
        if (_currentState != MusicState.NoMusic)
        {
            AudioClip nextTrack = GetNextTrack(_currentState);
            if (nextTrack != null)
            {
                mainMusicSource.clip = nextTrack;
                mainMusicSource.Play();
            }

            // The fade-in runs even when no track was found, so the volume still returns to
            // _baseVolume.
            yield return FadeAudioSource(mainMusicSource, fadeInTime, _baseVolume);
        }
    }

    private IEnumerator FadeToSilence()
    {
        yield return FadeAudioSource(mainMusicSource, fadeOutTime, 0f);
        // Clearing the clip as well keeps Update from starting a new track, since it requires a
        // clip.
        mainMusicSource.Stop();
        mainMusicSource.clip = null;
    }

    /// <summary>
    /// This is a linear fade on Time.deltaTime. A duration of 0 or less skips the loop and sets the
    /// target at once. Example: 1 to 0 over 2 s gives 0.75 after 0.5 s.
    /// </summary>
    private IEnumerator FadeAudioSource(AudioSource source, float duration, float targetVolume)
    {
        float startVolume = source.volume;
        float time = 0f;

        while (time < duration)
        {
            time += Time.deltaTime;
            source.volume = Mathf.Lerp(startVolume, targetVolume, time / duration);
            yield return null;
        }

        source.volume = targetVolume;
    }

    private AudioClip GetNextTrack(MusicState state)
    {
        if (state == MusicState.NoMusic) return null;

        // –ï—Å–ª–∏ –æ—á–µ—Ä–µ–¥—å –ø—É—Å—Ç–∞, —Å–æ–∑–¥–∞–µ–º –Ω–æ–≤—É—é
        if (!_shuffleQueues.ContainsKey(state) || _shuffleQueues[state].Count == 0)
        {
            // An empty queue is refilled with a fresh shuffle, so every track plays once per cycle
            // before any repeats.
            ReshuffleTracks(state);
        }

        // –ï—Å–ª–∏ —Ç—Ä–µ–∫–æ–≤ –Ω–µ—Ç - –≤–æ–∑–≤—Ä–∞—â–∞–µ–º null
        if (!_shuffleQueues.TryGetValue(state, out var queue) || !(queue?.Count > 0))
        {
            return null;
        }

        // Dequeue removes the track, so each cycle can run out and trigger the reshuffle above.
        return queue.Dequeue();
    }

    private AudioClip GetRandomJingle(MusicState state)
    {
        if (_jingles.ContainsKey(state) && _jingles[state].Count > 0)
        {
            return _jingles[state][Random.Range(0, _jingles[state].Count)];
        }

        return null;
    }

    /// <summary>
    /// Tracks advance only when the main clip has ended on its own, a clip is set, no jingle is
    /// playing and the state is not NoMusic.
    /// </summary>
    private void Update()
    {
        // –ê–≤—Ç–æ–ø–µ—Ä–µ—Ö–æ–¥ –∫ —Å–ª–µ–¥—É—é—â–µ–º—É —Ç—Ä–µ–∫—É (–Ω–µ –¥–ª—è —Ç–∏—à–∏–Ω—ã)
        if (_currentState != MusicState.NoMusic && !mainMusicSource.isPlaying &&
            mainMusicSource.clip != null && !jingleSource.isPlaying)
        {
            AudioClip nextTrack = GetNextTrack(_currentState);
            if (nextTrack != null)
            {
                mainMusicSource.clip = nextTrack;
                mainMusicSource.Play();
            }
        }
    }
}
