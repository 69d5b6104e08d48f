/*
 * Switches the game between exploration and battle. SetupBattle loads the hero's perks and hand
 * size, marks the battle as running, swaps canvases, URP overlay cameras and Cinemachine
 * priorities to the battle view, and hands the hero, enemies and deck to their systems. It then
 * runs ResetHand to queue the opening player turn. Victory and defeat arrive as VictoryGA and
 * DefeatGA actions, whose performers are attached in OnEnable. The victory path ends in
 * EndOfBattle, which writes the hero's health back to the player and restores the exploration
 * view; the defeat path ends by showing the defeat screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Unity.Cinemachine;
using DG.Tweening;
using UnityEngine.Rendering.Universal;
using graphtest;


public class MatchSetupSystem : Singleton<MatchSetupSystem>
{

    public HeroData heroData;
   

    /// <summary>
    /// Overwritten from player.heroData.Perks at every SetupBattle, so any value set in the
    /// Inspector is replaced before it is used.
    /// </summary>
    [SerializeField] private List<PerkData> perkDatas;

    /// <summary>
    /// explorationOverlay and diceOverlay are added to and removed from mainCamera's URP camera
    /// stack together, and battleOverlay takes their place during a battle.
    /// </summary>
    [SerializeField] private Camera mainCamera;
    [SerializeField] private Camera explorationOverlay;
    [SerializeField] private Camera battleOverlay;
    [SerializeField] private Camera diceOverlay;

    [SerializeField] private CanvasGroup explorationCanvasGroup;
    [SerializeField] private CanvasGroup battleCanvasGroup;

    /// <summary>
    /// The two virtual cameras are switched by priority: whichever holds 1 wins over the one at 0.
    /// </summary>
    [SerializeField] private CinemachineCamera explorationCamera;
    [SerializeField] private CinemachineCamera battleCamera;

    [SerializeField] private List<EnemyData> defaultEnemyDatas;

    [SerializeField] private GameObject DefeatScreen;
    
    public Player player;

    /// <summary>
    /// Number of cards ResetHand draws. SetupBattle resets it from the hero's CardsInHand, so the
    /// default of 5 is replaced there.
    /// </summary>
    public int countOfCardsInHand = 5;

    public HeroView hero;
    /// <summary>
    /// Raised from Victory before the one-second pause and EndOfBattle, so subscribers run while
    /// isBattle is still true.
    /// </summary>
    public static System.Action OnBattleVictory; // СОБЫТИЕ ПОБЕДЫ

    /// <summary>
    /// True from SetupBattle until EndOfBattle. PotionButton reads it to decide whether the potion
    /// effect is shown on the hero view.
    /// </summary>
    public bool isBattle = false;
    /// <summary>
    /// Passed unchanged to HeroSystem.Setup when the hero view is created.
    /// </summary>
    public bool AlternativeView = false; // вид размерный или без размера
    
    [SerializeField] private bool isPlayerTurnInBattle = false;
    
    private List<EnemyView> currentEnemies = new List<EnemyView>();
    
    public bool IsPlayerTurnInBattle 
    { 
        get => isPlayerTurnInBattle; 
        set 
        { 
            isPlayerTurnInBattle = value; 
            Debug.Log($"Ход игрока в бою: {value}");
        } 
    }

    /// <summary>
    /// Make VictoryPerformer and DefeatPerformer return early on a repeated action within one
    /// battle. SetupBattle clears both.
    /// </summary>
    bool victory;
    bool defeat;

    /// <summary>
    /// The performers are attached only while this component is enabled and are detached again in
    /// OnDisable.
    /// </summary>
    void OnEnable()
    {
        ActionSystem.AttachPerformer<VictoryGA>(VictoryPerformer);
        ActionSystem.AttachPerformer<DefeatGA>(DefeatPerformer);
    }

    void OnDisable()
    {
        ActionSystem.DetachPerformer<VictoryGA>();
        ActionSystem.DetachPerformer<DefeatGA>();
    }


    void Start()
    {
        isBattle = false;
    }

    /// <summary>
    /// Order matters. Old views and tweens are cleared first, perks are rebuilt from the hero data,
    /// flags are reset, and the view is switched. ResetHand starts only after the hero, enemies and
    /// deck are set up. globalEnemies and EnvironmentId are passed on unchanged.
    /// </summary>
    public void SetupBattle(List<EnemyData> enemyDatas, List<Enemy> globalEnemies = null, int EnvironmentId = 0)
    {
        CleanupPreviousBattle();
        
        // perks

        perkDatas = player.heroData.Perks;

        // Clearing before adding keeps perks from the previous battle from stacking on the new
        // ones.
        PerkSystem.Instance.ClearAllPerks();

        foreach (var perkData in perkDatas)
        {
            PerkSystem.Instance.AddPerk(new Perk(perkData));
        }
        //perks
        countOfCardsInHand = player.heroData.CardsInHand;
        //cards


        victory = false;
        defeat = false;
        isBattle = true;
        // Сбрасываем флаг окончания боя
        MusicManager.Instance.ChangeMusicState(MusicState.Combat);

        // Set false here and back to true only at the very end of VictoryPerformer.
        graphtest.GameManager.Instance.IsBattleFinished = false;

        SetupEnvironment.Instance.SetEnvironment(EnvironmentId);

        CanvasSwitch(explorationCanvasGroup, false);
        CanvasSwitch(battleCanvasGroup, true);

        var cameraData = mainCamera.GetUniversalAdditionalCameraData();

        // The exploration and dice overlays are removed as a pair, keyed on whether the
        // exploration overlay is present. EndOfBattle adds them back the same way.
        if (cameraData.cameraStack.Contains(explorationOverlay))
        {
            cameraData.cameraStack.Remove(explorationOverlay);
            cameraData.cameraStack.Remove(diceOverlay);
        }

        

        // The Contains check keeps the battle overlay from being stacked twice when SetupBattle
        // runs again.
        if (!cameraData.cameraStack.Contains(battleOverlay))
        {
            cameraData.cameraStack.Add(battleOverlay);
        }

        explorationCamera.Priority = 0;

        battleCamera.Priority = 1;

        // hero is kept so that EndOfBattle can copy its CurrentHealth back into player.Health.
        hero = HeroSystem.Instance.Setup(player.heroData, player.Health, AlternativeView);

        // Передаем всех врагов, выбранных для боя
        EnemySystem.Instance.Setup(enemyDatas, globalEnemies);

        CardSystem.Instance.Setup(player.deck);

        // Runs as a coroutine because ResetHand waits between its actions.
        StartCoroutine(ResetHand());
    }
    /// <summary>
    /// Searches the whole scene for EnemyView and CardView objects rather than relying on
    /// currentEnemies. It clears enemy status effects and destroys enemies and cards, while the
    /// hero is kept with only its effects cleared. DOTween.KillAll stops every running tween, not
    /// only battle ones.
    /// </summary>
    private void CleanupPreviousBattle()
    {
        // Очищаем предыдущий герой - ТОЛЬКО ЭФФЕКТЫ
        if (hero != null)
        {
            var heroCombatant = hero.GetComponent<CombatantView>();
            if (heroCombatant != null)
            {
                heroCombatant.ClearAllStatusEffectsImmediate();
            }
        }

        // Очищаем предыдущих врагов
        var allEnemies = FindObjectsOfType<EnemyView>();
        foreach (var enemy in allEnemies)
        {
            if (enemy != null && enemy.gameObject != null)
            {
                var combatant = enemy.GetComponent<CombatantView>();
                if (combatant != null)
                {
                    combatant.ClearAllStatusEffectsImmediate();
                }
                Destroy(enemy.gameObject);
            }
        }
        currentEnemies.Clear();

        // Очищаем карты в руке
        if (CardSystem.Instance != null)
        {
            var oldCardViews = FindObjectsOfType<CardView>();
            foreach (var cardView in oldCardViews)
            {
                if (cardView != null && cardView.gameObject != null)
                {
                    Destroy(cardView.gameObject);
                }
            }
        }

        // Убиваем все анимации DOTween
        DOTween.KillAll();
    }

    /// <summary>
    /// Performs the player-turn, mana-refill and draw actions half a second apart. With
    /// countOfCardsInHand at 5, five cards are requested about one second after the turn action.
    /// </summary>
    public IEnumerator ResetHand()
    {
        PlayerTurnGA playerTurnGA = new();
        ActionSystem.Instance.Perform(playerTurnGA, null);
        yield return new WaitForSeconds(0.5f);
        RefillManaGA refillManaGA = new();
        ActionSystem.Instance.Perform(refillManaGA, null);
        yield return new WaitForSeconds(0.5f);
        DrawCardsGA drawCards = new(countOfCardsInHand);
        ActionSystem.Instance.Perform(drawCards, null);
    }

    /// <summary>
    /// Enemy views stay in the scene with only their effects cleared; CleanupPreviousBattle
    /// destroys them at the next SetupBattle. The battle canvas is not touched here because the
    /// victory path hides it before calling this.
    /// </summary>
    public void EndOfBattle()
    {
        isBattle = false;
        player.Health = hero.CurrentHealth;

        PerkSystem.Instance.ClearAllPerks();

        // Очищаем героя - ТОЛЬКО ЭФФЕКТЫ
        if (hero != null)
        {
            var heroCombatant = hero.GetComponent<CombatantView>();
            if (heroCombatant != null)
            {
                heroCombatant.ClearAllStatusEffectsImmediate();
            }
        }

        // Очищаем всех врагов
        var allEnemies = FindObjectsOfType<EnemyView>();
        foreach (var enemy in allEnemies)
        {
            if (enemy != null)
            {
                var combatant = enemy.GetComponent<CombatantView>();
                if (combatant != null)
                {
                    combatant.ClearAllStatusEffectsImmediate();
                }
            }
        }

        CanvasSwitch(explorationCanvasGroup, true);

        if (EventStateManager.Instance != null)
        {
            EventStateManager.Instance.ForceResetEventState();
        }

        var cameraData = mainCamera.GetUniversalAdditionalCameraData();

        // Adds the exploration and dice overlays back as a pair, mirroring SetupBattle.
        if (!cameraData.cameraStack.Contains(explorationOverlay))
        {
            cameraData.cameraStack.Add(explorationOverlay);

            cameraData.cameraStack.Add(diceOverlay);
        }

        if (cameraData.cameraStack.Contains(battleOverlay))
        {
            cameraData.cameraStack.Remove(battleOverlay);
        }

        explorationCamera.Priority = 1;

        battleCamera.Priority = 0;

        MusicManager.Instance.ChangeMusicState(MusicState.Exploration);

        // Запускаем событие с небольшой задержкой
        StartCoroutine(TriggerPendingEventDelayed());
    }

    /// <summary>
    /// Waits half a second after the view switch before asking GameManager to trigger its pending
    /// event. EventStateManager's state was force-reset in EndOfBattle just before.
    /// </summary>
    IEnumerator TriggerPendingEventDelayed()
    {
        yield return new WaitForSeconds(0.5f);
        //debug
        if (GameManager.Instance != null)
        {
            Debug.Log("=== TriggerPendingEvent ===");
            
            Debug.Log($"IsEventActive перед запуском: {EventStateManager.Instance?.IsEventActive}");
            
            GameManager.Instance.TriggerPendingEvent();
        }
    }

    

    /// <summary>
    /// Plays the jingle, clears hero effects, hides the battle canvas and raises the victory event,
    /// then pauses one second and runs EndOfBattle. IsBattleFinished is set last, so anything
    /// reading it sees the finish only after the exploration view is restored.
    /// </summary>
    IEnumerator VictoryPerformer(VictoryGA victoryGA)
    {
        if (victory) yield break;
        victory = true;

        MusicManager.Instance.PlayJingle(MusicState.Victory);

        if (hero != null)
        {
            var heroCombatant = hero.GetComponent<CombatantView>();
            if (heroCombatant != null)
            {
                heroCombatant.ClearAllStatusEffectsImmediate();
            }
        }

        CanvasSwitch(battleCanvasGroup, false);

        Victory();
        yield return new WaitForSeconds(1f);

        EndOfBattle(); // Выход из боя

        if (graphtest.GameManager.Instance != null)
        {
            graphtest.GameManager.Instance.IsBattleFinished = true;
        }
    }

    /// <summary>
    /// Clears the hand and hides the battle canvas. After one second the hero scales to zero over
    /// 0.25 s, and one second after that the defeat screen appears, about 2.25 s after the action.
    /// It does not call EndOfBattle, so isBattle remains true.
    /// </summary>
    IEnumerator DefeatPerformer(DefeatGA defeatGA)
    {
        if (defeat) yield break;
        defeat = true;

        MusicManager.Instance.PlayJingle(MusicState.Defeat);

        if (hero != null)
        {
            var heroCombatant = hero.GetComponent<CombatantView>();
            if (heroCombatant != null)
            {
                heroCombatant.ClearAllStatusEffectsImmediate();
            }
        }

        if (CardSystem.Instance != null)
        {
            CardSystem.Instance.ForceClearHandAfterBattle();
        }

        CanvasSwitch(battleCanvasGroup, false);

        yield return new WaitForSeconds(1f);

        if (hero != null && hero.transform != null)
        {
            var tween = hero.transform.DOScale(Vector3.zero, 0.25f);
            yield return tween.WaitForCompletion();
        }

        yield return new WaitForSeconds(1f);

        Defeat();

        yield return new WaitForSeconds(1f);
    }
    public void Victory()
    {
        Debug.Log("ПОБЕДА");
        OnBattleVictory?.Invoke();

    }

   

    public void Defeat()
    {
        DefeatScreen.SetActive(true);
    }

    /// <summary>
    /// Hides a canvas by alpha instead of deactivating it, and switches raycast blocking and
    /// interactivity along with it so a hidden canvas takes no clicks.
    /// </summary>
    void CanvasSwitch(CanvasGroup group, bool turnOn)
    {
        group.alpha = turnOn ? 1 : 0;
        group.blocksRaycasts = turnOn;
        group.interactable = turnOn;
    }
}
