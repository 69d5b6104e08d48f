/*
 * A scene singleton that, while enabled, attaches coroutine performers to ActionSystem for event
 * card, hero health, enemy spawning, decision marker, contact deck, scene loading, Unity event and
 * skill check actions, and detaches them when disabled. Drawing a card into an empty hand starts
 * an event through EventStateManager unless one is already active, and discarding all cards clears
 * the hand and ends the event, so the hand list is the state these two performers share. The spawn
 * performers drop the cell the player stands on from the target cells, pick cells at random and
 * pass each enemy to EnemyManager. The skill check performer waits for a dice roll callback and
 * then queues the matching outcome actions as reactions.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DamageNumbersPro;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using MoreMountains.Feedbacks;
using UnityEngine.Localization;

/// <summary>
/// Extended EventCardSystem that integrates with the graphtest (main) system
/// Provides event card handling, hero health changes, enemy spawning and scene loading
/// </summary>
public class ExtendedEventCardSystem : Singleton<ExtendedEventCardSystem> 
{
	
    /// <summary>
    /// Holds the event card views: DrawCard adds each new view to it and the discard performer
    /// takes them back out card by card.
    /// </summary>
    [SerializeField] private EventPlaceView eventPlaceView;
    /// <summary>
    /// New card views are created at this point's position and rotation.
    /// </summary>
    [SerializeField] private Transform drawPilePoint;
    /// <summary>
    /// Discarded views move to this position while shrinking to zero scale, both over 0.15 seconds.
    /// </summary>
    [SerializeField] private Transform discardPilePoint;
    [SerializeField] private Transform parent;
    
    /// <summary>
    /// Damage, heal and death resistance popups are spawned under this rect at position zero.
    /// </summary>
    [SerializeField] private RectTransform DNparent;

    /// <summary>
    /// Played after every health change that is not positive, together with a hurt clip.
    /// </summary>
    [SerializeField] private MMFeedbacks ExplorationDamageFeedback;
    [Header("Damage Nubmers Prefabs")]
    [SerializeField] private DamageNumberGUI damagePrefab;
    [SerializeField] private DamageNumberGUI healPrefab;
    /// <summary>
    /// Shown with the localized text only when a non-lethal change would have brought health to
    /// zero or below.
    /// </summary>
    [SerializeField] private DamageNumberGUI deathResistencePrefab;
    [SerializeField] private LocalizedString deathResistenceLocText;
    
    [Header("Audio")]
    [SerializeField] private AudioClip[] drawCardClip;
    
    [Header("Audio")]
    [SerializeField] private AudioClip[] discardCardClip;
    
    /// <summary>
    /// Activated by the health performer when health is zero or below after a change.
    /// </summary>
    public GameObject defeatScreen;
    
    private readonly List<EventCard> drawPile = new();
    /// <summary>
    /// Collects the card model of every view passed to DiscardCard.
    /// </summary>
    private readonly List<EventCard> discardPile = new();
    /// <summary>
    /// Cards drawn during the current event; an empty hand marks the next draw as the start of an
    /// event, and the discard performer empties it.
    /// </summary>
    private readonly List<EventCard> hand = new();
    private AudioClip tmpClip;
    
    // Флаг, указывающий, было ли событие запущено этой системой
    private bool isEventStartedByThisSystem = false;

    /// <summary>
    /// Attaches performers by action type; OnDisable detaches the same eleven types, so the two
    /// lists have to be kept in step.
    /// </summary>
    private void OnEnable()
    {
        ActionSystem.AttachPerformer<DrawEventCardsGA>(DrawCardsPerformer);
        ActionSystem.AttachPerformer<DiscardAllEventCardsGA>(DiscardAllCardsPerformer);
        ActionSystem.AttachPerformer<ChangeHeroHealthGA>(ChangeHeroHealthPerformer);
        ActionSystem.AttachPerformer<SpawnEnemiesGA>(SpawnEnemiesPerformer);
        ActionSystem.AttachPerformer<AddDecisionMarkerGA>(AddDecisionMarkerPerformer);
        ActionSystem.AttachPerformer<GroupedSpawnEnemiesGA>(GroupedSpawnEnemiesPerformer);
        ActionSystem.AttachPerformer<ClearContactDeckGA>(ClearContactDeckPerformer);
        ActionSystem.AttachPerformer<AddCardsToContactDeckGA>(AddCardsToContactDeckPerformer);
        ActionSystem.AttachPerformer<LoadSceneGA>(LoadScenePerformer);
        ActionSystem.AttachPerformer<ExecuteUnityEventsGA>(ExecuteUnityEventsPerformer);
        ActionSystem.AttachPerformer<SkillCheckGA>(SkillCheckPerformer);
    }

    private void OnDisable()
    {
        ActionSystem.DetachPerformer<DrawEventCardsGA>();
        ActionSystem.DetachPerformer<DiscardAllEventCardsGA>();
        ActionSystem.DetachPerformer<ChangeHeroHealthGA>();
        ActionSystem.DetachPerformer<SpawnEnemiesGA>();
        ActionSystem.DetachPerformer<AddDecisionMarkerGA>();
        ActionSystem.DetachPerformer<GroupedSpawnEnemiesGA>();
        ActionSystem.DetachPerformer<ClearContactDeckGA>();
        ActionSystem.DetachPerformer<AddCardsToContactDeckGA>();
        ActionSystem.DetachPerformer<LoadSceneGA>();
        ActionSystem.DetachPerformer<ExecuteUnityEventsGA>();
        ActionSystem.DetachPerformer<SkillCheckGA>();
    }

    /// <summary>
    /// Public, unlike the other performers. An event is started only for a draw into an empty hand
    /// while EventStateManager reports no active event; the single card in ECData is then drawn.
    /// </summary>
    public IEnumerator DrawCardsPerformer(DrawEventCardsGA drawCardsGA)
    {
        if (hand.Count == 0)
        {
            if (!EventStateManager.Instance.IsEventActive)
            {
                EventStateManager.Instance.StartEvent(drawCardsGA);
                isEventStartedByThisSystem = true;
            }
            else
            {
                isEventStartedByThisSystem = false;
            }
        }
        yield return DrawCard(drawCardsGA.ECData);
    }


    /// <summary>
    /// Discards the cards in hand one after another, waiting for each 0.15 second tween, then
    /// clears the hand and ends the event.
    /// </summary>
    private IEnumerator DiscardAllCardsPerformer(DiscardAllEventCardsGA discardAllCardsGA)
    {
        foreach(var card in hand)
        {
            var cardView = eventPlaceView.RemoveCard(card);
            yield return DiscardCard(cardView);
        }
        // The hand is cleared after the loop, since removing entries from a list while a foreach
        // runs over it would throw.
        hand.Clear();
        EventStateManager.Instance.EndEvent();
    }

    /// <summary>
    /// Adds the signed change to current health. A non-lethal change that would reach zero or less
    /// leaves the hero at 1 and shows the death resistance popup, e.g. health 3 with change -5
    /// gives 1. Healing stops at the hero's max health.
    /// </summary>
    private IEnumerator ChangeHeroHealthPerformer(ChangeHeroHealthGA changeHealthGA)
    {
        graphtest.Player player = graphtest.GameManager.Instance.player;
        int newHealth = player.Health;
        newHealth += changeHealthGA.HealthChange;
        // The cap is applied before the zero check, so a heal stops at MaxHealth, e.g. health 8,
        // max 10, change +5 gives 10.
        newHealth = Mathf.Min(newHealth, player.MaxHealth);
        bool deathResistencePopup = false;
        // A lethal change keeps its result, e.g. health 3 with change -5 is stored as -2 and the
        // defeat screen opens below.
        if ( newHealth <= 0 && !changeHealthGA.Lethal ) { newHealth = 1; deathResistencePopup=true; }

        player.Health = newHealth;
        player.UpdateHealth(player.Health);
            
        // A change of exactly zero takes the damage branch, so it spawns a damage number, plays a
        // hurt clip and the feedback.
        if(changeHealthGA.HealthChange>0)
            healPrefab.SpawnGUI(DNparent, Vector2.zero, changeHealthGA.HealthChange);
        else
        {
            damagePrefab.SpawnGUI(DNparent, Vector2.zero, changeHealthGA.HealthChange );
            // Picks a random clip from the hero's Hurt list, so that list must not be empty when
            // the hero takes damage.
            SoundSystem.Instance.ui_audioAS.PlayOneShot(player.heroData.Hurt[Random.Range(0,player.heroData.Hurt.Count)]);
            if(deathResistencePopup) deathResistencePrefab.SpawnGUI(DNparent, Vector2.zero, deathResistenceLocText.GetLocalizedString());
            ExplorationDamageFeedback?.PlayFeedbacks();
        }

        // Non-lethal results were raised to at least 1 before being written, so a defeat here
        // comes from a lethal change.
        if (player.Health <= 0 )defeatScreen.SetActive(true);
        
        yield return null;
    }
    
    /// <summary>
    /// Places each group in a cell of its own. The target list, and then the cells left after
    /// dropping the player's cell, must each number at least as many as the groups, so every group
    /// can get a distinct cell.
    /// </summary>
    private IEnumerator GroupedSpawnEnemiesPerformer(GroupedSpawnEnemiesGA spawnGA)
    {
        if (spawnGA.EnemyGroups == null || spawnGA.EnemyGroups.Count == 0)
        {
            Debug.LogError("No enemy groups to spawn!");
            yield break;
        }
        
        if (spawnGA.TargetCells == null || spawnGA.TargetCells.Count < spawnGA.EnemyGroups.Count)
        {
            Debug.LogError($"Not enough target cells ({spawnGA.TargetCells?.Count}) for {spawnGA.EnemyGroups.Count} groups!");
            yield break;
        }
        
        // Фильтруем клетки (исключаем занятые игроком)
        List<graphtest.Cell> availableCells = FilterCellsWithoutPlayer(spawnGA.TargetCells);
        
        // This second count check is needed because filtering can remove the player's cell and any
        // null entries.
        if (availableCells.Count < spawnGA.EnemyGroups.Count)
        {
            Debug.LogError($"Not enough available cells after filtering ({availableCells.Count}) for {spawnGA.EnemyGroups.Count} groups!");
            yield break;
        }
        
        // Расставляем группы по клеткам
        for (int i = 0; i < spawnGA.EnemyGroups.Count; i++)
        {
            EnemySpawnGroup group = spawnGA.EnemyGroups[i];
            
            // An empty group takes no cell, leaving it free for later groups.
            if (group.enemies.Count == 0)
            {
                Debug.LogWarning($"Group {i} is empty, skipping");
                continue;
            }
            
            // Определяем клетку для группы
            graphtest.Cell groupCell = null;
            
            // Приоритет 1: специфичная клетка из группы
            if (group.specificCellID >= 0)
            {
                // A negative specificCellID means no preferred cell. The preferred cell is used
                // only if it exists and is still in availableCells, that is not taken by an
                // earlier group and not under the player; otherwise a random cell is used.
                groupCell = graphtest.GraphManager.Instance.GetCellById(group.specificCellID);
                if (groupCell != null && availableCells.Contains(groupCell))
                {
                    // Removing it stops a later group from landing on the same cell.
                    availableCells.Remove(groupCell);
                }
                else
                {
                    Debug.LogWarning($"Specific cell {group.specificCellID} for group {i} not available, using random cell");
                    groupCell = null;
                }
            }
            
            // Приоритет 2: случайная клетка из доступных
            if (groupCell == null)
            {
                // At least one cell is left here: the list began with no fewer cells than groups
                // and each placed group removed exactly one, e.g. 3 cells for 3 groups leaves 1
                // for the last group.
                int cellIndex = Random.Range(0, availableCells.Count);
                groupCell = availableCells[cellIndex];
                availableCells.RemoveAt(cellIndex);
            }
            
            // Спавним всех врагов группы в одной клетке
            SpawnAllEnemiesInCell(group.enemies, groupCell);
        }
        
        yield return null;
    }
    
    /// <summary>
    /// Dispatches on SpawnMode; a mode that matches no case spawns nothing. Failures are only
    /// logged, and the action still completes.
    /// </summary>
    private IEnumerator SpawnEnemiesPerformer(SpawnEnemiesGA spawnEnemiesGA)
    {
        // EnemiesToSpawn must not be null, since its Count is read before any check.
        Debug.Log($"Spawning {spawnEnemiesGA.EnemiesToSpawn.Count} enemies with mode: {spawnEnemiesGA.SpawnMode}");
        
        // Спавним врагов в зависимости от режима
        switch (spawnEnemiesGA.SpawnMode)
        {
            // All enemies share one cell, picked at random from the targets the player is not on.
            case SpawnMode.SingleCellAllEnemies:
                if (spawnEnemiesGA.TargetCells == null || spawnEnemiesGA.TargetCells.Count == 0)
                {
                    Debug.LogError("No target cells specified for SingleCellAllEnemies mode");
                    break;
                }
                
                // Фильтруем клетки, исключая те, на которых находится игрок
                List<graphtest.Cell> availableCells = FilterCellsWithoutPlayer(spawnEnemiesGA.TargetCells);
                
                if (availableCells.Count == 0)
                {
                    Debug.LogWarning("No valid cells for spawning (all occupied by player)");
                    break;
                }
                
                // Выбираем случайную клетку ТОЛЬКО ОДИН РАЗ
                graphtest.Cell selectedCell = availableCells[Random.Range(0, availableCells.Count)];
                
                // Спавним ВСЕХ врагов в ОДНОЙ и той же клетке
                SpawnAllEnemiesInCell(spawnEnemiesGA.EnemiesToSpawn, selectedCell);
                break;
                
            // Spreads the enemies over the filtered cells, reusing the last one once the others
            // are taken.
            case SpawnMode.DifferentCells:
                if (spawnEnemiesGA.TargetCells == null || spawnEnemiesGA.TargetCells.Count == 0)
                {
                    Debug.LogError("No target cells specified for DifferentCells mode");
                    break;
                }
                
                // Фильтруем клетки (исключаем занятые игроком)
                List<graphtest.Cell> cellsToSpreadOver = FilterCellsWithoutPlayer(spawnEnemiesGA.TargetCells);
                
                if (cellsToSpreadOver.Count == 0)
                {
                    Debug.LogWarning("No valid cells for spawning (all occupied by player)");
                    break;
                }
                
                SpawnEnemiesInDifferentCells(spawnEnemiesGA.EnemiesToSpawn, cellsToSpreadOver);
                break;
                
            // Target cells are not filtered here; SpawnEnemiesInGroups checks the player's cell
            // for each enemy or each pick.
            case SpawnMode.DifferentCellsGroups:
                SpawnEnemiesInGroups(spawnEnemiesGA);
                break;
        }

        yield return null;
    }
    
    /// <summary>
    /// With a non-empty enemyToCellMap, each enemy spawns at its mapped cell unless the player
    /// stands there, and enemies missing from the map are skipped without a log. Otherwise the
    /// enemies are spread over TargetCells; with neither, nothing spawns and nothing is logged.
    /// </summary>
    private void SpawnEnemiesInGroups(SpawnEnemiesGA spawnEnemiesGA)
    {
        if (spawnEnemiesGA.EnemiesToSpawn == null || spawnEnemiesGA.EnemiesToSpawn.Count == 0)
        {
            Debug.LogError("No enemies to spawn in groups mode");
            return;
        }
        
        // Если есть маппинг врагов по клеткам
        if (spawnEnemiesGA.enemyToCellMap != null && spawnEnemiesGA.enemyToCellMap.Count > 0)
        {
            foreach (var enemyData in spawnEnemiesGA.EnemiesToSpawn)
            {
                if (spawnEnemiesGA.enemyToCellMap.TryGetValue(enemyData, out var cell))
                {
                    // Проверяем, не занята ли клетка игроком
                    if (!IsCellOccupiedByPlayer(cell))
                    {
                        // A null mapped cell passes the player check and is then rejected with an
                        // error by SpawnEnemyAtCell.
                        SpawnEnemyAtCell(enemyData, cell);
                    }
                    else
                    {
                        Debug.LogWarning($"Cell {cell.cellId} occupied by player, cannot spawn {enemyData.enemyName}");
                    }
                }
            }
        }
        // ИЛИ если есть просто список клеток для распределения
        else if (spawnEnemiesGA.TargetCells != null && spawnEnemiesGA.TargetCells.Count > 0)
        {
            SpawnEnemiesInDifferentCells(spawnEnemiesGA.EnemiesToSpawn, spawnEnemiesGA.TargetCells);
        }
    }
    
    /// <summary>
    /// Фильтрует список клеток, исключая ту, на которой находится игрок
    /// </summary>
    private List<graphtest.Cell> FilterCellsWithoutPlayer(List<graphtest.Cell> cells)
    {
        List<graphtest.Cell> filteredCells = new List<graphtest.Cell>();
        
        // With no player, all cells are kept, null entries included, in a new list, so callers can
        // remove from the result without changing the action's list.
        if (graphtest.GameManager.Instance.player == null)
        {
            Debug.LogWarning("Player not found, using all cells");
            return new List<graphtest.Cell>(cells);
        }
        
        foreach (var cell in cells)
        {
            // Null entries are dropped, so the result can be shorter than the input even when the
            // player is on none of the cells.
            if (cell != null && !IsCellOccupiedByPlayer(cell))
            {
                filteredCells.Add(cell);
            }
        }
        
        return filteredCells;
    }
    
    /// <summary>
    /// Проверяет, находится ли на данной клетке игрок
    /// </summary>
    private bool IsCellOccupiedByPlayer(graphtest.Cell cell)
    {
        // A null cell or a missing player counts as unoccupied.
        if (cell == null) return false;
        
        graphtest.Player player = graphtest.GameManager.Instance.player;
        
        if (player == null) return false;
        
        return player.currentCell == cell;
    }
        
    /// <summary>
    /// Спавнит врагов в разных клетках
    /// </summary>
    private void SpawnEnemiesInDifferentCells(List<EnemyData> enemies, List<graphtest.Cell> availableCells)
    {
        // Works on a copy so that removals never change the caller's list; the copy is refilled
        // from availableCells when it runs empty.
        List<graphtest.Cell> cellsToUse = new List<graphtest.Cell>(availableCells);
        
        foreach (var enemyData in enemies)
        {
            // Перезаполняем список клеток, если все исчерпаны
            if (cellsToUse.Count == 0)
            {
                // The copy only empties when the loop below has removed every cell as the
                // player's, because the last used cell is never removed; the refill then retries
                // those same cells for the next enemy.
                cellsToUse = new List<graphtest.Cell>(availableCells);
                // An empty availableCells ends the whole spawn, not just this enemy.
                if (cellsToUse.Count == 0)
                {
                    Debug.LogWarning("No available cells for enemy spawning");
                    return;
                }
            }
            
            // Выбираем случайную клетку, которая не занята игроком
            graphtest.Cell selectedCell = null;
            
            // Each refused cell leaves the list, so the loop ends once every remaining cell has been
            // tried.
            while (cellsToUse.Count > 0)
            {
                int randomIndex = Random.Range(0, cellsToUse.Count);
                selectedCell = cellsToUse[randomIndex];
                
                // Проверяем, не занята ли клетка
                if (!IsCellOccupiedByPlayer(selectedCell))
                {
                    break;
                }
                
                // Убираем неподходящую клетку и пробуем дальше
                cellsToUse.RemoveAt(randomIndex);
                selectedCell = null;
            }
            
            if (selectedCell != null)
            {
                SpawnEnemyAtCell(enemyData, selectedCell);
                
                // Удаляем использованную клетку, если осталось больше одной
                if (cellsToUse.Count > 1)
                {
                    // With cells A, B and C and five enemies, the first three take distinct cells,
                    // and the fourth and fifth share whichever cell was left last.
                    cellsToUse.Remove(selectedCell);
                }
            }
            else
            {
                Debug.LogWarning($"Could not find suitable cell for enemy: {enemyData.enemyName}");
            }
        }
    }
    
    /// <summary>
    /// Спавнит всех врагов в одной и той же клетке
    /// </summary>
    private void SpawnAllEnemiesInCell(List<EnemyData> enemies, graphtest.Cell cell)
    {
        // Each enemy goes through SpawnEnemyAtCell, so a null cell logs one error per enemy.
        foreach (var enemyData in enemies)
        {
            SpawnEnemyAtCell(enemyData, cell);
        }
    }
    
    /// <summary>
    /// Спавнит одного врага в указанной клетке
    /// </summary>
    private void SpawnEnemyAtCell(EnemyData enemyData, graphtest.Cell cell)
    {
        if (cell == null)
        {
            Debug.LogError("Cannot spawn enemy: cell is null");
            return;
        }
        
        // Without an EnemyManager instance the enemy is not spawned and an error is logged.
        if (graphtest.EnemyManager.Instance != null)
        {
            graphtest.EnemyManager.Instance.SpawnEnemyAtCell(enemyData, cell);
            return;
        }
        
        Debug.LogError("EnemyManager not found!");
    }
    
    private IEnumerator AddDecisionMarkerPerformer(AddDecisionMarkerGA addMarkerGA)
    {
        // Делегируем работу DecisionManager
        if (DecisionManager.Instance != null)
        {
            DecisionManager.Instance.AddMarker(addMarkerGA.MarkerKey, addMarkerGA.Value);
        }
        else
        {
            Debug.LogError("DecisionManager is not initialized!");
        }

        yield return null;
    }
    
    private IEnumerator ClearContactDeckPerformer(ClearContactDeckGA clearDeckGA)
    {
        // Очищаем колоды контактов через StoryManager
        if (StoryManager.Instance != null)
        {
            // Without a StoryManager the action completes silently, while the add performer logs a
            // warning in that case.
            StoryManager.Instance.ClearAllContactDecks();
        }
        
        yield return null;
    }
    
    private IEnumerator AddCardsToContactDeckPerformer(AddCardsToContactDeckGA addCardsGA)
    {
        // Добавляем карты в колоду контактов через StoryManager
        if (StoryManager.Instance != null && addCardsGA.CardsToAdd != null && addCardsGA.CardsToAdd.Count > 0)
        {
            // Only a non-empty card list is passed on, together with the action's shuffle flag;
            // each else branch logs which condition failed.
            StoryManager.Instance.AddCardsToContactDeck(addCardsGA.CardsToAdd, addCardsGA.ShuffleAfterAdding);
        }
        else if (StoryManager.Instance == null)
        {
            Debug.LogWarning("StoryManager не найден при попытке добавить карты в колоду контактов");
        }
        else if (addCardsGA.CardsToAdd == null || addCardsGA.CardsToAdd.Count == 0)
        {
            Debug.LogWarning("Попытка добавить пустой список карт в колоду контактов");
        }
        
        yield return null;
    }
    
    private IEnumerator LoadScenePerformer(LoadSceneGA loadSceneGA)
    {
        // Music is switched off before either loading path runs. The fallback
        // SceneManager.LoadScene call replaces all loaded scenes, and the coroutine does not wait
        // for it.
        Singleton<MusicManager>.Instance.ChangeMusicState(MusicState.NoMusic);
        // Проверяем, доступен ли SceneController
        if (SceneController.Instance != null)
        {
            // Используем SceneController для перехода между сценами
            var transition = SceneController.Instance.NewTransition();
            // Replaces the scene in the slot named Game with the requested one and clears unused
            // assets; the overlay is added only when UseOverlay is set, which is the constructor's
            // default.
            transition.Unload("Game");
            transition.Load("Game", loadSceneGA.SceneName, true);
            transition.WithClearUnusedAssets();
            if (loadSceneGA.UseOverlay)
                transition.WithOverlay();
            // The performer waits until transition.Perform() completes before the action finishes.
            yield return transition.Perform();
        }
        else
        {
            // Запасной вариант - стандартная загрузка сцены
            UnityEngine.SceneManagement.SceneManager.LoadScene(loadSceneGA.SceneName);
        }
    }

    private IEnumerator ExecuteUnityEventsPerformer(ExecuteUnityEventsGA executeEventsGA)
    {
        if (UnityEventsManager.Instance != null)
        {
            // The action lasts as long as the value returned by ExecuteEvent keeps the coroutine
            // waiting.
            yield return UnityEventsManager.Instance.ExecuteEvent(executeEventsGA.EventID);
        }
        else
        {
            Debug.LogError($"UnityEventsManager не найден! Не удалось выполнить событие: {executeEventsGA.EventID}");
            yield return null;
        }
    }

    /// <summary>
    /// Rolls one die per point of the hero's skill, at least one, as a choice's own skill check
    /// does; the success or failure actions then run as reactions of this action.
    /// </summary>
    private IEnumerator SkillCheckPerformer(SkillCheckGA skillCheckGA)
    {
        HeroData playerHero = graphtest.GameManager.Instance.player.heroData;
        // Mathf.Max keeps at least one die, e.g. a skill value of 0 still rolls 1 die, and a value
        // of 3 rolls 3.
        int diceCount = Mathf.Max(1, ChoiceButtonSetup.GetSkillValue(playerHero, skillCheckGA.SkillType));

        bool rollCompleted = false;
        int totalRoll = 0;
        // The callback sets the flag the coroutine polls; if it is never called, the WaitUntil
        // below never ends.
        DiceManager.Instance.RollMultipleDice(diceCount, (diceList) =>
        {
            totalRoll = DiceManager.Instance.CalculateTotal(diceList);
            rollCompleted = true;
        });
        yield return new WaitUntil(() => rollCompleted);

        // A total equal to the difficulty succeeds, e.g. 7 against 7.
        bool success = totalRoll >= skillCheckGA.Difficulty;
        Debug.Log($"Skill check {skillCheckGA.SkillType}: {totalRoll} against difficulty {skillCheckGA.Difficulty}, success: {success}");
        DiceManager.Instance.ShowRollResult(success, totalRoll);
        // Outcome actions are queued only after this two-second pause that follows the result
        // display.
        yield return new WaitForSeconds(2f);

        List<GameAction> actionsToExecute = success ? skillCheckGA.SuccessActions : skillCheckGA.FailureActions;
        // A null outcome list ends the check without queuing anything.
        if (actionsToExecute == null) yield break;
        foreach (GameAction gameAction in actionsToExecute)
        {
            ActionSystem.Instance.AddReaction(gameAction);
        }
    }

    /// <summary>
    /// Fisher–Yates shuffle in place: each position, from the end down, swaps with a random index
    /// at or below it, and i + 1 is used because Random.Range's int upper bound is exclusive.
    /// </summary>
    private void ShuffleDeck<T>(List<T> deck)
    {
        for (var i = deck.Count-1; i > 0; i--)
        {
            var randomIndex = Random.Range(0, i + 1);
            var temporaryValue = deck[i];
            deck[i] = deck[randomIndex];
            deck[randomIndex] = temporaryValue;
        }
    }
    
    /// <summary>
    /// The card model joins the hand before its view is built, so the hand is already non-empty
    /// while sound and narration play.
    /// </summary>
    private IEnumerator DrawCard(EventCardData newCard)
    {
        var card = new EventCard(newCard);
        hand.Add(card);
        // The view is made at the draw pile point under parent and handed to eventPlaceView at the
        // end.
        var cardView = Singleton<EventCardViewCreator>.Instance.CreateEventCardView(card, parent, drawPilePoint.position, drawPilePoint.rotation);
        
        // Проигрывание звука для карты
        if (SoundSystem.Instance != null && drawCardClip != null && drawCardClip.Length > 0)
        {
            SoundSystem.Instance.ui_audioAS.PlayOneShot(drawCardClip[Random.Range(0, drawCardClip.Length)]);
        }
        
        // Narrator
        int narration = 1;
        // Narration is on by default; a stored CardNarration value other than 1 turns it off.
        if (PlayerPrefs.HasKey("CardNarration"))
            narration = PlayerPrefs.GetInt("CardNarration");
        
        if (SoundSystem.Instance != null && narration == 1 && card != null && card.data.NarrationLocalized != null)
        {
            try
            {
                // An empty reference skips narration. The clip is loaded with LoadAsset before the
                // card is placed, and any exception is logged as a warning so the draw still
                // finishes.
                if (!card.data.NarrationLocalized.IsEmpty)
                {
                    AudioClip clip = card.data.NarrationLocalized.LoadAsset();
                    if (clip != null)
                    {
                        SoundSystem.Instance.Narrator(clip);
                    }
                    else
                    {
                        Debug.LogWarning($"Failed to load AudioClip for card: {card.data.name}");
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning($"Error loading narration for card '{card.data.name}': {ex.Message}");
            }
        }
        
        // The draw completes only after eventPlaceView has finished adding the view.
        yield return eventPlaceView.AddCard(cardView);
    }

    IEnumerator DiscardCard(EventCardView cardView)
    {
        // Records the model, then shrinks the view and moves it to the discard point in parallel
        // over 0.15 seconds, and destroys the view once the move completes.
        discardPile.Add(cardView.Card);
        cardView.transform.DOScale(Vector3.zero, .15f);
        SoundSystem.Instance.ui_audioAS.PlayOneShot(discardCardClip[Random.Range(0,discardCardClip.Length)]);
        var tween = cardView.transform.DOMove(discardPilePoint.position, .15f);
        yield return tween.WaitForCompletion();
        Destroy(cardView.gameObject);
    }
}
