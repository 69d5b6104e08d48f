/*
 * Plays the game end to end through HostSession: NewGame picks a hero from the main menu, and Play
 * sends text commands (click, hover, key, show) and returns text that the assertions search, with
 * one line per object path for show. Most tests start with OnTheBoard, which clicks past the two
 * opening cards, then walk cells, pick event choices by index and end turns. Private state is read
 * with Inspector.Get, and floating numbers and banners are found in DamageNumber.Spawned through
 * Popped. Manager singletons such as GameManager, ChaosManager and EnemyManager give the state
 * that the shown text does not carry.
 */
using System;
using System.IO;
using System.Linq;
using DamageNumbersPro;
using GameHost;
using graphtest;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Board jobs (JOBS.md 8-27, 29), played in the level MOTD_NewspaperOffice through the host's scenes
/// and commands: a new game from the main menu, then clicks on the board, the HUD and the cards.
/// </summary>
public class BoardJobTests : HostSession
{
    /// <summary>A new game, past the opening intrigue and story cards.</summary>
    static void OnTheBoard(string heroButton = "Hero1")
    {
        // The two clicks pass the intrigue card and then the story card; the opening-cards test
        // checks that order.
        NewGame(heroButton);
        Play("click ContinueButton", "click ContinueButton");
    }

    /// <summary>
    /// Read again on every use instead of being cached, so it follows the player after the level
    /// reloads.
    /// </summary>
    static graphtest.Player Hero => GameManager.Instance.player;
    /// <summary>
    /// The name of the clip set on SoundSystem's private narrator source, or null when none is set.
    /// </summary>
    static string Narrated => ((AudioSource)Inspector.Get(SoundSystem.Instance, "narratorAS")).clip?.name;
    /// <summary>
    /// True when any spawned DamageNumber's left text contains the text; used for phase banners,
    /// hints and skill-check results.
    /// </summary>
    static bool Popped(string text) => DamageNumber.Spawned.Any(d => d.leftText.Contains(text));

    [Fact]
    public void GameSceneStart_HeroOnTheStartCell_HudFilled_PlayerPhase()
    {
        // No OnTheBoard here: the start state is checked while the opening cards are still up.
        NewGame();
        string shown = Play("show");

        Assert.Equal("Lobby", Hero.currentCell.name);
        Assert.Equal(Hero.currentCell.transform.position, Hero.transform.position);
        Assert.Contains("HUD/Stats/Points: 5", shown);
        Assert.Contains("HUD/Stats/Health: 30", shown);
        Assert.Contains("HUD/Stats/Intelligence: 4", shown);
        Assert.Contains("HUD/Stats/Keys: 0", shown);
        Assert.Contains("HUD/Stats/Clues: 0", shown);
        Assert.True(Popped("Player phase"));
        // The music state lives in a private field, read through Inspector.
        Assert.Equal(MusicState.Exploration, Inspector.Get(MusicManager.Instance, "_currentState"));
    }

    [Fact]
    public void OpeningCards_IntrigueThenStory_ContinueSetsTheChaosCap()
    {
        NewGame();
        string intrigue = Play("show");
        Assert.Contains("IntrigueCard(Clone)/Canvas/Title: The mole", intrigue);
        Assert.DoesNotContain("StoryCard(Clone)", intrigue);
        // While the intrigue card is open the End Turn button shows as disabled.
        Assert.Contains("HUD/EndTurnButton (disabled)", intrigue);

        string story = Play("click ContinueButton", "show");
        Assert.Contains("StoryCard(Clone)/Canvas/Title: The leak", story);
        Assert.Contains("StoryCard(Clone)/Canvas/Evidence: 0/2", story);
        Assert.Equal("Story_Leak_voice", Narrated);
        // The story card sets the chaos cap to 2, which the chaos-phase test reaches after two
        // turns.
        Assert.Equal(2, ChaosManager.Instance.GetMaxChaos());

        // After the second Continue the End Turn button is listed as an enabled button.
        Assert.Contains("button HUD/EndTurnButton End turn", Play("click ContinueButton", "show"));
    }

