using System;
using TMPro;
using UnityEngine;

public class HeroView : CombatantView
{
    // Event for hero health changes
    public event Action<int> OnHeroHealthChanged;

    /// <summary>
    /// Subscribes on every call, so call it once per view; OnDestroy removes only one subscription.
    /// </summary>
    public void Setup(HeroData heroData, int currentHealth, bool alternativeView)
    {
        // Configure all values in one call
        SetupBase(currentHealth, heroData.Health, alternativeView ? heroData.BattleImageAlternative : heroData.BattleImage, heroData.Hurt);

        // Health change handling for hero panel
        OnHealthChanged += HandleHealthChanged;

    }

    private void HandleHealthChanged(int newHealth)
    {
        // Forwards the base health event outward.
        OnHeroHealthChanged?.Invoke(newHealth);
    }

    void OnDestroy()
    {
        OnHealthChanged -= HandleHealthChanged;
    }
}
