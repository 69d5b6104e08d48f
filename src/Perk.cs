using UnityEngine;

/// <summary>
/// A hero's perk for one battle, built from its PerkData.
/// </summary>
public class Perk
{
    private readonly PerkData data;

    public Sprite Image => data.Image;

    public Perk(PerkData perkData)
    {
        data = perkData;
    }
}