    [Fact]
    public void WalkTheBoard_PreviewsThePath_OnePointAStep_OneWayAndLockedLinksHold()
    {
        OnTheBoard();
        Play("hover Board/Storeroom");
        // Hovering only previews the path; the walk below costs 5 to 3 points, two steps, matching
        // three path points: the start cell plus two.
        Assert.Equal(3, ((LineRenderer)Inspector.Get(Hero.GetComponent<PlayerMovement>(), "pathRenderer")).positionCount);
        Assert.StartsWith("Reachable", GameObject.Find("Storeroom").GetComponent<Renderer>().material.name);

        Play("click Board/Archive", "click Board/Stairs");   // the archive door is locked, the stairs lead up only
        Assert.Equal("Lobby", Hero.currentCell.name);

        Assert.Contains("HUD/Stats/Points: 3", Play("click Board/Storeroom", "show"));
        Assert.Equal("Storeroom", Hero.currentCell.name);
        Assert.StartsWith("step_", Hero.playerAS.lastPlayedClip.name);

        // The storeroom is kept so the test can check that the link to the press room also leads
        // back.
        var store = Hero.currentCell;
        Assert.Contains("Title: The press room", Play("click Board/PressRoom", "show"));   // one way in, the walk stops at the event
        Assert.Equal(ConnectionType.Bidirectional, Pathfinder.GetConnection(store, Hero.currentCell).connectionType);
        // Entering the press room cost one more point, 3 to 2.
        Assert.Contains("HUD/Stats/Points: 2", Play("show"));
    }

    [Fact]
    public void EnterCells_TreasureGivesAKey_DoorOpens_OneTimeEventRunsOnce()
    {
        OnTheBoard();
        // Entering the storeroom gives a key; walking on to the corridor spends it to open the
        // archive door, which then links both ways.
        Assert.Contains("HUD/Stats/Keys: 1", Play("click Board/Storeroom", "show"));
        Assert.Contains("HUD/Stats/Keys: 0", Play("click Board/Corridor", "show"));
        Assert.Equal("unlock_door", SoundSystem.Instance.ui_audioAS.lastPlayedClip.name);
        Assert.Equal(ConnectionType.Bidirectional, Pathfinder.GetConnection(GameObject.Find("Corridor").GetComponent<Cell>(), GameObject.Find("Archive").GetComponent<Cell>()).connectionType);

        Assert.Contains("Title: The night office", Play("click Board/Office", "show"));
        // The fourth choice closes the event; the cell type then becomes Empty, so going back to
        // the office shows no event card.
        Play("click Choice(Clone)#4");
        Assert.Equal(Cell.CellType.Empty, Hero.currentCell.type);
        Play("click Board/Corridor", "click Board/Office");
        Assert.DoesNotContain("EventCard", Play("show"));
    }

    [Fact]
    public void ReplayEvent_CostShown_SpendsAPoint_RerunsTheEvent()
    {
        OnTheBoard();
        Play("click Board/Storeroom", "click Board/Corridor", "click Board/Archive", "click Choice(Clone)#1");
        string shown = Play("show");
        // The replay button shows its cost, and the hero has 1 point to pay it with.
        Assert.Contains("button HUD/ReplayButton Replay | Cost: 1", shown);
        Assert.Contains("HUD/Stats/Points: 1", shown);

        string again = Play("click HUD/ReplayButton", "show");
        Assert.Contains("HUD/Stats/Points: 0", again);
        Assert.Contains("Title: The archive", again);
        Assert.Contains("(disabled) Browse the files", again);   // its one-time choice is used
    }

