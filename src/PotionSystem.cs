/*
 * Keeps the player's potion bar: a list of Potion objects, a button per potion keyed by its
 * InstanceId, and slots whose IsEmpty flags mark which are taken. Potions are added and removed
 * directly or through AddPotionGA and RemovePotionGA actions. Use requests arrive as UsePotionGA,
 * whose performer checks charges, mode and turn, applies the effects, spends a charge and drops an
 * empty potion. In battle, heals run through DamageSystem at once and other effects are queued as
 * reactions; on the map, heal effects change the player's health directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Holds at most one potion per slot in potionSlots; the inspector sets four. Potions enter
/// through AddPotion, or from the run's list when the level starts, and the list, the button map
/// and the slot IsEmpty flags must change together.
/// </summary>
public class PotionSystem : Singleton<PotionSystem>
{
    [Header("UI")]
    [SerializeField] private Canvas rootCanvas;
    [SerializeField] private RectTransform spawnParent;
    
    [Header("Potion Prefabs")]
    [SerializeField] private PotionButton potionButtonPrefab;
    [SerializeField] private List<PotionData> potionDatas;

    [Header("Potion Slots")]
    [SerializeField] private PotionSlot[] potionSlots = new PotionSlot[4];
    
    private List<Potion> potions = new List<Potion>();
    /// <summary>
    /// Maps a potion InstanceId to its button, which also records its slot; RemovePotion reads the
    /// slot from there to free it.
    /// </summary>
    private Dictionary<string, PotionButton> potionButtons = new Dictionary<string, PotionButton>();

    // События для UI обновлений
    public event Action<Potion> OnPotionAdded;
    public event Action<Potion> OnPotionRemoved;
    public event Action<Potion> OnPotionUsed;

    private void OnEnable()
    {
        ActionSystem.AttachPerformer<UsePotionGA>(UsePotionPerformer);
        ActionSystem.AttachPerformer<AddPotionGA>(AddPotionPerformer);
        ActionSystem.AttachPerformer<RemovePotionGA>(RemovePotionPerformer);
    }

    /// <summary>
    /// The bar holds the run's potions (GlobalGameManager.Potions, which save and load use), so a
    /// potion taken is saved and a loaded potion takes its slot when the level starts.
    /// </summary>
    private void Start()
    {
        potions = GlobalGameManager.Instance.Potions;
        // Potion i goes to slot i, so a loaded list fills the slots from the first one in order.
        for (int i = 0; i < potions.Count; i++)
        {
            CreatePotionButton(potions[i], i);
        }
    }

    private void OnDisable()
    {
        ActionSystem.DetachPerformer<UsePotionGA>();
        ActionSystem.DetachPerformer<AddPotionGA>();
        ActionSystem.DetachPerformer<RemovePotionGA>();
    }

    public bool CanAddPotion()
    {
        return potions.Count < potionSlots.Length;
    }

    public void AddPotion(Potion potion)
    {
        if (!CanAddPotion())
        {
            Debug.LogWarning("Нельзя добавить больше расходников. Максимум: " + potionSlots.Length);
            return;
        }

        // Takes the lowest-index free slot, so a gap left by a removed potion is filled before any
        // later slot.
        int emptySlotIndex = -1;
        for (int i = 0; i < potionSlots.Length; i++)
        {
            if (potionSlots[i].IsEmpty)
            {
                emptySlotIndex = i;
                break;
            }
        }

        // Reached only if no slot is marked free while the count is below capacity; the potion is
        // then dropped without a message.
        if (emptySlotIndex == -1)
        {
            return;
        }

        potions.Add(potion);
        CreatePotionButton(potion, emptySlotIndex);
        
        OnPotionAdded?.Invoke(potion);
    }

    /// <summary>
    /// potionId is a zero-based index into potionDatas; a fresh Potion is built from that entry and
    /// passed to the other overload.
    /// </summary>
    public void AddPotion(int potionId)
    {
        if (!CanAddPotion())
        {
            Debug.LogWarning("Нельзя добавить больше расходников. Максимум: " + potionSlots.Length);
            return;
        }

        // With three entries, ids 0 to 2 pass and 3 or -1 are rejected; -1 is what
        // GetPotionIdByName returns for an unknown name.
        if (potionId < 0 || potionId >= potionDatas.Count)
        {
            Debug.LogError($"Неверный ID расходника: {potionId}");
            return;
        }

        PotionData potionData = potionDatas[potionId];
        Potion newPotion = new Potion(potionData);
        AddPotion(newPotion);
    }

    private void CreatePotionButton(Potion potion, int slotIndex)
    {
        PotionButton potionButton = Instantiate(potionButtonPrefab, spawnParent);
        potionButton.transform.localPosition = Vector3.zero;
        
        potionButton.Setup(potion, slotIndex);
        
        MovePotionToSlot(potionButton, slotIndex);
        
        // Registered and marked taken right away, before the tween ends, so a second AddPotion in
        // the same frame cannot choose this slot.
        potionButtons[potion.InstanceId] = potionButton;
        potionSlots[slotIndex].IsEmpty = false;
    }

    private void MovePotionToSlot(PotionButton potionButton, int slotIndex)
    {
        // The target is read once as a world position; when the tween ends the button is parented
        // to the slot and zeroed there, so afterwards it follows the slot.
        Vector3 targetPosition = potionSlots[slotIndex].transform.position;
        
        potionButton.transform.DOMove(targetPosition, 0.5f)
            .SetEase(Ease.OutBack)
            .OnComplete(() => {
                potionButton.transform.SetParent(potionSlots[slotIndex].transform);
                potionButton.transform.localPosition = Vector3.zero;
            });
    }

    /// <summary>
    /// Does nothing when no potion has this InstanceId. Otherwise the list and the slot flag change
    /// at once, only the button waits on a 0.3 s shrink before it is destroyed, and OnPotionRemoved
    /// fires even without a button.
    /// </summary>
    public void RemovePotion(string potionInstanceId, int count = 1)
    {
        Potion potion = potions.Find(p => p.InstanceId == potionInstanceId);
        if (potion != null)
        {
            potions.Remove(potion);
            
            if (potionButtons.ContainsKey(potionInstanceId))
            {
                PotionButton button = potionButtons[potionInstanceId];
                
                potionSlots[button.SlotIndex].IsEmpty = true;
                
                button.transform.DOScale(Vector3.zero, 0.3f)
                    .OnComplete(() => {
                        Destroy(button.gameObject);
                    });
                    
                potionButtons.Remove(potionInstanceId);
            }
            
            OnPotionRemoved?.Invoke(potion);
        }
    }

    /// <summary>
    /// Checks in a fixed order and stops at the first failure: charges left, whether the current
    /// mode allows the potion, whether it is the player's turn or phase, then player health for
    /// heal potions.
    /// </summary>
    public bool CanUsePotion(Potion potion)
    {
        if (!potion.CanUse())
        {
            Debug.Log($"Зелье {potion.Data.PotionName} не может быть использовано: нет зарядов");
            return false;
        }

        bool isBattle = MatchSetupSystem.Instance.isBattle;
        
        if (isBattle && !potion.Data.UsableInBattle)
        {
            Debug.Log($"Зелье {potion.Data.PotionName} недоступно в бою");
            return false;
        }
        
        if (!isBattle && !potion.Data.UsableInExploration)
        {
            Debug.Log($"Зелье {potion.Data.PotionName} недоступно в исследовании");
            return false;
        }

        if (isBattle)
        {
            if (!IsPlayerTurnInBattle())
            {
                Debug.Log("Зелье недоступно: не ход игрока в бою");
                return false;
            }
        }
        else
        {
            PhaseManager phaseManager = PhaseManager.Instance;
            if (phaseManager.GetCurrentPhase() != GamePhase.PlayerPhase)
            {
                Debug.Log("Зелье недоступно: не фаза игрока в эксплоринге");
                return false;
            }
        }

        // A heal potion is refused at full health or at zero or below, e.g. 30 of 30 or 0 of 30;
        // with no graphtest.Player found, the potion passes.
        if (potion.Data.HealPotion)
        {
            graphtest.Player player = FindObjectOfType<graphtest.Player>();
            if (player != null)
            {
                if (player.Health == player.MaxHealth || player.Health <= 0)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Uses the turn manager's flag when one exists; without it, any moment when ActionSystem is
    /// not performing counts as the player's turn.
    /// </summary>
    private bool IsPlayerTurnInBattle()
    {
        if (BattleTurnManager.Instance != null)
        {
            return BattleTurnManager.Instance.IsPlayerTurn;
        }
        
        return !ActionSystem.Instance.IsPerforming;
    }

    /// <summary>
    /// The checks run again when the action is performed; on failure nothing is applied and no
    /// charge is spent. Afterwards listeners and the button are updated, and a potion with no
    /// charges left is removed.
    /// </summary>
    private IEnumerator UsePotionPerformer(UsePotionGA usePotionGA)
    {
        Potion potion = usePotionGA.Potion;
        
        if (!CanUsePotion(potion))
        {
            Debug.LogWarning($"Невозможно использовать расходник: {potion.Data.PotionName}");
            yield break;
        }

        bool isBattle = MatchSetupSystem.Instance.isBattle;
        
        Debug.Log($"Использование зелья: {potion.Data.PotionName} в режиме {(isBattle ? "бой" : "исследование")}");

        if (isBattle)
        {
            // Heals are applied fully before a charge is spent; other effects run as reactions
            // right after this performer, so after the charge is spent.
            yield return StartCoroutine(ApplyBattleEffects(potion, usePotionGA.BattleTargets));
        }
        else
        {
            yield return StartCoroutine(ApplyExplorationEffects(potion));
        }

        potion.Use();
        
        OnPotionUsed?.Invoke(potion);
        
        if (potionButtons.ContainsKey(potion.InstanceId))
        {
            potionButtons[potion.InstanceId].UpdateVisuals();
        }

        if (!potion.CanUse())
        {
            RemovePotion(potion.InstanceId, 1);
        }
    }

    private IEnumerator ApplyBattleEffects(Potion potion, List<CombatantView> targets)
    {
        var heroSystem = HeroSystem.Instance;
        CombatantView caster = heroSystem.HeroView;
        
        if (targets == null || targets.Count == 0)
        {
            targets = new List<CombatantView> { caster };
        }

        // Effects run one after another in list order; an effect that yields no GameAction is
        // skipped.
        foreach (var effect in potion.Data.Effects)
        {
            var gameAction = effect.GetGameAction(targets, caster);
            if (gameAction != null)
            {
                Debug.Log($"Создан GameAction: {gameAction.GetType().Name} для зелья {potion.Data.PotionName}");

                yield return StartCoroutine(ExecuteGameActionDirectly(gameAction));
            }
        }
    }

    private IEnumerator ExecuteGameActionDirectly(GameAction gameAction)
    {
        // Heals skip ActionSystem.Perform and run the DamageSystem performer directly. Other
        // actions are added as reactions of the potion's action: this runs inside its performer,
        // where ActionSystem ignores Perform, and reactions run right after the performer.
        if (gameAction is HealHealthGA healGA)
        {
            yield return StartCoroutine(ExecuteHealHealthDirectly(healGA));
        }
        else
        {
            ActionSystem.Instance.AddReaction(gameAction);
        }
    }

    private IEnumerator ExecuteHealHealthDirectly(HealHealthGA healGA)
    {
        Debug.Log($"Прямое выполнение лечения: {healGA.Amount} HP");

        // With DamageSystem present, its own heal performer runs on its coroutine runner and this
        // waits for it; otherwise each non-null target is healed here, followed by a short pause.
        if (DamageSystem.Instance != null)
        {
            yield return DamageSystem.Instance.StartCoroutine(DamageSystem.Instance.HealHealthPerformer(healGA));
        }
        else
        {
            foreach (var target in healGA.Targets)
            {
                if (target != null)
                {
                    target.Heal(healGA.Amount, null, null);
                    Debug.Log($"Цель {target.name} вылечена на {healGA.Amount} HP");
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Only HealEffect entries do anything here, yet every effect is followed by a 0.1 s pause.
    /// With no graphtest.Player, nothing is applied but UsePotionPerformer still spends the charge.
    /// </summary>
    private IEnumerator ApplyExplorationEffects(Potion potion)
    {
        graphtest.Player player = FindObjectOfType<graphtest.Player>();
        if (player == null)
        {
            yield break;
        }

        foreach (Effect effect in potion.Data.Effects)
        {
            if (effect is HealEffect healEffect)
            {
                player.Health += healEffect.HealAmount; 
                // Capped at heroData.Health: at 25 with a heal of 10 and a cap of 30, health goes
                // to 35 and is cut back to 30.
                player.Health = Mathf.Min(player.Health, player.heroData.Health); 
                player.UpdateHealth(player.Health); 
                Debug.Log($"Player healed on map: {player.Health} (+{healEffect.HealAmount})");
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    private IEnumerator AddPotionPerformer(AddPotionGA addPotionGA)
    {
        AddPotion(addPotionGA.Potion);
        yield return null;
    }

    private IEnumerator RemovePotionPerformer(RemovePotionGA removePotionGA)
    {
        RemovePotion(removePotionGA.PotionInstanceId, removePotionGA.Count);
        yield return null;
    }
    
    /// <summary>
    /// Linear search by asset name; the returned index is the id AddPotion(int) takes, and -1 means
    /// no match.
    /// </summary>
    public int GetPotionIdByName(string potionName)
    {
        for (int i = 0; i < potionDatas.Count; i++)
        {
            if (potionDatas[i].name == potionName)
            {
                return i;
            }
        }
        return -1;
    }
}
