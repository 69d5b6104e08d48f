using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Scene transitions by slot, event cards built from their data, and the skill check game action.
/// </summary>
public class EventTests : System.IDisposable
{
    private string dataFolder;

    public EventTests()
    {
        EngineLoop.Reset();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        if (dataFolder == null) return;
        System.Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
        Directory.Delete(dataFolder, true);
    }

    private static void SetField(object target, string name, object value)
    {
        FieldInfo field = null;
        for (var type = target.GetType(); field == null && type != null; type = type.BaseType)
            field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        field.SetValue(target, value);
    }

    private static void SetProperty(object target, string name, object value)
    {
        target.GetType().GetProperty(name).SetValue(target, value);
    }

    // ---- Scene transitions ----

    [Fact]
    public void TransitionLoadsIntoSlotUnloadsAnotherAndCanBeWaitedOn()
    {
        GameObject menuRoot = null, gameRoot = null;
        SceneManager.RegisterScene("MainMenu", () => menuRoot = new GameObject("Menu Root"));
        SceneManager.RegisterScene("Level", () => gameRoot = new GameObject("Level Root"));

        var controller = new GameObject("SceneController").AddComponent<SceneController>();
        controller.NewTransition().Load("Menu", "MainMenu").Perform();
        EngineLoop.Run(1f);

        Assert.True(menuRoot != null);
        Assert.True(SceneManager.GetSceneByName("MainMenu").isLoaded);

        bool waited = false;
        bool levelLoadedWhenWaited = false;
        IEnumerator Caller()
        {
            yield return Singleton<SceneController>.Instance.NewTransition()
                .Load("Game", "Level", true)
                .Unload("Menu")
                .WithClearUnusedAssets()
                .Perform();
            waited = true;
            levelLoadedWhenWaited = SceneManager.GetSceneByName("Level").isLoaded;
        }
        controller.StartCoroutine(Caller());
        EngineLoop.Run(1f);

        Assert.True(waited);
        Assert.True(levelLoadedWhenWaited);
        Assert.True(gameRoot != null);
        Assert.True(menuRoot == null);
        Assert.False(SceneManager.GetSceneByName("MainMenu").isLoaded);
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LoadingIntoATakenSlotReplacesItsSceneBehindTheOverlay()
    {
        GameObject firstRoot = null, secondRoot = null;
        SceneManager.RegisterScene("LevelOne", () => firstRoot = new GameObject("Level One"));
        SceneManager.RegisterScene("LevelTwo", () => secondRoot = new GameObject("Level Two"));

        var controller = new GameObject("SceneController").AddComponent<SceneController>();
        var overlay = new GameObject("Overlay").AddComponent<CanvasGroup>();
        overlay.alpha = 0f;
        overlay.gameObject.SetActive(false);
        SetField(controller, "overlay", overlay);

        controller.NewTransition().Load("Game", "LevelOne", true).Perform();
        EngineLoop.Run(1f);
        Assert.True(firstRoot != null);

        controller.NewTransition().Load("Game", "LevelTwo", true).WithOverlay().Perform();
        float overlayAlphaWhenSwapped = -1f;
        for (int frame = 0; frame < 120 && overlayAlphaWhenSwapped < 0f; frame++)
        {
            EngineLoop.Step();
            if (firstRoot == null) overlayAlphaWhenSwapped = overlay.alpha;
        }
        EngineLoop.Run(2f);

        Assert.Equal(1f, overlayAlphaWhenSwapped);
        Assert.True(secondRoot != null);
        Assert.False(SceneManager.GetSceneByName("LevelOne").isLoaded);
        Assert.Equal("LevelTwo", SceneManager.GetActiveScene().name);
        Assert.False(overlay.gameObject.activeSelf);
        Assert.Equal(0f, overlay.alpha);
    }

    // ---- Event cards ----

    /// <summary>
    /// Points the data folder at string tables written for the test, in English and Russian.
    /// </summary>
    private void UseEventStrings()
    {
        dataFolder = Path.Combine(Path.GetTempPath(), "event-tests-" + System.Guid.NewGuid().ToString("N"));
        void Table(string locale, string json)
        {
            Directory.CreateDirectory(Path.Combine(dataFolder, "Localization", locale));
            File.WriteAllText(Path.Combine(dataFolder, "Localization", locale, "Events.json"), json);
        }
        Table("en", "{\"visit_title\": \"Night Visit\", \"open\": \"Open the door\", \"hide\": \"Hide\", \"call\": \"Call out\"}");
        Table("ru", "{\"visit_title\": \"Ночной визит\", \"open\": \"Открыть дверь\", \"hide\": \"Спрятаться\", \"call\": \"Окликнуть\"}");
        System.Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataFolder);
        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.GetLocale("en");
    }