    [Fact]
    public void EventCard_OneButtonPerChoice_RefusedChoicesGreyed_ChoiceSpendsAndLeadsOn()
    {
        OnTheBoard();
        string card = Play("click Board/Office", "show");
        Assert.Contains("Title: The night office", card);
        Assert.Equal("Event_Office_voice", Narrated);
        Assert.Contains("HUD/EndTurnButton (disabled)", card);
        // Counts the lines under the choice list: one button per choice, four in all.
        Assert.Equal(4, card.Split('\n').Count(l => l.Contains("Choices/List/Choice(Clone)")));
        Assert.Contains("(disabled) Name: Journalist | Show your press card", card);

        Play("click Choice(Clone)#3");                        // the Detective can't take it
        // A refused choice leaves the same event card open.
        Assert.Contains("Title: The night office", Play("show"));

        string next = Play("click Choice(Clone)#1", "show");  // costs a point: key, clue, then the drawer
        Assert.Contains("HUD/Stats/Points: 2", next);
        Assert.Contains("HUD/Stats/Keys: 1", next);
        Assert.Contains("HUD/Stats/Clues: 1", next);
        Assert.Contains("Title: A hidden drawer", next);
    }

    [Fact]
    public void EventCard_TheRunsHeroTakesItsOwnChoice()
    {
        // The second hero button; its Eloquence stat shows on the HUD.
        OnTheBoard("Hero2");                                   // the Journalist
        Assert.Contains("HUD/Stats/Eloquence: 5", Play("show"));
        string card = Play("click Board/Office", "show");
        Assert.Contains("button EventTable/EventCard(Clone)/Canvas/Choices/List/Choice(Clone) Name: Journalist | Show your press card", card);
        // The third choice, greyed out for the first hero, gives this hero a clue.
        Assert.Contains("HUD/Stats/Clues: 1", Play("click Choice(Clone)#3", "show"));
    }

    [Fact]
    public void SkillCheck_RollsADiePerSkillPoint_ThenSuccessOrFailure()
    {
        OnTheBoard();
        Play("click Board/Office", "click Choice(Clone)#2");   // Intelligence 4 against 5

        var dice = UnityEngine.Object.FindObjectOfType<DiceManager>().GetComponentsInChildren<DiceRoll>(true);
        // At least one die per Intelligence point, so at least four.
        Assert.True(dice.Length >= 4);
        bool success = Popped("Success");
        // Exclusive or: exactly one of Success or Fail must have popped.
        Assert.True(success ^ Popped("Fail"));
        string shown = Play("show");
        // Success gives a clue; failure costs 3 health, 30 to 27; either way the event card
        // closes.
        Assert.Contains(success ? "HUD/Stats/Clues: 1" : "HUD/Stats/Health: 27", shown);
        Assert.DoesNotContain("EventCard", shown);
    }

    [Fact]
    public void HeroOutcomes_DeathResistanceLeavesOneHealth_LethalHitShowsDefeat()
    {
        OnTheBoard();
        Play("click Board/Storeroom", "click Board/PressRoom", "click Choice(Clone)#2");   // -40 (not lethal), then -100 (lethal)
        Assert.True(Popped("Death resisted"));
        Assert.Contains(DamageNumber.Spawned, d => d.name.StartsWith("HealthLost") && d.number == -40);
        string shown = Play("show");
        // Trace: death resistance leaves the hero at 1 health, and the next hit of 100 brings it
        // to 1 - 100 = -99.
        Assert.Contains("HUD/Stats/Health: -99", shown);
        Assert.Contains("DefeatScreen/Text: You are defeated", shown);
    }

    [Fact]
    public void HeroOutcomes_HealingStopsAtMaxHealth()
    {
        OnTheBoard();
        Assert.Contains("Title: A late visitor", Play("key SkipTurn", "show"));   // the contact drawn at the end of the turn
        // The trailing newline makes sure the value is exactly 30 and not a longer number that
        // begins with 30.
        Assert.Contains("HUD/Stats/Health: 30\n", Play("click Choice(Clone)#1", "show"));   // listen: heal 2 at 30 of 30
    }

