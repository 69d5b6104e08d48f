/*
 * Runs the battle systems without a loaded scene, building each system on its own GameObject and
 * moving time forward with EngineLoop so coroutines and waits play out. The constructor and
 * Dispose both reset EngineLoop and clear ActionSystem's subscriptions, so performers and
 * reactions attached by one test never reach the next. The ActionSystem tests attach a StepGA
 * performer that writes names into a list through Logged, then compare that list with the expected
 * order. The battle tests build a Battle, which creates and wires the systems in order and spawns
 * enemies, then perform game actions with PerformAndWait and check health, status stacks, mana and
 * card piles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DamageNumbersPro;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules the battle rests on: the order of ActionSystem's steps and reactions, a card paid for
/// and its effects reaching their targets, an enemy killed, status effects ticking at turn start.
/// </summary>
public class BattleTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance of the test class for each test, so this reset runs before
    /// every test and Dispose runs after it, even when the test fails.
    /// </summary>
    public BattleTests()
    {
        EngineLoop.Reset();
        ActionSystem.ClearAllSubscriptions();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        ActionSystem.ClearAllSubscriptions();
    }

    // ---------- ActionSystem ----------

    private class StepGA : GameAction
    {
        /// <summary>
        /// Logged writes this name, so the tests compare actions by name rather than by reference.
        /// </summary>
        public readonly string Name;
        public StepGA(string name) { Name = name; }
    }

    /// <summary>
    /// Writes the name before the first yield, so the log order is the order in which performers
    /// start; a positive wait keeps the action busy that long, otherwise the performer lasts one
    /// frame.
    /// </summary>
    private static IEnumerator Logged(List<string> log, StepGA ga, float seconds = 0f)
    {
        log.Add(ga.Name);
        if (seconds > 0f) yield return new WaitForSeconds(seconds);
        else yield return null;
    }

    [Fact]
    public void Perform_runs_subscribers_reactions_and_performer_in_order()
    {
        // Each test builds its own ActionSystem on a fresh GameObject after the constructor's
        // reset.
        new GameObject("ActionSystem").AddComponent<ActionSystem>();
        var log = new List<string>();
        var main = new StepGA("main");
        // The pre, perform and post reactions go on the action's own lists, while the subscribers
        // below are global and keyed by type.
        main.PreReactions.Add(new StepGA("pre"));
        main.PerformReactions.Add(new StepGA("perform"));
        main.PostReactions.Add(new StepGA("post"));

        // One performer handles main and every reaction because they are all StepGA; only main
        // adds the extra reaction, so "added" appears once.
        ActionSystem.AttachPerformer<StepGA>(ga =>
        {
            // A reaction added by the performer joins the reactions performed right after it.
            if (ga == main) ActionSystem.Instance.AddReaction(new StepGA("added"));
            return Logged(log, ga);
        });
        // The subscribers check for main because the reactions are StepGA too and would otherwise
        // log the subscriber entries again.
        ActionSystem.SubscribeReaction<StepGA>(ga => { if (ga == main) log.Add("PRE subscriber"); }, ReactionTiming.PRE);
        ActionSystem.SubscribeReaction<StepGA>(ga => { if (ga == main) log.Add("POST subscriber"); }, ReactionTiming.POST);

        bool finished = false;
        // Perform starts at once: IsPerforming is already true before any time passes.
        ActionSystem.Instance.Perform(main, () => finished = true);
        Assert.True(ActionSystem.Instance.IsPerforming);
        // One second is more than enough here because each step waits a single frame.
        EngineLoop.Run(1f);

        Assert.True(finished);
        Assert.False(ActionSystem.Instance.IsPerforming);
        // Trace: PRE subscribers run before the pre reactions, then the performer, then the
        // perform reactions with "added" after "perform" because it was appended during the
        // performer, and then POST subscribers before post reactions.
        Assert.Equal(new[] { "PRE subscriber", "pre", "main", "perform", "added", "POST subscriber", "post" }, log);
    }

    [Fact]
    public void One_action_at_a_time_and_a_reaction_outside_an_action_is_performed()
    {
        new GameObject("ActionSystem").AddComponent<ActionSystem>();
        var log = new List<string>();
        // The half-second wait keeps "first" in progress while the second Perform arrives.
        ActionSystem.AttachPerformer<StepGA>(ga => Logged(log, ga, 0.5f));

        ActionSystem.Instance.Perform(new StepGA("first"));
        // A Perform issued while an action is running is dropped, not queued; after a full second
        // the log still holds only "first".
        ActionSystem.Instance.Perform(new StepGA("ignored while busy"));
        EngineLoop.Run(1f);
        Assert.Equal(new[] { "first" }, log);

        // With nothing running, AddReaction starts the reaction itself, which is why IsPerforming
        // turns true at once.
        ActionSystem.Instance.AddReaction(new StepGA("reaction outside"));
        Assert.True(ActionSystem.Instance.IsPerforming);
        EngineLoop.Run(1f);
        Assert.Equal(new[] { "first", "reaction outside" }, log);
        Assert.False(ActionSystem.Instance.IsPerforming);
    }

    [Fact]
    public void A_second_performer_replaces_the_first_and_detach_leaves_none()
    {
        new GameObject("ActionSystem").AddComponent<ActionSystem>();
        var log = new List<string>();
        // Both lambdas ignore the action they get and log a fixed name, so the log shows which
        // performer ran.
        ActionSystem.AttachPerformer<StepGA>(ga => Logged(log, new StepGA("first performer")));
        ActionSystem.AttachPerformer<StepGA>(ga => Logged(log, new StepGA("second performer")));

        ActionSystem.Instance.Perform(new StepGA("a"));
        EngineLoop.Run(0.5f);
        Assert.Equal(new[] { "second performer" }, log);

        // Once detached, a StepGA has no performer, yet Perform still completes and calls its
        // callback, and the log stays unchanged.
        ActionSystem.DetachPerformer<StepGA>();
        bool finished = false;
        ActionSystem.Instance.Perform(new StepGA("b"), () => finished = true);
        EngineLoop.Run(0.5f);
        Assert.True(finished);
        Assert.Equal(new[] { "second performer" }, log);
    }

    // ---------- Battle scene ----------

    /// <summary>
    /// The battle systems and views as the scene holds them, wired as the inspector would.
    /// </summary>
    private class Battle
    {
        /// <summary>
        /// Points at the HeroView built below; Enemies reads EnemySystem's live list, so a killed
        /// enemy drops out of it.
        /// </summary>
        public HeroView Hero;
        public List<EnemyView> Enemies => EnemySystem.Instance.Enemies;
        public TMP_Text ManaText;

        /// <summary>
        /// Systems are built in order, each with its fields set before it is activated;
        /// withMatchSetup adds MatchSetupSystem and marks it as a battle, which only some tests
        /// need.
        /// </summary>
        public Battle(bool withMatchSetup, params EnemyData[] enemies)
        {
            // One clip of a single sample at 44100 Hz fills both card sound lists, so draw and
            // discard sounds always have a clip to pick.
            AudioClip clip = AudioClip.Create("clip", 1, 1, 44100, false);
            var clips = new List<AudioClip> { clip };

            new GameObject("ActionSystem").AddComponent<ActionSystem>();
            var sound = new GameObject("SoundSystem").AddComponent<SoundSystem>();
            sound.ui_audioAS = sound.gameObject.AddComponent<AudioSource>();
            new GameObject("Interactions").AddComponent<Interactions>();
            if (withMatchSetup)
            {
                new GameObject("MatchSetupSystem").AddComponent<MatchSetupSystem>();
            }

            var handView = new GameObject("HandView").AddComponent<HandView>();
            var cardSystem = Component<CardSystem>("CardSystem");
            Set(cardSystem, "handView", handView);
            Set(cardSystem, "drawPilePoint", new GameObject("DrawPile").transform);
            Set(cardSystem, "discardPilePoint", new GameObject("DiscardPile").transform);
            Set(cardSystem, "burnedPilePoint", new GameObject("BurnedPile").transform);
            Set(cardSystem, "drawCardClips", clips);
            Set(cardSystem, "discardCardClips", clips);
            // Activated only after all its references are set, since the object was created
            // inactive.
            cardSystem.gameObject.SetActive(true);

            var cardViewPrefab = CardViewPrefab();
            var cardViewCreator = Component<CardViewCreator>("CardViewCreator");
            Set(cardViewCreator, "cardViewPrefab", cardViewPrefab);
            cardViewCreator.gameObject.SetActive(true);

            var manaUI = new GameObject("ManaUI").AddComponent<ManaUI>();
            // Kept on Battle so a test can read the mana text that ManaUI writes.
            ManaText = manaUI.gameObject.AddComponent<TextMeshProUGUI>();
            manaUI.mana = ManaText;
            var turnManager = Component<BattleTurnManager>("BattleTurnManager");
            Set(turnManager, "manaUI", manaUI);
            turnManager.gameObject.SetActive(true);

            new GameObject("EffectSystem").AddComponent<EffectSystem>();

            var damageSystem = Component<DamageSystem>("DamageSystem");
            Set(damageSystem, "damageVFX", new GameObject("DamageVFX"));
            Set(damageSystem, "healVFX", new GameObject("HealVFX"));
            damageSystem.HitPrefab = NumberPrefab("Hit");
            damageSystem.HealPrefab = NumberPrefab("Heal");
            damageSystem.PoisonPrefab = NumberPrefab("Poison");
            damageSystem.gameObject.SetActive(true);

            var statusEffectSystem = Component<StatusEffectSystem>("StatusEffectSystem");
            // Each of the five status prefab fields gets a DamageNumber object; Set throws if any
            // of these names is missing.
            foreach (string field in new[] { "armorStatusPrefab", "armorProtectStatusPrefab", "burnStatusPrefab", "poisonStatusPrefab", "sicknessStatusPrefab" })
            {
                Set(statusEffectSystem, field, NumberPrefab(field));
            }
            statusEffectSystem.gameObject.SetActive(true);

            new GameObject("TurnStartEffectsPerformerSystem").AddComponent<TurnStartEffectsPerformerSystem>();

            Hero = Combatant<HeroView>("Hero");
            Hero.transform.position = new Vector3(-5f, 0f, 0f);
            var heroSystem = Component<HeroSystem>("HeroSystem");
            Set(heroSystem, "HeroView", Hero);
            heroSystem.gameObject.SetActive(true);
            var heroData = ScriptableObject.CreateInstance<HeroData>();
            // The hero's data health and the value passed to Setup are both 30, which the
            // enemy-turn test subtracts from.
            Set(heroData, "Health", 30);
            Set(heroData, "Hurt", new List<AudioClip>());
            HeroSystem.Instance.Setup(heroData, 30, false);

            var enemyViewPrefab = Combatant<EnemyView>("EnemyViewPrefab");
            Set(enemyViewPrefab, "intentText", new GameObject("Intent").AddComponent<TextMeshProUGUI>());
            Set(enemyViewPrefab, "nameText", new GameObject("Name").AddComponent<TextMeshProUGUI>());
            Set(enemyViewPrefab, "boxCollider", enemyViewPrefab.gameObject.AddComponent<BoxCollider>());
            enemyViewPrefab.transform.position = new Vector3(0f, 100f, 0f);
            var enemyViewCreator = Component<EnemyViewCreator>("EnemyViewCreator");
            Set(enemyViewCreator, "enemyViewPrefab", enemyViewPrefab);
            enemyViewCreator.gameObject.SetActive(true);

            var board = Component<EnemyBoardView>("EnemyBoardView");
            // Two slots, the most enemies any test here passes.
            Set(board, "slots", new List<Transform> { new GameObject("Slot0").transform, new GameObject("Slot1").transform });
            board.gameObject.SetActive(true);
            var enemySystem = Component<EnemySystem>("EnemySystem");
            Set(enemySystem, "enemyBoardView", board);
            enemySystem.gameObject.SetActive(true);

            // One engine step lets the newly enabled components run their first frame before
            // MatchSetupSystem and EnemySystem are used.
            EngineLoop.Step();
            if (withMatchSetup)
            {
                MatchSetupSystem.Instance.isBattle = true;
            }
            // Copies the params array into a new list; the test enemies are spawned from it.
            EnemySystem.Instance.Setup(new List<EnemyData>(enemies), null);
            // Half a second lets the enemy views spawn, so Enemies is filled when the constructor
            // returns.
            EngineLoop.Run(0.5f);
        }

        /// <summary>
        /// Builds enemy data with the given health and attack, an empty localized name and no hurt
        /// sounds.
        /// </summary>
        public static EnemyData Enemy(int health, int attackPower)
        {
            var data = ScriptableObject.CreateInstance<EnemyData>();
            Set(data, "Health", health);
            Set(data, "AttackPower", attackPower);
            Set(data, "localizedEnemyName", new LocalizedString());
            Set(data, "Hurt", new List<AudioClip>());
            return data;
        }

        /// <summary>
        /// The default three seconds covers most action chains; the assertion fails the test if the
        /// chain is still running when the time is up.
        /// </summary>
        public void PerformAndWait(GameAction action, float seconds = 3f)
        {
            ActionSystem.Instance.Perform(action);
            EngineLoop.Run(seconds);
            Assert.False(ActionSystem.Instance.IsPerforming);
        }

        /// <summary>
        /// Wrapper is a public field and is assigned directly; the serialized text and sprite
        /// fields go through Set.
        /// </summary>
        private static CardView CardViewPrefab()
        {
            var cardView = Component<CardView>("CardViewPrefab");
            Set(cardView, "title", new GameObject("Title").AddComponent<TextMeshProUGUI>());
            Set(cardView, "description", new GameObject("Description").AddComponent<TextMeshProUGUI>());
            Set(cardView, "mana", new GameObject("Mana").AddComponent<TextMeshProUGUI>());
            Set(cardView, "imageSR", cardView.gameObject.AddComponent<SpriteRenderer>());
            var wrapper = new GameObject("Wrapper");
            wrapper.transform.SetParent(cardView.transform);
            cardView.wrapper = wrapper;
            cardView.transform.position = new Vector3(0f, -100f, 0f);
            cardView.gameObject.SetActive(true);
            return cardView;
        }

        /// <summary>
        /// Shared by HeroView and EnemyView: both get the sprite, health text and status effect
        /// fields that CombatantView declares.
        /// </summary>
        private static T Combatant<T>(string name) where T : CombatantView
        {
            T view = Component<T>(name);
            var sprite = new GameObject(name + "Sprite").AddComponent<SpriteRenderer>();
            sprite.transform.SetParent(view.transform);
            Set(view, "spriteRenderer", sprite);
            Set(view, "healthText", new GameObject(name + "Health").AddComponent<TextMeshProUGUI>());
            Set(view, "statusEffectsParent", view.transform);

            var statusEffectUI = Component<StatusEffectUI>(name + "StatusEffectUIPrefab");
            Set(statusEffectUI, "image", statusEffectUI.gameObject.AddComponent<Image>());
            Set(statusEffectUI, "stackCountText", statusEffectUI.gameObject.AddComponent<TextMeshProUGUI>());
            Set(statusEffectUI, "tooltipTarget", statusEffectUI.gameObject.AddComponent<TooltipTargetUI>());
            statusEffectUI.gameObject.SetActive(true);
            Set(view, "statusEffectUIPrefab", statusEffectUI);

            // One icon entry per status effect type, as the inspector list holds them.
            FieldInfo iconsField = typeof(CombatantView).GetField("statusEffectIcons", BindingFlags.Instance | BindingFlags.NonPublic);
            // The element type of the icon list is taken from the field itself, and Activator is
            // called with nonPublic true, so the entry type needs no public constructor.
            Type iconType = iconsField.FieldType.GetGenericArguments()[0];
            var icons = (IList)Activator.CreateInstance(iconsField.FieldType);
            // One entry for each enum value, so looking up the icon of any status effect type
            // finds a match.
            foreach (StatusEffectType type in Enum.GetValues(typeof(StatusEffectType)))
            {
                object icon = Activator.CreateInstance(iconType, true);
                Set(icon, "type", type);
                Set(icon, "description", new LocalizedString());
                icons.Add(icon);
            }
            iconsField.SetValue(view, icons);

            view.gameObject.SetActive(true);
            return view;
        }

        private static DamageNumber NumberPrefab(string name)
        {
            return new GameObject(name).AddComponent<DamageNumber>();
        }

        /// <summary>
        /// Adds the component to an inactive object, so its fields are set before OnEnable runs;
        /// the caller activates it.
        /// </summary>
        private static T Component<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go.AddComponent<T>();
        }
    }

    /// <summary>
    /// Sets a serialized field (or the backing field of a serialized property) as the inspector
    /// does.
    /// </summary>
    private static void Set(object target, string name, object value)
    {
        // Walks up the base types because DeclaredOnly finds only the fields each type declares
        // itself, and private fields of a base such as CombatantView are not returned when looking
        // on a derived type.
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            // If no field has the plain name, it looks for the backing field of an auto-property
            // with that name.
            FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                ?? type.GetField($"<{name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (field != null)
            {
                field.SetValue(target, value);
                return;
            }
        }
        // Reached only when no type in the chain has the field, so a misspelled name fails the
        // test instead of being ignored.
        throw new ArgumentException($"{target.GetType().Name} has no field {name}");
    }

    /// <summary>
    /// Creates a plain serializable object through its parameterless constructor and sets each
    /// named field through Set.
    /// </summary>
    private static T Make<T>(params (string field, object value)[] fields) where T : new()
    {
        var obj = new T();
        foreach (var (field, value) in fields) Set(obj, field, value);
        return obj;
    }

    // ---------- Cards ----------

    [Fact]
    public void A_played_card_is_paid_for_and_its_effects_reach_their_targets()
    {
        // Ten health and no attack, so the enemy only takes damage.
        var battle = new Battle(true, Battle.Enemy(health: 10, attackPower: 0));
        EnemyView enemy = battle.Enemies[0];

        var cardData = ScriptableObject.CreateInstance<CardData>();
        Set(cardData, "CardName", "Strike and Guard");
        Set(cardData, "Mana", 2);
        Set(cardData, "CardClips", new List<AudioClip> { AudioClip.Create("play", 1, 1, 44100, false) });
        // The manual target effect deals 3 to whichever target the card is played on.
        Set(cardData, "ManualTargetEffect", Make<DealDamageEffect>(("damageAmount", 3)));
        // The auto-targeted effect gives the hero 2 stacks of armor, whatever target was chosen.
        Set(cardData, "OtherEffects", new List<AutoTargetEffect>
        {
            Make<AutoTargetEffect>(("TargetMode", new HeroTM()),
                ("Effect", Make<AddStatusEffectEffect>(("statusEffectType", StatusEffectType.ARMOR), ("stackCount", 2)))),
        });
        // A one-card deck, so the draw pile holds exactly that card at index 0.
        CardSystem.Instance.Setup(new List<CardData> { cardData });
        Card card = CardSystem.Instance.GetDrawPile()[0];

        battle.PerformAndWait(new PlayerTurnGA());
        Assert.Equal(3, BattleTurnManager.Instance.CurrentMana);
        battle.PerformAndWait(new DrawCardsGA(1));
        Assert.Equal(0, CardSystem.Instance.GetDrawPileCount());

        // Trace: mana 3 minus cost 2 leaves 1, the enemy goes from 10 to 7 health, the hero gains
        // 2 armor, and the card moves to the discard pile with its view gone.
        battle.PerformAndWait(new PlayCardGA(card, enemy));

        Assert.Equal(1, BattleTurnManager.Instance.CurrentMana);
        Assert.Equal("1", battle.ManaText.text);
        Assert.Equal(7, enemy.CurrentHealth);
        Assert.Equal(2, battle.Hero.GetStatusEffectStacks(StatusEffectType.ARMOR));
        Assert.Equal(1, CardSystem.Instance.GetDiscardPileCount());
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<CardView>(), view => view.Card == card);
    }

    // ---------- Enemies ----------

    [Fact]
    public void An_enemy_brought_to_zero_health_is_removed_and_the_last_one_wins_the_battle()
    {
        // Trace: 5 damage against 4 health kills the weak enemy while the strong one remains; then
        // 25 against 20 kills the last one.
        var battle = new Battle(false, Battle.Enemy(health: 4, attackPower: 0), Battle.Enemy(health: 20, attackPower: 0));
        EnemyView weak = battle.Enemies[0];
        EnemyView strong = battle.Enemies[1];
        int victories = 0;
        // Replaces the VictoryGA performer with one that only counts calls and waits one frame.
        ActionSystem.AttachPerformer<VictoryGA>(ga => { victories++; return Logged(new List<string>(), new StepGA("victory")); });

        battle.PerformAndWait(new DealDamageGA(5, new List<CombatantView> { weak }, battle.Hero, DamageType.Bludgeoning));

        // Unity overloads == so a destroyed object compares equal to null, even though the
        // reference still exists.
        Assert.True(weak == null);
        Assert.Equal(new[] { strong }, battle.Enemies);
        Assert.Equal(0, victories);

        battle.PerformAndWait(new DealDamageGA(25, new List<CombatantView> { strong }, battle.Hero, DamageType.Bludgeoning));

        Assert.Empty(battle.Enemies);
        Assert.Equal(1, victories);
    }

    [Fact]
    public void Armor_absorbs_damage_before_health()
    {
        var battle = new Battle(false, Battle.Enemy(health: 10, attackPower: 0));
        EnemyView enemy = battle.Enemies[0];
        // Trace: 3 armor absorbs 3 of the 5 damage, so armor drops to 0 and 2 reaches health, 10
        // to 8.
        enemy.AddStatusEffect(StatusEffectType.ARMOR, 3);

        battle.PerformAndWait(new DealDamageGA(5, new List<CombatantView> { enemy }, battle.Hero, DamageType.Bludgeoning));

        Assert.Equal(0, enemy.GetStatusEffectStacks(StatusEffectType.ARMOR));
        Assert.Equal(8, enemy.CurrentHealth);
    }

    // ---------- Turn start ----------

    [Fact]
    public void At_the_enemy_turn_burn_and_poison_tick_then_enemies_attack()
    {
        // The enemy starts with 20 health and hits for 4; the hero starts with 30.
        var battle = new Battle(true, Battle.Enemy(health: 20, attackPower: 4));
        EnemyView enemy = battle.Enemies[0];
        enemy.AddStatusEffect(StatusEffectType.BURN, 2);
        enemy.AddStatusEffect(StatusEffectType.POISON, 3);

        // Five seconds, because the enemy turn runs the status ticks, the attack and the switch
        // back to the player.
        battle.PerformAndWait(new EnemyTurnGA(), 5f);

        // Burn deals its stacks and stays; poison deals its stacks and loses one.
        Assert.Equal(20 - 2 - 3, enemy.CurrentHealth);
        Assert.Equal(2, enemy.GetStatusEffectStacks(StatusEffectType.BURN));
        Assert.Equal(2, enemy.GetStatusEffectStacks(StatusEffectType.POISON));
        Assert.Equal(30 - 4, battle.Hero.CurrentHealth);
        // After the enemy turn the turn passes back to the player.
        Assert.True(BattleTurnManager.Instance.IsPlayerTurn);
    }

    [Fact]
    public void Armor_falls_off_at_turn_start_unless_protected()
    {
        var battle = new Battle(false, Battle.Enemy(health: 10, attackPower: 0), Battle.Enemy(health: 10, attackPower: 0));
        EnemyView bare = battle.Enemies[0];
        EnemyView guarded = battle.Enemies[1];
        bare.AddStatusEffect(StatusEffectType.ARMOR, 4);
        guarded.AddStatusEffect(StatusEffectType.ARMOR, 4);
        guarded.AddStatusEffect(StatusEffectType.PROTECTARMOR, 2);

        // Called directly, outside any GameAction; running the loop lets the effects it starts
        // play out.
        TurnStartEffectsPerformerSystem.Instance.TurnStartEffects(bare);
        TurnStartEffectsPerformerSystem.Instance.TurnStartEffects(guarded);
        EngineLoop.Run(1f);

        Assert.Equal(0, bare.GetStatusEffectStacks(StatusEffectType.ARMOR));
        Assert.Equal(4, guarded.GetStatusEffectStacks(StatusEffectType.ARMOR));
        // Protection keeps all 4 armor stacks and uses one of its own, 2 to 1.
        Assert.Equal(1, guarded.GetStatusEffectStacks(StatusEffectType.PROTECTARMOR));
    }
}