    private static LocalizedString Entry(string key) => new LocalizedString("Events", key);

    private static ExtendedCardChoice Choice(string key)
    {
        return new ExtendedCardChoice { ChoiceLine = key, ChoiceLineLocalized = Entry(key) };
    }

    private static EventCardData CardData(string title, string description, params ExtendedCardChoice[] choices)
    {
        var data = ScriptableObject.CreateInstance<EventCardData>();
        data.name = title;
        SetProperty(data, nameof(EventCardData.Title), title);
        SetProperty(data, nameof(EventCardData.Description), description);
        SetProperty(data, nameof(EventCardData.Choices), new List<ExtendedCardChoice>(choices));
        return data;
    }

    /// <summary>
    /// A card view prefab with its title, description, image and choice button prefab.
    /// </summary>
    private static EventCardView CardViewPrefab() => EngineLoop.BuildPrefab(() =>
    {
        var choicePrefab = new GameObject("Choice");
        var choice = choicePrefab.AddComponent<ChoiceButtonSetup>();
        var choiceText = new GameObject("Text").AddComponent<TextMeshProUGUI>();
        choiceText.transform.SetParent(choicePrefab.transform);
        SetField(choice, "textLine", choiceText);
        SetField(choice, "button", choicePrefab.AddComponent<Button>());

        var prefab = new GameObject("EventCardView");
        var view = prefab.AddComponent<EventCardView>();
        GameObject Child(string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(prefab.transform);
            return child;
        }
        SetField(view, "title", Child("Title").AddComponent<TextMeshProUGUI>());
        SetField(view, "description", Child("Description").AddComponent<TextMeshProUGUI>());
        SetField(view, "imageSR", Child("Image").AddComponent<SpriteRenderer>());
        SetField(view, "CardSprite", Child("Card").AddComponent<SpriteRenderer>());
        SetField(view, "ChoicesParentObject", Child("Choices"));
        SetField(view, "ChoicesPanel", Child("ChoicesPanel"));
        SetField(view, "canvas", Child("Canvas").AddComponent<Canvas>());
        SetField(view, "ChoicePrefab", choicePrefab);
        return view;
    });

    private static EventCardViewCreator Creator()
    {
        new GameObject("CardCamera").AddComponent<Camera>().gameObject.AddComponent<CameraCards>();
        var creator = new GameObject("EventCardViewCreator").AddComponent<EventCardViewCreator>();
        SetField(creator, "eventCardViewPrefab", CardViewPrefab());
        return creator;
    }

    [Fact]
    public void DrawnEventCardShowsItsDataAndOneButtonPerChoiceInOrder()
    {
        UseEventStrings();
        var data = CardData("visit", "Someone knocks.", Choice("open"), Choice("hide"), Choice("call"));
        SetProperty(data, nameof(EventCardData.CardNameLocalized), Entry("visit_title"));
        var card = new EventCard(data);
        var place = new GameObject("EventPlace").AddComponent<EventPlaceView>();
        place.transform.position = new Vector3(0f, 1f, 0f);
        var creator = Creator();

        var view = creator.CreateEventCardView(card, null, new Vector3(5f, 0f, 0f), Quaternion.identity);
        place.StartCoroutine(place.AddCard(view));
        EngineLoop.Run(1f);

        Assert.Same(card, view.Card);
        Assert.Equal("Night Visit", view.transform.Find("Title").GetComponent<TMP_Text>().text);
        Assert.Equal("Someone knocks.", view.transform.Find("Description").GetComponent<TMP_Text>().text);
        var lines = new List<string>();
        foreach (var button in view.transform.Find("Choices").GetComponentsInChildren<ChoiceButtonSetup>())
            lines.Add(button.transform.Find("Text").GetComponent<TMP_Text>().text);
        Assert.Equal(new[] { "Open the door", "Hide", "Call out" }, lines);
        Assert.Equal(place.transform.position, view.transform.position);
        Assert.Same(view, place.RemoveCard(card));
    }