    [Fact]
    public void KeysAndClues_AddedAndRemoved_WithFloatingNumbers()
    {
        OnTheBoard();
        Play("click Board/Office", "click Choice(Clone)#1");
        // Each kind of change spawns a floating number whose object name starts with its kind.
        Assert.Contains(DamageNumber.Spawned, d => d.name.StartsWith("KeyGained"));
        Assert.Contains(DamageNumber.Spawned, d => d.name.StartsWith("ClueGained"));
        string burnt = Play("click Choice(Clone)#3", "show");        // burn a page: one key and one clue less
        Assert.Contains("HUD/Stats/Keys: 0", burnt);
        Assert.Contains("HUD/Stats/Clues: 0", burnt);
        Assert.Contains(DamageNumber.Spawned, d => d.name.StartsWith("KeyLost"));
        Assert.Contains(DamageNumber.Spawned, d => d.name.StartsWith("ClueLost"));
    }

    [Fact]
    public void StoryBookkeeping_Markers_ContactDeck_SceneEvents()
    {
        OnTheBoard();
        Play("click Board/Office", "click Choice(Clone)#1", "click Choice(Clone)#2");
        // The desk choice sets its marker to 1 in DecisionManager.
        Assert.Equal(1, DecisionManager.Instance.GetMarkerValue("searched_desk"));

        Play("click Board/Corridor", "click Board/Archive", "click Choice(Clone)#5");        // pull the fuse
        // The event switches the music to its mystery state, read from the private field.
        Assert.Equal(MusicState.Mystery, Inspector.Get(MusicManager.Instance, "_currentState"));
        Assert.Equal(1, StoryManager.Instance.GetContactDeckCount());
        Assert.Equal(0, StoryManager.Instance.GetContactDiscardPileCount());
    }

    [Fact]
    public void SpawnEnemies_InOneCell_InDifferentCells_AndInGroups()
    {
        OnTheBoard();
        Play("click Board/Storeroom", "click Board/Corridor", "click Board/Archive", "click Choice(Clone)#3");   // two thugs, stairs and cellar
        // Sorted by name, because the order in which enemies are spawned is not checked.
        Assert.Equal(new[] { "Cellar", "Stairs" }, EnemyManager.Instance.AllEnemies.Select(e => e.currentCell.name).OrderBy(n => n));
        Play("click HUD/ReplayButton", "click Choice(Clone)#4");                                               // the press room guard
        Assert.Equal("PressRoom", EnemyManager.Instance.AllEnemies.Last().currentCell.name);
        // The enemy counter text is private and read through Inspector; with three enemies spawned
        // it reads 0/3.
        Assert.Equal("0/3", ((TMPro.TMP_Text)Inspector.Get(UnityEngine.Object.FindObjectOfType<EnemyPhaseUIController>(), "enemyCountText")).text);
        Assert.Contains("object Enemy(Clone)", Play("show"));
    }

    [Fact]
    public void SceneChange_FromAnEvent_ReloadsTheLevel()
    {
        OnTheBoard();
        Play("click Board/Storeroom", "click Board/Corridor", "click Board/Archive", "click Choice(Clone)#8");   // the back stairs
        string shown = Play("show");
        // After the reload the stats and the hero's cell are back to the start values: 5 points,
        // no keys, the Lobby.
        Assert.Contains("HUD/Stats/Points: 5", shown);
        Assert.Contains("HUD/Stats/Keys: 0", shown);
        Assert.Equal("Lobby", Hero.currentCell.name);
        Assert.True(SceneManager.GetSceneByName("MOTD_NewspaperOffice").isLoaded);
    }

    [Fact]
    public void EndEvent_CardsGo_HudAndMovementReturn_PointsAndDeckChanged()
    {
        OnTheBoard();
        Play("click Board/Office", "click Choice(Clone)#1");
        string after = Play("click Choice(Clone)#2", "show");                  // copy the files: +2 points and a card
        Assert.DoesNotContain("EventCard", after);
        Assert.Contains("button HUD/EndTurnButton End turn", after);
        Assert.Contains("HUD/Stats/Points: 4", after);
        // The deck holds 10 cards at the start, as the deck viewer test shows, so 11 means one
        // card was added.
        Assert.Contains("button HUD/DeckButton Deck | Count: 11", after);
        Play("click Board/Corridor");
        Assert.Equal("Corridor", Hero.currentCell.name);
    }

