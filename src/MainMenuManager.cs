/*
 * Drives the main menu's new-game and continue flows. The player picks a save slot, then (for a
 * new game) a hero, and the manager hands that choice to the save, game and scene singletons.
 * Three pieces of state carry the choice between UI callbacks: selectedSaveSlot (-1 means none),
 * selectedHero with hasSelectedHero, and isContinueMode, which decides what selecting a slot
 * means. Most callbacks that change this state end with UpdateButtonsState, which works out from
 * it which action buttons are shown and clickable. Start wires the slot and hero buttons only
 * after it confirms that SaveSystem and GameDataRegistry exist; without them the menu stays
 * unwired.
 */
using System.Linq;
using Hananoki.LibSREditor;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

public class MainMenuManager : MonoBehaviour
{
    [Header("UI Panels")] [SerializeField] private GameObject SettingsUI;
    [SerializeField] private GameObject SaveSlotsUI;
    [SerializeField] private GameObject TitlesUI;
    [SerializeField] private GameObject CharacterSelectionUI;
    [SerializeField] private GameObject OverwriteConfirmationUI;

    [Header("Buttons")] [SerializeField] private GameObject CharactersSelectionButton;
    [SerializeField] private GameObject StartContinueGameButton;
    [SerializeField] private Button startGameButton;
    [SerializeField] private Button selectCharacterButton;
    [SerializeField] private Button continueGameButton;
    [SerializeField] private Button clearSavesButton;
    [SerializeField] private Button mainMenuContinueButton;

    [Header("Save Slots")] [SerializeField]
    private SaveSlotButton[] saveSlotButtons;

    [Header("Character Selection")] [SerializeField]
    private HeroSelectionButton[] heroSelectionButtons;

    [Header("Timelines")] [SerializeField] private PlayableDirector startCutscene;

    [SerializeField] private LevelMusicSetup levelMusicSetup;

    /// <summary>
    /// True while the save-slot panel was opened through ContinueGame; it makes SelectSaveSlot
    /// reject empty slots and shows only the continue button.
    /// </summary>
    private bool isContinueMode = false; 
    private HeroData selectedHero;
    /// <summary>
    /// Serves both as an index into saveSlotButtons and as the SaveSystem slot number; -1 means no
    /// slot is chosen.
    /// </summary>
    private int selectedSaveSlot = -1;
    /// <summary>
    /// UpdateButtonsState enables the start button from this flag, while StartGame checks
    /// selectedHero itself.
    /// </summary>
    private bool hasSelectedHero = false;


    private void Awake()
    {
        // HideCharacterSelection opens the save slots panel again, so HideSaveSlots must run after
        // it or that panel would stay visible at launch.
        HideCharacterSelection();
        HideSaveSlots();
        HideSettings();
        HideTitles();
        HideOverwriteConfirmation();
    }

    private void Start()
    {
        if (Singleton<SaveSystem>.Instance == null)
        {
            Debug.LogError("SaveSystem not found!");
            return;
        }

        if (Singleton<GameDataRegistry>.Instance == null)
        {
            Debug.LogError("GameDataRegistry not found!");
            return;
        }

        // Each save slot button gets its array index, which is also the number passed to
        // SaveSystem, so the array order defines slot numbering.
        InitializeSaveSlotButtons();
        UpdateSaveSlotsUI();

        InitializeHeroSelectionButtons();
        UpdateButtonsState();

        UpdateMainMenuContinueButton();

        Debug.Log("MainMenuManager initialized successfully");
    }

    private void InitializeSaveSlotButtons()
    {
        for (int i = 0; i < saveSlotButtons.Length; i++)
        {
            if (saveSlotButtons[i] != null)
            {
                saveSlotButtons[i].Initialize(this, i);
            }
        }
    }

    public void OpenWeb(string url)
    {
        Application.OpenURL(url);
    }

    private void InitializeHeroSelectionButtons()
    {
        if (Singleton<GameDataRegistry>.Instance == null)
        {
            Debug.LogError("GameDataRegistry not found!");
            return;
        }

        HeroData[] heroes = Singleton<GameDataRegistry>.Instance.GetAllHeroes();

        if (heroes == null || heroes.Length == 0)
        {
            Debug.LogError("No heroes found in GameDataRegistry!");
            return;
        }

        Debug.Log($"Found {heroes.Length} heroes in registry");

        // Buttons are paired with heroes by position: button i shows heroes[i]. Extra buttons, and
        // buttons whose hero entry is null, are hidden; with 3 heroes and 4 buttons, the fourth is
        // hidden.
        for (int i = 0; i < heroSelectionButtons.Length; i++)
        {
            if (heroSelectionButtons[i] != null)
            {
                if (i < heroes.Length && heroes[i] != null)
                {
                    heroSelectionButtons[i].Initialize(this, heroes[i]);
                    heroSelectionButtons[i].gameObject.SetActive(true);
                    Debug.Log($"Initialized hero button with: {heroes[i].Name}");
                }
                else
                {
                    heroSelectionButtons[i].gameObject.SetActive(false);
                }
            }
        }
    }

