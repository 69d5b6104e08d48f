/*
 * Abstract hover base for tooltips: entering sets isHovered and calls ShowTooltip, leaving clears
 * it and calls HideTooltip, and subclasses decide how the text and screen bounds reach the
 * tooltip.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;

// Базовый класс для всех элементов, которым можно назначить тултип
public abstract class TooltipTarget : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Tooltip Settings")]
    [SerializeField] protected string tooltipText;
    [SerializeField] protected LocalizedString localizedTooltipText;
    [SerializeField] protected TooltipPosition preferredPosition = TooltipPosition.Top;
    [SerializeField] protected Vector2 margin = new Vector2(20f, 20f);
    /// <summary>
    /// The flag is set before the show or hide call, so subclasses can read the current hover state
    /// inside it.
    /// </summary>
    protected bool isHovered = false;

    protected abstract void ShowTooltip();
    protected abstract void HideTooltip();
    protected abstract Rect GetScreenBounds(); // Получает границы объекта в экранных координатах

    public void OnPointerEnter(PointerEventData eventData)
    {
        isHovered = true;
        ShowTooltip();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isHovered = false;
        HideTooltip();
    }
} 
