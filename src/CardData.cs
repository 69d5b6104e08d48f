using System.Collections.Generic;
using SerializeReferenceEditor;
using UnityEngine;
using UnityEngine.Localization;

/// <summary>
/// Battle card asset. Its asset name is the key the deck is saved and registered under.
/// A card needs a manual target only when ManualTargetEffect is set; OtherEffects find their own
/// targets.
/// </summary>
[CreateAssetMenu(menuName = "Data/Card")]
public class CardData : ScriptableObject
{
    [field: SerializeField] public string CardName { get; private set; }
    [field: SerializeField] public LocalizedString LocalizedCardName { get; private set; }
    [field: SerializeField] public string Description { get; private set; }
    [field: SerializeField] public LocalizedString LocalizedDescription { get; private set; }
    [field: SerializeField] public int Mana { get; private set; }
    [field: SerializeField] public Sprite Image { get; private set; }
    /// <summary>
    /// An exhausted card burns when played instead of going to the discard pile.
    /// </summary>
    [field: SerializeField] public bool Exhaust { get; private set; }
    [field: SerializeReference, SR] public Effect ManualTargetEffect { get; private set; } = null;
    [field: SerializeField] public List<AutoTargetEffect> OtherEffects { get; private set; } = new();

    [field: Space(10)]
    [field: Header("Sounds")]
    [field: SerializeField] public List<AudioClip> CardClips { get; private set; }
    [field: SerializeField] public List<AudioClip> CardExhaustClips { get; private set; }
}
