/*
 * Each test brings a run to a known state inside the office level, then checks the saved data, the
 * in-game menu, the potion bar, the designer's context-menu commands and the room generator.
 * WoundedInTheOffice is the shared route: a new Detective run driven through fixed board clicks
 * and event choices. The choice indexes and the room layout assume the run plays out the same way
 * every time. "menu <object> <name>" calls a context-menu entry on an object; names with spaces
 * are quoted.
 */
using System;
using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The run's jobs (JOBS.md 24, 28, 38, 39) and the designer's tools, played in the level
/// MOTD_NewspaperOffice through the host's scenes and commands.
/// </summary>
public class RunJobTests : HostSession
{
    /// <summary>
    /// The name given to instantiated potion buttons; slot prefixes tell the bar's buttons apart.
    /// </summary>
    const string Potion = "PotionButton(Clone)";

    /// <summary>
    /// A new game in slot 1; the office's event leaves a healing potion, the desk gives a key, a
    /// clue and a marker, and the hot lamp in its drawer leaves the hero at 1 health.
    /// </summary>
    static void WoundedInTheOffice()
    {
        NewGame();
        // Choices are picked by their position among the instantiated Choice buttons, so a
        // reordered event changes which option is clicked.
        Play("click ContinueButton", "click ContinueButton",
             "click Board/Corridor", "click Board/Office", "click Choice(Clone)#1", "click Choice(Clone)#5");
    }

    [Fact]
    public void Save_WritesHeroHealthStatsDeckPotionsAndMarkers_AndTheMenuSlotShowsIt()
    {
        WoundedInTheOffice();
        Assert.Contains("Game progress saved", Play("click SaveButton"));

        // Slot01 is storage index 0.
        var save = SaveSystem.Instance.GetSaveInfo(0);
        Assert.Equal("Detective", save.heroId);
        Assert.Equal((1, 30, 4), (save.health, save.maxHealth, save.intelligence));
        Assert.Equal(10, save.cardDeck.Count);
        // The healing potion still holds 2 charges because none were used on the way.
        Assert.Equal(("Potion_Healing", 2), (save.potions.Single().potionId, save.potions.Single().currentCharges));
        Assert.Equal(("searched_desk", 1), (save.decisionMarkers.Single().markerKey, save.decisionMarkers.Single().value));

        // The Menu key opens the in-game menu, whose ExitButton returns to the main menu, where
        // Continue lists the slots.
        string slots = Play("key Menu", "click ExitButton", "click Menu/ContinueButton", "show");
        Assert.Contains("SaveSlots/Slot01 Number: 01 | Info: Detective | ", slots);
    }