    public void NewGame()
    {
        ShowSaveSlots();
        // SetContinueMode already refreshes the buttons, but with the old slot still set; the
        // refresh below repeats it after the slot and hero are cleared.
        SetContinueMode(false);
        selectedSaveSlot = -1;
        selectedHero = null;
        hasSelectedHero = false;
        UpdateButtonsState();
        DeselectAllSaveSlots();
    }

    public void ContinueGame()
    {
        ShowSaveSlots();
        SetContinueMode(true);
        // Only the slot is cleared here; a hero chosen earlier is kept, though continue mode
        // ignores it.
        selectedSaveSlot = -1;
        UpdateButtonsState();
        DeselectAllSaveSlots();
    }

    public void LoadSelectedGame()
    {
        Debug.Log($"Attempting to load game from slot {selectedSaveSlot}");

        // Repeats the condition UpdateButtonsState uses to enable the continue button: a slot is
        // picked and holds a save.
        if (selectedSaveSlot == -1)
        {
            Debug.LogError("No save slot selected for continue!");
            return;
        }

        if (!Singleton<SaveSystem>.Instance.SaveExists(selectedSaveSlot))
        {
            Debug.LogError("Selected save slot is empty!");
            return;
        }

        if (Singleton<SaveSystem>.Instance == null)
        {
            Debug.LogError("SaveSystem instance is null!");
            return;
        }

        if (Singleton<GlobalGameManager>.Instance == null)
        {
            Debug.LogError("GlobalGameManager instance is null!");
            return;
        }

        if (Singleton<SceneController>.Instance == null)
        {
            Debug.LogError("SceneController instance is null!");
            return;
        }

        // The slot is set on both SaveSystem and GlobalGameManager before LoadGame, so both hold
        // the chosen slot when loading runs.
        Singleton<SaveSystem>.Instance.SetCurrentSlot(selectedSaveSlot);
        Singleton<GlobalGameManager>.Instance.SaveSlot = selectedSaveSlot;

        Singleton<GlobalGameManager>.Instance.LoadGame();

        Debug.Log("Game loaded successfully, starting scene transition...");

        if (Singleton<GlobalCleanupManager>.Instance != null)
        {
            Singleton<GlobalCleanupManager>.Instance.CleanupBeforeSceneLoad();
        }

        // Music is silenced before the scene switch; if levelMusicSetup is unassigned, this step
        // is skipped.
        if (levelMusicSetup != null)
        {
            levelMusicSetup.SetNoMusicState();
        }

        // Loads the Game scene together with MOTD_NewspaperOffice and unloads Menu in one
        // transition; NewGameLoadScene builds the same chain.
        Singleton<SceneController>.Instance.NewTransition().
            Load("Game", "MOTD_NewspaperOffice", true).
            Unload("Menu").
            WithClearUnusedAssets().
            WithOverlay().
            Perform();
    }

    public void ClearAllSaves()
    {
        // Deletes one slot per save slot button, including indexes whose button is null, so the
        // number of buttons sets how many slots are wiped.
        for (int i = 0; i < saveSlotButtons.Length; i++)
        {
            Singleton<SaveSystem>.Instance.DeleteSave(i);
        }

        // After deleting, the slot labels, the main menu continue button and the action buttons
        // are refreshed, and the selection is dropped because it may point to a deleted save.
        UpdateSaveSlotsUI();
        UpdateMainMenuContinueButton();
        selectedSaveSlot = -1;
        UpdateButtonsState();
        DeselectAllSaveSlots();
        Debug.Log("All saves cleared");
    }

    public void ShowSettings() => SettingsUI.SetActive(true);

    public void HideSettings() => SettingsUI.SetActive(false);

    public void ShowTitles() => TitlesUI.SetActive(true);

    public void HideTitles() => TitlesUI.SetActive(false);

    /// <summary>
    /// Each time the panel opens, the slot buttons are refreshed so they reflect saves made or
    /// deleted since it was last shown.
    /// </summary>
    public void ShowSaveSlots()
    {
        SaveSlotsUI.SetActive(true);
        UpdateSaveSlotsUI();
    }

    public void HideSaveSlots() => SaveSlotsUI.SetActive(false);

    /// <summary>
    /// Replaces the save slots panel and resets any hero choice, so a hero must be picked again on
    /// each visit.
    /// </summary>
    public void ShowCharacterSelection()
    {
        HideSaveSlots();
        CharacterSelectionUI.SetActive(true);
        UpdateCharacterSelectionUI();
    }

