/*
 * Fills one status-effect icon with a sprite, the stack count as text and a tooltip description;
 * each call overwrites all three.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StatusEffectUI : MonoBehaviour
{
    [SerializeField] private Image image;
    [SerializeField] private TMP_Text stackCountText;
    [SerializeField] private TooltipTargetUI tooltipTarget;

    public void Set(Sprite sprite, int stackCount, string description)
    {
        image.sprite = sprite;
        stackCountText.text = stackCount.ToString();
        tooltipTarget.SetTooltipText(description);
    }
}