    [Fact]
    public void PauseMenu_BlocksTheBoard_LoadsTheLastSave_OpensTheWeb_Exits_AndQuits()
    {
        WoundedInTheOffice();
        Play("click " + Potion, "click SaveButton", "click " + Potion);   // 6 health and one charge saved, then 11 and no potion
        // The second use spent the last charge, so the button leaves the bar.
        Assert.DoesNotContain(Potion, Play("show"));

        // The click on the Lobby is sent while the menu is open; the assert below shows that the
        // hero does not leave the Office.
        string menu = Play("key Menu", "click Board/Lobby", "show");
        Assert.Contains("HUD/GameMenu/LoadLastSaveButton Load last save", menu);
        Assert.Contains("HUD/GameMenu/WebButton Website", menu);
        Assert.Equal("Office", graphtest.GameManager.Instance.player.currentCell.name);
        Assert.DoesNotContain("GameMenu/", Play("key Menu", "show"));

        // The live run has 11 health and no potion, so 6 health and one charge prove that the save
        // was reloaded.
        string loaded = Play("key Menu", "click LoadLastSaveButton", "show");
        Assert.Contains("HUD/Stats/Health: 6", loaded);
        Assert.Contains(Potion + " 1 | {Icon: potion_red}", loaded);

        Assert.Contains("[OpenURL] " + MainMenuScene.WebUrl, Play("key Menu", "click WebButton"));
        Assert.Contains("[MainMenu]", Play("click ExitButton", "show"));
        // Leaving through the menu unloads the level as well as opening the main menu.
        Assert.False(SceneManager.GetSceneByName(LevelScene.SceneName).isLoaded);

        Play("click Menu/ContinueButton", "click Slot01", "click LoadButton", "key Menu", "click QuitButton");
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void Potions_FromTheSaveFillTheBar_HealOnlyOnTheMap_EveryEffectInBattle_EmptyOnesLeave()
    {
        // 28 of 30 health leaves room for a heal. Iron goes into Slot0 and Healing into Slot1, in
        // the order they are added.
        var save = new SaveData
        {
            heroId = "Detective", health = 28, maxHealth = 30, strength = 3, agility = 2, intelligence = 4, willpower = 3, eloquence = 2,
            saveDateTime = "2026-01-02 03:04:05", campaignName = "Test", cardDeck = Assets.Get<HeroData>("Detective").Deck.Select(c => c.name).ToList(),
        };
        save.potions.Add(new PotionSaveData("Potion_Iron", 1));
        save.potions.Add(new PotionSaveData("Potion_Healing", 1));
        PlayerPrefs.SetString("SaveSlot_0", JsonUtility.ToJson(save));
        PlayerPrefs.Save();
        Host.Start();
        string bar = Play("click ContinueButton", "click Slot01", "click LoadButton", "click ContinueButton", "click ContinueButton", "show");
        Assert.Contains("Slot0/" + Potion + " 1 | {Icon: potion_grey}", bar);
        Assert.Contains("Slot1/" + Potion + " 1 | {Icon: potion_red}", bar);
        // On the map the Iron potion is shown greyed out.
        Assert.Equal(Color.gray, Commands.Find("Slot0/" + Potion).GetComponent<UnityEngine.UI.Image>().color);

        // Clicking the greyed Iron potion changes nothing, and the heal brings 28 up to the 30
        // maximum.
        Assert.Contains("HUD/Stats/Health: 30", Play("click Slot0/" + Potion, "click Slot1/" + Potion, "show"));
        Assert.DoesNotContain("Slot1/" + Potion, Play("show"));
        Assert.Equal(new[] { "Potion_Iron" }, GlobalGameManager.Instance.Potions.Select(p => p.Data.name));

        // The thug stands in the corridor between the hero and the Storeroom.
        graphtest.EnemyManager.Instance.SpawnEnemyAtCell(Assets.Get<EnemyData>("Enemy_Thug"), GameObject.Find("Board/Corridor").GetComponent<graphtest.Cell>());
        Play("click Board/Storeroom");   // the thug in the corridor stops the walk and the battle starts
        Assert.DoesNotContain(Potion, Play("click Slot0/" + Potion, "show"));
        // In battle the Iron potion does take effect, adding 6 armor stacks, and its last charge
        // removes it from the run.
        Assert.Equal(6, GameObject.Find("Hero").GetComponent<CombatantView>().GetStatusEffectStacks(StatusEffectType.ARMOR));
        Assert.Empty(GlobalGameManager.Instance.Potions);
    }

    [Fact]
    public void DesignerTools_RunFromTheContextMenu()
    {
        NewGame();

        Assert.Contains("Intrigue card continue clicked", Play("menu IntrigueCard(Clone) \"Simulate Continue Click\""));
        Assert.Contains("Story card continue clicked", Play("menu StoryCard(Clone) \"Simulate Continue Click\""));
        Assert.Contains("Test roll completed! Total: ", Play("menu DiceManager \"Test Roll 2 Dice\""));
        Assert.Contains("Dice faces auto-configured", Play("menu DiceManager/Dice_1 \"Auto Setup Faces\""));
        Assert.Contains("Hero: Detective", Play("menu SaveSystem ShowSaveData"));
        Assert.Contains("  - Potion_Healing", Play("menu GameDataRegistry \"Debug Registry Contents\""));
        Play("menu BattleEnvironment SetEnvironment");
        Assert.True(GameObject.Find("BattleEnvironment/Environment_Newsroom").activeInHierarchy);

        Assert.Contains("Title: The night office", Play("menu Board/Office DrawEventCard", "show"));
        Assert.Contains("Событие ЗАВЕРШЕНО", Play("menu EventStateManager EndEvent"));
    }

    [Fact]
    public void RoomGenerator_LaysOutTheSameRoomsForTheSameSeed_AndRoomsScanTheirLayout()
    {
        NewGame();

        // Names plus positions, so equal strings mean the same rooms in the same places.
        string Layout() => string.Join(";", GameObject.Find("RoomGenerator").GetComponentsInChildren<RoomPrefabComponent>()
            .Select(r => r.name + r.transform.position));
        // Two generations with the same seed must match; the room names run from index 0 to 7.
        Assert.Contains("Комнат: 8", Play("menu RoomGenerator Generate"));
        string first = Layout();
        Play("menu RoomGenerator Generate");
        Assert.Equal(first, Layout());
        Assert.StartsWith("Room_Start_0", first);
        Assert.Contains("Room_End_7", first);

        Play("menu Room_Sketch \"Scan Room Layout\"");
        var sketch = GameObject.Find("Room_Sketch").GetComponent<RoomPrefabComponent>();
        // The sketch room scans to 4 cells, 2 anchors and a 2x2 size, and its first anchor faces
        // (-1, 0).
        Assert.Equal((4, 2, new Vector2Int(2, 2)), (sketch.Cells.Count, sketch.Anchors.Count, sketch.Size));
        Assert.Equal(new Vector2Int(-1, 0), sketch.Anchors[0].direction);
    }
}