    /// <summary>
    /// Closing character selection always returns to the save slots panel, not to the main menu.
    /// </summary>
    public void HideCharacterSelection()
    {
        CharacterSelectionUI.SetActive(false);
        ShowSaveSlots();
    }

    public void ShowOverwriteConfirmation() => OverwriteConfirmationUI.SetActive(true);

    public void HideOverwriteConfirmation() => OverwriteConfirmationUI.SetActive(false);

    /// <summary>
    /// Refreshes the buttons at once, using whatever slot is still selected at that moment.
    /// </summary>
    public void SetContinueMode(bool continueMode)
    {
        isContinueMode = continueMode;
        UpdateButtonsState();
    }

    public void ExitApplication()
    {
        Application.Quit();
    }

    /// <summary>
    /// slotIndex must be a valid index into saveSlotButtons. The previous highlight is cleared
    /// first so that only one slot is highlighted.
    /// </summary>
    public void SelectSaveSlot(int slotIndex)
    {
        Debug.Log($"SelectSaveSlot called: slotIndex={slotIndex}, isContinueMode={isContinueMode}");

        DeselectAllSaveSlots();

        selectedSaveSlot = slotIndex;

        if (saveSlotButtons[slotIndex] != null)
        {
            saveSlotButtons[slotIndex].SetSelected(true);
        }

        // In continue mode an empty slot cannot be chosen: the highlight and the selection are
        // undone, so the continue button stays disabled.
        if (isContinueMode)
        {
            bool hasSave = Singleton<SaveSystem>.Instance.SaveExists(slotIndex);
            Debug.Log($"Continue mode: save exists = {hasSave}");

            if (hasSave)
            {
                UpdateButtonsState();
            }
            else
            {
                Debug.Log("Empty slot selected in continue mode, deselecting");
                selectedSaveSlot = -1;
                if (saveSlotButtons[slotIndex] != null)
                {
                    saveSlotButtons[slotIndex].SetSelected(false);
                }
                UpdateButtonsState();
            }
        }
        else
        {
            // In new-game mode an occupied slot stays selected but opens the overwrite prompt. The
            // buttons are refreshed only once the prompt is answered through OnSaveSlotConfirmed
            // or OnSaveSlotCancelled.
            if (Singleton<SaveSystem>.Instance.SaveExists(slotIndex))
            {
                Debug.Log("Save exists, showing overwrite confirmation");
                ShowOverwriteConfirmation();
            }
            else
            {
                Debug.Log("Empty slot selected in new game mode");
                UpdateButtonsState();
            }
        }
    }

    /// <summary>
    /// Keeps the selected slot and refreshes the buttons, which enables character selection for
    /// that slot.
    /// </summary>
    public void OnSaveSlotConfirmed()
    {
        Debug.Log("Save slot overwrite confirmed");
        HideOverwriteConfirmation();
        UpdateButtonsState();
    }

    /// <summary>
    /// Cancelling drops both the highlight and the slot index, so character selection is disabled
    /// again.
    /// </summary>
    public void OnSaveSlotCancelled()
    {
        Debug.Log("Save slot overwrite cancelled");
        HideOverwriteConfirmation();
        DeselectAllSaveSlots();
        selectedSaveSlot = -1;
        UpdateButtonsState();
    }

    public void SelectHero(HeroData hero)
    {
        selectedHero = hero;
        hasSelectedHero = true;
        UpdateButtonsState();

        // Highlights only the button whose HeroData compares equal (==) to the chosen hero and
        // turns off all others.
        foreach (var heroButton in heroSelectionButtons)
        {
            if (heroButton != null)
            {
                heroButton.SetSelected(heroButton.HeroData == hero);
            }
        }
    }

    public void StartGame()
    {
        Debug.Log($"Starting new game in slot {selectedSaveSlot} with hero {selectedHero?.Name}");

        // Needs both a slot and a hero. The new game is created and saved for that slot before the
        // cutscene starts.
        if (selectedSaveSlot == -1 || selectedHero == null)
        {
            Debug.LogError("Save slot or hero not selected!");
            return;
        }

        if (Singleton<SaveSystem>.Instance == null)
        {
            Debug.LogError("SaveSystem instance is null!");
            return;
        }

        if (Singleton<GlobalGameManager>.Instance == null)
        {
            Debug.LogError("GlobalGameManager instance is null!");
            return;
        }

        if (Singleton<SceneController>.Instance == null)
        {
            Debug.LogError("SceneController instance is null!");
            return;
        }

        Singleton<SaveSystem>.Instance.SetCurrentSlot(selectedSaveSlot);
        Singleton<GlobalGameManager>.Instance.SaveSlot = selectedSaveSlot;
        Singleton<GlobalGameManager>.Instance.InitializeNewGame(selectedHero);
        Singleton<GlobalGameManager>.Instance.SaveGame();

        if (Singleton<GlobalCleanupManager>.Instance != null)
        {
            Singleton<GlobalCleanupManager>.Instance.CleanupBeforeSceneLoad();
        }

        // Only the cutscene starts here; the scene transition is done by NewGameLoadScene.
        startCutscene.Play();
    }

