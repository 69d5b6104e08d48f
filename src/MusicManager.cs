/*
 * Plays background music per MusicState from shuffled queues, with short jingles over it, on two
 * AudioSources that are created if none are assigned. Track lists arrive through
 * RegisterLevelTracks, and the first Exploration registration with tracks starts playback.
 * ChangeMusicState stops any running fade or transition and then picks one. Combat plays a jingle
 * at once while the music crossfades. Victory and Defeat fade out, play the jingle to its end and
 * start the new state's tracks. NoMusic fades out and stops, and other states fade out and back
 * in. Update moves to the next queued track whenever the main source has a clip but has stopped
 * and no jingle is playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;


public class MusicManager : Singleton<MusicManager>
{
    [Header("Audio Sources")] [SerializeField]
    private AudioSource mainMusicSource;

    [SerializeField] private AudioSource jingleSource;

    /// <summary>
    /// Durations in seconds for every state-change fade. Jingle ducking uses its own fixed 0.3 s.
    /// </summary>
    [Header("Fade Settings")] [SerializeField]
    private float fadeOutTime = 2f;

    [SerializeField] private float fadeInTime = 2f;
    /// <summary>
    /// Applied only when jingleSource is created at runtime; an assigned jingle source keeps its
    /// own volume.
    /// </summary>
    [SerializeField] private float jingleVolume = 0.8f;

    [Header("Mixer Groups")] [SerializeField]
    private AudioMixerGroup musicMixerGroup;

    /// <summary>
    /// Holds the registered list per state. _shuffleQueues holds the remaining shuffled order that
    /// GetNextTrack dequeues from and refills from here when it runs empty.
    /// </summary>
    private Dictionary<MusicState, List<AudioClip>> _musicTracks = new Dictionary<MusicState, List<AudioClip>>();
    private Dictionary<MusicState, Queue<AudioClip>> _shuffleQueues = new Dictionary<MusicState, Queue<AudioClip>>();
    private Dictionary<MusicState, List<AudioClip>> _jingles = new Dictionary<MusicState, List<AudioClip>>();

    /// <summary>
    /// Starts as Exploration, so an early ChangeMusicState(Exploration) returns at once; playback
    /// for that state begins from RegisterLevelTracks instead.
    /// </summary>
    private MusicState _currentState = MusicState.Exploration;
    /// <summary>
    /// Stored so ChangeMusicState can stop a fade or transition that is still running before
    /// starting another.
    /// </summary>
    private Coroutine _currentFadeCoroutine;
    private Coroutine _currentTransitionCoroutine;
    /// <summary>
    /// Captured in Awake from the main source before any fade. Every fade-in and every jingle
    /// return targets this value.
    /// </summary>
    private float _baseVolume;
    /// <summary>
    /// Set by the first Exploration registration with tracks, so later registrations do not restart
    /// the music.
    /// </summary>
    private bool _isInitialized = false;

    /// <summary>
    /// The sources must exist before the main source's volume is read, hence this order.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        InitializeAudioSources();
        _baseVolume = mainMusicSource.volume;
        InitializeJingles();
    }

    private void InitializeAudioSources()
    {
        // Создаем основной источник, если не назначен вручную
        if (mainMusicSource == null)
        {
            mainMusicSource = gameObject.AddComponent<AudioSource>();
            mainMusicSource.loop = false;
            mainMusicSource.playOnAwake = false;
        }

        // Создаем источник для джинглов
        if (jingleSource == null)
        {
            jingleSource = gameObject.AddComponent<AudioSource>();
            jingleSource.loop = false;
            jingleSource.playOnAwake = false;
            jingleSource.volume = jingleVolume;
        }

        // Назначаем группу микшера если нужно
        if (musicMixerGroup != null)
        {
            mainMusicSource.outputAudioMixerGroup = musicMixerGroup;
            jingleSource.outputAudioMixerGroup = musicMixerGroup;
        }
    }

    /// <summary>
    /// Every MusicState gets an empty list, so a lookup for a state with no registered jingles
    /// finds an empty list rather than a missing key.
    /// </summary>
    private void InitializeJingles()
    {
        // Инициализируем словари для джинглов
        foreach (MusicState state in System.Enum.GetValues(typeof(MusicState)))
        {
            _jingles[state] = new List<AudioClip>();
        }
    }

    /// <summary>
    /// Copies the caller's list and rebuilds that state's queue, dropping any tracks left over from
    /// the previous order.
    /// </summary>
    public void RegisterLevelTracks(MusicState state, List<AudioClip> tracks)
    {
        _musicTracks[state] = new List<AudioClip>(tracks);
        ReshuffleTracks(state);
        // Если это первая регистрация и её треки для Exploration, запускаем музыку
        if (!_isInitialized && state == MusicState.Exploration && tracks.Count > 0)
        {
            _isInitialized = true;
            StartExplorationMusic();
        }
    }

    /// <summary>
    /// Starts the first track at full base volume without a fade.
    /// </summary>
    private void StartExplorationMusic()
    {
        // Вызываем переход на Мир еще раз но только после того, как уже загрузилась музыка первого уровня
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

    /// <summary>
    /// A state that was never registered is left without a queue.
    /// </summary>
    private void ReshuffleTracks(MusicState state)
    {
        if (!_musicTracks.ContainsKey(state)) return;

        var tracks = new List<AudioClip>(_musicTracks[state]);
        ShuffleList(tracks);
        _shuffleQueues[state] = new Queue<AudioClip>(tracks);
    }

    /// <summary>
    /// Fisher-Yates shuffle: position i swaps with a random index from i to the end, and the int
    /// Random.Range excludes its maximum. With 3 clips, i=0 picks from 0 to 2, i=1 from 1 to 2, and
    /// i=2 only 2.
    /// </summary>
    private void ShuffleList(List<AudioClip> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            var temp = list[i];
            int randomIndex = Random.Range(i, list.Count);
            list[i] = list[randomIndex];
            list[randomIndex] = temp;
        }
    }

    /// <summary>
    /// Requests for the current state are ignored. Stopping both stored coroutines keeps two fades
    /// from fighting over the main source; the volume stays wherever the stopped fade left it, and
    /// the next fade starts from there.
    /// </summary>
    public void ChangeMusicState(MusicState newState)
    {
        if (_currentState == newState) return;

        // Останавливаем текущие процессы
        if (_currentFadeCoroutine != null)
            StopCoroutine(_currentFadeCoroutine);

        if (_currentTransitionCoroutine != null)
            StopCoroutine(_currentTransitionCoroutine);

        _currentState = newState;

        // Параллельная логика для боевой музыки
        if (newState == MusicState.Combat)
        {
            PlayCombatTransitionParallel();
            return;
        }

        // Для других состояний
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

    /// <summary>
    /// The jingle plays on its own source while the main source fades out over fadeOutTime and the
    /// first combat track fades in.
    /// </summary>
    private void PlayCombatTransitionParallel()
    {
        // Запускаем джингл немедленно
        AudioClip jingle = GetRandomJingle(MusicState.Combat);
        if (jingle != null)
        {
            jingleSource.clip = jingle;
            jingleSource.Play();
        }

        // Параллельно начинаем переход музыки - НЕ ждем конец джингла
        _currentTransitionCoroutine = StartCoroutine(TransitionToCombatParallel());
    }

    private IEnumerator TransitionToCombatParallel()
    {
        // Быстрый фейд основной музыки
        yield return FadeAudioSource(mainMusicSource, fadeOutTime, 0f);

        // Запускаем боевую музыку
        AudioClip nextTrack = GetNextTrack(MusicState.Combat);
        if (nextTrack != null)
        {
            mainMusicSource.clip = nextTrack;
            mainMusicSource.Play();
            yield return FadeAudioSource(mainMusicSource, fadeInTime, _baseVolume);
        }
    }

    /// <summary>
    /// Leaves the state unchanged and only ducks the music under the jingle. Its coroutine is not
    /// stored, so ChangeMusicState cannot stop it.
    /// </summary>
    public void PlayJingle(MusicState jingleType)
    {
        if (_jingles.ContainsKey(jingleType) && _jingles[jingleType].Count > 0)
        {
            AudioClip jingle = _jingles[jingleType][Random.Range(0, _jingles[jingleType].Count)];
            if (jingle != null)
            {
                StartCoroutine(PlayJingleRoutine(jingle));
            }
        }
    }

    /// <summary>
    /// Falls back to a plain fade into the new state when no jingle is registered for it.
    /// </summary>
    private void PlayJingleTransition(MusicState newState)
    {
        // Для победы/поражения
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

    /// <summary>
    /// The jingle starts only after the main music is silent, and the new state's track starts
    /// after jingle.length seconds. If the state has no tracks, the music stays silent.
    /// </summary>
    private IEnumerator PlayJingleTransitionRoutine(AudioClip jingle, MusicState targetState)
    {
        // Быстрый фейд основной музыки
        yield return FadeAudioSource(mainMusicSource, fadeOutTime, 0f);

        // Запускаем джингл
        jingleSource.clip = jingle;
        jingleSource.Play();

        // Ждем окончания джингла
        yield return new WaitForSeconds(jingle.length);

        // Запускаем музыку нового состояния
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
        // Временно приглушаем основную музыку
        float originalVolume = _baseVolume;
        // The main music ducks to 30% of the base volume over 0.3 s and then fades back to it,
        // e.g. 0.8 to 0.24 and back to 0.8, even when an earlier jingle still holds it ducked.
        yield return StartCoroutine(FadeAudioSource(mainMusicSource, 0.3f, originalVolume * 0.3f));

        // Запускаем джингл
        jingleSource.clip = jingle;
        jingleSource.Play();

        // Ждем окончания
        yield return new WaitForSeconds(jingle.length);

        // Возвращаем громкость основной музыке
        yield return StartCoroutine(FadeAudioSource(mainMusicSource, 0.3f, originalVolume));
    }

    /// <summary>
    /// Reads _currentState after the fade-out, so it uses whatever state is current at that point.
    /// If that state yields no track, the previous clip keeps playing and is faded back in to the
    /// base volume.
    /// </summary>
    private IEnumerator FadeToNewState()
    {
        // Быстрый фейд основной музыки
        yield return FadeAudioSource(mainMusicSource, fadeOutTime, 0f);

        // Если новое состояние - не тишина, запускаем музыку
        if (_currentState != MusicState.NoMusic)
        {
            AudioClip nextTrack = GetNextTrack(_currentState);
            if (nextTrack != null)
            {
                mainMusicSource.clip = nextTrack;
                mainMusicSource.Play();
            }

            yield return FadeAudioSource(mainMusicSource, fadeInTime, _baseVolume);
        }
    }

    /// <summary>
    /// The clip is cleared along with the stop, so Update's clip check finds nothing to continue.
    /// </summary>
    private IEnumerator FadeToSilence()
    {
        yield return FadeAudioSource(mainMusicSource, fadeOutTime, 0f);
        mainMusicSource.Stop();
        mainMusicSource.clip = null;
    }

    /// <summary>
    /// Interpolates linearly each frame from the current volume. From 0.8 to 0 over 2 s, the volume
    /// is 0.6 after 0.5 s. The final assignment lands exactly on the target, and a duration of 0 or
    /// less skips the loop entirely.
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

    /// <summary>
    /// Refills a missing or empty queue by reshuffling, so each track plays once per pass before
    /// the order is reshuffled. Returns null for NoMusic or for a state with no tracks.
    /// </summary>
    private AudioClip GetNextTrack(MusicState state)
    {
        if (state == MusicState.NoMusic) return null;

        // Если очередь пуста, создаем новую
        if (!_shuffleQueues.ContainsKey(state) || _shuffleQueues[state].Count == 0)
        {
            ReshuffleTracks(state);
        }

        // Если треков нет - возвращаем null
        if (!_shuffleQueues.TryGetValue(state, out var queue) || !(queue?.Count > 0))
        {
            return null;
        }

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
    /// Runs every frame and replaces a clip that has ended on its own. It waits while a jingle
    /// plays so a ducked or silenced track is not skipped.
    /// </summary>
    private void Update()
    {
        // Автопереход к следующему треку (не для тишины)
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
