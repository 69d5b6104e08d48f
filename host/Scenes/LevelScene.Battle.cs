/*
 * Builds the card battle inside the level scene at a spot away from the board: the Cinemachine
 * cameras and UI overlay cameras, the backdrop, the battle canvas, the hero and enemy views, the
 * hand, the piles and the systems that run the battle. Most components are added to an inactive
 * object with Inactive<T>, wired by name through Inspector.Set, then activated, so they wake with
 * their fields already set. Prefabs come from EngineLoop.BuildPrefab builder lambdas. Two layers
 * tie the parts together: enemy views and the targeting mask share EnemyLayer, and the play area
 * and each card's drop mask share DropAreaLayer. MatchSetupSystem receives the cameras, overlays
 * and both canvas groups last, once everything it refers to exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DamageNumbersPro;
using MoreMountains.Feedbacks;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

namespace GameHost
{
    public static partial class LevelScene
    {
        /// <summary>Layer of the enemies' battle views: what a card's arrow can aim at.</summary>
        public const int EnemyLayer = 6;
        /// <summary>Layer of the play area a free card is dropped on.</summary>
        public const int DropAreaLayer = 7;
        /// <summary>
        /// Layer 5 is the engine's built-in UI layer; Overlay uses it as the mask 1 &lt;&lt; 5 =
        /// 32.
        /// </summary>
        const int UILayer = 5;

        /// <summary>Where the battle stands, away from the board; the battle camera looks at it along +z.</summary>
        static readonly Vector3 BattleOrigin = new Vector3(100f, 0f, 0f);

        /// <summary>
        /// The card battle in the same level: the environment and its cameras, the hero and enemy
        /// views, the hand and the piles, the systems that perform the battle's actions, and the
        /// battle UI (mana, perks, piles, end turn), hidden until a board enemy meets the hero.
        /// </summary>
        static partial void BuildBattle()
        {
            // An ActionSystem already in the scene is reused, so this build never adds a second
            // one.
            if (InScene<ActionSystem>() == null) new GameObject("ActionSystem").AddComponent<ActionSystem>();

            // Cameras: the board camera follows the live virtual camera; the overlays are its URP stack.
            var mainCamera = s_MainCamera.GetComponent<Camera>();
            // The brain makes the main camera follow the highest-priority live virtual camera. The
            // exploration camera has priority 1 and the battle camera 0, so the board view wins at
            // start.
            s_MainCamera.AddComponent<CinemachineBrain>();
            var explorationCamera = new GameObject("ExplorationCamera").AddComponent<CinemachineCamera>();
            // The exploration camera copies the main camera's current pose, so the view does not
            // jump when the brain takes over.
            explorationCamera.transform.position = s_MainCamera.transform.position;
            explorationCamera.transform.rotation = s_MainCamera.transform.rotation;
            explorationCamera.Priority = 1;
            var battleCamera = new GameObject("BattleCamera").AddComponent<CinemachineCamera>();
            // This puts the battle camera at (100, 1.5, -12). Its default rotation faces +z, so it
            // looks at the battle from 12 units in front.
            battleCamera.transform.position = BattleOrigin + new Vector3(0f, 1.5f, -12f);
            battleCamera.Priority = 0;
            var explorationOverlay = Overlay("ExplorationOverlay");
            var battleOverlay = Overlay("BattleOverlay");
            var diceOverlay = Overlay("DiceOverlay");
            // Only the exploration and dice overlays join the stack here. The battle overlay is
            // handed to MatchSetupSystem below with the other two.
            var stack = mainCamera.GetUniversalAdditionalCameraData().cameraStack;
            stack.Add(explorationOverlay);
            stack.Add(diceOverlay);

            // The environment shown behind the battle.
            var environments = new GameObject("BattleEnvironment");
            environments.transform.position = BattleOrigin;
            // The one environment stays inactive. SetupEnvironment reaches it only through its
            // environmentPrefab list, which holds just this entry.
            var office = new GameObject("Environment_Newsroom");
            Child("Backdrop", office.transform).AddComponent<SpriteRenderer>();
            office.SetActive(false);
            environments.AddComponent<SetupEnvironment>().environmentPrefab = new List<GameObject> { office };

            // Battle UI
            var canvas = UI.Canvas("BattleUI");
            // At alpha 0 the battle UI is not drawn and does not take clicks. Commands.Show also
            // counts it as not seen, because a CanvasGroup with alpha <= 0 hides everything
            // beneath it.
            var battleGroup = canvas.gameObject.AddComponent<CanvasGroup>();
            battleGroup.alpha = 0f;
            battleGroup.blocksRaycasts = false;
            battleGroup.interactable = false;
            var ui = canvas.transform;

            var manaUI = new GameObject("ManaUI").AddComponent<ManaUI>();
            var manaPanel = UI.Panel("Mana", ui);
            // The localized string is read once, here. The text keeps that value.
            UI.Text("Label", manaPanel.transform, Loc("Battle", "mana").GetLocalizedString());
            manaUI.mana = UI.Text("Value", manaPanel.transform, "0");
            // maxMana (3) and the mana UI are set while the object is inactive, and it is
            // activated only after that.
            var turns = Inactive<BattleTurnManager>("BattleTurnManager");
            turns.Set("manaUI", manaUI).Set("maxMana", 3);
            turns.gameObject.SetActive(true);

            var perks = UI.Node("Perks", ui);
            var perkSystem = new GameObject("PerkSystem").AddComponent<PerkSystem>();
            perkSystem.Set("perkUIPrefab", PerkUIPrefab()).Set("perkUIParent", perks.transform);

            var endTurnButton = UI.Button("EndTurnButton", ui, Loc("Battle", "end_turn").GetLocalizedString());
            var endTurn = endTurnButton.gameObject.AddComponent<EndTurnButtonUI>();
            endTurn.inputManager = s_Input;
            // A persistent listener means a pointer click on the button, as the click command
            // sends it, calls EndTurnButtonUI.OnClick.
            UnityEngine.Events.UnityEventTools.AddPersistentListener(endTurnButton.onClick, endTurn.OnClick);

            var deckView = InScene<DeckViewUI>();
            PileButton("DrawPileButton", ui, "draw_pile", InventoryButton.InventoryType.DrawPile, deckView);
            PileButton("DiscardPileButton", ui, "discard_pile", InventoryButton.InventoryType.DiscardPile, deckView);

            // The hero
            var statusEffectUI = StatusEffectUIPrefab();
            var hero = Combatant<HeroView>("Hero", statusEffectUI);
            // The hero stands at (94, 0, 0), left of every enemy slot.
            hero.transform.position = BattleOrigin + new Vector3(-6f, 0f, 0f);
            var heroSystem = Inactive<HeroSystem>("HeroSystem");
            heroSystem.Set("HeroView", hero);
            heroSystem.gameObject.SetActive(true);

            // The enemies: four slots, as a cell holds at most four.
            var board = Inactive<EnemyBoardView>("EnemyBoard");
            board.transform.position = BattleOrigin;
            var slots = new List<Transform>();
            for (int i = 0; i < 4; i++)
            {
                var slot = Child("Slot" + i, board.transform).transform;
                // The slot x offsets are 1.5, 4.5, 7.5 and 10.5. With the board at BattleOrigin
                // they become world x 101.5 to 110.5, in a row to the hero's right.
                slot.localPosition = new Vector3(1.5f + 3f * i, 0f, 0f);
                slots.Add(slot);
            }
            board.Set("slots", slots);
            board.gameObject.SetActive(true);
            // Each enemy view sits on EnemyLayer and carries a BoxCollider. That collider is what
            // the targeting mask (1 << 6 = 64) can hit.
            var enemyPrefab = EngineLoop.BuildPrefab(() =>
            {
                var view = Combatant<EnemyView>("EnemyView", statusEffectUI);
                view.gameObject.layer = EnemyLayer;
                view.Set("intentText", UI.Text("Intent", view.transform))
                    .Set("nameText", UI.Text("Name", view.transform))
                    .Set("boxCollider", view.gameObject.AddComponent<BoxCollider>());
                return view;
            });
            var enemyViewCreator = Inactive<EnemyViewCreator>("EnemyViewCreator");
            enemyViewCreator.Set("enemyViewPrefab", enemyPrefab);
            enemyViewCreator.gameObject.SetActive(true);
            var enemySystem = Inactive<EnemySystem>("EnemySystem");
            enemySystem.Set("enemyBoardView", board);
            enemySystem.gameObject.SetActive(true);

            // The hand, the piles and the play area
            var hand = new GameObject("Hand").AddComponent<HandView>();
            // The hand lies at (100, -4, -1), between the draw point at x 91 and the discard point
            // at x 109.
            hand.transform.position = BattleOrigin + new Vector3(0f, -4f, -1f);
            var cardSystem = Inactive<CardSystem>("CardSystem");
            // Point adds BattleOrigin to each offset. This gives draw (91, -4, -1), discard (109,
            // -4, -1) and burned (109, -2, -1).
            cardSystem.Set("handView", hand)
                      .Set("drawPilePoint", Point("DrawPile", new Vector3(-9f, -4f, -1f)))
                      .Set("discardPilePoint", Point("DiscardPile", new Vector3(9f, -4f, -1f)))
                      .Set("burnedPilePoint", Point("BurnedPile", new Vector3(9f, -2f, -1f)))
                      .Set("drawCardClips", Clips("CardDraw"))
                      .Set("discardCardClips", Clips("CardDiscard"))
                      .Set("flyingCardPrefab", FlyingCardPrefab())
                      .Set("refillSound", Clip("DeckShuffle"));
            cardSystem.gameObject.SetActive(true);
            var cardViewCreator = Inactive<CardViewCreator>("CardViewCreator");
            // Cards built from this prefab get a collider so they can be pressed and dragged. The
            // preview below gets none, is drawn 1.5 times larger and starts inactive.
            cardViewCreator.Set("cardViewPrefab", EngineLoop.BuildPrefab(() => CardViewObject("CardView", true)));
            cardViewCreator.gameObject.SetActive(true);
            var preview = CardViewObject("CardPreview", false);
            preview.transform.localScale = Vector3.one * 1.5f;
            preview.gameObject.SetActive(false);
            new GameObject("CardViewHoverSystem").AddComponent<CardViewHoverSystem>().Set("cardViewHover", preview);
            new GameObject("Interactions").AddComponent<Interactions>();

            var playArea = new GameObject("PlayArea");
            playArea.layer = DropAreaLayer;
            playArea.transform.position = BattleOrigin + new Vector3(-2f, 1.5f, 1f);
            // The drop box is centred at (98, 1.5, 1) and is 20 by 7 units. It covers x 88 to 108
            // and y -2 to 5 and is only 0.1 deep. Its layer matches each card's dropAreaLayer mask
            // (1 << 7 = 128).
            playArea.AddComponent<BoxCollider>().size = new Vector3(20f, 7f, 0.1f);

            var arrow = new GameObject("Arrow");
            var line = arrow.AddComponent<LineRenderer>();
            line.positionCount = 2;
            var arrowView = arrow.AddComponent<ArrowView>();
            arrowView.Set("arrowHead", Child("Head", arrow.transform)).Set("lineRenderer", line);
            // The arrow starts hidden. ManualTargetSystem receives it together with the
            // enemy-layer mask.
            arrow.SetActive(false);
            new GameObject("ManualTargetSystem").AddComponent<ManualTargetSystem>()
                .Set("arrowView", arrowView).Set("targetLayerMask", (LayerMask)(1 << EnemyLayer));

            // The systems that perform effects, damage and status effects
            new GameObject("EffectSystem").AddComponent<EffectSystem>();
            var damage = Inactive<DamageSystem>("DamageSystem");
            damage.Set("damageVFX", Vfx("DamageVFX")).Set("healVFX", Vfx("HealVFX"))
                  .Set("BattleDamageFeedback", new GameObject("BattleDamageFeedback").AddComponent<MMFeedbacks>());
            // These three prefabs are assigned straight to members of DamageSystem rather than set
            // by name.
            damage.HitPrefab = Number("HitNumber");
            damage.HealPrefab = Number("HealNumber");
            damage.PoisonPrefab = Number("PoisonNumber");
            damage.gameObject.SetActive(true);
            var statuses = Inactive<StatusEffectSystem>("StatusEffectSystem");
            statuses.Set("armorStatusPrefab", Number("ArmorNumber")).Set("armorProtectStatusPrefab", Number("ProtectArmorNumber"))
                    .Set("burnStatusPrefab", Number("BurnNumber")).Set("poisonStatusPrefab", Number("PoisonStatusNumber"))
                    .Set("sicknessStatusPrefab", Number("SicknessNumber"));
            statuses.gameObject.SetActive(true);
            new GameObject("TurnStartEffectsPerformerSystem").AddComponent<TurnStartEffectsPerformerSystem>();

            // The switch between exploring and battle
            var hudStats = s_HudRect.Find("Stats").gameObject;
            // A CanvasGroup already on the HUD stats is reused, and one is added only if there is
            // none. MatchSetupSystem thus gets one group for each mode.
            var explorationGroup = hudStats.GetComponent<CanvasGroup>();
            if (explorationGroup == null) explorationGroup = hudStats.AddComponent<CanvasGroup>();
            var match = Inactive<MatchSetupSystem>("MatchSetupSystem");
            match.Set("mainCamera", mainCamera).Set("explorationOverlay", explorationOverlay)
                 .Set("battleOverlay", battleOverlay).Set("diceOverlay", diceOverlay)
                 .Set("explorationCanvasGroup", explorationGroup).Set("battleCanvasGroup", battleGroup)
                 .Set("explorationCamera", explorationCamera).Set("battleCamera", battleCamera)
                 .Set("defaultEnemyDatas", new List<EnemyData> { Assets.Get<EnemyData>("Enemy_Thug") })
                 .Set("DefeatScreen", s_DefeatScreen);
            match.player = s_Player;
            // The hero data comes from the player built before this method.
            match.heroData = s_Player.heroData;
            match.gameObject.SetActive(true);
        }

        /// <summary>An overlay camera riding on the board camera; it draws only the UI layer.</summary>
        static Camera Overlay(string name)
        {
            // As a child of the main camera, the overlay camera moves and turns with it.
            var go = Child(name, s_MainCamera.transform);
            var camera = go.AddComponent<Camera>();
            camera.cullingMask = 1 << UILayer;
            return camera;
        }

        /// <summary>A component on a new inactive object, so its fields are set before it wakes; the caller activates it.</summary>
        static T Inactive<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            // A component added to an inactive object does not run Awake or OnEnable until the
            // object is activated. The caller must call SetActive(true), or the component never
            // starts.
            go.SetActive(false);
            return go.AddComponent<T>();
        }

        static Transform Point(string name, Vector3 offset)
        {
            var point = new GameObject(name).transform;
            // The point has no parent, so its offset is applied in world space from BattleOrigin.
            point.position = BattleOrigin + offset;
            return point;
        }

        /// <summary>A world popup prefab (Damage Numbers Pro).</summary>
        static DamageNumber Number(string name) => EngineLoop.BuildPrefab(() => new GameObject(name).AddComponent<DamageNumber>());

        /// <summary>A particle effect prefab that plays once.</summary>
        static GameObject Vfx(string name) => EngineLoop.BuildPrefab(() =>
        {
            var go = new GameObject(name);
            go.AddComponent<ParticleSystem>();
            return go;
        });

        /// <summary>A button over one battle pile that opens it in the deck view and shows its count.</summary>
        static void PileButton(string name, Transform parent, string label, InventoryButton.InventoryType type, DeckViewUI deckView)
        {
            var button = UI.Button(name, parent, Loc("Battle", label).GetLocalizedString());
            // The button is deactivated so that InventoryButton wakes only after its type, player,
            // deck view and count text are set.
            button.gameObject.SetActive(false);
            var pile = button.gameObject.AddComponent<InventoryButton>();
            pile.inputManager = s_Input;
            pile.Set("inventoryType", type).Set("player", s_Player).Set("deckViewUI", deckView)
                .Set("countText", UI.Text("Count", button.transform, "0"));
            button.gameObject.SetActive(true);
        }

        /// <summary>
        /// A hero or enemy battle view: figure, health, and a row of status icons with one icon and
        /// tooltip entry per status type, as the inspector list holds them, on a world-space canvas.
        /// </summary>
        static T Combatant<T>(string name, StatusEffectUI statusEffectUIPrefab) where T : CombatantView
        {
            var go = new GameObject(name);
            var view = go.AddComponent<T>();
            var sprite = Child("Sprite", go.transform).AddComponent<SpriteRenderer>();
            var statuses = Child("Statuses", go.transform);
            statuses.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            // The status row sits at y -2.8 and the health text at -2.4, both below the figure.
            statuses.transform.localPosition = new Vector3(0f, -2.8f, 0f);
            var health = UI.Text("Health", go.transform);
            health.transform.localPosition = new Vector3(0f, -2.4f, 0f);
            view.Set("spriteRenderer", sprite).Set("healthText", health)
                .Set("statusEffectUIPrefab", statusEffectUIPrefab).Set("statusEffectsParent", statuses.transform);

            // statusEffectIcons is reached by reflection, and its element type is taken from its
            // generic field type. The list is then built without naming that element type.
            FieldInfo iconsField = Inspector.Field(typeof(CombatantView), "statusEffectIcons");
            Type iconType = iconsField.FieldType.GetGenericArguments()[0];
            var icons = (IList)Activator.CreateInstance(iconsField.FieldType);
            // Five status types each get one entry, with a fresh blank 1x1 sprite and the
            // localized text from the Battle table.
            foreach (var (type, entry) in new[]
            {
                (StatusEffectType.ARMOR, "status_armor"), (StatusEffectType.PROTECTARMOR, "status_protect_armor"),
                (StatusEffectType.BURN, "status_burn"), (StatusEffectType.POISON, "status_poison"),
                (StatusEffectType.SICKNESS, "status_sickness"),
            })
            {
                // Passing true lets Activator use a non-public parameterless constructor.
                object icon = Activator.CreateInstance(iconType, true);
                icon.Set("type", type).Set("sprite", Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f)))
                    .Set("description", Loc("Battle", entry));
                icons.Add(icon);
            }
            // The filled list replaces whatever the view held, through the same FieldInfo.
            iconsField.SetValue(view, icons);
            return view;
        }

        /// <summary>A status icon: image, stack count and tooltip.</summary>
        static StatusEffectUI StatusEffectUIPrefab() => EngineLoop.BuildPrefab(() =>
        {
            // The RectTransform makes the icon a UI element that can sit under the world-space
            // Statuses canvas.
            var go = new GameObject("StatusEffect", typeof(RectTransform));
            var status = go.AddComponent<StatusEffectUI>();
            status.Set("image", go.AddComponent<Image>())
                  .Set("stackCountText", UI.Text("Stacks", go.transform))
                  .Set("tooltipTarget", go.AddComponent<TooltipTargetUI>());
            return status;
        });

        /// <summary>
        /// A battle card: a collider to press and drag it, and the body (wrapper) with title,
        /// description, cost, art and the particles it burns with.
        /// </summary>
        static CardView CardViewObject(string name, bool withCollider)
        {
            var go = new GameObject(name);
            // The collider is 1.1 by 1.6 units and 0.02 thick.
            if (withCollider) go.AddComponent<BoxCollider>().size = new Vector3(1.1f, 1.6f, 0.02f);
            var card = go.AddComponent<CardView>();
            var wrapper = Child("Wrapper", go.transform);
            card.wrapper = wrapper;
            card.Set("title", UI.Text("Title", wrapper.transform))
                .Set("description", UI.Text("Description", wrapper.transform))
                .Set("mana", UI.Text("Mana", wrapper.transform))
                .Set("imageSR", Child("Art", wrapper.transform).AddComponent<SpriteRenderer>())
                .Set("dropAreaLayer", (LayerMask)(1 << DropAreaLayer));
            // The burn particles hang on the card's root, not on the wrapper, so they stay outside
            // the body.
            Child("ExhaustParticles", go.transform).AddComponent<ParticleSystem>();
            return card;
        }

        /// <summary>The small card that flies from the discard pile back to the draw pile.</summary>
        static FlyingCard FlyingCardPrefab() => EngineLoop.BuildPrefab(() =>
        {
            var go = new GameObject("FlyingCard");
            var flying = go.AddComponent<FlyingCard>();
            flying.Set("cardSpriteRenderer", go.AddComponent<SpriteRenderer>())
                  .Set("iconSpriteRenderer", Child("Icon", go.transform).AddComponent<SpriteRenderer>())
                  .Set("backgroundSpriteRenderer", Child("Background", go.transform).AddComponent<SpriteRenderer>());
            return flying;
        });

        static PerkUI PerkUIPrefab() => EngineLoop.BuildPrefab(() =>
        {
            // PerkSystem places these under the Perks node of the battle canvas, which is why the
            // perk is built with a RectTransform.
            var go = new GameObject("Perk", typeof(RectTransform));
            var perk = go.AddComponent<PerkUI>();
            perk.Set("image", go.AddComponent<Image>());
            return perk;
        });
    }
}