    [Fact]
    public void RewardCard_OffersTheEventsNumberOfCards_ChosenOneJoinsTheDeck()
    {
        OnTheBoard();
        Play("click Board/Office", "click Choice(Clone)#1");
        string offer = Play("click Choice(Clone)#1", "show");                  // take the notes: 2 of 3 cards
        // Two reward cards are offered, and Take stays disabled until one of them is picked.
        Assert.Equal(2, offer.Split('\n').Count(l => l.Contains("Reward/Panel/Scroll/Cards/CardUI(Clone)")));
        Assert.Contains("Reward/Panel/TakeButton (disabled)", offer);

        // Picks the second card, then takes it; the deck count goes from 10 to 11.
        string taken = Play("click CardUI(Clone)#2", "click TakeButton", "show");
        Assert.DoesNotContain("Reward/Panel", taken);
        Assert.Contains("button HUD/DeckButton Deck | Count: 11", taken);
    }

    [Fact]
    public void DeckViewer_OpensFromTheButtonAndTheKey_BlocksMovement()
    {
        OnTheBoard();
        string open = Play("click HUD/DeckButton", "show");
        Assert.Equal(10, open.Split('\n').Count(l => l.Contains("DeckView/Panel/Scroll/Cards/CardUI(Clone)")));
        Play("click Board/Corridor");
        // While the deck viewer is open, clicking a cell does not move the hero.
        Assert.Equal("Lobby", Hero.currentCell.name);

        // The Inventory key toggles the viewer: the first press closes the open viewer, the second
        // opens it again.
        Assert.DoesNotContain("DeckView/Panel", Play("key Inventory", "show"));
        Assert.Contains("DeckView/Panel", Play("key Inventory", "show"));
    }

    [Fact]
    public void EndTurn_ButtonAndSkipKey_NoPointsHint_EnemyAndChaosPhasesFollow()
    {
        OnTheBoard();
        Play("click Board/Storeroom", "click Board/Lobby", "click Board/Corridor");
        Assert.Contains("HUD/Stats/Points: 0", Play("show"));
        // The hint pops once the points are used up.
        Assert.True(Popped("No points left"));

        string chaos = Play("key SkipTurn", "show");                            // the enemy phase, then chaos draws a contact
        // Either banner is accepted, since both phases may have passed by the time of the check.
        Assert.True(Popped("Enemy phase") || Popped("Chaos phase"));
        Assert.Contains("HUD/Chaos/Value: 1", chaos);
        Assert.Contains("EventTable/EventCard(Clone)/Canvas/Title", chaos);
        // Resolving the contact card starts a new turn, and points are back to 5.
        Assert.Contains("HUD/Stats/Points: 5", Play("click Choice(Clone)#1", "show"));
    }

    [Fact]
    public void EnemyPhase_HunterWalksToTheHero_AndStartsABattle()
    {
        OnTheBoard();
        Play("click Board/Storeroom", "click Board/Corridor", "click Board/Archive", "click Choice(Clone)#2");   // the night bell wakes the hunter
        // Single also checks that exactly one enemy exists.
        var hunter = EnemyManager.Instance.AllEnemies.Single();
        Assert.Equal("Cellar", hunter.currentCell.name);

        // End the turn and resolve the contact card; in the enemy phase the hunter moves one cell,
        // Cellar to Stairs.
        Play("click HUD/EndTurnButton", "click Choice(Clone)#1");
        Assert.Equal("Stairs", hunter.currentCell.name);
        Assert.True(Popped("Enemy phase"));
        Assert.Equal("1/1", ((TMPro.TMP_Text)Inspector.Get(UnityEngine.Object.FindObjectOfType<EnemyPhaseUIController>(), "enemyCountText")).text);
        // The hero walks to the Lobby and ends the turn; the hunter reaches the hero's cell, and
        // that starts a battle.
        Play("click Board/Lobby", "click HUD/EndTurnButton");
        Assert.Equal("Lobby", hunter.currentCell.name);
        Assert.True(MatchSetupSystem.Instance.isBattle);
        Assert.Contains("EnemyView(Clone)/Name: Hunter", Play("show"));
    }

