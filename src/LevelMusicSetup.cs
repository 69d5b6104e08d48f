/*
 * Configures music for one scene. In Start it hands each clip list to the MusicManager by
 * MusicState, registers jingles for combat, victory and defeat, and then switches to exploration
 * music. The public methods are thin wrappers that scene events or UI call to change the music
 * state or play a jingle.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Add this component to each level scene to configure its music.
/// </summary>
public class LevelMusicSetup : MonoBehaviour
{
    [Header("Music Tracks")]
    public List<AudioClip> explorationTracks;
    public List<AudioClip> mysteryTracks;
    public List<AudioClip> combatTracks;
    public List<AudioClip> victoryTracks;
    public List<AudioClip> defeatTracks;
    public List<AudioClip> deathTracks;
    public List<AudioClip> mainMenuTracks;

    [Header("Jingles")]
    public List<AudioClip> combatJingles;
    public List<AudioClip> victoryJingles;
    public List<AudioClip> defeatJingles;

    private void Start()
    {
        // When no MusicManager exists, registration and the first state change are both skipped.
        if (MusicManager.Instance != null)
        {
            // Register all music tracks for this level
            MusicManager.Instance.RegisterLevelTracks(MusicState.Exploration, explorationTracks);
            MusicManager.Instance.RegisterLevelTracks(MusicState.Mystery, mysteryTracks);
            MusicManager.Instance.RegisterLevelTracks(MusicState.Combat, combatTracks);
            MusicManager.Instance.RegisterLevelTracks(MusicState.Victory, victoryTracks);
            MusicManager.Instance.RegisterLevelTracks(MusicState.Defeat, defeatTracks);
            MusicManager.Instance.RegisterLevelTracks(MusicState.Death, deathTracks);
            MusicManager.Instance.RegisterLevelTracks(MusicState.MainMenu, mainMenuTracks);

            // Register all jingles for this level
            MusicManager.Instance.RegisterJingles(MusicState.Combat, combatJingles);
            MusicManager.Instance.RegisterJingles(MusicState.Victory, victoryJingles);
            MusicManager.Instance.RegisterJingles(MusicState.Defeat, defeatJingles);

            // Set Exploration as the default state for the level
            MusicManager.Instance.ChangeMusicState(MusicState.Exploration);
        }
    }

    // Methods to trigger music state changes
    public void SetExplorationState()
    {
        // Unlike Start, these wrappers do not check for a MusicManager, so one must exist when
        // they are called.
        MusicManager.Instance.ChangeMusicState(MusicState.Exploration);
    }

    public void SetMysteryState()
    {
        MusicManager.Instance.ChangeMusicState(MusicState.Mystery);
    }

    public void SetCombatState()
    {
        MusicManager.Instance.ChangeMusicState(MusicState.Combat);
    }

    public void SetVictoryState()
    {
        MusicManager.Instance.ChangeMusicState(MusicState.Victory);
    }

    public void SetDefeatState()
    {
        MusicManager.Instance.ChangeMusicState(MusicState.Defeat);
    }

    public void SetDeathState()
    {
        MusicManager.Instance.ChangeMusicState(MusicState.Death);
    }

    public void SetMainMenuState()
    {
        MusicManager.Instance.ChangeMusicState(MusicState.MainMenu);
    }

    public void SetNoMusicState()
    {
        MusicManager.Instance.ChangeMusicState(MusicState.NoMusic);
    }

    // Play jingles
    public void PlayVictoryJingle()
    {
        // Only victory and defeat jingles can be played from here, although combat jingles are
        // registered too.
        MusicManager.Instance.PlayJingle(MusicState.Victory);
    }

    public void PlayDefeatJingle()
    {
        MusicManager.Instance.PlayJingle(MusicState.Defeat);
    }

    // Stop music
    public void StopMusic()
    {
        // Has the same effect as SetNoMusicState, for which no track list is registered.
        MusicManager.Instance.ChangeMusicState(MusicState.NoMusic);
    }
}