    /// <summary>
    /// Same transition as at the end of LoadSelectedGame, but without silencing music.
    /// </summary>
    public void NewGameLoadScene()
    {
        Singleton<SceneController>.Instance.NewTransition().
            Load("Game", "MOTD_NewspaperOffice", true).
            Unload("Menu").
            WithClearUnusedAssets().
            WithOverlay().
            Perform();
    }

    private void UpdateButtonsState()
    {
        Debug.Log(
            $"UpdateButtonsState: isContinueMode={isContinueMode}, selectedSaveSlot={selectedSaveSlot}, hasSelectedHero={hasSelectedHero}");

        // Continue mode shows only the continue button, enabled when the selected slot holds a
        // save. For example, slot 1 picked and saved gives enabled; nothing picked (-1) gives
        // disabled.
        if (isContinueMode)
        {
            if (selectCharacterButton != null)
            {
                selectCharacterButton.gameObject.SetActive(false);
            }

            if (startGameButton != null)
            {
                startGameButton.gameObject.SetActive(false);
            }

            if (continueGameButton != null)
            {
                continueGameButton.gameObject.SetActive(true);
                bool canContinue = selectedSaveSlot != -1 &&
                                   Singleton<SaveSystem>.Instance.SaveExists(selectedSaveSlot);
                continueGameButton.interactable = canContinue;
                Debug.Log(
                    $"Continue button active: {continueGameButton.gameObject.activeSelf}, interactable: {continueGameButton.interactable}");
            }
        }
        else
        {
            // New-game mode shows the select-character and start buttons and hides the continue
            // button. Select-character is enabled once a slot is picked, and start once a hero is
            // picked.
            if (selectCharacterButton != null)
            {
                selectCharacterButton.gameObject.SetActive(true);
                selectCharacterButton.interactable = selectedSaveSlot != -1;
            }

            if (startGameButton != null)
            {
                startGameButton.gameObject.SetActive(true);
                startGameButton.interactable = hasSelectedHero;
            }

            if (continueGameButton != null)
            {
                continueGameButton.gameObject.SetActive(false);
            }
        }

        // In both modes the clear-saves button is enabled whenever any slot holds a save.
        if (clearSavesButton != null)
        {
            clearSavesButton.interactable = HasAnySaves();
        }
    }

    /// <summary>
    /// Refreshed only at start and after clearing saves, whereas UpdateButtonsState runs on most
    /// selection changes.
    /// </summary>
    private void UpdateMainMenuContinueButton()
    {
        if (mainMenuContinueButton != null)
        {
            bool hasSaves = HasAnySaves();
            mainMenuContinueButton.interactable = hasSaves;
            Debug.Log($"Main menu continue button updated: interactable = {hasSaves}");
        }
        else
        {
            Debug.LogWarning("Main menu continue button is not assigned!");
        }
    }

    private bool HasAnySaves()
    {
        // Checks slots 0 to saveSlotButtons.Length-1 and stops at the first save found; saves in
        // higher slot numbers are not checked.
        for (int i = 0; i < saveSlotButtons.Length; i++)
        {
            if (Singleton<SaveSystem>.Instance.SaveExists(i))
            {
                return true;
            }
        }

        return false;
    }

    private void UpdateSaveSlotsUI()
    {
        for (int i = 0; i < saveSlotButtons.Length; i++)
        {
            if (saveSlotButtons[i] != null)
            {
                saveSlotButtons[i].UpdateUI();
            }
        }
    }

    private void UpdateCharacterSelectionUI()
    {
        // Clearing the hero here means StartGame cannot run with a hero chosen on an earlier
        // visit.
        selectedHero = null;
        hasSelectedHero = false;

        foreach (var heroButton in heroSelectionButtons)
        {
            if (heroButton != null)
            {
                heroButton.SetSelected(false);
            }
        }

        UpdateButtonsState();
    }

    /// <summary>
    /// Only clears highlights; resetting selectedSaveSlot is left to the caller.
    /// </summary>
    private void DeselectAllSaveSlots()
    {
        foreach (var saveSlotButton in saveSlotButtons)
        {
            if (saveSlotButton != null)
            {
                saveSlotButton.SetSelected(false);
            }
        }
    }
}
