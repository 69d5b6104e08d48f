/*
 * Performs AddStatusEffectGA while enabled. Each valid target gets the stacks added, and a
 * floating number showing the stack count is spawned at its position from the prefab for that
 * effect type.
 */
using System.Collections;
using System.Collections.Generic;
using DamageNumbersPro;
using UnityEngine;

public class StatusEffectSystem : MonoBehaviour
{
    [SerializeField] private DamageNumber armorStatusPrefab;
    [SerializeField] private DamageNumber armorProtectStatusPrefab;
    [SerializeField] private DamageNumber burnStatusPrefab;
    [SerializeField] private DamageNumber poisonStatusPrefab;
    [SerializeField] private DamageNumber sicknessStatusPrefab;
    
    private void OnEnable()
    {
        ActionSystem.AttachPerformer<AddStatusEffectGA>(AddStatusEffectPerformer);
    }
    
    private void OnDisable()
    {
        ActionSystem.DetachPerformer<AddStatusEffectGA>();
    }

    /// <summary>
    /// Targets are handled in list order, one per frame.
    /// </summary>
    private IEnumerator AddStatusEffectPerformer(AddStatusEffectGA addStatusEffectGA)
    {
        foreach (var target in addStatusEffectGA.Targets)
        {
            // Unity's == null also holds for destroyed objects, so a target destroyed after the
            // action was built is skipped.
            if (target == null || target.transform == null) 
            {
                Debug.LogWarning("Попытка добавить статус-эффект уничтоженному объекту");
                continue;
            }
            // Inactive targets are skipped too, so they gain no stacks and show no number.
            if (!target.gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Попытка добавить статус-эффект неактивному объекту");
                continue;
            }

            target.AddStatusEffect(addStatusEffectGA.StatusEffectType, addStatusEffectGA.StackCount);

            Vector3 position = target.transform.position;

            // Effect types without a case here still get their stacks, but no popup.
            switch (addStatusEffectGA.StatusEffectType)
            {
                case StatusEffectType.ARMOR:
                    armorStatusPrefab.Spawn(position, addStatusEffectGA.StackCount);
                    break;
                case StatusEffectType.PROTECTARMOR:
                    armorProtectStatusPrefab.Spawn(position, addStatusEffectGA.StackCount);
                    break;
                case StatusEffectType.BURN:
                    burnStatusPrefab.Spawn(position, addStatusEffectGA.StackCount);
                    break;
                case StatusEffectType.POISON:
                    poisonStatusPrefab.Spawn(position, addStatusEffectGA.StackCount);
                    break;
                case StatusEffectType.SICKNESS:
                    sicknessStatusPrefab.Spawn(position, addStatusEffectGA.StackCount);
                    break;
            }

            yield return null;
        }
    }
}
