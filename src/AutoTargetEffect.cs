using System;
using SerializeReferenceEditor;
using UnityEngine;

/// <summary>
/// A card effect paired with the target mode that finds its targets when the card is played.
/// </summary>
[Serializable]
public class AutoTargetEffect
{
    [field: SerializeReference, SR] public TargetMode TargetMode { get; private set; }
    [field: SerializeReference, SR] public Effect Effect { get; private set; }
}