    [Fact]
    public void ChaosPhase_RisesToTheCap_ThenTheIntrigueResolves()
    {
        OnTheBoard();
        // The first end of turn raises chaos to 1 and draws a contact card.
        string first = Play("click HUD/EndTurnButton", "show");
        Assert.Contains("HUD/Chaos/Value: 1", first);
        Assert.Contains("EventTable/EventCard(Clone)/Canvas/Title: A ", first);     // a contact: a late visitor or a phone call

        // The second end of turn brings chaos to the cap of 2 set by the story card, and the
        // intrigue event replaces the contact draw.
        string second = Play("click Choice(Clone)#1", "click HUD/EndTurnButton", "show");
        Assert.Contains("Title: The mole strikes", second);
        Assert.Single(second.Split('\n'), l => l.Contains("EventCard(Clone)/Canvas/Title"));   // no contact card beside it

        string next = Play("click Choice(Clone)#1", "show");
        // Resolving it resets chaos to 0 and shows the next intrigue card, whose Continue raises
        // the cap to 3.
        Assert.Contains("HUD/Chaos/Value: 0", next);
        Assert.Contains("IntrigueCard(Clone)/Canvas/Title: The owner's deal", next);
        Play("click ContinueButton");
        Assert.Equal(3, ChaosManager.Instance.GetMaxChaos());
    }

    [Fact]
    public void ChaosPhase_EnoughCluesCompleteTheStory()
    {
        OnTheBoard();
        Play("click Board/Office", "click Choice(Clone)#1", "click Choice(Clone)#2",
             "click Board/Corridor", "click Board/Archive", "click Choice(Clone)#1");     // two clues
        // With two clues, ending the turn spends them and opens the story's closing event.
        string done = Play("click HUD/EndTurnButton", "show");
        Assert.Contains("HUD/Stats/Clues: 0", done);
        Assert.Contains("Title: Front page", done);
        string next = Play("click Choice(Clone)#1", "show");
        Assert.Contains("StoryCard(Clone)/Canvas/Title: Stop the presses", next);
        // The next story card follows, and chaos goes back to 0.
        Assert.Contains("HUD/Chaos/Value: 0", next);
    }

    [Fact]
    public void Tooltips_OnHover_HudSlidesAwayDuringEvents()
    {
        OnTheBoard();
        Assert.Contains("TooltipCanvas/Tooltip/Text: Keys open locked doors", Play("hover HUD/Stats/Keys", "show"));
        // Neither the deck button nor a cell shows a tooltip.
        Assert.DoesNotContain("TooltipCanvas/Tooltip", Play("hover HUD/DeckButton", "hover Board/Corridor", "show"));

        var stats = (RectTransform)GameObject.Find("Stats").transform;
        Vector2 rest = stats.anchoredPosition;
        Play("click Board/Office");
        // During an event the stats panel sits 200 units lower; the last argument compares to one
        // decimal place.
        Assert.Equal(rest.y - 200f, stats.anchoredPosition.y, 1);
        Play("click Choice(Clone)#4");
        // Closing the event puts the panel back where it was.
        Assert.Equal(rest.y, stats.anchoredPosition.y, 1);
    }

    [Fact]
    public void EnterCell_GuardedEvent_WaitsForTheFight()
    {
        OnTheBoard();
        Play("click Board/Storeroom", "click Board/Corridor", "click Board/Archive", "click Choice(Clone)#4",   // a guard in the press room
             "click HUD/EndTurnButton", "click Choice(Clone)#1", "click Board/PressRoom");
        var press = GameObject.Find("PressRoom").GetComponent<Cell>();
        Assert.Equal(press, Hero.currentCell);
        Assert.True(MatchSetupSystem.Instance.isBattle);
        // The cell's event is held as pending while the battle runs, so its card is not shown.
        Assert.True(press.hasPendingEventForThisCell);
        Assert.DoesNotContain("The press room", Play("show"));
    }
}
