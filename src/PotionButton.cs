/*
 * Shows one potion in a slot as a button with its icon and charge count, popping in with a scale
 * tween. On click it performs a UsePotionGA through the ActionSystem when PotionSystem allows it,
 * and shakes otherwise. A coroutine started in Setup re-checks usability once a second and greys
 * the button while the potion cannot be used.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using System.Collections.Generic;

public class PotionButton : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private Image iconImage;
    [SerializeField] private TextMeshProUGUI chargesText;
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private AudioClip potionClip;

    private Potion potion;
    public int SlotIndex { get; private set; }

    /// <summary>
    /// Must run before any click, since it sets the potion. Listeners are removed before adding, so
    /// calling Setup again leaves a single click handler.
    /// </summary>
    public void Setup(Potion potion, int slotIndex)
    {
        this.potion = potion;
        this.SlotIndex = slotIndex;

        iconImage.sprite = potion.Data.Icon;

        iconImage.color = potion.Data.IconColor;

        UpdateVisuals();

        button.onClick.RemoveAllListeners();

        button.onClick.AddListener(OnPotionClicked);

        transform.localScale = Vector3.zero;

        transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);

        UpdateState();

        // Периодически проверяем возможность использования
        StartCoroutine(CheckCanUse());
    }

    public void UpdateVisuals()
    {
        chargesText.text = potion.CurrentCharges.ToString();
        chargesText.gameObject.SetActive(true);

    }

    public void UpdateState()
    {
        bool canUse = PotionSystem.Instance.CanUsePotion(potion);

        button.image.color = canUse ? Color.white : Color.gray;
    }

    private void OnPotionClicked()
    {
        if (!PotionSystem.Instance.CanUsePotion(potion))
        {
            transform.DOShakePosition(0.3f, 3f, 10, 90f, false, true);

            return;
        }

        // Определяем цель для отображения эффекта
        bool isBattle = MatchSetupSystem.Instance.isBattle;
        // Outside battle the action gets null targets; in battle the hero view is the only target.
        List<CombatantView> animationTargets = null; 
        if (isBattle)
        {
            animationTargets = new List<CombatantView> { HeroSystem.Instance.HeroView };
        }

        var usePotionGA = new UsePotionGA(potion, animationTargets);
        ActionSystem.Instance.Perform(usePotionGA);
        SoundSystem.Instance.ui_audioAS.PlayOneShot(potionClip);

        transform.DOPunchScale(Vector3.one * 0.2f, 0.2f, 10, 1f);
    }

    private System.Collections.IEnumerator CheckCanUse()
    {
        while (true)
        {
            UpdateState();

            yield return new WaitForSeconds(1f);
        }
    }

    private void OnDestroy()
    {
        StopCoroutine(CheckCanUse());

        transform.DOKill();
    }
}
