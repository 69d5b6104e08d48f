/*
 * Each test starts the host on the fresh save folder the base class sets up, drives the main menu
 * with typed commands, and checks both the text that "show" prints and the engine state behind it
 * (scenes, locale, screen, PlayerPrefs, run data). Tests that need existing data write PlayerPrefs
 * before Host.Start, so the boot reads it. Restart quits and boots again inside the same test, so
 * the save folder stays the same and the test can check what survives a restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameHost;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Boot and main menu jobs (JOBS.md 1-7), played through the host's scenes and commands.
/// </summary>
public class MenuJobTests : HostSession
{
    /// <summary>Closes the game as a player does, then starts it again.</summary>
    private static void Restart()
    {
        // Quitting first lets the next Start read back whatever the menu persisted, rather than
        // reusing the live objects.
        Host.Execute("quit");
        Host.Start();
    }

    [Fact]
    public void Boot_SelectsTheSavedLanguageAndOpensTheMenu()
    {
        // Saved before Start so the boot path, not a menu click, picks the locale.
        PlayerPrefs.SetString("Language", "ru");
        PlayerPrefs.Save();

        Host.Start();

        Assert.Equal("ru", LocalizationSettings.SelectedLocale.Identifier.Code);
        Assert.True(SceneManager.GetSceneByName("Session").isLoaded);
        Assert.Contains("[MainMenu]", Play("show"));
    }

    [Fact]
    public void MenuNavigation_OpensAndClosesPanels_OpensTheWebLink_AndQuits()
    {
        Host.Start();
        // The save folder is fresh, so there is no run to continue and the button must show as
        // disabled.
        Assert.Contains("ContinueButton (disabled)", Play("show"));
        Assert.Equal("menu_theme", MusicManager.Instance.GetComponent<AudioSource>().clip.name);

        // Each pair below opens a panel and backs out of it, and expects the panel's Canvas paths
        // to appear and then disappear from the "show" listing.
        Assert.Contains("Canvas/Settings/BackButton", Play("click SettingsButton", "show"));
        Assert.DoesNotContain("Canvas/Settings/", Play("click Settings/BackButton", "show"));
        Assert.Contains("Canvas/Titles/Credits", Play("click TitlesButton", "show"));
        Assert.DoesNotContain("Canvas/Titles/", Play("click Titles/BackButton", "show"));
        Assert.Contains("Canvas/CharacterSelection/Hero1", Play("click NewGameButton", "click Slot01", "click SelectCharacterButton", "show"));
        Assert.Contains("Canvas/SaveSlots/Slot01", Play("click CharacterSelection/BackButton", "show"));
        Assert.DoesNotContain("Canvas/SaveSlots/", Play("click SaveSlots/BackButton", "show"));

        // In the host the web button does not open a browser; it prints an "[OpenURL]" line with
        // the address.
        Assert.Contains("[OpenURL] " + MainMenuScene.WebUrl, Play("click WebButton"));
        Play("click ExitButton");
        // ExitButton only has to raise the engine's quit flag; the test process keeps running.
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void Options_ApplyAtOnceAndPersistAfterRestart()
    {
        Host.Start();
        // Expected effects traced below: language index 1 gives "ru", resolution 0 gives a width
        // of 1280, fullscreen 2 gives Windowed, and VSync off gives a vSyncCount of 0.
        Play("click SettingsButton", "set Settings/Language 1", "set Volume -20", "set Resolution 0",
            "set Fullscreen 2", "set VSync off", "set CardNarration off");
        Assert.Equal("ru", LocalizationSettings.SelectedLocale.Identifier.Code);
        Assert.Equal(1280, Screen.width);
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        Assert.Equal(0, QualitySettings.vSyncCount);

        Restart();
        string shown = Play("click SettingsButton", "show");

        Assert.Contains("Language = 1", shown);
        Assert.Contains("Volume = -20", shown);
        Assert.Contains("Resolution = 0", shown);
        // The label is in Russian because language index 1 was restored along with the fullscreen
        // choice.
        Assert.Contains("Fullscreen = 2 \"В окне\"", shown);
        Assert.Contains("VSync [ ]", shown);
        Assert.Contains("CardNarration [ ]", shown);
        // The volume must reach the mixer's MasterVolume parameter after the restart, not only the
        // slider's value.
        Assert.True(UnityEngine.Object.FindObjectOfType<Options>().audioMixer.GetFloat("MasterVolume", out float volume));
        Assert.Equal(-20f, volume);
        Assert.Equal(0, QualitySettings.vSyncCount);
    }

    [Fact]
    public void SaveSlots_ShowHeroOrEmpty_AskBeforeOverwrite_AndClear()
    {
        Host.Start();
        // The run is started in the second slot so that the first slot stays empty and both kinds
        // of entry can be checked.
        Play("click NewGameButton", "click Slot02", "click SelectCharacterButton", "click Hero1", "click StartGameButton");
        Restart();

        string slots = Play("click NewGameButton", "show");
        Assert.Contains("Slot01 Number: 01 | Info: Empty", slots);
        Assert.Contains("Slot02 Number: 02 | Info: Detective", slots);

        // Clicking a slot that already holds a run must ask before overwriting it.
        Assert.Contains("OverwriteConfirmation/YesButton", Play("click Slot02", "show"));
        Assert.DoesNotContain("OverwriteConfirmation", Play("click NoButton", "show"));

        Assert.DoesNotContain("Info: Detective", Play("click ClearSavesButton", "show"));
    }

    [Fact]
    public void HeroSelection_ShowsEachHero_MarksTheChoice_AndShowsTheDeck()
    {
        Host.Start();
        string heroes = Play("click NewGameButton", "click Slot01", "click SelectCharacterButton", "show");
        Assert.Contains("Hero1 Name: Detective | Bio: A retired inspector who still follows every lead. | Health: 30 | HandSize: 5 | Strength: 3 | Agility: 2 | Intelligence: 4 | Willpower: 3 | Eloquence: 2", heroes);
        Assert.Contains("Hero2 Name: Journalist", heroes);

        string chosen = Play("click Hero2", "show");
        // Slices the listing at the names and relies on Hero1 being printed before Hero2: the mark
        // must follow "Hero2 " and must not fall between the two names.
        Assert.Contains("{Selected}", chosen.Substring(chosen.IndexOf("Hero2 ")));
        Assert.DoesNotContain("{Selected}", chosen.Substring(chosen.IndexOf("Hero1 "), chosen.IndexOf("Hero2 ") - chosen.IndexOf("Hero1 ")));

        string deck = Play("click Hero2/DeckButton", "show");
        Assert.Contains("Canvas/DeckView/Panel/Title: Deck", deck);
        Assert.Contains("Molotov", deck);
    }

    [Fact]
    public void NewGame_StartsTheRunFromTheHero_SavesIt_AndOpensTheLevel()
    {
        Host.Start();
        Play("click NewGameButton", "click Slot03", "click SelectCharacterButton", "click Hero2", "click StartGameButton");

        var run = GlobalGameManager.Instance;
        // The Journalist's own starting values, unlike the Detective's 30 health shown above.
        Assert.Equal("Journalist", run.Hero.name);
        Assert.Equal(24, run.Health);
        Assert.Equal(5, run.Eloquence);
        Assert.Equal(10, run.CurrentDeck.Count);
        Assert.Empty(run.Potions);
        // UI slots are 1-based and storage indexes 0-based, so Slot03 is index 2.
        Assert.True(SaveSystem.Instance.SaveExists(2));
        Assert.True(SceneManager.GetSceneByName("MOTD_NewspaperOffice").isLoaded);
        Assert.False(SceneManager.GetSceneByName("MainMenu").isLoaded);
    }

    [Fact]
    public void Continue_RestoresTheSavedRun_AndOpensTheLevel()
    {
        // Health 12 and strength 5 differ from the Detective's defaults (30 and 3), so the asserts
        // below prove that the values come from the save and not from the hero's data.
        var save = new SaveData
        {
            heroId = "Detective", health = 12, maxHealth = 30, strength = 5, agility = 2, intelligence = 4, willpower = 3, eloquence = 2,
            saveDateTime = "2026-01-02 03:04:05", campaignName = "Test",
            cardDeck = new List<string> { "Card_Strike", "Card_Molotov" },
            potions = new List<PotionSaveData> { new PotionSaveData("Potion_Healing", 1) },
            decisionMarkers = new List<DecisionMarkerSaveData> { new DecisionMarkerSaveData("met_editor", 2) },
        };
        // Key index 3 maps to the fourth slot, Slot04.
        PlayerPrefs.SetString("SaveSlot_3", JsonUtility.ToJson(save));
        PlayerPrefs.Save();
        Host.Start();

        Assert.Contains("Slot04 Number: 04 | Info: Detective", Play("click ContinueButton", "show"));
        Play("click Slot04", "click LoadButton");

        var run = GlobalGameManager.Instance;
        Assert.Equal("Detective", run.Hero.name);
        Assert.Equal(12, run.Health);
        Assert.Equal(5, run.Strength);
        // The deck must come back in saved order, not just with the same cards.
        Assert.Equal(new[] { "Card_Strike", "Card_Molotov" }, run.CurrentDeck.ConvertAll(c => c.name));
        Assert.Equal("Potion_Healing", Assert.Single(run.Potions).Data.name);
        Assert.Equal(2, DecisionManager.Instance.GetMarkerValue("met_editor"));
        Assert.True(SceneManager.GetSceneByName("MOTD_NewspaperOffice").isLoaded);
    }
}
