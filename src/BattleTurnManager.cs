using System.Collections;
using UnityEngine;

/// <summary>
/// Whose turn it is in battle and the hero's mana, shown through ManaUI. Each player turn
/// (PlayerTurnGA) starts with the mana refilled to maxMana; a played card spends its cost
/// (SpendManaGA) and effects may add more (AddManaGA), above the maximum too.
/// </summary>
public class BattleTurnManager : Singleton<BattleTurnManager>
{
    [SerializeField] private ManaUI manaUI;
    [SerializeField] private int maxMana = 3;

    public bool IsPlayerTurn { get; private set; } = false;
    public int CurrentMana { get; private set; } = 0;

    private void OnEnable()
    {
        ActionSystem.AttachPerformer<PlayerTurnGA>(PlayerTurnPerformer);
        ActionSystem.AttachPerformer<SpendManaGA>(SpendManaPerformer);
        ActionSystem.AttachPerformer<AddManaGA>(AddManaPerformer);
        ActionSystem.AttachPerformer<RefillManaGA>(RefillManaPerformer);
    }

    private void OnDisable()
    {
        ActionSystem.DetachPerformer<PlayerTurnGA>();
        ActionSystem.DetachPerformer<SpendManaGA>();
        ActionSystem.DetachPerformer<AddManaGA>();
        ActionSystem.DetachPerformer<RefillManaGA>();
    }

    public void StartPlayerTurn()
    {
        IsPlayerTurn = true;
    }

    public void EndPlayerTurn()
    {
        IsPlayerTurn = false;
    }

    /// <summary>
    /// A card costing more than the mana left cannot be played.
    /// </summary>
    public bool HasEnoughMana(int mana)
    {
        return CurrentMana >= mana;
    }

    private IEnumerator PlayerTurnPerformer(PlayerTurnGA playerTurnGA)
    {
        StartPlayerTurn();
        ActionSystem.Instance.AddReaction(new RefillManaGA());
        yield return null;
    }

    private IEnumerator SpendManaPerformer(SpendManaGA spendManaGA)
    {
        SetMana(CurrentMana - spendManaGA.Amount);
        yield return null;
    }

    private IEnumerator AddManaPerformer(AddManaGA addManaGA)
    {
        SetMana(CurrentMana + addManaGA.Amount);
        yield return null;
    }

    private IEnumerator RefillManaPerformer(RefillManaGA refillManaGA)
    {
        SetMana(maxMana);
        yield return null;
    }

    private void SetMana(int mana)
    {
        CurrentMana = mana;
        manaUI.UpdateManaText(CurrentMana);
    }
}
