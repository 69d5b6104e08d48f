using System;
using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

/// <summary>
/// Battle jobs (JOBS.md 30-37) played from the start: the run is begun or continued from the menu,
/// a board enemy stands in the corridor, the hero walks into it, and cards are dragged and turns
/// ended with the host's commands.
/// </summary>
public class BattleJobTests : HostSession
{
    const string Thug = "EnemyBoard/Slot0/EnemyView(Clone)";
    const string Hunter = "EnemyBoard/Slot1/EnemyView(Clone)";
    const string Card = "CardView(Clone)";

    /// <summary>Continues a saved run of the hero (the Detective unless named) with this health and deck, and reads the opening cards.</summary>
    static void Continue(int health, params string[] deck) => Continue("Detective", health, deck);

    static void Continue(string hero, int health, params string[] deck)
    {
        var save = new SaveData
        {
            heroId = hero, health = health, maxHealth = Assets.Get<HeroData>(hero).Health, strength = 3, agility = 2, intelligence = 4, willpower = 3, eloquence = 2,
            saveDateTime = "2026-01-02 03:04:05", campaignName = "Test", cardDeck = deck.ToList(),
        };
        PlayerPrefs.SetString("SaveSlot_0", JsonUtility.ToJson(save));
        PlayerPrefs.Save();
        Host.Start();
        Play("click ContinueButton", "click Slot01", "click LoadButton",
             "click IntrigueCard(Clone)/Canvas/ContinueButton", "click StoryCard(Clone)/Canvas/ContinueButton");
    }

    /// <summary>Puts board enemies in the corridor, as an event's spawn action does, and walks the hero through it: the walk stops there and the fight starts.</summary>
    static string MeetInCorridor(params string[] enemies) => Meet("Board/Corridor", "Board/Storeroom", enemies);

    /// <summary>Puts board enemies on a cell and walks the hero toward a cell beyond it.</summary>
    static string Meet(string cell, string walkTo, params string[] enemies)
    {
        var target = GameObject.Find(cell).GetComponent<graphtest.Cell>();
        foreach (var enemy in enemies) graphtest.EnemyManager.Instance.SpawnEnemyAtCell(Assets.Get<EnemyData>(enemy), target);
        return Play("click " + walkTo, "show");
    }

    /// <summary>The hand card with that title, as "CardView(Clone)#N" in the order show lists the cards.</summary>
    static string CardTitled(string title)
    {
        int n = 0;
        foreach (var line in Host.Execute("show").Split('\n'))
        {
            if (line.Trim() == "object " + Card) n++;
            if (line.Contains(Card + "/Wrapper/Title: " + title)) return Card + "#" + n;
        }
        throw new InvalidOperationException("no card " + title + " in the hand");
    }

    static string DragCard(string title, string target) => Play("drag " + CardTitled(title) + " " + target);

    static int Stacks(string combatant, StatusEffectType type) => GameObject.Find(combatant).GetComponent<CombatantView>().GetStatusEffectStacks(type);

    [Fact]
    public void Setup_OpensTheBattleWithTheBoardHealth_TheEnemiesAndIntents_Perks_Mana_AndTheFirstHand()
    {
        Continue(20, Assets.Get<HeroData>("Detective").Deck.Select(c => c.name).ToArray());
        string battle = MeetInCorridor("Enemy_Thug", "Enemy_Hunter");

        Assert.Contains("Hero/Health: 20/30", battle);
        Assert.Contains(Thug + "/Name: Thug", battle);
        Assert.Contains(Thug + "/Intent: Buff: Armor 4", battle);
        Assert.Contains(Hunter + "/Name: Hunter", battle);
        Assert.Contains(Hunter + "/Intent: ", battle);
        Assert.Contains("BattleUI/Mana/Value: 3", battle);
        Assert.Equal(5, battle.Split('\n').Count(l => l.Contains(Card + "/Wrapper/Title: ")));
        Assert.Contains("DrawPileButton Draw pile | Count: 5", battle);
        Assert.DoesNotContain("HUD/Stats/Points", battle);
        Assert.Single(GameObject.Find("BattleUI/Perks").GetComponentsInChildren<PerkUI>());
        Assert.Equal("CombatJingle", ((AudioSource)Inspector.Get(MusicManager.Instance, "jingleSource")).lastPlayedClip.name);
        Assert.Equal(GameObject.Find("BattleCamera").transform.position, Camera.main.transform.position);
        Assert.NotNull(GameObject.Find("BattleEnvironment/Environment_Newsroom"));
    }

