using System.Collections;
using DamageNumbersPro;
using MoreMountains.Feedbacks;
using UnityEngine;

/// <summary>
/// Performs damage and healing actions. Its performers and reaction are registered only while this
/// component is enabled.
/// </summary>
public class DamageSystem : Singleton<DamageSystem>
{
    [SerializeField] private GameObject damageVFX;
    [SerializeField] private GameObject healVFX;
    public DamageNumber HitPrefab;
    public DamageNumber HealPrefab;
    public DamageNumber PoisonPrefab;
    [SerializeField] private MMFeedbacks BattleDamageFeedback = null;
    private void OnEnable()
    {
        // НАСТРОЙКА СИСТЕМЫ УРОНА
        ActionSystem.AttachPerformer<DealDamageGA>(DealDamagePerformer);

        //  настройка системы лечения
        ActionSystem.AttachPerformer<HealHealthGA>(HealHealthPerformer);
        ActionSystem.AttachPerformer<ApplyBurnGA>(ApplyBurnPerformer);

        // Подписка на реакцию для врага
        ActionSystem.SubscribeReaction<EnemyTurnGA>(EnemyTurnPostReaction, ReactionTiming.POST);

    }
    private void OnDisable()
    {
        // Each registration made in OnEnable is removed here, so a disabled system leaves no
        // performer behind.
        ActionSystem.DetachPerformer<DealDamageGA>();
        ActionSystem.DetachPerformer<HealHealthGA>();
        ActionSystem.DetachPerformer<ApplyBurnGA>();
        ActionSystem.UnsubscribeReaction<EnemyTurnGA>(EnemyTurnPostReaction, ReactionTiming.POST);
    }

    /// <summary>
    /// Loops over a snapshot of Targets, so changes to the collection during the waits don't affect
    /// this loop.
    /// </summary>
    private IEnumerator DealDamagePerformer(DealDamageGA dealDamageGA)
    {
        // ОБРАБОТКА УРОНА ПО КАЖДОЙ ЦЕЛИ
        foreach (var target in dealDamageGA.Targets.ToArray())
        {
            // Equals(null) is also true for a destroyed Unity object, so targets destroyed earlier
            // in the action are skipped.
            if (target == null || target.Equals(null)) continue;

            target.Damage(dealDamageGA.Amount, HitPrefab, dealDamageGA.damageType);

            // Воспроизведение эффектов урона
            BattleDamageFeedback?.PlayFeedbacks();

            // Синхронизация урона с глобальной системой врага
            if (target is EnemyView enemyView && !enemyView.Equals(null))
            {
                Debug.Log($"Нанесение урона EnemyView: {enemyView.name}");
                // The same amount is mirrored onto the enemy's global record after the view has
                // taken it.
                EnemySystem.Instance.ApplyDamageToGlobalEnemy(enemyView, dealDamageGA.Amount);
            }

            // Визуализация урона
            if (target != null && !target.Equals(null))
                Instantiate(damageVFX, target.transform.position, Quaternion.identity);

            // Staggers targets by 0.15 s each; three targets make the action last about 0.45 s.
            yield return new WaitForSeconds(.15f);

            // ОБРАБОТКА СМЕРТИ (ПРОВЕРКА СТАТУСА ЖИВ ЛИ ПЕРСОНАЖ)
            if (target != null && !target.Equals(null) && target.CurrentHealth <= 0)
            {
                if (target is EnemyView enemyViewDead && !enemyViewDead.Equals(null))
                {
                    // Adds 10000 to the global record on top of the amount already mirrored,
                    // before the kill is queued.
                    EnemySystem.Instance.ApplyDamageToGlobalEnemy(enemyViewDead, 10000);
                    var killEnemyGA = new KillEnemyGA(enemyViewDead);
                    // Kill and defeat are queued as reactions rather than performed inside this
                    // loop.
                    ActionSystem.Instance.AddReaction(killEnemyGA);
                }
                else if (target is HeroView heroView && !heroView.Equals(null))
                {
                    var defeatGA = new DefeatGA();
                    ActionSystem.Instance.AddReaction(defeatGA);
                }
            }
        }
    }

    public IEnumerator HealHealthPerformer(HealHealthGA healHealthGA)
    {
        // Обработка лечения и ядовитых эффектов по каждой цели
        foreach (var target in healHealthGA.Targets.ToArray() )
        {
            if (target == null || target.Equals(null)) continue;

            target.Heal(healHealthGA.Amount, HealPrefab, PoisonPrefab);

            // Синхронизация лечения с глобальной системой врага
            if (target is EnemyView enemyView && !enemyView.Equals(null))
            {
                Debug.Log($"Лечение EnemyView: {enemyView.name}");
                // Healing is mirrored as negative damage; healing 5 applies -5 to the global
                // record.
                EnemySystem.Instance.ApplyDamageToGlobalEnemy(enemyView, -healHealthGA.Amount);
            }

            // Визуализация лечения
            if (target != null && !target.Equals(null))
                Instantiate(healVFX, target.transform.position, Quaternion.identity);

            yield return new WaitForSeconds(.15f);

            // ОБРАБОТКА СМЕРТИ (это на случай если произойдет моментальная смерть в момент лечения)
            if (target != null && !target.Equals(null) && target.CurrentHealth <= 0)
            {
                if (target is EnemyView enemyViewDead && !enemyViewDead.Equals(null))
                {
                    EnemySystem.Instance.ApplyDamageToGlobalEnemy(enemyViewDead, 10000);
                    var killEnemyGA = new KillEnemyGA(enemyViewDead);
                    ActionSystem.Instance.AddReaction(killEnemyGA);
                }
                else if (target is HeroView heroView && !heroView.Equals(null))
                {
                    var defeatGA = new DefeatGA();
                    ActionSystem.Instance.AddReaction(defeatGA);
                }
            }
        }
    }

    /// <summary>
    /// Burn, poison and sickness ticks hurt through a DealDamageGA without a caster, so they show
    /// the hit number, reach the map enemy and can kill like any damage.
    /// </summary>
    private IEnumerator ApplyBurnPerformer(ApplyBurnGA applyBurnGA)
    {
        var targets = new System.Collections.Generic.List<CombatantView> { applyBurnGA.Target };
        ActionSystem.Instance.AddReaction(new DealDamageGA(applyBurnGA.BurnDamage, targets, null, DamageType.None));
        yield return null;
    }

    /// <summary>
    /// Left empty; it exists so the subscription made in OnEnable has a handler.
    /// </summary>
    private void EnemyTurnPostReaction(EnemyTurnGA enemyTurnGA)
    {
        // Реакция на окончание хода врага
    }
}
