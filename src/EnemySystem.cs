using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The enemies of a battle: puts them on the EnemyBoardView, plans their intents, performs their
/// turn and their death, and keeps each battle enemy paired with the map enemy it came from, so
/// the map enemy's health follows the battle and it leaves the map when killed.
/// The enemy turn: at its start (PRE) every enemy's status effects tick. Then each enemy in board
/// order casts the actions it planned (a jump, then the action), and attacks the hero with its
/// AttackPower if it has any (a step forward, the hit, a step back); then its action sequence
/// moves on. New intents are planned when the hero's turn begins (HeroSystem).
/// </summary>
public class EnemySystem : Singleton<EnemySystem>
{
    [SerializeField] private EnemyBoardView enemyBoardView;
    [SerializeField] private float stepDistance = 1f;
    [SerializeField] private float stepDuration = 0.2f;
    [SerializeField] private float jumpPower = 0.5f;
    [SerializeField] private float jumpDuration = 0.3f;

    /// <summary>
    /// The enemies on the board, in slot order; a killed enemy leaves the list as it starts to
    /// shrink.
    /// </summary>
    public List<EnemyView> Enemies => enemyBoardView.EnemyViews;

    private readonly Dictionary<EnemyView, EnemyData> enemyDatas = new();
    private readonly Dictionary<EnemyView, graphtest.Enemy> mapEnemies = new();

    private void OnEnable()
    {
        ActionSystem.AttachPerformer<EnemyTurnGA>(EnemyTurnPerformer);
        ActionSystem.AttachPerformer<KillEnemyGA>(KillEnemyPerformer);
        ActionSystem.AttachPerformer<AttackHeroGA>(AttackHeroPerformer);
        ActionSystem.AttachPerformer<EnemyVisualActionGA>(EnemyVisualActionPerformer);
        ActionSystem.AttachPerformer<CompositeGA>(CompositePerformer);
        ActionSystem.SubscribeReaction<EnemyTurnGA>(EnemyTurnPreReaction, ReactionTiming.PRE);
    }

    private void OnDisable()
    {
        ActionSystem.DetachPerformer<EnemyTurnGA>();
        ActionSystem.DetachPerformer<KillEnemyGA>();
        ActionSystem.DetachPerformer<AttackHeroGA>();
        ActionSystem.DetachPerformer<EnemyVisualActionGA>();
        ActionSystem.DetachPerformer<CompositeGA>();
        ActionSystem.UnsubscribeReaction<EnemyTurnGA>(EnemyTurnPreReaction, ReactionTiming.PRE);
    }

    /// <summary>
    /// Puts one enemy per EnemyData on the board, in order, and plans their first intents.
    /// mapEnemyList, when given, holds the map enemy of each EnemyData at the same index.
    /// </summary>
    public void Setup(List<EnemyData> datas, List<graphtest.Enemy> mapEnemyList)
    {
        // The views of a previous battle were destroyed by the battle cleanup.
        Enemies.Clear();
        enemyDatas.Clear();
        mapEnemies.Clear();

        for (int i = 0; i < datas.Count; i++)
        {
            EnemyView enemyView = enemyBoardView.AddEnemy(datas[i]);
            enemyDatas.Add(enemyView, datas[i]);
            if (mapEnemyList != null)
            {
                mapEnemies.Add(enemyView, mapEnemyList[i]);
            }
        }

        PlanEnemyActions();
    }

    /// <summary>
    /// Each enemy plans its actions for its next turn and shows them as its intent.
    /// </summary>
    public void PlanEnemyActions()
    {
        foreach (EnemyView enemy in Enemies)
        {
            enemy.PlanNextAction();
        }
    }

    /// <summary>
    /// Mirrors damage (or healing, as a negative amount) onto the map enemy of this view. A map
    /// enemy whose health is gone takes no more, since every hit at zero would start its death
    /// again.
    /// </summary>
    public void ApplyDamageToGlobalEnemy(EnemyView view, int amount)
    {
        if (mapEnemies.TryGetValue(view, out graphtest.Enemy mapEnemy) && mapEnemy.currentHealth > 0)
        {
            mapEnemy.TakeDamage(amount);
        }
    }

    private void EnemyTurnPreReaction(EnemyTurnGA enemyTurnGA)
    {
        foreach (EnemyView enemy in Enemies)
        {
            TurnStartEffectsPerformerSystem.Instance.TurnStartEffects(enemy);
        }
    }