    [Fact]
    public void FullRoom_TakesNoFifthEnemy_SoItsBattleOpensWithFour()
    {
        Continue(30, Enumerable.Repeat("Card_Strike", 5).ToArray());
        string battle = MeetInCorridor(Enumerable.Repeat("Enemy_Thug", 5).ToArray());

        Assert.Equal(4, graphtest.EnemyManager.Instance.AllEnemies.Count);
        Assert.Contains("EnemyBoard/Slot3/EnemyView(Clone)/Name: Thug", battle);
        Assert.Contains("BattleUI/Mana/Value: 3", battle);
    }

    [Fact]
    public void DrawTheHand_RefillsTheDrawPileFromTheDiscardPileFirst()
    {
        Continue(30, Enumerable.Repeat("Card_Strike", 7).ToArray());
        Assert.Contains("DrawPileButton Draw pile | Count: 2", MeetInCorridor("Enemy_Thug"));

        // The next hand takes the 2 left, then the 5 discarded come back and 3 more are drawn.
        string next = Play("click BattleUI/EndTurnButton", "show");
        Assert.Equal(5, next.Split('\n').Count(l => l.Contains(Card + "/Wrapper/Title: Strike")));
        Assert.Contains("DrawPileButton Draw pile | Count: 2", next);
        Assert.Contains("DiscardPileButton Discard pile | Count: 0", next);

        // The draw pile button opens the pile in the deck view.
        string pile = Play("click BattleUI/DrawPileButton", "show");
        Assert.Equal(2, pile.Split('\n').Count(l => l.Contains("HUD/DeckView/Panel/Scroll/Cards/CardUI(Clone)") && l.Contains("Name: Strike")));
    }

    [Fact]
    public void PlayACard_AimedCardsHitTheirTarget_CostMana_AndGoToTheDiscardPile_UnpaidOrUnaimedOnesStay()
    {
        Continue(30, Enumerable.Repeat("Card_Strike", 4).ToArray());
        MeetInCorridor("Enemy_Thug", "Enemy_Hunter");

        Assert.Contains("CardPreview/Wrapper/Title: Strike", Play("hover " + Card, "show"));

        // Dropped on the play area with no enemy under it, an aimed card stays in the hand.
        string unaimed = Play("drag " + Card + " PlayArea", "show");
        Assert.Contains("BattleUI/Mana/Value: 3", unaimed);
        Assert.Contains("DiscardPileButton Discard pile | Count: 0", unaimed);

        string hit = Play("drag " + Card + " " + Hunter, "show");
        var arrow = (ArrowView)Inspector.Get(UnityEngine.Object.FindObjectOfType<ManualTargetSystem>(), "arrowView");
        Assert.True(Vector3.Distance(GameObject.Find(Hunter).transform.position, ((GameObject)Inspector.Get(arrow, "arrowHead")).transform.position) < 0.01f);
        Assert.Contains(Hunter + "/Health: 9/15", hit);
        Assert.Contains("BattleUI/Mana/Value: 2", hit);
        Assert.Contains("DiscardPileButton Discard pile | Count: 1", hit);
        Assert.Equal(6f, DamageNumbersPro.DamageNumber.Spawned.Last().number);
        Assert.Equal("enemy_hurt", SoundSystem.Instance.ui_audioAS.lastPlayedClip.name);

        string spent = Play("drag " + Card + " " + Hunter, "drag " + Card + " " + Thug, "drag " + Card + " " + Thug, "show");
        Assert.Contains(Hunter + "/Health: 3/15", spent);
        Assert.Contains(Thug + "/Health: 6/12", spent);
        Assert.Contains("BattleUI/Mana/Value: 0", spent);
        Assert.Single(spent.Split('\n'), l => l.Contains(Card + "/Wrapper/Title: Strike"));
    }

