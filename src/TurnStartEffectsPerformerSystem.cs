/*
 * Applies start-of-turn status effects to an enemy or the hero by running a coroutine on this
 * singleton. Each overload starts the matching performer and returns at once, so callers do not
 * wait for it. The performer queues an ApplyBurnGA reaction with ActionSystem for each of burn,
 * poison and sickness that has stacks, pausing briefly after burn. It also trims protect-armor or
 * armor and removes one stack each of poison and sickness; burn stacks are left unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TurnStartEffectsPerformerSystem : Singleton<TurnStartEffectsPerformerSystem>
{
    //Coroutine for  TurnStateEffects section of the round

    //enemy 
    public void TurnStartEffects(EnemyView character)
    {
        StartCoroutine(EffectsPerformer(character));
    }
    //hero
    public void TurnStartEffects(HeroView character)
    {
        StartCoroutine(EffectsPerformer(character));
    }

    private IEnumerator EffectsPerformer(EnemyView character) { 
    
        //apply burn section

        if (character.GetStatusEffectStacks(StatusEffectType.BURN)>0) 
        {
            // Burn queues a reaction for its full stack count, then waits 0.2 seconds before the
            // later steps run.
            int burnStacks = character.GetStatusEffectStacks(StatusEffectType.BURN);
            ApplyBurnGA applyBurnGA = new ApplyBurnGA(burnStacks,character);
            ActionSystem.Instance.AddReaction(applyBurnGA);
            yield return new WaitForSeconds(0.2f);
        }

        //reset armor section
        if (character.GetStatusEffectStacks(StatusEffectType.PROTECTARMOR)>0)
        {
            // Protect-armor keeps armor through a turn at the cost of one protect stack. For
            // example, protect 2 and armor 5 become protect 1 and armor 5, while protect 0 and
            // armor 5 lose all 5 armor.
            character.RemoveStatusEffect(StatusEffectType.PROTECTARMOR, 1);
        }
        else 
        {
            int armorStacks = character.GetStatusEffectStacks(StatusEffectType.ARMOR);
            if (armorStacks > 0)
            {
                character.RemoveStatusEffect(StatusEffectType.ARMOR, armorStacks);
            }
        
        }
        
        //poison
        int poisonStacks = character.GetStatusEffectStacks(StatusEffectType.POISON);
        if (poisonStacks > 0)
        {
            // Poison queues an ApplyBurnGA for all of its stacks and then loses one; for example,
            // 3 poison queues 3 and leaves 2.
            ApplyBurnGA applyBurnGA = new ApplyBurnGA(poisonStacks, character);
            ActionSystem.Instance.AddReaction(applyBurnGA);

            character.RemoveStatusEffect(StatusEffectType.POISON, 1);
        }

        //sickness
        int sicknessStacks = character.GetStatusEffectStacks(StatusEffectType.SICKNESS);
        if (sicknessStacks > 0)
        {
            // Sickness follows the same rule as poison: the full count is queued and one stack is
            // removed.
            ApplyBurnGA applyBurnGA = new ApplyBurnGA(sicknessStacks, character);
            ActionSystem.Instance.AddReaction(applyBurnGA);
            character.RemoveStatusEffect(StatusEffectType.SICKNESS, 1);
        }
        yield return null;
    }
    private IEnumerator EffectsPerformer(HeroView character)
    {

        //apply burn section

        if (character.GetStatusEffectStacks(StatusEffectType.BURN) > 0)
        {
            // The same steps as the enemy performer, in the same order, applied to a HeroView.
            int burnStacks = character.GetStatusEffectStacks(StatusEffectType.BURN);
            ApplyBurnGA applyBurnGA = new ApplyBurnGA(burnStacks, character);
            ActionSystem.Instance.AddReaction(applyBurnGA);
            yield return new WaitForSeconds(0.2f);
        }

        //reset armor section
        if (character.GetStatusEffectStacks(StatusEffectType.PROTECTARMOR) > 0)
        {
            // The same protect-armor rule as for enemies: one protect stack absorbs the armor
            // reset.
            character.RemoveStatusEffect(StatusEffectType.PROTECTARMOR, 1);
        }
        else
        {
            int armorStacks = character.GetStatusEffectStacks(StatusEffectType.ARMOR);
            if (armorStacks > 0)
            {
                character.RemoveStatusEffect(StatusEffectType.ARMOR, armorStacks);
            }

        }

        //poison
        int poisonStacks = character.GetStatusEffectStacks(StatusEffectType.POISON);
        if (poisonStacks > 0)
        {
            // As with enemies, the poison count is used first and the stack is decremented
            // afterwards.
            ApplyBurnGA applyBurnGA = new ApplyBurnGA(poisonStacks, character);
            ActionSystem.Instance.AddReaction(applyBurnGA);

            character.RemoveStatusEffect(StatusEffectType.POISON, 1);
        }

        //sickness
        int sicknessStacks = character.GetStatusEffectStacks(StatusEffectType.SICKNESS);
        if (sicknessStacks > 0)
        {
            ApplyBurnGA applyBurnGA = new ApplyBurnGA(sicknessStacks, character);
            ActionSystem.Instance.AddReaction(applyBurnGA);
            character.RemoveStatusEffect(StatusEffectType.SICKNESS, 1);
        }
        yield return null;
    }

    
}
