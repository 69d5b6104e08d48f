using System;
using System.Collections.Generic;
using DamageNumbersPro;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;

/// <summary>
/// Base view of a combatant in battle (hero or enemy): health, damage, healing, and status effects
/// in stacks, each shown as a StatusEffectUI icon in a row.
/// Health stays between 0 and MaxHealth. ARMOR absorbs damage stack for stack before health is
/// lost. While POISON stacks remain, healing hurts by the same amount and shows the poison number.
/// </summary>
public abstract class CombatantView : MonoBehaviour
{
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private TMP_Text healthText;

    [Header("Status Effects")]
    [SerializeField] private StatusEffectUI statusEffectUIPrefab;
    [SerializeField] private Transform statusEffectsParent;
    [SerializeField] private List<StatusEffectIcon> statusEffectIcons;

    /// <summary>
    /// Icon and tooltip text of one status effect type.
    /// </summary>
    [Serializable]
    private class StatusEffectIcon
    {
        public StatusEffectType type;
        public Sprite sprite;
        public LocalizedString description;
    }

    public int MaxHealth { get; private set; }
    public int CurrentHealth { get; private set; }

    /// <summary>
    /// Raised with the new health after every damage or heal.
    /// </summary>
    public event Action<int> OnHealthChanged;

    /// <summary>
    /// Set once the view is on its way out; subclasses then ignore further calls.
    /// </summary>
    protected bool isDestroyed = false;

    private List<AudioClip> hurtClips;
    private readonly Dictionary<StatusEffectType, int> statusEffects = new();
    private readonly Dictionary<StatusEffectType, StatusEffectUI> statusEffectUIs = new();

    protected void SetupBase(int currentHealth, int maxHealth, Sprite image, List<AudioClip> hurtClips)
    {
        MaxHealth = maxHealth;
        CurrentHealth = currentHealth;
        spriteRenderer.sprite = image;
        this.hurtClips = hurtClips;
        UpdateHealthText();
    }

    /// <summary>
    /// The number shown is the damage that got through the armor. A Bludgeoning blow also makes the
    /// figure flinch and plays one of its hurt sounds.
    /// </summary>
    public void Damage(int amount, DamageNumber hitPrefab, DamageType type)
    {
        int absorbed = Mathf.Min(GetStatusEffectStacks(StatusEffectType.ARMOR), amount);
        if (absorbed > 0)
        {
            RemoveStatusEffect(StatusEffectType.ARMOR, absorbed);
        }

        int damage = amount - absorbed;
        ChangeHealth(-damage);
        hitPrefab.Spawn(transform.position, damage);

        if (type == DamageType.Bludgeoning)
        {
            spriteRenderer.transform.DOPunchScale(Vector3.one * 0.2f, 0.2f, 10, 1f);
            if (hurtClips.Count > 0)
            {
                SoundSystem.Instance.ui_audioAS.PlayOneShot(hurtClips[UnityEngine.Random.Range(0, hurtClips.Count)]);
            }
        }
    }

    /// <summary>
    /// Either prefab may be null; then no number is shown.
    /// </summary>
    public void Heal(int amount, DamageNumber healPrefab, DamageNumber poisonPrefab)
    {
        if (GetStatusEffectStacks(StatusEffectType.POISON) > 0)
        {
            ChangeHealth(-amount);
            if (poisonPrefab != null)
            {
                poisonPrefab.Spawn(transform.position, amount);
            }
        }
        else
        {
            ChangeHealth(amount);
            if (healPrefab != null)
            {
                healPrefab.Spawn(transform.position, amount);
            }
        }
    }

    public void AddStatusEffect(StatusEffectType type, int stacks)
    {
        statusEffects[type] = GetStatusEffectStacks(type) + stacks;
        UpdateStatusEffectUI(type);
    }

    /// <summary>
    /// At zero stacks the effect is gone and its icon shrinks away.
    /// </summary>
    public void RemoveStatusEffect(StatusEffectType type, int stacks)
    {
        statusEffects[type] = GetStatusEffectStacks(type) - stacks;
        if (statusEffects[type] <= 0)
        {
            statusEffects.Remove(type);
        }
        UpdateStatusEffectUI(type);
    }

    public int GetStatusEffectStacks(StatusEffectType type)
    {
        return statusEffects.TryGetValue(type, out int stacks) ? stacks : 0;
    }

    /// <summary>
    /// Drops every status effect and destroys the icons without animation.
    /// </summary>
    public void ClearAllStatusEffectsImmediate()
    {
        statusEffects.Clear();
        foreach (StatusEffectUI statusEffectUI in statusEffectUIs.Values)
        {
            Destroy(statusEffectUI.gameObject);
        }
        statusEffectUIs.Clear();
    }

    /// <summary>
    /// Destroys the view once; later calls do nothing. Its tweens are stopped first so none of them
    /// touches the destroyed object.
    /// </summary>
    public void SafeDestroy()
    {
        if (isDestroyed) return;
        isDestroyed = true;
        transform.DOKill();
        Destroy(gameObject);
    }

    private void ChangeHealth(int delta)
    {
        CurrentHealth = Mathf.Clamp(CurrentHealth + delta, 0, MaxHealth);
        UpdateHealthText();
        OnHealthChanged?.Invoke(CurrentHealth);
    }

    private void UpdateHealthText()
    {
        healthText.text = $"{CurrentHealth}/{MaxHealth}";
    }

    private void UpdateStatusEffectUI(StatusEffectType type)
    {
        int stacks = GetStatusEffectStacks(type);
        statusEffectUIs.TryGetValue(type, out StatusEffectUI statusEffectUI);

        if (stacks == 0)
        {
            if (statusEffectUI != null)
            {
                statusEffectUIs.Remove(type);
                statusEffectUI.transform.DOScale(Vector3.zero, 0.2f)
                    .OnComplete(() => Destroy(statusEffectUI.gameObject));
            }
            return;
        }

        if (statusEffectUI == null)
        {
            statusEffectUI = Instantiate(statusEffectUIPrefab, statusEffectsParent);
            statusEffectUIs.Add(type, statusEffectUI);
        }

        StatusEffectIcon icon = statusEffectIcons.Find(i => i.type == type);
        statusEffectUI.Set(icon.sprite, stacks, icon.description.GetLocalizedString());
    }
}