    [Fact]
    public void Effects_DamageHealArmorManaAndDraws_ReachTheirTargets_WithTheirNumbers_AndExhaustedCardsBurn()
    {
        // The Journalist holds 6 cards, so the whole deck is in the first hand.
        Continue("Journalist", 20, "Card_Jab", "Card_Bandage", "Card_Defend", "Card_Brace", "Card_SecondWind", "Card_Deduction");
        MeetInCorridor("Enemy_Thug");

        DragCard("Jab", Thug);
        DragCard("Second wind", "PlayArea");
        DragCard("Bandage", "PlayArea");
        DragCard("Defend", "PlayArea");
        DragCard("Brace", "PlayArea");
        string played = Play("show");
        Assert.Contains(Thug + "/Health: 8/12", played);
        Assert.Contains("Hero/Health: 24/24", played);
        Assert.Contains("Hero/Statuses/StatusEffect(Clone)/Stacks: 5", played);
        Assert.Contains("Hero/Statuses/StatusEffect(Clone)/Stacks: 3", played);
        string hovered = Play("hover Hero/Statuses/StatusEffect(Clone)", "show");
        Assert.Contains("TooltipCanvas/Tooltip/Text: ", hovered);
        Assert.DoesNotContain("[Error]", hovered);
        Assert.Contains("BattleUI/Mana/Value: 0", played);
        Assert.Contains("DiscardPileButton Discard pile | Count: 4", played);
        Assert.Equal(1, CardSystem.Instance.GetBurnedPileCount());
        var numbers = DamageNumbersPro.DamageNumber.Spawned.Select(n => n.name + " " + n.number).ToList();
        Assert.Contains("HitNumber(Clone) 4", numbers);
        Assert.Contains("HealNumber(Clone) 4", numbers);
        Assert.Contains("ArmorNumber(Clone) 5", numbers);
        Assert.Contains("ProtectArmorNumber(Clone) 3", numbers);

        // The draw pile is empty: the discard pile (the played Deduction too) is shuffled back, then 2 are drawn.
        DragCard("Deduction", "PlayArea");
        string drawn = Play("show");
        Assert.Equal(2, drawn.Split('\n').Count(l => l.Trim() == "object " + Card));
        Assert.Contains("DrawPileButton Draw pile | Count: 3", drawn);
        Assert.Contains("DiscardPileButton Discard pile | Count: 0", drawn);

        // Armor takes the thug's blow; protect-armor keeps what is left at the turn start and loses a stack.
        Assert.Contains("Hero/Health: 24/24", Play("click BattleUI/EndTurnButton", "show"));
        Assert.Equal(1, Stacks("Hero", StatusEffectType.ARMOR));
        Assert.Equal(2, Stacks("Hero", StatusEffectType.PROTECTARMOR));
    }

    [Fact]
    public void StatusEffects_BurnPoisonAndSicknessTickAtTurnStart_EnemyArmorFalls_AndTheyCanKill()
    {
        Continue(30, "Card_Molotov", "Card_PoisonDart", "Card_Curse", "Card_SecondWind", "Card_Defend");
        MeetInCorridor("Enemy_Thug");
        DragCard("Second wind", "PlayArea");
        DragCard("Molotov", "PlayArea");
        DragCard("Poison dart", Thug);
        DragCard("Curse", Thug);

        // Burn deals its stacks and stays; poison and sickness deal theirs and lose one.
        string first = Play("click BattleUI/EndTurnButton", "show");
        Assert.Contains(Thug + "/Health: 4/12", first);
        Assert.Equal(3, Stacks(Thug, StatusEffectType.BURN));
        Assert.Equal(2, Stacks(Thug, StatusEffectType.POISON));
        Assert.Equal(1, Stacks(Thug, StatusEffectType.SICKNESS));
        Assert.Equal(4, Stacks(Thug, StatusEffectType.ARMOR));

        // Its armor falls at the next turn start, so the ticks kill it and the battle is won.
        string second = Play("key SkipTurn", "show");
        Assert.DoesNotContain(Thug + "/Health", second);
        Assert.False(MatchSetupSystem.Instance.isBattle);
        Assert.Contains("Hero/Health: 26/30", second);
    }

