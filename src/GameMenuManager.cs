/*
 * Runs the in-game pause menu and its buttons: toggling the menu from the input manager's menu
 * event, returning to the main menu, quitting, and reloading the last save. Showing or hiding the
 * menu keeps the local isMenuShowed flag and the EventStateManager's IsInMenus flag in step with
 * the menu object's active state. Both scene exits clear ActionSystem subscriptions and switch
 * music off before starting a scene transition. Every button action plays a random click clip
 * first.
 */
using System.Collections.Generic;
using UnityEngine;
using graphtest;

public class GameMenuManager : Singleton<GameMenuManager>
{
    public InputManager inputManager;
    [SerializeField] private GameObject GameMenu;
    [SerializeField] private List<AudioClip> buttonClicClips;
    [SerializeField] private List<AudioClip> showMenuClips;

    private bool isMenuShowed = false;

    private void OnEnable()
    {
        // The subscription happens only if inputManager is assigned when the component is enabled.
        // Assigning it later has no effect until the next enable.
        if (inputManager != null)
        {
            inputManager.OnMenuPressed += ToggleGameMenu;
        }
    }
    private void OnDisable()
    {
        if (inputManager != null)
        {
            inputManager.OnMenuPressed -= ToggleGameMenu;
        }
    }

    /// <summary>
    /// The order here is: clear subscriptions and perks, silence the music, start the transition
    /// back to the main menu that unloads the Game scene, then run the global cleanup.
    /// </summary>
    public void ExitGame()
    {
        ButtonClick();

        ActionSystem.ClearAllSubscriptions();
 
        if (PerkSystem.Instance != null)
        {
            PerkSystem.Instance.ClearAllPerks();
        }

        Singleton<MusicManager>.Instance.ChangeMusicState(MusicState.NoMusic);

        Singleton<SceneController>.Instance.NewTransition()
            .Load("Menu", "MainMenu", true)
            .Unload("Game")
            .WithClearUnusedAssets()
            .WithOverlay()
            .Perform();

        if (GlobalCleanupManager.Instance != null)
        {
            GlobalCleanupManager.Instance.CleanupBeforeSceneLoad();
        }
    }
    public void ExitApplication()
    {
        ButtonClick();
        Application.Quit();
    }

    private void ToggleGameMenu()
    {
        if (isMenuShowed)
        {
            HideGameMenu();
        }
        else
        {
            ShowGameMenu();
        }
    }

    public void ShowGameMenu()
    {
        // Random.Range with int bounds excludes the upper bound, so the index stays inside the
        // list. The list must hold at least one clip.
        SoundSystem.Instance.ui_audioAS.PlayOneShot(showMenuClips[Random.Range(0, showMenuClips.Count)]);

        isMenuShowed = true;
        EventStateManager.Instance.IsInMenus = true;
        GameMenu.SetActive(true);
    }

    public void ButtonClick()
    {
        SoundSystem.Instance.ui_audioAS.PlayOneShot(buttonClicClips[Random.Range(0, buttonClicClips.Count)]);
    }

    public void HideGameMenu()
    {
        isMenuShowed = false;
        ButtonClick();
        EventStateManager.Instance.IsInMenus = false;
        GameMenu.SetActive(false);
    }
    public void LoadLastSave()
    {
        ButtonClick();
        Singleton<MusicManager>.Instance.ChangeMusicState(MusicState.NoMusic);

        if (SaveSystem.Instance != null && GlobalGameManager.Instance != null)
        {
            // Reloads from the slot currently in use rather than asking the player for one.
            int currentSlot = SaveSystem.Instance.CurrentSaveSlot;

            // Загружаем данные из напрямую из сохранения
            // Это обновит GlobalGameManager сразу со всеми данными
            bool loaded = SaveSystem.Instance.LoadGame(currentSlot);

            // On a failed load the method returns before any scene transition, so the current
            // scene stays as it is.
            if (!loaded)
            {
                Debug.LogError("Failed to load save game!");
                return;
            }

            // Проверяем здоровье после загрузки
            if (GlobalGameManager.Instance.Health <= 0)
            {
                // A save stored with zero or negative health is restored to full health, so the
                // reloaded game does not start with a dead player.
                GlobalGameManager.Instance.Health = GlobalGameManager.Instance.MaxHealth;
                Debug.LogWarning("Player health was 0, reset to max health");
            }
        }

        // If SaveSystem or GlobalGameManager is missing, loading is skipped but the scene
        // transition below still runs.
        ActionSystem.ClearAllSubscriptions();

        var targetScene = "MOTD_NewspaperOffice";

        Singleton<SceneController>.Instance.NewTransition()
        .Load("Game", targetScene, true)
        .Unload("Menu")
        .WithOverlay()
        .Perform();
    }

    public void OpenWeb(string url)
    {
        Application.OpenURL(url);
    }
}