    /// <summary>
    /// Queues every enemy's moves as reactions, so they play one after another once this
    /// performer ends.
    /// </summary>
    private IEnumerator EnemyTurnPerformer(EnemyTurnGA enemyTurnGA)
    {
        CombatantView hero = HeroSystem.Instance.HeroView;

        foreach (EnemyView enemy in new List<EnemyView>(Enemies))
        {
            List<EnemyAction> plannedActions = enemy.GetPlannedActions();
            if (plannedActions != null)
            {
                foreach (EnemyAction action in plannedActions)
                {
                    AudioClip sound = action.actionClips.Count > 0 ? action.actionClips[Random.Range(0, action.actionClips.Count)] : null;
                    ActionSystem.Instance.AddReaction(new EnemyVisualActionGA(enemy, EnemyVisualActionGA.AnimationType.CastJump, sound));
                    ActionSystem.Instance.AddReaction(action.GetGameAction(enemy, hero, Enemies));
                }
            }

            int attackPower = enemyDatas[enemy].AttackPower;
            if (attackPower > 0)
            {
                Vector3 homePosition = enemy.transform.position;
                ActionSystem.Instance.AddReaction(new EnemyVisualActionGA(enemy, EnemyVisualActionGA.AnimationType.MoveForward));
                ActionSystem.Instance.AddReaction(new AttackHeroGA(enemy, attackPower, DamageType.Bludgeoning));
                ActionSystem.Instance.AddReaction(new EnemyVisualActionGA(enemy, homePosition));
            }

            enemy.AdvanceActionIndex();
            enemy.ResetPlanningFlag();
        }
        yield return null;
    }

    /// <summary>
    /// The enemy leaves the map too: its map enemy is dropped from the EnemyManager (it already
    /// died there when its health was mirrored), then the board removes the view, which ends the
    /// battle with a victory when it was the last.
    /// </summary>
    private IEnumerator KillEnemyPerformer(KillEnemyGA killEnemyGA)
    {
        EnemyView enemyView = killEnemyGA.EnemyView;
        if (mapEnemies.TryGetValue(enemyView, out graphtest.Enemy mapEnemy))
        {
            mapEnemies.Remove(enemyView);
            graphtest.EnemyManager.Instance.RemoveEnemy(mapEnemy);
        }
        yield return enemyBoardView.RemoveEnemy(enemyView);
    }

    /// <summary>
    /// An attacker killed before its turn came (its own heal while poisoned) does not strike.
    /// </summary>
    private IEnumerator AttackHeroPerformer(AttackHeroGA attackHeroGA)
    {
        if (attackHeroGA.Attacker == null) yield break;

        List<CombatantView> targets = new() { HeroSystem.Instance.HeroView };
        DealDamageGA dealDamageGA = new(attackHeroGA.Damage, targets, attackHeroGA.Caster, attackHeroGA.damageType);
        ActionSystem.Instance.AddReaction(dealDamageGA);
    }

    /// <summary>
    /// MoveForward steps toward the hero, MoveBack returns to TargetPosition, CastJump jumps in
    /// place; the sound, if any, plays as the move starts.
    /// </summary>
    private IEnumerator EnemyVisualActionPerformer(EnemyVisualActionGA enemyVisualActionGA)
    {
        EnemyView enemy = enemyVisualActionGA.Enemy;
        if (enemy == null) yield break;

        if (enemyVisualActionGA.Sound != null)
        {
            SoundSystem.Instance.ui_audioAS.PlayOneShot(enemyVisualActionGA.Sound);
        }

        Tween tween = null;
        switch (enemyVisualActionGA.Type)
        {
            case EnemyVisualActionGA.AnimationType.MoveForward:
                Vector3 towardHero = (HeroSystem.Instance.HeroView.transform.position - enemy.transform.position).normalized;
                tween = enemy.transform.DOMove(enemy.transform.position + towardHero * stepDistance, stepDuration);
                break;
            case EnemyVisualActionGA.AnimationType.MoveBack:
                tween = enemy.transform.DOMove(enemyVisualActionGA.TargetPosition, stepDuration);
                break;
            case EnemyVisualActionGA.AnimationType.CastJump:
                tween = enemy.transform.DOJump(enemy.transform.position, jumpPower, 1, jumpDuration);
                break;
        }
        yield return tween.WaitForCompletion();
    }

    private IEnumerator CompositePerformer(CompositeGA compositeGA)
    {
        foreach (GameAction action in compositeGA.Actions)
        {
            ActionSystem.Instance.AddReaction(action);
        }
        yield return null;
    }
}
