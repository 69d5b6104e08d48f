using UnityEngine;

/// <summary>
/// Perk asset of a hero; its image is the icon shown in battle.
/// </summary>
[CreateAssetMenu(menuName = "Data/Perk")]
public class PerkData : ScriptableObject
{
    [field: SerializeField] public Sprite Image { get; private set; }
}
