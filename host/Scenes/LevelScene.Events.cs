/*
 * Builds the level's event, dice, story and music objects from code. It creates GameObjects,
 * attaches game components and fills their fields through chained Set calls with positions,
 * prefabs, popups, localized strings and audio clips. The card and die prefabs come from
 * EngineLoop.BuildPrefab factories, while the choice template is a plain GameObject. BuildEvents
 * and BuildDice read s_DefeatScreen, s_Popups and s_HudRect, which BuildHud fills, so BuildHud has
 * to run first. BuildEvents stores s_LightsOut, which BuildMusic subscribes to, so BuildMusic has
 * to run after it.
 */
using System.Collections.Generic;
using System.Linq;
using DamageNumbersPro;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameHost
{
    public static partial class LevelScene
    {
        /// <summary>
        /// The event card table and its systems: drawing and discarding cards, choices, dice, decision
        /// markers and the scene's UnityEvents.
        /// </summary>
        static void BuildEvents()
        {
            // The table root sits at z = -10 and its children are offset by +5 locally, so the
            // place and both piles end up at world z = -5, with the draw pile 6 units left and the
            // discard pile 6 units right of the place.
            var table = new GameObject("EventTable");
            table.transform.position = new Vector3(0f, 0f, -10f);
            var place = Child("Place", table.transform);
            place.transform.localPosition = new Vector3(0f, 0f, 5f);
            var placeView = place.AddComponent<EventPlaceView>();
            var drawPile = Child("DrawPile", table.transform);
            drawPile.transform.localPosition = new Vector3(-6f, 0f, 5f);
            var discardPile = Child("DiscardPile", table.transform);
            discardPile.transform.localPosition = new Vector3(6f, 0f, 5f);

            // The feedback object is created bare here and is only handed to the event system as
            // ExplorationDamageFeedback.
            var feedback = new GameObject("ExplorationDamageFeedback").AddComponent<MMFeedbacks>();
            var events = new GameObject("ExtendedEventCardSystem").AddComponent<ExtendedEventCardSystem>();
            // defeatScreen is assigned directly from s_DefeatScreen, which stays null unless
            // BuildHud has already run.
            events.defeatScreen = s_DefeatScreen;
            // Damage, heal and death-resistance popups go under s_Popups as DNparent; the heal
            // popup gets a "+" argument while damage gets none, and the draw and discard sounds
            // are one-element clip arrays.
            events.Set("eventPlaceView", placeView).Set("drawPilePoint", drawPile.transform)
                  .Set("discardPilePoint", discardPile.transform).Set("parent", table.transform)
                  .Set("DNparent", s_Popups).Set("ExplorationDamageFeedback", feedback)
                  .Set("damagePrefab", Popup("HealthLost")).Set("healPrefab", Popup("HealthGained", "+"))
                  .Set("deathResistencePrefab", Popup("DeathResistance"))
                  .Set("deathResistenceLocText", Loc("HUD", "death_resistance"))
                  .Set("drawCardClip", new[] { Clip("EventCardDraw") })
                  .Set("discardCardClip", new[] { Clip("EventCardDiscard") });

            // A collider in front of the board camera that takes the clicks while an event is on.
            var blocker = Child("EventClickBlocker", s_MainCamera.transform);
            // Local z = 1 places the blocker one unit in front of the camera, and a 40 by 40 box
            // only 0.1 deep covers the view as a thin slab.
            blocker.transform.localPosition = new Vector3(0f, 0f, 1f);
            blocker.AddComponent<BoxCollider>().size = new Vector3(40f, 40f, 0.1f);
            // It starts inactive, so board clicks pass through at load; EventStateManager receives
            // it as CamCollider.
            blocker.SetActive(false);
            new GameObject("EventStateManager").AddComponent<EventStateManager>().Set("CamCollider", blocker);

            // The event card prefab, with its choice template, is built once here and handed to
            // the view creator.
            new GameObject("EventCardViewCreator").AddComponent<EventCardViewCreator>()
                .Set("eventCardViewPrefab", EventCardPrefab());

            // BuildDice reads s_HudRect and s_Popups, so it carries the same dependency on
            // BuildHud as this method.
            BuildDice();

            var unityEvents = new GameObject("UnityEventsManager").AddComponent<UnityEventsManager>();
            var lightsOut = new UnityEvent();
            // The manager gets a list with a single entry, whose ID is lights_out.
            unityEvents.Set("eventEntries", new List<UnityEventEntry>
            {
                new UnityEventEntry { ID = "lights_out", OnEventTriggered = lightsOut },
            });
            // The same UnityEvent instance is kept in s_LightsOut, so a listener added later in
            // BuildMusic lands on the event the manager holds.
            s_LightsOut = lightsOut;
        }

        /// <summary>
        /// Null until BuildEvents runs; BuildMusic adds SetMysteryState to it.
        /// </summary>
        static UnityEvent s_LightsOut;

        static void BuildDice()
        {
            var tray = new GameObject("DiceTray");
            // The tray sits at x = 40, apart from the event table and story spots near the origin.
            tray.transform.position = new Vector3(40f, 0f, 0f);
            var floor = Child("Floor", tray.transform);
            // A box 1 unit tall centred at y = -0.5 puts the floor's top face at the tray's y = 0,
            // spanning 10 by 10 units.
            floor.transform.localPosition = new Vector3(0f, -0.5f, 0f);
            floor.AddComponent<BoxCollider>().size = new Vector3(10f, 1f, 10f);

            // Each die is a 0.5-unit cube collider with a Rigidbody, so it falls under physics
            // onto the tray floor, plus a DiceRoll component.
            var die = EngineLoop.BuildPrefab(() =>
            {
                var go = new GameObject("Die");
                go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
                go.AddComponent<Rigidbody>();
                go.AddComponent<DiceRoll>();
                return go;
            });
            var hud = s_HudRect;
            // The success and fail vignettes are CanvasGroups under the HUD, which is why this
            // needs s_HudRect.
            var success = UI.Node("SuccessVignette", hud).AddComponent<CanvasGroup>();
            var fail = UI.Node("FailVignette", hud).AddComponent<CanvasGroup>();
            var dice = new GameObject("DiceManager");
            var audio = dice.AddComponent<AudioSource>();
            // The pool holds at most 6 dice, spawned over a 2 by 2 area of the tray at height 2;
            // result popups go under s_Popups and debugMode is set off explicitly.
            dice.AddComponent<DiceManager>()
                .Set("dicePrefab", die).Set("maxDiceInPool", 6).Set("diceSpawnArea", tray.transform)
                .Set("spawnAreaSize", new Vector3(2f, 0f, 2f)).Set("spawnHeight", 2f)
                .Set("canvas", s_Popups)
                .Set("successPrefab", Popup("RollSuccess")).Set("failPrefab", Popup("RollFail"))
                .Set("localizedSuccess", Loc("HUD", "roll_success")).Set("localizedFail", Loc("HUD", "roll_fail"))
                .Set("successVignette", success).Set("failVignette", fail)
                .Set("successSound", Clip("RollSuccess")).Set("failSound", Clip("RollFail"))
                .Set("diceThrow", new[] { Clip("DiceThrow") }).Set("audioSource", audio)
                .Set("debugMode", false);
        }

        /// <summary>The event card: a world-space canvas with title, text and the choice list; one choice prefab per option.</summary>
        static EventCardView EventCardPrefab() => EngineLoop.BuildPrefab(() =>
        {
            // The choice template is made before the card so it can be handed to the view as
            // ChoicePrefab.
            var choice = ChoicePrefab();
            var root = new GameObject("EventCard");
            // SetParent with worldPositionStays false keeps the canvas at the card root's local
            // origin.
            var canvasGo = new GameObject("Canvas", typeof(RectTransform));
            canvasGo.transform.SetParent(root.transform, false);
            var canvas = canvasGo.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.WorldSpace;
            // Choices made from the template belong under List (ChoicesParentObject), while
            // ChoicesPanel is the outer Choices node that contains it.
            var choices = UI.Node("Choices", canvasGo.transform);
            var list = UI.Node("List", choices.transform);
            // Art and CardSprite are SpriteRenderers on the root, outside the canvas, so they
            // render as world sprites, not UI elements.
            var art = Child("Art", root.transform).AddComponent<SpriteRenderer>();
            var cardSprite = Child("CardSprite", root.transform).AddComponent<SpriteRenderer>();
            var view = root.AddComponent<EventCardView>();
            view.Set("title", UI.Text("Title", canvasGo.transform)).Set("description", UI.Text("Description", canvasGo.transform))
                .Set("imageSR", art).Set("wrapper", canvasGo).Set("ChoicesParentObject", list)
                .Set("ChoicesPanel", choices).Set("CardSprite", cardSprite).Set("ChoicePrefab", choice)
                .Set("canvas", canvas);
            return view;
        });

        /// <summary>
        /// Not wrapped in BuildPrefab; the plain GameObject returned here serves as the card's
        /// choice template.
        /// </summary>
        static GameObject ChoicePrefab()
        {
            var go = new GameObject("Choice", typeof(RectTransform));
            go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            var setup = go.AddComponent<ChoiceButtonSetup>();
            // A persistent listener is serialized with the button, so Instantiate copies it and
            // remaps it to the clone's own ChoiceButtonSetup; a runtime AddListener would not be
            // copied.
            UnityEventTools.AddPersistentListener(button.onClick, setup.Execute);
            // All four badges start inactive.
            var cost = UI.Node("Cost", go.transform, active: false);
            var skill = UI.Node("SkillCheck", go.transform, active: false);
            var hero = UI.Node("Hero", go.transform, active: false);
            var oneTime = UI.Node("OneTime", go.transform, active: false);
            // The five stat icons come from Icon and are not parented to the choice.
            setup.Set("textLine", UI.Text("Text", go.transform)).Set("button", button)
                 .Set("costBadge", cost).Set("costText", UI.Text("Value", cost.transform))
                 .Set("skillCheckBadge", skill).Set("skillIcon", UI.Image("Icon", skill.transform))
                 .Set("difficultyText", UI.Text("Difficulty", skill.transform))
                 .Set("strengthIcon", Icon("Strength")).Set("agilityIcon", Icon("Agility"))
                 .Set("intelligenceIcon", Icon("Intelligence")).Set("willpowerIcon", Icon("Willpower"))
                 .Set("eloquenceIcon", Icon("Eloquence"))
                 .Set("heroRequirementBadge", hero).Set("heroIcon", UI.Image("Icon", hero.transform))
                 .Set("heroNameText", UI.Text("Name", hero.transform))
                 .Set("oneTimeChoiceBadge", oneTime).Set("oneTimeChoiceIcon", UI.Image("Icon", oneTime.transform));
            return go;
        }

        static Sprite Icon(string name)
        {
            // Each call creates a new 1×1 texture and a sprite over its whole rect with a centred
            // pivot, so only the name tells the five stat icons apart.
            var s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }

        /// <summary>The story and intrigue decks, their card views, and the contact deck.</summary>
        static void BuildStory()
        {
            // The spots root shares the event table's z = -10, putting Center at world z = -6 and
            // both card spots at z = -4, 7 units left or right and 4 up, at half scale.
            var spots = new GameObject("StorySpots");
            spots.transform.position = new Vector3(0f, 0f, -10f);
            var center = Child("Center", spots.transform);
            center.transform.localPosition = new Vector3(0f, 0f, 4f);
            var storySpot = Child("StorySpot", spots.transform);
            storySpot.transform.localPosition = new Vector3(-7f, 4f, 6f);
            storySpot.transform.localScale = Vector3.one * 0.5f;
            var intrigueSpot = Child("IntrigueSpot", spots.transform);
            intrigueSpot.transform.localPosition = new Vector3(7f, 4f, 6f);
            intrigueSpot.transform.localScale = Vector3.one * 0.5f;

            // Both view creators share Center as their centerScreenSpawnPoint.
            new GameObject("StoryCardViewCreator").AddComponent<StoryCardViewCreator>()
                .Set("storyCardViewPrefab", StoryCardPrefab())
                .Set("storyCardSpawnPoint", storySpot.transform).Set("centerScreenSpawnPoint", center.transform);
            new GameObject("IntrigueCardViewCreator").AddComponent<IntrigueCardViewCreator>()
                .Set("intrigueCardViewPrefab", IntrigueCardPrefab())
                .Set("intrigueCardSpawnPoint", intrigueSpot.transform).Set("centerScreenSpawnPoint", center.transform);

            // Each deck is a fixed two-card list loaded by asset name through Assets.Get.
            new GameObject("StoryManager").AddComponent<StoryManager>()
                .Set("storyDeck", new List<StoryCardData> { Assets.Get<StoryCardData>("Story_Leak"), Assets.Get<StoryCardData>("Story_Presses") })
                .Set("intrigueDeck", new List<IntrigueCardData> { Assets.Get<IntrigueCardData>("Intrigue_Mole"), Assets.Get<IntrigueCardData>("Intrigue_Final") })
                .Set("contactDeck", new List<EventCardData> { Assets.Get<EventCardData>("Contact_Call"), Assets.Get<EventCardData>("Contact_Visitor") });
        }

        static StoryCardView StoryCardPrefab() => EngineLoop.BuildPrefab(() =>
        {
            var root = new GameObject("StoryCard");
            // CardCanvas hands back the canvas and, through the out parameter, its hidden continue
            // button.
            var canvas = CardCanvas(root.transform, out var button);
            var view = root.AddComponent<StoryCardView>();
            // The same canvas is set as both cardCanvas and canvas, and the button's transform is
            // cast to RectTransform for buttonRectTransform.
            view.Set("drawCardClips", Clips("StoryDraw")).Set("discardCardClips", Clips("StoryPlace"))
                .Set("title", UI.Text("Title", canvas.transform)).Set("description", UI.Text("Description", canvas.transform))
                .Set("objectiveText", UI.Text("Objective", canvas.transform)).Set("progressText", UI.Text("Progress", canvas.transform))
                .Set("evidenceText", UI.Text("Evidence", canvas.transform))
                .Set("cardImage", Child("Art", root.transform).AddComponent<SpriteRenderer>())
                .Set("continueButton", button).Set("cardCanvas", canvas).Set("buttonRectTransform", (RectTransform)button.transform)
                .Set("canvas", canvas);
            return view;
        });

        static IntrigueCardView IntrigueCardPrefab() => EngineLoop.BuildPrefab(() =>
        {
            var root = new GameObject("IntrigueCard");
            var canvas = CardCanvas(root.transform, out var button);
            var view = root.AddComponent<IntrigueCardView>();
            // Mirrors the story card, with a chaos value text in place of the objective, progress
            // and evidence texts.
            view.Set("drawCardClips", Clips("IntrigueDraw")).Set("discardCardClips", Clips("IntriguePlace"))
                .Set("title", UI.Text("Title", canvas.transform)).Set("description", UI.Text("Description", canvas.transform))
                .Set("chaosValueText", UI.Text("Chaos", canvas.transform))
                .Set("cardImage", Child("Art", root.transform).AddComponent<SpriteRenderer>())
                .Set("continueButton", button).Set("cardCanvas", canvas).Set("buttonRectTransform", (RectTransform)button.transform)
                .Set("canvas", canvas);
            return view;
        });

        /// <summary>A card's world-space canvas with its continue button, hidden until the card has popped up.</summary>
        static Canvas CardCanvas(Transform root, out Button continueButton)
        {
            var canvasGo = new GameObject("Canvas", typeof(RectTransform));
            canvasGo.transform.SetParent(root, false);
            var canvas = canvasGo.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.WorldSpace;
            // The continue label is resolved to a plain string once, at build time, through
            // GetLocalizedString.
            continueButton = UI.Button("ContinueButton", canvasGo.transform, Loc("HUD", "continue").GetLocalizedString());
            continueButton.gameObject.SetActive(false);
            return canvas;
        }

        /// <summary>
        /// Must run after BuildEvents, because s_LightsOut is filled there.
        /// </summary>
        static void BuildMusic()
        {
            var music = new GameObject("LevelMusicSetup").AddComponent<LevelMusicSetup>();
            music.explorationTracks = Clips("Exploration");
            music.mysteryTracks = Clips("Mystery");
            music.combatTracks = Clips("Combat");
            music.victoryTracks = Clips("Victory");
            music.defeatTracks = Clips("Defeat");
            music.deathTracks = Clips("Death");
            music.mainMenuTracks = Clips("MainMenuTheme");
            music.combatJingles = Clips("CombatJingle");
            music.victoryJingles = Clips("VictoryJingle");
            music.defeatJingles = Clips("DefeatJingle");
            // When lights_out fires, the music setup's SetMysteryState runs.
            UnityEventTools.AddPersistentListener(s_LightsOut, music.SetMysteryState);
        }
    }
}