    [Fact]
    public void EventCardTitleFollowsTheSelectedLocaleAndFallsBackToThePlainTitle()
    {
        UseEventStrings();
        var localized = CardData("visit", "Someone knocks.");
        SetProperty(localized, nameof(EventCardData.CardNameLocalized), Entry("visit_title"));
        var card = new EventCard(localized);

        Assert.Equal("Night Visit", card.Title);
        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.GetLocale("ru");
        Assert.Equal("Ночной визит", card.Title);
        Assert.Equal("Plain title", new EventCard(CardData("Plain title", "Plain text")).Title);
    }

    // ---- Skill check ----

    private class MarkGA : GameAction
    {
        public bool Performed;
    }

    private static IEnumerator MarkPerformer(MarkGA ga)
    {
        ga.Performed = true;
        yield return null;
    }

    /// <summary>
    /// The map scene parts a skill check needs: the action system, the event card system, dice
    /// and a hero with Strength 3, who rolls three dice for a total of 3 to 18.
    /// </summary>
    private static void BuildSkillCheckScene()
    {
        new GameObject("ActionSystem").AddComponent<ActionSystem>();
        new GameObject("ExtendedEventCardSystem").AddComponent<ExtendedEventCardSystem>();
        ActionSystem.AttachPerformer<MarkGA>(MarkPerformer);

        var die = EngineLoop.BuildPrefab(() =>
        {
            var prefab = new GameObject("Die");
            prefab.AddComponent<Rigidbody>();
            prefab.AddComponent<DiceRoll>();
            return prefab;
        });
        var diceObject = new GameObject("DiceManager");
        diceObject.SetActive(false);
        var dice = diceObject.AddComponent<DiceManager>();
        SetField(dice, "dicePrefab", die);
        SetField(dice, "audioSource", diceObject.AddComponent<AudioSource>());
        SetField(dice, "diceThrow", new[] { AudioClip.Create("Throw", 44100, 1, 44100, false) });
        diceObject.SetActive(true);

        var player = new GameObject("Player").AddComponent<graphtest.Player>();
        player.heroData = ScriptableObject.CreateInstance<HeroData>();
        SetProperty(player.heroData, nameof(HeroData.Strength), 3);
        var gameManager = new GameObject("GameManager").AddComponent<graphtest.GameManager>();
        gameManager.player = player;
        // Its Start brings up the board, which this scene does not have.
        gameManager.enabled = false;
    }

    private static (MarkGA success, MarkGA failure) PerformSkillCheck(int difficulty)
    {
        var success = new MarkGA();
        var failure = new MarkGA();
        var check = new SkillCheckGA(SkillType.Strength, difficulty, new List<GameAction> { success }, new List<GameAction> { failure });
        ActionSystem.Instance.Perform(check);
        EngineLoop.Run(20f);
        Assert.False(ActionSystem.Instance.IsPerforming);
        return (success, failure);
    }

    [Fact]
    public void SkillCheckReachingTheDifficultyRunsTheSuccessActions()
    {
        BuildSkillCheckScene();
        var (success, failure) = PerformSkillCheck(3);
        Assert.True(success.Performed);
        Assert.False(failure.Performed);
    }

    [Fact]
    public void SkillCheckBelowTheDifficultyRunsTheFailureActions()
    {
        BuildSkillCheckScene();
        var (success, failure) = PerformSkillCheck(19);
        Assert.False(success.Performed);
        Assert.True(failure.Performed);
    }
}
