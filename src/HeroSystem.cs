/*
 * Owns the hero's battle view and drives the hand-off between the player's and the enemies' turns.
 * Setup prepares the view and removes leftover status stacks. Through ActionSystem reactions, the
 * start of each EnemyTurnGA discards the hand and ends the player turn. At the end of that enemy
 * turn, if the hero is still alive, it applies turn-start effects, queues a new player turn with a
 * fresh draw and plans the enemies' next moves.
 */
using UnityEngine;

public class HeroSystem : Singleton<HeroSystem>
{
    [field: SerializeField]
    public HeroView HeroView { get; private set; }
    
    /// <summary>
    /// Handlers are added in OnEnable and removed in OnDisable, so a disabled system stops reacting
    /// to enemy turns.
    /// </summary>
    private void OnEnable()
    {
        ActionSystem.SubscribeReaction<EnemyTurnGA>(EnemyTurnPreReaction, ReactionTiming.PRE);
        ActionSystem.SubscribeReaction<EnemyTurnGA>(EnemyTurnPostReaction, ReactionTiming.POST);
    }

    private void OnDisable()
    {
        ActionSystem.UnsubscribeReaction<EnemyTurnGA>(EnemyTurnPreReaction, ReactionTiming.PRE);
        ActionSystem.UnsubscribeReaction<EnemyTurnGA>(EnemyTurnPostReaction, ReactionTiming.POST);
    }

    public HeroView Setup(HeroData heroData, int currentHealth, bool alternativeView)
    {
        // Burn is cleared before HeroView.Setup and the other four effects after it. Each removal
        // takes the full count just read, leaving zero stacks of that effect.
        int remainingBurnStacks = HeroView.GetStatusEffectStacks(StatusEffectType.BURN);
        
        if (remainingBurnStacks > 0)
        {
            HeroView.RemoveStatusEffect(StatusEffectType.BURN, remainingBurnStacks);
        }
        
        HeroView.Setup(heroData, currentHealth, alternativeView);

        int remainingArmorStacks = HeroView.GetStatusEffectStacks(StatusEffectType.ARMOR);
        
        if (remainingArmorStacks > 0)
        {
            HeroView.RemoveStatusEffect(StatusEffectType.ARMOR, remainingArmorStacks);
        }
        
        int remainingProtectArmorStacks = HeroView.GetStatusEffectStacks(StatusEffectType.PROTECTARMOR);
        
        if (remainingProtectArmorStacks > 0)
        {
            HeroView.RemoveStatusEffect(StatusEffectType.PROTECTARMOR, remainingProtectArmorStacks);
        }
            
        int remainingPoisonStacks = HeroView.GetStatusEffectStacks(StatusEffectType.POISON);
        
        if (remainingPoisonStacks > 0)
        {
            HeroView.RemoveStatusEffect(StatusEffectType.POISON, remainingPoisonStacks);
        }
        
        int remainingSicknessStacks = HeroView.GetStatusEffectStacks(StatusEffectType.SICKNESS);
        
        if (remainingSicknessStacks > 0)
        {
            HeroView.RemoveStatusEffect(StatusEffectType.SICKNESS, remainingSicknessStacks);
        }
        
        return HeroView;
    }

    private void EnemyTurnPreReaction(EnemyTurnGA enemyTurnGA)
    {
        DiscardAllCardsGA discardAllCardsGA = new();

        ActionSystem.Instance.AddReaction(discardAllCardsGA);

        BattleTurnManager.Instance.EndPlayerTurn();
    }

    private void EnemyTurnPostReaction(EnemyTurnGA enemyTurnGA)
    {
        // A hero at zero health gets no new turn, no draw and no enemy planning.
        if (HeroView.CurrentHealth > 0)
        {
            TurnStartEffectsPerformerSystem.Instance.TurnStartEffects(HeroView);
        
            PlayerTurnGA playerTurnGA = new();

            ActionSystem.Instance.AddReaction(playerTurnGA);

            // The draw size comes from MatchSetupSystem, not from the hero data passed to Setup.
            DrawCardsGA drawCardsGA = new DrawCardsGA(MatchSetupSystem.Instance.countOfCardsInHand);

            ActionSystem.Instance.AddReaction(drawCardsGA);

            EnemySystem.Instance.PlanEnemyActions();
            
            BattleTurnManager.Instance.StartPlayerTurn();
        }
    }
}
