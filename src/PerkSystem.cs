using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the hero's perks for the battle and shows one PerkUI icon per perk.
/// </summary>
public class PerkSystem : Singleton<PerkSystem>
{
    [SerializeField] private PerkUI perkUIPrefab;
    [SerializeField] private Transform perkUIParent;

    private readonly List<Perk> perks = new();
    private readonly List<PerkUI> perkUIs = new();

    public void AddPerk(Perk perk)
    {
        perks.Add(perk);
        PerkUI perkUI = Instantiate(perkUIPrefab, perkUIParent);
        perkUI.Setup(perk);
        perkUIs.Add(perkUI);
    }

    /// <summary>
    /// Removes every perk and destroys its icon.
    /// </summary>
    public void ClearAllPerks()
    {
        foreach (PerkUI perkUI in perkUIs)
        {
            Destroy(perkUI.gameObject);
        }
        perkUIs.Clear();
        perks.Clear();
    }
}