    [Fact]
    public void EndTurn_DiscardsTheHand_EnemiesCarryOutTheirIntents_ThenANewHandAndNewIntents()
    {
        Continue(30, Enumerable.Repeat("Card_Curse", 10).ToArray());
        MeetInCorridor("Enemy_Thug");
        Play("drag " + Card + " " + Thug, "drag " + Card + " " + Thug, "drag " + Card + " " + Thug);
        Assert.Equal(6, Stacks(Thug, StatusEffectType.SICKNESS));

        // Sickness deals its stacks and loses one; the thug then armors itself and hits for 4.
        string first = Play("click BattleUI/EndTurnButton", "show");
        Assert.Contains(Thug + "/Health: 6/12", first);
        Assert.Equal(5, Stacks(Thug, StatusEffectType.SICKNESS));
        Assert.Equal(4, Stacks(Thug, StatusEffectType.ARMOR));
        Assert.Contains("Hero/Health: 26/30", first);
        Assert.Contains("DiscardPileButton Discard pile | Count: 5", first);
        Assert.Equal(5, first.Split('\n').Count(l => l.Contains(Card + "/Wrapper/Title: Curse")));
        Assert.Contains(Thug + "/Intent: Heal 3", first);
        Assert.Contains("BattleUI/Mana/Value: 3", first);

        // The SkipTurn key ends the turn too: the armor falls off, sickness ticks, the thug heals itself.
        string second = Play("key SkipTurn", "show");
        Assert.Equal(0, Stacks(Thug, StatusEffectType.ARMOR));
        Assert.Equal(4, Stacks(Thug, StatusEffectType.SICKNESS));
        Assert.Contains(Thug + "/Health: 4/12", second);
        Assert.Contains("Hero/Health: 22/30", second);
        Assert.Contains(Thug + "/Intent: Buff: Armor 4", second);
    }

    [Fact]
    public void Victory_TheLastEnemyLeaves_VictoryMusic_HealthBackOnTheBoard_BoardEnemyGone_ParkedEventRuns()
    {
        Continue(25, Enumerable.Repeat("Card_Strike", 4).ToArray());
        Meet("Board/Storeroom", "Board/PressRoom", "Enemy_Thug");
        // The thug hits the hero for 4 and armors itself for 4, so three strikes take it down.
        Play("click BattleUI/EndTurnButton");

        string won = Play("drag " + Card + " " + Thug, "drag " + Card + " " + Thug, "drag " + Card + " " + Thug, "show");

        Assert.DoesNotContain(Thug + "/Health", won);
        Assert.Equal("VictoryJingle", ((AudioSource)Inspector.Get(MusicManager.Instance, "jingleSource")).lastPlayedClip.name);
        Assert.Contains("HUD/Stats/Health: 21", won);
        Assert.Equal(21, UnityEngine.Object.FindObjectOfType<graphtest.Player>().Health);
        Assert.Empty(graphtest.EnemyManager.Instance.AllEnemies);
        Assert.Null(GameObject.Find("Enemy(Clone)"));
        Assert.Contains("HUD/Stats/Keys: 1", won);
        Assert.Equal(GameObject.Find("ExplorationCamera").transform.position, Camera.main.transform.position);
        Assert.False(MatchSetupSystem.Instance.isBattle);
    }

    [Fact]
    public void Defeat_TheHeroAtZeroLoses_TheDefeatScreenStaysUntilThePauseMenuLoadsTheLastSave()
    {
        Continue(3, Enumerable.Repeat("Card_Strike", 5).ToArray());
        MeetInCorridor("Enemy_Thug");

        string lost = Play("click BattleUI/EndTurnButton", "wait 5", "show");
        Assert.Contains("HUD/DefeatScreen/Text: ", lost);
        Assert.Contains("Hero/Health: 0/30", lost);
        Assert.DoesNotContain(Card, lost);
        Assert.Equal(5, CardSystem.Instance.GetDiscardPileCount());      // the discarded hand is kept
        Assert.Equal("DefeatJingle", ((AudioSource)Inspector.Get(MusicManager.Instance, "jingleSource")).lastPlayedClip.name);

        // The level opens again from the saved run, with the saved health.
        string reloaded = Play("key Menu", "click HUD/GameMenu/LoadLastSaveButton", "show");
        Assert.DoesNotContain("HUD/DefeatScreen", reloaded);
        Assert.DoesNotContain("Hero/Health", reloaded);
        Assert.Contains("HUD/Stats/Health: 3\n", reloaded);
    }
}
