/*
 * ScriptableObject asset describing a potion, created from the Data/Potion menu. It holds the
 * display name, description, tinted icon, where the potion may be used, a charge limit, a heal
 * flag and the effects it applies. Each property is serialized through its backing field and has
 * only a public getter.
 */
using UnityEngine;
using System.Collections.Generic;
using SerializeReferenceEditor;

[CreateAssetMenu(menuName = "Data/Potion")]
public class PotionData : ScriptableObject
{
    [field: SerializeField] public string PotionName { get; private set; }
    [field: SerializeField] public string Description { get; private set; }
    [field: SerializeField] public Sprite Icon { get; private set; }
    [field: SerializeField] public Color IconColor { get; private set; } = Color.white;

    [Tooltip("Можно ли использовать в бою")]
    [field: SerializeField] public bool UsableInBattle { get; private set; } = true;

    [Tooltip("Можно ли использовать на глобальной карте")]
    [field: SerializeField] public bool UsableInExploration { get; private set; } = true;

    /// <summary>
    /// SerializeReference lets this one list hold instances of different Effect subclasses, and
    /// each instance keeps its own serialized fields.
    /// </summary>
    [field: SerializeReference, SR] public List<Effect> Effects { get; private set; } = new();
    [field: SerializeField] public int MaxCharges { get; private set; } = 1;
    [field: SerializeField] public bool HealPotion { get; private set; } = true;
    
}
