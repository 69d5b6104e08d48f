/*
 * Builds the map HUD from code on the HUD canvas plus a separate tooltip canvas, creating text,
 * slider, button and panel nodes and wiring them into the UI, resource, phase, chaos, deck,
 * reward, menu and tooltip components by field assignments and chained Set calls. BuildHud fills
 * s_Input, s_Popups, s_HudRect and s_DefeatScreen, which the event and dice builders read
 * afterwards. It also assigns deckViewUI and rewardUI on s_Player, so s_Player has to exist before
 * it runs. HudNumber, Tooltip and CardUIPrefab are helpers for pulsing numbers, localized tooltips
 * and the card tile shared by the deck and reward views.
 */
using System.Collections.Generic;
using DamageNumbersPro;
using graphtest;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    public static partial class LevelScene
    {
        /// <summary>
        /// Handed to UIManager, InventoryButton, DeckViewUI and GameMenuManager.
        /// </summary>
        static InputManager s_Input;
        /// <summary>
        /// Parent for the popups that BuildEvents and BuildDice configure.
        /// </summary>
        static RectTransform s_Popups;
        /// <summary>
        /// Read by BuildEvents as the event system's defeat screen.
        /// </summary>
        static GameObject s_DefeatScreen;
        static RectTransform s_HudRect;

        /// <summary>
        /// The map HUD: points, health, stats, keys and clues, portrait, end turn, the deck button,
        /// the replay button, phase banners, the enemy counter, chaos, the reward and deck views,
        /// the pause menu and tooltips.
        /// </summary>
        static void BuildHud()
        {
            // Created first because four components below are given s_Input.
            s_Input = new GameObject("InputManager").AddComponent<InputManager>();

            var canvas = UI.Canvas("HUD");
            var hud = canvas.transform;
            // The cast holds because a Canvas always lives on a RectTransform.
            s_HudRect = (RectTransform)hud;
            s_Popups = (RectTransform)UI.Node("Popups", hud).transform;

            var dim = UI.Node("ScreenDim", hud).AddComponent<CanvasGroup>();
            // Alpha 0 keeps the dim invisible at start; UIManager gets it as screenDim.
            dim.alpha = 0f;

            // Stats panel
            var stats = UI.Panel("Stats", hud);
            // Points starts showing 5, the other numbers 0.
            var points = HudNumber("Points", stats.transform, "5");
            var health = HudNumber("Health", stats.transform, "0");
            var healthSlider = UI.Slider("HealthBar", stats.transform, 0, 1);
            var keys = HudNumber("Keys", stats.transform, "0");
            var clues = HudNumber("Clues", stats.transform, "0");
            var portrait = UI.Image("Portrait", stats.transform);

            var ui = new GameObject("UIManager").AddComponent<graphtest.UIManager>();
            ui.inputManager = s_Input;
            ui.movementPointsText = points;
            ui.keysText = keys;
            ui.evidenceText = clues;
            // These lookups find a component only because HudNumber adds AnimatedText to every
            // number; a plain UI.Text would give null here.
            ui.animatedMovementText = points.GetComponent<AnimatedText>();
            ui.animatedKeysText = keys.GetComponent<AnimatedText>();
            ui.animatedEvidenceText = clues.GetComponent<AnimatedText>();
            ui.animatedHealthText = health.GetComponent<AnimatedText>();
            // Only the stats panel is listed in gameUIElements.
            ui.Set("healthText", health).Set("healthSlider", healthSlider).Set("portraitImage", portrait)
              .Set("strenghtText", HudNumber("Strength", stats.transform, "0"))
              .Set("agilityText", HudNumber("Agility", stats.transform, "0"))
              .Set("intelligenceText", HudNumber("Intelligence", stats.transform, "0"))
              .Set("willpowerText", HudNumber("Willpower", stats.transform, "0"))
              .Set("eloquenceText", HudNumber("Eloquence", stats.transform, "0"))
              .Set("screenDim", dim)
              .Set("gameUIElements", new List<RectTransform> { (RectTransform)stats.transform });

            // The end turn click goes to UIManager.OnEndTurnButtonClick, and the same UIManager
            // also gets the button's RectTransform and Image.
            var endTurn = UI.Button("EndTurnButton", hud, Loc("HUD", "end_turn").GetLocalizedString(), ui.OnEndTurnButtonClick);
            ui.endTurnButton = endTurn;
            ui.Set("buttonRectTransform", (RectTransform)endTurn.transform).Set("endTurnButtonImage", endTurn.GetComponent<Image>())
              .Set("endTurnDN", Popup("EndTurnHint"))
              .Set("localizedEndTurnDN", Loc("HUD", "no_points_hint"));
            Tooltip(endTurn.gameObject, "tip_end_turn");
            Tooltip(keys.gameObject, "tip_keys");
            Tooltip(clues.gameObject, "tip_clues");
            Tooltip(points.gameObject, "tip_points");

            var resources = new GameObject("ResourcesSystem").AddComponent<ResourcesSystem>();
            // Key and clue popups spawn under the key and clue numbers' own RectTransforms, with
            // "+" for gains and "-" for losses.
            resources.Set("keyParent", (RectTransform)keys.transform).Set("clueParent", (RectTransform)clues.transform)
                     .Set("addKeyPrefab", Popup("KeyGained", "+")).Set("removeKeyPrefab", Popup("KeyLost", "-"))
                     .Set("addCluePrefab", Popup("ClueGained", "+")).Set("removeCluePrefab", Popup("ClueLost", "-"));

            // Enemy phase counter
            var countPanel = UI.Panel("EnemyCount", hud, active: false);
            // One counter instance is shared by the EnemyManager from InScene and by PhaseManager;
            // its panel starts hidden with the text 0/0.
            var counter = new GameObject("EnemyPhaseUI").AddComponent<EnemyPhaseUIController>();
            counter.Set("enemyCountPanel", countPanel).Set("enemyCountText", UI.Text("Count", countPanel.transform, "0/0"));
            InScene<EnemyManager>().Set("enemyPhaseUIController", counter);

            var banner = UI.Node("PhaseBanner", hud);
            var phases = new GameObject("PhaseManager").AddComponent<PhaseManager>();
            // Each of the three phases (player, enemy, chaos) gets its own banner prefab,
            // localized string and start clips, all shown through one CanvasGroup and text.
            phases.Set("phaseDisplay", banner.AddComponent<CanvasGroup>())
                  .Set("phaseText", UI.Text("Text", banner.transform))
                  .Set("rectParent", (RectTransform)banner.transform)
                  .Set("playerPrefab", Popup("PlayerPhaseBanner")).Set("enemyPrefab", Popup("EnemyPhaseBanner"))
                  .Set("chaosPrefab", Popup("ChaosPhaseBanner"))
                  .Set("playerPhaseLocString", Loc("HUD", "player_phase"))
                  .Set("enemyPhaseLocString", Loc("HUD", "enemy_phase"))
                  .Set("chaosPhaseLocString", Loc("HUD", "chaos_phase"))
                  .Set("playerStateStartClip", Clips("PlayerPhaseStart"))
                  .Set("enemyStateStartClip", Clips("EnemyPhaseStart"))
                  .Set("chaousStateSrartClip", Clips("ChaosPhaseStart"))
                  .Set("enemyPhaseUIController", counter);

            // Chaos track
            var chaosPanel = UI.Panel("Chaos", hud);
            var chaos = new GameObject("ChaosManager").AddComponent<ChaosManager>();
            // The chaos text starts at 0 and the rise sound is a one-element clip array.
            chaos.Set("chaosSlider", UI.Slider("ChaosBar", chaosPanel.transform, 0, 10))
                 .Set("chaosText", UI.Text("Value", chaosPanel.transform, "0"))
                 .Set("chaosClips", new[] { Clip("ChaosRises") });

            // Replay button for repeatable cell events
            var replayButton = UI.Button("ReplayButton", hud, Loc("HUD", "replay").GetLocalizedString());
            // EventReplayButton sits on the button object itself, with a cost label of 1 and a
            // CanvasGroup added to the same object.
            var replay = replayButton.gameObject.AddComponent<EventReplayButton>();
            replay.Set("button", replayButton)
                  .Set("costText", UI.Text("Cost", replayButton.transform, "1"))
                  .Set("canvasGroup", replayButton.gameObject.AddComponent<CanvasGroup>());

            // One AudioSource and one card tile prefab are shared by the deck and reward views.
            var altAS = new GameObject("CardsAudio").AddComponent<AudioSource>();
            var cardPrefab = CardUIPrefab();

            // Deck button and deck view (the button listens first, so the Inventory key opens, then closes)
            var deckButton = UI.Button("DeckButton", hud, Loc("HUD", "deck").GetLocalizedString());
            var inventory = deckButton.gameObject.AddComponent<InventoryButton>();
            inventory.inputManager = s_Input;
            var deckViewRoot = UI.Node("DeckView", hud);
            var deckPanel = UI.Panel("Panel", deckViewRoot.transform);
            // The deck view's raycast blocker starts inactive.
            var deckBlocker = UI.Node("Blocker", deckViewRoot.transform, active: false);
            var deckScroll = UI.Node("Scroll", deckPanel.transform).AddComponent<ScrollRect>();
            var deckGrid = UI.Node("Cards", deckScroll.transform).AddComponent<GridLayoutGroup>();
            var deckView = deckViewRoot.AddComponent<DeckViewUI>();
            deckView.deckViewPanel = deckPanel;
            deckView.inputManager = s_Input;
            deckView.Set("inventoryOpenClips", Clips("InventoryOpen")).Set("drawCardsClips", Clips("CardAppears"))
                    .Set("raycastblocker", deckBlocker).Set("altAS", altAS)
                    .Set("cardsContainer", deckGrid.transform).Set("scrollRect", deckScroll)
                    .Set("closeButton", UI.Button("CloseButton", deckPanel.transform, Loc("HUD", "close").GetLocalizedString()))
                    .Set("cardPrefab", cardPrefab).Set("gridLayout", deckGrid)
                    .Set("titleText", UI.Text("Title", deckPanel.transform));
            // inventoryType Deck ties the button to this deck view; its count text starts at 0.
            inventory.Set("inventoryType", InventoryButton.InventoryType.Deck).Set("player", s_Player)
                     .Set("deckViewUI", deckView).Set("countText", UI.Text("Count", deckButton.transform, "0"));
            Tooltip(deckButton.gameObject, "tip_deck");
            // s_Player must already be set here, since the deck view is also stored on it.
            s_Player.deckViewUI = deckView;

            // Reward view
            var rewardRoot = UI.Node("Reward", hud);
            var rewardPanel = UI.Panel("Panel", rewardRoot.transform);
            var rewardScroll = UI.Node("Scroll", rewardPanel.transform).AddComponent<ScrollRect>();
            var rewardCards = UI.Node("Cards", rewardScroll.transform);
            var reward = rewardRoot.AddComponent<RewardUI>();
            reward.Set("rewardOpenClips", Clips("RewardOpen")).Set("drawCardsClips", Clips("CardAppears"))
                  .Set("raycastblocker", UI.Node("Blocker", rewardRoot.transform, active: false)).Set("altAS", altAS)
                  .Set("rewardPanel", rewardPanel).Set("cardsContainer", rewardCards.transform)
                  .Set("takeRewardButton", UI.Button("TakeButton", rewardPanel.transform, Loc("HUD", "take_reward").GetLocalizedString()))
                  .Set("cardPrefab", cardPrefab).Set("deckPoint", deckButton.transform).Set("scrollRect", rewardScroll);
            s_Player.rewardUI = reward;

            // Pause menu (the menu key toggles it)
            var gameMenu = UI.Panel("GameMenu", hud, active: false);
            // The menu panel starts hidden, and each of its four buttons is wired to a
            // GameMenuManager method.
            var menu = new GameObject("GameMenuManager").AddComponent<GameMenuManager>();
            menu.inputManager = s_Input;
            menu.Set("GameMenu", gameMenu).Set("buttonClicClips", Clips("ButtonClick")).Set("showMenuClips", Clips("MenuOpen"));
            UI.Button("ResumeButton", gameMenu.transform, Loc("HUD", "resume").GetLocalizedString(), menu.HideGameMenu);
            UI.Button("LoadLastSaveButton", gameMenu.transform, Loc("HUD", "load_last_save").GetLocalizedString(), menu.LoadLastSave);
            UI.Button("ExitButton", gameMenu.transform, Loc("HUD", "exit_to_menu").GetLocalizedString(), menu.ExitGame);
            UI.Button("QuitButton", gameMenu.transform, Loc("HUD", "quit").GetLocalizedString(), menu.ExitApplication);

            // The defeat panel starts hidden and is stored for BuildEvents, which gives it to the
            // event system.
            s_DefeatScreen = UI.Panel("DefeatScreen", hud, active: false);
            UI.Text("Text", s_DefeatScreen.transform, Loc("HUD", "defeat").GetLocalizedString());

            // Tooltips
            var tipCanvas = UI.Canvas("TooltipCanvas");
            var tipPanel = UI.Panel("Tooltip", tipCanvas.transform);
            var tips = tipCanvas.gameObject.AddComponent<TooltipManager>();
            tips.Set("tooltipPanel", (RectTransform)tipPanel.transform).Set("tooltipText", UI.Text("Text", tipPanel.transform));
        }

        /// <summary>A HUD number: a text that pulses on change (AnimatedText).</summary>
        static TextMeshProUGUI HudNumber(string name, Transform parent, string value)
        {
            // Every HUD number gets an AnimatedText, which UIManager's animated fields depend on.
            var text = UI.Text(name, parent, value);
            text.gameObject.AddComponent<AnimatedText>();
            return text;
        }

        static void Tooltip(GameObject target, string entry)
        {
            // Every tooltip text comes from the HUD table, keyed by entry.
            target.AddComponent<TooltipTargetUI>().Set("tooltipString", Loc("HUD", entry));
        }

        /// <summary>The card tile prefab of the reward and deck views.</summary>
        static CardUI CardUIPrefab() => EngineLoop.BuildPrefab(() =>
        {
            // The tile is its own background Image and Button, with art, name, description and
            // mana texts as children.
            var go = new GameObject("CardUI", typeof(RectTransform));
            var background = go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            var card = go.AddComponent<CardUI>();
            card.Set("backgroundImage", background).Set("cardButton", button)
                .Set("cardImage", UI.Image("Art", go.transform))
                .Set("cardNameText", UI.Text("Name", go.transform))
                .Set("descriptionText", UI.Text("Description", go.transform))
                .Set("manaText", UI.Text("Mana", go.transform));
            return card;
        });
    }
}
