/*
 * Keeps a pool of physics dice and runs a staggered roll. RollMultipleDice starts a coroutine that
 * first returns any dice still out to the pool, then takes one die per requested count and places
 * each at a random point above the spawn area, 0.1 s apart. It then rolls them together and polls
 * until none reports rolling or 10 s pass. The dice go to the caller's callback and to
 * OnAllDiceStopped, and two seconds later they return to the pool. A new request stops the running
 * coroutine, so one roll runs at a time, while ShowRollResult separately shows an outcome through
 * a damage number, a sound and a vignette fade.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using DamageNumbersPro;
using DG.Tweening;
using System;
using System.Collections;

// Простой менеджер с пулом и задержкой
public class DiceManager : Singleton<DiceManager>
{
    [Header("Dice Settings")]
    [SerializeField] private GameObject dicePrefab;
    /// <summary>
    /// Number of dice made in Awake; it is not a cap, since a roll needing more creates extra dice
    /// that later return to the queue and stay there.
    /// </summary>
    [SerializeField] private int maxDiceInPool = 10;
    [SerializeField] private Transform diceSpawnArea;
    [Header("Roll Settings")]
    [SerializeField] private Vector3 spawnAreaSize = new Vector3(3f, 0f, 3f);
    [SerializeField] private float spawnHeight = 5f;
    
    [Header("Damage Numbers Pro")]
    [SerializeField] private RectTransform canvas;
    [SerializeField] private DamageNumber successPrefab;
    [SerializeField] private DamageNumber failPrefab;
    [SerializeField] private LocalizedString localizedSuccess;
    [SerializeField] private LocalizedString localizedFail;

    [Header("UI Effects")]
    [SerializeField] private CanvasGroup successVignette;
    [SerializeField] private CanvasGroup failVignette;

    [Header("Audio")]
    [SerializeField] private AudioClip successSound;
    [SerializeField] private AudioClip failSound;
    [SerializeField] private AudioClip[] diceThrow;
    [SerializeField] private AudioSource audioSource;
    
    /// <summary>
    /// Dice waiting for use; every die made by CreateNewDice enters here and moves to activeDice
    /// for a roll and back afterwards.
    /// </summary>
    private Queue<DiceRoll> dicePool = new Queue<DiceRoll>();
    /// <summary>
    /// Dice in the current roll; emptied at the start of each roll and again two seconds after the
    /// result is reported.
    /// </summary>
    private List<DiceRoll> activeDice = new List<DiceRoll>();
    /// <summary>
    /// Handle of the running roll, kept so a new request can stop it; reset to null only after a
    /// roll's final delay.
    /// </summary>
    private Coroutine currentRollCoroutine;
    
    [Header("Debug")]
    [SerializeField] private bool debugMode = true;
    
    /// <summary>
    /// Raised after the callback, with its own copy of the rolled dice list.
    /// </summary>
    public Action<List<DiceRoll>> OnAllDiceStopped;
    public Action<bool, int> OnRollCompleted;

    /// <summary>
    /// The pool and vignettes are set up here, so the first roll finds dice already made and both
    /// vignettes start hidden at zero alpha.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (debugMode) Debug.Log("DiceManager Awake");
        
        InitializeDicePool();
        InitializeVignettes();
    }
    
    private void InitializeDicePool()
    {
        if (dicePrefab == null)
        {
            Debug.LogError("Dice prefab is not assigned in DiceManager!");
            return;
        }
        
        for (int i = 0; i < maxDiceInPool; i++)
        {
            CreateNewDice();
        }
        
        if (debugMode) Debug.Log($"Dice pool initialized with {dicePool.Count} dice");
    }
    
    private void InitializeVignettes()
    {
        if (successVignette != null)
        {
            successVignette.alpha = 0f;
            successVignette.gameObject.SetActive(false);
        }
        
        if (failVignette != null)
        {
            failVignette.alpha = 0f;
            failVignette.gameObject.SetActive(false);
        }
    }
    
    private void CreateNewDice()
    {
        GameObject diceObj = Instantiate(dicePrefab);
        DiceRoll dice = diceObj.GetComponent<DiceRoll>();
        
        if (dice == null)
        {
            Debug.LogError("Dice prefab missing DiceRoll component!");
            return;
        }
        
        // Each die is subscribed once, when made, and keeps these handlers through every reuse;
        // the handlers only write debug logs.
        dice.OnDiceStopped += OnDiceStopped;
        dice.OnDiceStartedRolling += OnDiceStartedRolling;
        
        // Named from the pool size before enqueueing, so the ten initial dice become Dice_1 to
        // Dice_10.
        diceObj.name = $"Dice_{dicePool.Count + 1}";
        // Kept under the manager and inactive until a roll takes it.
        diceObj.transform.SetParent(transform);
        diceObj.SetActive(false);
        
        dicePool.Enqueue(dice);
        
        if (debugMode) Debug.Log($"Created dice: {diceObj.name}");
    }
    
    public void RollMultipleDice(int diceCount, Action<List<DiceRoll>> callback = null)
    {
        if (debugMode) Debug.Log($"RollMultipleDice called with count: {diceCount}");
        
        if (diceCount <= 0)
        {
            Debug.LogWarning("Trying to roll 0 or negative dice count");
            return;
        }
        
        // A roll in progress is abandoned; its dice stay in activeDice, and the new coroutine
        // returns them to the pool first.
        if (currentRollCoroutine != null)
        {
            StopCoroutine(currentRollCoroutine);
        }
        
        currentRollCoroutine = StartCoroutine(RollDiceCoroutine(diceCount, callback));
    }
    
    private IEnumerator RollDiceCoroutine(int diceCount, Action<List<DiceRoll>> callback)
    {
        if (debugMode) Debug.Log($"Starting dice roll coroutine for {diceCount} dice");
        

        // ToArray iterates a snapshot before the list is cleared, so dice left by a stopped roll
        // are queued again.
        foreach (DiceRoll dice in activeDice.ToArray())
        {
            ReturnDiceToPool(dice);
        }
        activeDice.Clear();
        
        for (int i = 0; i < diceCount; i++)
        {
            // Grows the pool on demand: rolling 12 dice with 10 pooled creates two more.
            if (dicePool.Count == 0)
            {
                if (debugMode) Debug.Log("Dice pool empty, creating new dice");
                CreateNewDice();
            }
            
            DiceRoll dice = dicePool.Dequeue();
            if (dice != null)
            {
                SetupDiceForRoll(dice, i);
                activeDice.Add(dice);
                
                if (debugMode) Debug.Log($"Spawned and activated dice: {dice.name}");
            }

            // Placements are 0.1 s apart, so with three dice the last is placed about 0.3 s after
            // the first.
            yield return new WaitForSeconds(0.1f);
        }

        // One more frame passes after the last placement before RollDice is called on all dice
        // together.
        yield return null;
        
        if (debugMode) Debug.Log($"Rolling {activeDice.Count} dice");
        
        // One random clip from diceThrow plays for the whole throw, not one per die.
        audioSource.PlayOneShot(diceThrow[UnityEngine.Random.Range(0, diceThrow.Length)]);

        foreach (DiceRoll dice in activeDice)
        {
            if (dice != null)
            {
                dice.RollDice();
            }
        }
        
        // The code below runs only after every die reports not rolling or the 10 s timeout ends
        // the wait.
        yield return StartCoroutine(WaitForAllDiceToStop());
        
        int totalValue = CalculateTotal(activeDice);
        
        if (debugMode) Debug.Log($"All dice stopped. Total: {totalValue}");

        // Both receivers get separate copies because activeDice is cleared after the pause; the
        // copies still hold the same dice, which by then are inactive in the pool.
        callback?.Invoke(new List<DiceRoll>(activeDice));
        OnAllDiceStopped?.Invoke(new List<DiceRoll>(activeDice));

        // Leaves the stopped dice in view for two seconds before they are hidden and queued again.
        yield return new WaitForSeconds(2f);
        
        foreach (DiceRoll dice in activeDice.ToArray())
        {
            ReturnDiceToPool(dice);
        }
        
        activeDice.Clear();
        
        currentRollCoroutine = null;
    }
    
    public void ShowRollResult(bool success, int totalRoll)
    {
        ShowDamageNumber(success, totalRoll);
        PlayResultSound(success);
        ShowVignette(success);
    }
    
    /// <summary>
    /// Both prefabs must be assigned even though one is used per call. The chosen prefab's leftText
    /// is set to the localized success or fail label before SpawnGUI shows the total on the canvas.
    /// </summary>
    private void ShowDamageNumber(bool success, int totalRoll)
    {
        if (successPrefab == null || failPrefab == null)
        {
            Debug.LogWarning("DamageNumber prefabs are not assigned!");
            return;
        }

        Vector3 damagePos = GetSpawnAreaCenter();
        
        DamageNumber prefabToSpawn = success ? successPrefab : failPrefab;
        LocalizedString localizedText = success ? localizedSuccess : localizedFail;
        
        prefabToSpawn.leftText = localizedText.GetLocalizedString();
        
        prefabToSpawn.SpawnGUI(canvas, Vector2.zero, totalRoll);
    }
    
    private void PlayResultSound(bool success)
    {
        if (audioSource == null) return;
        
        AudioClip clipToPlay = success ? successSound : failSound;
        
        if (clipToPlay != null)
        {
            audioSource.PlayOneShot(clipToPlay);
        }
    }
    
    /// <summary>
    /// If the opposite vignette is visible, it fades out in 0.2 s and is then disabled. The chosen
    /// one restarts from zero: 0.5 s up to 0.7 alpha, a 1 s hold, 0.5 s back down, then disabled,
    /// about 2 s in all.
    /// </summary>
    private void ShowVignette(bool success)
    {
        CanvasGroup vignette = success ? successVignette : failVignette;
        CanvasGroup otherVignette = success ? failVignette : successVignette;
        
        if (otherVignette != null && otherVignette.gameObject.activeSelf)
        {
            otherVignette.DOKill();
            otherVignette.DOFade(0f, 0.2f).OnComplete(() => {
                otherVignette.gameObject.SetActive(false);
            });
        }
        
        if (vignette != null)
        {
            vignette.gameObject.SetActive(true);
            // Kills tweens still aimed at this vignette, including a sequence from an earlier
            // call, since SetTarget below ties the sequence to it; without this an old OnComplete
            // could disable the vignette mid-fade.
            vignette.DOKill();
            vignette.alpha = 0f;
            
            Sequence vignetteSequence = DOTween.Sequence();
            vignetteSequence.SetTarget(vignette);
            vignetteSequence.Append(vignette.DOFade(0.7f, 0.5f));
            vignetteSequence.AppendInterval(1f); 
            vignetteSequence.Append(vignette.DOFade(0f, 0.5f));
            vignetteSequence.OnComplete(() => {
                vignette.gameObject.SetActive(false);
            });
        }
    }
    
    /// <summary>
    /// Two units above the spawn area, or above the manager when no area is set.
    /// </summary>
    private Vector3 GetSpawnAreaCenter()
    {
        if (diceSpawnArea != null)
        {
            return diceSpawnArea.position + Vector3.up * 2f;
        }
        
        return transform.position + Vector3.up * 2f;
    }
    
    /// <summary>
    /// The die is activated before ResetDice runs and before it is moved; without a spawn area the
    /// world origin is the base point.
    /// </summary>
    private void SetupDiceForRoll(DiceRoll dice, int index)
    {
        if (dice == null) return;

        dice.gameObject.SetActive(true);

        dice.ResetDice();

        Vector3 spawnPos = diceSpawnArea != null ? diceSpawnArea.position : Vector3.zero;
        
        Vector3 randomOffset = new Vector3(
            UnityEngine.Random.Range(-spawnAreaSize.x / 2f, spawnAreaSize.x / 2f),
            spawnHeight,
            UnityEngine.Random.Range(-spawnAreaSize.z / 2f, spawnAreaSize.z / 2f)
        );
        
        dice.transform.position = spawnPos + randomOffset;
        // A random starting orientation, so the landing face varies between rolls.
        dice.transform.rotation = UnityEngine.Random.rotation;
        
        if (debugMode)
        {
            Debug.Log($"Dice {dice.name} setup at position: {dice.transform.position}");
        }
    }
    
    private void OnDiceStartedRolling(DiceRoll dice)
    {
        if (debugMode) Debug.Log($"Dice started rolling: {dice.name}");
    }
    
    private void OnDiceStopped(DiceRoll dice, int value)
    {
        if (debugMode) Debug.Log($"Dice stopped: {dice.name} with value: {value}");
    }
    
    /// <summary>
    /// Polls every 0.1 s rather than every frame, and framesWaiting counts polls, so the
    /// still-rolling log appears about every 3 s. Null dice count as stopped, and an empty
    /// activeDice skips the loop at once.
    /// </summary>
    private IEnumerator WaitForAllDiceToStop()
    {
        if (debugMode) Debug.Log("Waiting for all dice to stop...");
        
        float timeout = 10f;
        float startTime = Time.time;
        int framesWaiting = 0;
        
        while (activeDice.Count > 0 && (Time.time - startTime) < timeout)
        {

            bool allDiceStopped = true;
            int stillRollingCount = 0;
            
            foreach (DiceRoll dice in activeDice)
            {
                if (dice != null && dice.IsRolling)
                {
                    allDiceStopped = false;
                    stillRollingCount++;
                }
            }
            
            if (allDiceStopped)
            {
                break;
            }
            
            framesWaiting++;
            
            if (framesWaiting % 30 == 0 && debugMode)
            {
                Debug.Log($"{stillRollingCount} dice still rolling...");
            }
            
            yield return new WaitForSeconds(0.1f);
        }
        
        // The loop ends either because all dice stopped or because 10 s passed; the elapsed time
        // decides which message is written.
        if ((Time.time - startTime) >= timeout)
        {
            Debug.LogWarning("Dice roll timeout reached!");
        }
        else if (debugMode)
        {
            Debug.Log($"All dice stopped after {(Time.time - startTime):0.0} seconds");
        }
    }
    
    /// <summary>
    /// Only hides and enqueues the die; callers remove it from activeDice themselves.
    /// </summary>
    private void ReturnDiceToPool(DiceRoll dice)
    {
        if (dice == null) return;
        
        dice.gameObject.SetActive(false);
        dicePool.Enqueue(dice);
        
        if (debugMode)
        {
            Debug.Log($"Returned {dice.name} to pool. Pool size: {dicePool.Count}");
        }
    }
    
    /// <summary>
    /// Sums CurrentValue over the list, skipping null entries; an empty list gives 0, and dice
    /// showing 3 and 5 give 8.
    /// </summary>
    public int CalculateTotal(List<DiceRoll> diceList)
    {
        int total = 0;
        foreach (DiceRoll dice in diceList)
        {
            if (dice != null)
            {
                total += dice.CurrentValue;
            }
        }
        return total;
    }

    /// <summary>
    /// Rolls two dice and counts a total of 7 or more as success, so 3 and 4 succeeds and 2 and 4
    /// fails.
    /// </summary>
    [ContextMenu("Test Roll 2 Dice")]
    public void TestRoll()
    {
        RollMultipleDice(2, (diceList) => {
            int total = CalculateTotal(diceList);
            bool success = total >= 7;
            
            ShowRollResult(success, total);
            Debug.Log($"Test roll completed! Total: {total}, Success: {success}");
        });
    }
    
    /// <summary>
    /// The wire box spans the spawn area's x and z size from its base up to spawnHeight; the red
    /// spheres are random sample spawn points at that height, drawn at new places each time gizmos
    /// are drawn.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (diceSpawnArea != null)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube(diceSpawnArea.position + Vector3.up * spawnHeight / 2f, 
                            new Vector3(spawnAreaSize.x, spawnHeight, spawnAreaSize.z));

            Gizmos.color = Color.red;
            for (int i = 0; i < 5; i++)
            {
                Gizmos.DrawSphere(diceSpawnArea.position + new Vector3(
                    UnityEngine.Random.Range(-spawnAreaSize.x / 2f, spawnAreaSize.x / 2f),
                    spawnHeight,
                    UnityEngine.Random.Range(-spawnAreaSize.z / 2f, spawnAreaSize.z / 2f)
                ), 0.2f);
            }
        }
    }
}
