/*
 * Attaches a performer for PerformEffectGA while enabled; it asks the effect for a game action
 * built from the action's targets and the hero view, then queues that action as a reaction.
 */
using System.Collections;
using UnityEngine;

public class EffectSystem : MonoBehaviour         // Вспомогательная система для выполнения эффектов
{
    private void OnEnable()
    {
        ActionSystem.AttachPerformer<PerformEffectGA>(PerformEffectPerformer);
    }

    private void OnDisable()
    {
        ActionSystem.DetachPerformer<PerformEffectGA>();
    }

    private IEnumerator PerformEffectPerformer(PerformEffectGA performEffectGA)
    {
        GameAction gameAction = performEffectGA.Effect.GetGameAction(performEffectGA.Targets, HeroSystem.Instance.HeroView);
        ActionSystem.Instance.AddReaction(gameAction);
        yield return null;
    }
}
