/*
 * Runs the turn cycle player, enemy, chaos, then player again. Each phase sets currentPhase and
 * isPlayerTurn, shows or hides the player UI through UIManager, and spawns a floating localized
 * phase label. EndPlayerTurn is the way out of the player phase. The enemy and chaos phases run as
 * coroutines that wait on EnemyManager, battle completion, StoryManager and EventStateManager
 * before they start the next phase. The chaos phase either completes the story card with evidence,
 * or raises chaos and then resolves the intrigue, waits out an active event, or draws a contact
 * card.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using DG.Tweening;
using graphtest;
using DamageNumbersPro;
using UnityEngine.Localization;

public class PhaseManager : Singleton<PhaseManager> 
{
    [Header("Phase Display")]
    [SerializeField] private CanvasGroup phaseDisplay;
    [SerializeField] private TMP_Text phaseText;
    
    [SerializeField] private RectTransform rectParent;
    [SerializeField] private DamageNumberGUI playerPrefab;
    [SerializeField] private DamageNumberGUI enemyPrefab;
    [SerializeField] private DamageNumberGUI chaosPrefab;
    
    [SerializeField] private float displayDuration = 2f;

    [SerializeField] private LocalizedString playerPhaseLocString;
    [SerializeField] private LocalizedString enemyPhaseLocString;
    [SerializeField] private LocalizedString chaosPhaseLocString;
    
    [SerializeField] private List<AudioClip> playerStateStartClip;
    [SerializeField] private List<AudioClip> enemyStateStartClip;
    [SerializeField] private List<AudioClip> chaousStateSrartClip;

    [Header("Enemy Phase UI")]
    [SerializeField] private EnemyPhaseUIController enemyPhaseUIController;

    /// <summary>
    /// Set at the start of the player, enemy and chaos phases; read by EndPlayerTurn and
    /// GetCurrentPhase.
    /// </summary>
    private GamePhase currentPhase;
    private bool isWaitingForBattle = false;
	/// <summary>
	/// Public flag kept alongside GameManager.isPlayerTurn; the phase starts, ShowPlayerUI and
	/// HidePlayerUI all write it.
	/// </summary>
	public bool isPlayerTurn = false;
    private bool hasResolvedIntrigueThisChaosPhase = false;
    
    void Start()
    {
        // Subscribed here and removed in OnDestroy, so the static event does not call back into a
        // destroyed manager.
        MatchSetupSystem.OnBattleVictory += OnBattleVictory;
        
        // The first turn begins as soon as the manager starts.
        StartPlayerPhase();
    }
    
    void OnDestroy()
    {
        MatchSetupSystem.OnBattleVictory -= OnBattleVictory;
    }
    
    public void StartPlayerPhase()
    {
        currentPhase = GamePhase.PlayerPhase;
        isPlayerTurn = true;

        hasResolvedIntrigueThisChaosPhase = false;

        StartCoroutine(ShowPhaseAnimation(playerPrefab, playerPhaseLocString));
        
        // The player UI stays hidden while StoryManager shows a card; if StoryManager does not
        // exist, the UI is not shown either.
        if (Singleton<StoryManager>.Instance != null && !Singleton<StoryManager>.Instance.IsShowingCard())
        {
            ShowPlayerUI();
        }
        
        
        if (GameManager.Instance != null && GameManager.Instance.player != null)
        {
            GameManager.Instance.player.ResetMovementPoints();
            
            GameManager.Instance.isPlayerTurn = true;
        }

		// Random.Range with ints excludes the upper bound, so any index in the list can be picked;
		// the list must not be empty.
		Singleton<SoundSystem>.Instance.ui_audioAS.PlayOneShot(playerStateStartClip[Random.Range(0, playerStateStartClip.Count)]);
    }
    
    public void StartEnemyPhase()
    {
        isPlayerTurn = false;
        currentPhase = GamePhase.EnemyPhase;
        
        HidePlayerUI();

        // With no enemies, the label and counter UI are skipped and processing starts at once,
        // which then passes on to the chaos phase.
        if (EnemyManager.Instance.AllEnemies.Count > 0)
        {


            if (enemyPhaseUIController != null)
            {
                // The acted-enemy tracking is reset before the counter is shown, so each enemy
                // phase starts fresh.
                enemyPhaseUIController.ResetActedEnemies();
                enemyPhaseUIController.ShowEnemyCountUI();
            }
    
            StartCoroutine(ShowPhaseAnimation(enemyPrefab, enemyPhaseLocString,
                onComplete: () =>
                {
                    StartCoroutine(ProcessEnemyPhase());
                }));
        }
        else
        {
            StartCoroutine(ProcessEnemyPhase());
        }
    }
    
    public void StartChaosPhase()
    {
        isPlayerTurn = false;
        currentPhase = GamePhase.ChaosPhase;
        
        HidePlayerUI();
        
        hasResolvedIntrigueThisChaosPhase = false;
        StartCoroutine(
            ShowPhaseAnimation(chaosPrefab, chaosPhaseLocString,
                onComplete: () =>
                {
                    UIManager.Instance.SetActiveEndButton();
                    StartCoroutine(ProcessChaosPhase());
                }));
    }
    
    private IEnumerator ProcessEnemyPhase()
    {
        Debug.Log("=== ENEMY PHASE ===");

        // A dead player stops the loop here, and no further phase is started.
        if (GameManager.Instance.player.Health <= 0)
        {
            yield break;
        }

        UIManager.Instance.SetActiveEndButton();

        Debug.Log("END PRESSED = FALSE");
        
        if (EnemyManager.Instance.AllEnemies.Count > 0)
        {
            if (EnemyManager.Instance != null)
            {
                // Hunter movement and then combat run as nested coroutines, each awaited in full,
                // with 0.5 s pauses after them.
                yield return StartCoroutine(EnemyManager.Instance.ProcessHunterMovement());

                yield return new WaitForSeconds(0.5f);

                yield return StartCoroutine(EnemyManager.Instance.ProcessCombatPhase());

                yield return new WaitForSeconds(0.5f);
            }
        }

        // If combat opened a battle, waits for GameManager to report it finished, plus 1 s, before
        // moving on to the chaos phase.
        if (MatchSetupSystem.Instance.isBattle)
        {
            yield return new WaitUntil(() => GameManager.Instance.IsBattleFinished);

            yield return new WaitForSeconds(1f);
        }

        if (enemyPhaseUIController != null)
        {
            enemyPhaseUIController.HideEnemyCountUI();
        }

        StartChaosPhase();
    }

    private void ShowPlayerUI()
    {
		isPlayerTurn = true;
        if (UIManager.Instance != null)
        {
            UIManager.Instance.ShowGameUI();
            UIManager.Instance.SetEndTurnButtonInteractable(true);
            Debug.Log("Player UI shown and enabled");
        }
    }
    
    private void HidePlayerUI()
    {
		isPlayerTurn = false;
        if (UIManager.Instance != null)
        {
            UIManager.Instance.HideGameUI();
            UIManager.Instance.SetEndTurnButtonInteractable(false);
            Debug.Log("Player UI hidden and disabled");
        }
    }
    
    private void OnBattleVictory()
    {
        // Victory events change nothing here unless isWaitingForBattle is set.
        if (isWaitingForBattle)
        {
            isWaitingForBattle = false;
            Debug.Log("Битва завершена, запускаем фазу хаоса");
            StartChaosPhase();
        }
    }

    private IEnumerator ProcessChaosPhase()
    {
        Debug.Log("=== CHAOS PHASE ===");
    
        Debug.Log($"IsEventActive: {Singleton<EventStateManager>.Instance?.IsEventActive}");
        Debug.Log($"IsShowingCard: {Singleton<StoryManager>.Instance?.IsShowingCard()}");

        // As in the enemy phase, a dead player ends the cycle here.
        if (GameManager.Instance.player.Health <= 0)
        {
            yield break;
        }

        bool storyCompletedByEvidence = false;

        StoryCardData currentStory = Singleton<StoryManager>.Instance?.GetCurrentStoryCard();
        // A RequiredEvidence of 0 means evidence cannot finish the card. With 3 required and 4
        // held, 3 are removed and the card completes.
        if (currentStory != null && currentStory.RequiredEvidence > 0)
        {
            int currentEvidence = Singleton<ResourcesSystem>.Instance?.Evidence ?? 0;
            if (currentEvidence >= currentStory.RequiredEvidence)
            {
                Debug.Log($"Завершаем карту истории '{currentStory.CardName}' с помощью улик. Требуется: {currentStory.RequiredEvidence}, есть: {currentEvidence}");
                Singleton<ResourcesSystem>.Instance?.RemoveEvidence(currentStory.RequiredEvidence);

                // Завершаем текущую карту истории
                Singleton<StoryManager>.Instance.CompleteCurrentStoryCard();

                storyCompletedByEvidence = true;
                // Ждем завершения анимации карты историии и события перед продолжением
                yield return new WaitUntil(() =>
                    !Singleton<StoryManager>.Instance.IsShowingCard() &&
                    !Singleton<StoryManager>.Instance.IsWaitingForCompletionEvent() &&
                    !Singleton<EventStateManager>.Instance.IsEventActive);
                
                Debug.Log("Карта истории завершена через улики - пропускаем стандартную фазу хаоса");
            }
        }
        // The evidence branch replaces the rest of the chaos phase: no chaos is added and no card
        // is drawn.
        if (storyCompletedByEvidence)
        {
            
            yield return new WaitForSeconds(0.5f);
            StartPlayerPhase();
            yield break;
        }
    
        if (ChaosManager.Instance != null)
        {
            ChaosManager.Instance.IncreaseChaos(1);
            // 0.6 s is longer than ChaosManager's 0.5 s animation and delayed check, so the reads
            // below come after both.
            yield return new WaitForSeconds(0.6f); 
        }

        // ChaosManager's own delayed check tests the same condition and, running first, resolves
        // the intrigue; the next branch then waits for its event and skips the contact card.
        if (Singleton<StoryManager>.Instance != null && Singleton<StoryManager>.Instance.HasActiveIntrigue() &&
            ChaosManager.Instance.GetCurrentChaos() >= ChaosManager.Instance.GetMaxChaos())
        {
            Debug.Log($"Условие для разрешения интриги выполнено: хаос {ChaosManager.Instance.GetCurrentChaos()}/{ChaosManager.Instance.GetMaxChaos()}");
        
            Singleton<StoryManager>.Instance.ResolveCurrentIntrigue();
        
            yield return new WaitUntil(() => !Singleton<EventStateManager>.Instance.IsEventActive);
            Debug.Log("Специальное событие интриги завершено");
            Debug.Log("Карта козней разрешена - пропускаем карту контакта");
        }
        else if (Singleton<EventStateManager>.Instance.IsEventActive)
        {
            yield return new WaitUntil(() => !Singleton<EventStateManager>.Instance.IsEventActive);
        }
        else
        {
            if (Singleton<StoryManager>.Instance != null)
            {
                Debug.Log("Вытягиваем обычную карту контакта");
                Singleton<StoryManager>.Instance.DrawContactCard();
                
                // Unlike the other branches, this wait also holds until EventStateManager exists.
                yield return new WaitUntil(() => 
                    Singleton<EventStateManager>.Instance != null && 
                    !Singleton<EventStateManager>.Instance.IsEventActive);
            }
        }

        yield return new WaitForSeconds(0.5f);
        
        // Every path that reaches the end of the chaos phase starts a new player phase.
        StartPlayerPhase();
    }
    
    private IEnumerator ShowPhaseAnimation(DamageNumberGUI prefab, LocalizedString localizedString, System.Action onComplete = null)
    {
        // A null or empty localized string still spawns a placeholder label and still calls
        // onComplete, so the phase goes on; the null path waits 1 s first.
        if (localizedString == null)
        {
            Debug.LogError("[PhaseManager] LocalizedString is NULL!");
            prefab.SpawnGUI(rectParent, Vector2.zero, "LOC_ERROR: NULL");
            yield return new WaitForSeconds(1f);
            onComplete?.Invoke();
            yield break;
        }

        if (localizedString.IsEmpty)
        {
            string fieldName = "unknown";
            // Compares by reference to find which inspector field to name in the error.
            if (localizedString == playerPhaseLocString) fieldName = "playerPhaseLocString";
            else if (localizedString == enemyPhaseLocString) fieldName = "enemyPhaseLocString";
            else if (localizedString == chaosPhaseLocString) fieldName = "chaosPhaseLocString";
            
            Debug.LogError($"[PhaseManager] Пустой LocalizedString в поле '{fieldName}'. Убедитесь, что в инспекторе выбраны Table и Entry.");
            prefab.SpawnGUI(rectParent, Vector2.zero, "PHASE TEXT MISSING (" + fieldName + ")");
            yield return null;
            onComplete?.Invoke();
            yield break;
        }

        string phaseTextStr = localizedString.GetLocalizedString();
        
        prefab.SpawnGUI(rectParent, Vector2.zero, phaseTextStr);
        
        // onComplete runs one frame after the label spawns, not after the label's own animation
        // ends.
        yield return null;
        onComplete?.Invoke();
    }

    public void EndPlayerTurn()
    {
        // Presses outside the player phase are ignored; StartEnemyPhase changes the phase, so a
        // repeated end-turn cannot start a second enemy phase.
        if (currentPhase != GamePhase.PlayerPhase) return;
        
        isPlayerTurn = false;

        if (GameManager.Instance != null)
        {
            GameManager.Instance.isPlayerTurn = false;
        }
        
        Singleton<SoundSystem>.Instance.EndTurnSound();
        
        StartEnemyPhase();
    }
    
    public GamePhase GetCurrentPhase()
    {
        return currentPhase;
    }
}
