/*
 * Builds the main menu on one canvas and wires each button to a MainMenuManager method: the main
 * buttons, settings, credits, ten save slots, an overwrite prompt and hero selection. Every panel
 * and kept button is built first, because the final chain of Set calls hands them to the manager
 * by field name. Hero selection makes one button per HeroData asset, and all of them share one
 * deck viewer. When the start cutscene's director stops, the manager's NewGameLoadScene runs.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Localization;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace GameHost
{
    /// <summary>
    /// The main menu: MainMenuManager with its panels (settings, titles, save slots, overwrite
    /// confirmation, character selection), ten save slot buttons, a hero button per registry hero
    /// with its starting deck viewer, Options, LevelMusicSetup and the start cutscene.
    /// </summary>
    public static class MainMenuScene
    {
        /// <summary>
        /// Also opened by the level's pause menu web button.
        /// </summary>
        public const string WebUrl = "https://example.com/game";
        /// <summary>
        /// Gives one SaveSlotButton per index, named Slot01 to Slot10.
        /// </summary>
        public const int SlotCount = 10;
        /// <summary>
        /// Used as the director's duration; the new-game load hangs on its stopped event.
        /// </summary>
        public const float CutsceneSeconds = 3f;

        public static void Build()
        {
            var canvas = UI.Canvas().transform;
            var menuGo = new GameObject("MainMenuManager");
            var menu = menuGo.AddComponent<MainMenuManager>();

            var main = UI.Node("Menu", canvas);
            UI.Text("Title", main.transform, "Main menu");
            UI.Button("NewGameButton", main.transform, "New game", menu.NewGame);
            // Kept so the manager gets it as mainMenuContinueButton.
            var mainContinue = UI.Button("ContinueButton", main.transform, "Continue", menu.ContinueGame);
            UI.Button("SettingsButton", main.transform, "Settings", menu.ShowSettings);
            UI.Button("TitlesButton", main.transform, "Credits", menu.ShowTitles);
            var web = UI.Button("WebButton", main.transform, "Website");
            // Built with no handler, so the web link is added here as a persistent listener that
            // passes WebUrl to OpenWeb.
            UnityEngine.Events.UnityEventTools.AddPersistentListener(web.onClick, () => menu.OpenWeb(WebUrl));
            UI.Button("ExitButton", main.transform, "Exit", menu.ExitApplication);

            var settings = BuildSettings(canvas, menu);

            var titles = UI.Panel("Titles", canvas);
            UI.Text("Credits", titles.transform, "A deck-building investigation game.");
            UI.Button("BackButton", titles.transform, "Back", menu.HideTitles);

            var slotsPanel = UI.Panel("SaveSlots", canvas);
            var slots = new SaveSlotButton[SlotCount];
            // Indexes 0 to 9 go into slots in order, so array position matches slot number minus
            // one.
            for (int i = 0; i < SlotCount; i++) slots[i] = SaveSlot(slotsPanel.transform, i);
            // These three are kept for the manager; the select-character button is handed over
            // both as a GameObject and as a Button.
            var selectCharacter = UI.Button("SelectCharacterButton", slotsPanel.transform, "Choose hero", menu.ShowCharacterSelection);
            var continueGame = UI.Button("LoadButton", slotsPanel.transform, "Load", menu.LoadSelectedGame);
            var clearSaves = UI.Button("ClearSavesButton", slotsPanel.transform, "Clear all saves", menu.ClearAllSaves);
            UI.Button("BackButton", slotsPanel.transform, "Back", menu.HideSaveSlots);

            var overwrite = UI.Panel("OverwriteConfirmation", canvas);
            UI.Text("Question", overwrite.transform, "This slot holds a save. Overwrite it?");
            UI.Button("YesButton", overwrite.transform, "Yes", menu.OnSaveSlotConfirmed);
            UI.Button("NoButton", overwrite.transform, "No", menu.OnSaveSlotCancelled);

            var deckView = BuildDeckView(canvas);
            var heroesPanel = UI.Panel("CharacterSelection", canvas);
            var heroes = Assets.All<HeroData>();
            var heroButtons = new HeroSelectionButton[heroes.Count];
            // The buttons follow the order of the HeroData assets; with no assets the array is
            // empty and only Start and Back remain.
            for (int i = 0; i < heroes.Count; i++) heroButtons[i] = HeroButton(heroesPanel.transform, i, heroes[i], deckView);
            var startGame = UI.Button("StartGameButton", heroesPanel.transform, "Start", menu.StartGame);
            UI.Button("BackButton", heroesPanel.transform, "Back", menu.HideCharacterSelection);

            var music = new GameObject("LevelMusicSetup").AddComponent<LevelMusicSetup>();
            music.explorationTracks = new List<AudioClip> { SessionScene.Clip("menu_theme", 120f) };
            music.mainMenuTracks = new List<AudioClip> { SessionScene.Clip("menu_theme", 120f) };

            var cutscene = new GameObject("StartCutscene").AddComponent<PlayableDirector>();
            cutscene.duration = CutsceneSeconds;
            // Stopping the director, whether at the end of its duration or earlier, starts the new
            // game's scene load.
            cutscene.stopped += d => menu.NewGameLoadScene();

            // Each object is handed to the manager under the field name in quotes, so the names
            // here must keep matching the manager's fields.
            menu.Set("SettingsUI", settings)
                .Set("SaveSlotsUI", slotsPanel)
                .Set("TitlesUI", titles)
                .Set("CharacterSelectionUI", heroesPanel)
                .Set("OverwriteConfirmationUI", overwrite)
                .Set("CharactersSelectionButton", selectCharacter.gameObject)
                .Set("StartContinueGameButton", continueGame.gameObject)
                .Set("startGameButton", startGame)
                .Set("selectCharacterButton", selectCharacter)
                .Set("continueGameButton", continueGame)
                .Set("clearSavesButton", clearSaves)
                .Set("mainMenuContinueButton", mainContinue)
                .Set("saveSlotButtons", slots)
                .Set("heroSelectionButtons", heroButtons)
                .Set("startCutscene", cutscene)
                .Set("levelMusicSetup", music);
        }

        static GameObject BuildSettings(Transform canvas, MainMenuManager menu)
        {
            var panel = UI.Panel("Settings", canvas);
            // Options lives on its own object, outside the settings panel; the panel only holds
            // its controls.
            var options = new GameObject("Options").AddComponent<Options>();
            options.Set("fullscreenLocString", new LocalizedString("UI", "fullscreen"))
                .Set("windowedLocString", new LocalizedString("UI", "windowed"))
                .Set("fullscreenWindowLocString", new LocalizedString("UI", "fullscreen_window"));
            // A mixer named MasterMixer is given to Options for volume changes.
            options.audioMixer = new AudioMixer { name = "MasterMixer" };
            UI.Text("LanguageLabel", panel.transform, "Language");
            // The three dropdowns are created with null as their option list, and each change goes
            // to the matching Options setter.
            options.languageDropdown = UI.Dropdown("Language", panel.transform, null, options.SetLanguage);
            UI.Text("VolumeLabel", panel.transform, "Volume");
            // The slider ranges from -80 to 0, and its value goes to SetVolume.
            options.volumeSlider = UI.Slider("Volume", panel.transform, -80f, 0f, options.SetVolume);
            UI.Text("ResolutionLabel", panel.transform, "Resolution");
            options.resolutionDropdown = UI.Dropdown("Resolution", panel.transform, null, options.SetResolution);
            UI.Text("FullscreenLabel", panel.transform, "Display");
            options.fullscreenDropdown = UI.Dropdown("Fullscreen", panel.transform, null, options.SetFullscreen);
            // The toggles are assigned straight to Options' underscore fields, not through Set.
            options._vSync = UI.Toggle("VSync", panel.transform, "VSync", options.SetVSync);
            options._cardNarration = UI.Toggle("CardNarration", panel.transform, "Card narration", options.SetCardNarration);
            UI.Button("BackButton", panel.transform, "Back", menu.HideSettings);
            return panel;
        }

        static SaveSlotButton SaveSlot(Transform parent, int index)
        {
            // The :00 format pads the number to two digits: index 0 gives Slot01 and index 9 gives
            // Slot10.
            var button = UI.Button($"Slot{index + 1:00}", parent);
            var go = button.gameObject;
            var highlight = UI.Image("Selected", go.transform);
            var empty = UI.Image("EmptyIndicator", go.transform);
            return go.AddComponent<SaveSlotButton>()
                .Set("slotNumberText", UI.Text("Number", go.transform))
                .Set("slotInfoText", UI.Text("Info", go.transform))
                .Set("button", button)
                .Set("selectionHighlight", highlight)
                .Set("emptySlotIndicator", empty)
                .Set("emptySlotLogString", new LocalizedString("UI", "empty_slot"));
        }

        static HeroSelectionButton HeroButton(Transform parent, int index, HeroData hero, DeckViewUI deckView)
        {
            // No padding here: index 0 gives Hero1.
            var button = UI.Button($"Hero{index + 1}", parent);
            var t = button.transform;
            var highlight = UI.Image("Selected", t);
            var hsb = button.gameObject.AddComponent<HeroSelectionButton>()
                .Set("heroImage", UI.Image("Portrait", t))
                .Set("heroNameText", UI.Text("Name", t))
                .Set("heroBioText", UI.Text("Bio", t))
                .Set("healthText", UI.Text("Health", t))
                .Set("handSizeText", UI.Text("HandSize", t))
                .Set("strengthText", UI.Text("Strength", t))
                .Set("agilityText", UI.Text("Agility", t))
                .Set("intelligenceText", UI.Text("Intelligence", t))
                .Set("willpowerText", UI.Text("Willpower", t))
                .Set("EloquenceText", UI.Text("Eloquence", t))
                .Set("selectionHighlight", highlight)
                .Set("button", button);
            // Each hero card has its own Deck button. It opens the shared deck viewer as
            // ChooseCharDeck for that hero and shows a count in its Count text.
            var deckButton = UI.Button("DeckButton", t, "Deck");
            deckButton.gameObject.AddComponent<InventoryButton>()
                .Set("inventoryType", InventoryButton.InventoryType.ChooseCharDeck)
                .Set("heroData", hero)
                .Set("deckViewUI", deckView)
                .Set("countText", UI.Text("Count", deckButton.transform));
            return hsb;
        }

        /// <summary>The deck viewer: a panel with a title, a scrolling grid of cards and a close button.</summary>
        static DeckViewUI BuildDeckView(Transform canvas)
        {
            // The DeckViewUI sits on the root, while deckViewPanel points at the inner panel, not
            // the root.
            var root = UI.Node("DeckView", canvas);
            var panel = UI.Panel("Panel", root.transform);
            var title = UI.Text("Title", panel.transform);
            var scroll = UI.Node("Scroll", panel.transform).AddComponent<ScrollRect>();
            var grid = UI.Node("Cards", scroll.transform);
            var layout = grid.AddComponent<GridLayoutGroup>();
            var close = UI.Button("CloseButton", panel.transform, "Close");
            var altAS = root.AddComponent<AudioSource>();
            // The viewer's audio source stays silent until the viewer plays its open or draw clips
            // on it.
            altAS.playOnAwake = false;
            var view = root.AddComponent<DeckViewUI>()
                .Set("inventoryOpenClips", new List<AudioClip> { SessionScene.Clip("inventory_open", 0.5f) })
                .Set("drawCardsClips", new List<AudioClip> { SessionScene.Clip("card_draw", 0.3f) })
                .Set("altAS", altAS)
                .Set("cardsContainer", grid.transform)
                .Set("scrollRect", scroll)
                .Set("closeButton", close)
                .Set("cardPrefab", CardUIPrefab())
                .Set("gridLayout", layout)
                .Set("titleText", title);
            view.deckViewPanel = panel;
            return view;
        }

        /// <summary>The card tile the deck viewer and reward screen instantiate: name, description, mana, art, background, button.</summary>
        public static CardUI CardUIPrefab() => EngineLoop.BuildPrefab(() =>
        {
            // A null parent leaves the tile at the top level when the prefab is built.
            var button = UI.Button("CardUI", null);
            var t = button.transform;
            // The card's background is the button's own Image, so no extra background child is
            // made.
            return button.gameObject.AddComponent<CardUI>()
                .Set("cardImage", UI.Image("Art", t))
                .Set("cardNameText", UI.Text("Name", t))
                .Set("descriptionText", UI.Text("Description", t))
                .Set("manaText", UI.Text("Mana", t))
                .Set("backgroundImage", button.GetComponent<Image>())
                .Set("cardButton", button);
        });
    }
}
