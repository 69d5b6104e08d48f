/*
 * Hero definition asset holding portraits and battle images, base health and sanity, the starting
 * deck and hand size, names and biographies in plain and localized form, five skill stats, perks
 * and sounds. All values are properties with private setters, so runtime code reads what was
 * serialized into the asset.
 */
using System.Collections.Generic;
using SerializeReferenceEditor;
using UnityEngine;
using UnityEngine.Localization;

[CreateAssetMenu(menuName = "Data/Hero")]
public class HeroData : ScriptableObject
{
    [field: SerializeField] public Sprite Image { get; private set; }
    [field: SerializeField] public Sprite BattleImage { get; private set; }
    [field: SerializeField] public Sprite BattleImageAlternative { get; private set; }
    [field: SerializeField] public Sprite Icon { get; private set; }
    [field: SerializeField] public int Health { get; private set; }
    [field: SerializeField] public int Sanity { get; private set; }
    [field: SerializeField] public List<CardData> Deck { get; private set; }
    /// <summary>
    /// The hand size defaults to 5 only for newly created assets; existing assets keep their
    /// serialized value.
    /// </summary>
    [field: SerializeField] public int CardsInHand { get; private set; } = 5;
    [field: SerializeField] public string Name { get; private set; }
    [field: SerializeField] public LocalizedString LocalizedName { get; private set; }
    [field: SerializeField] public string Bio { get; private set; }
    [field: SerializeField] public LocalizedString LocalizedBio { get; private set; }
    [field: SerializeField] public GameObject Figure { get; private set; }
    
    [field: Space(10)]
    [field: Header("Stats")]
    [field: SerializeField] public int Strength { get; private set; }
    [field: SerializeField] public int Agility { get; private set; }
    [field: SerializeField] public int Intelligence { get; private set; }
    [field: SerializeField] public int Willpower { get; private set; }
    [field: SerializeField] public int Eloquence { get; private set; }
    [field: SerializeField] public List<PerkData> Perks { get; private set; }
    
    [field: Space(10)]
    [field: Header("Sounds")]
    [field: SerializeField] public List<AudioClip> Steps { get; private set; }
    [field: SerializeField] public List<AudioClip> Hurt { get; private set; }
}
