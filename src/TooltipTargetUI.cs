/*
 * Hover tooltip for a UI element: pointer enter asks TooltipManager to show text beside
 * targetRectTransform, and pointer exit hides it. The text is the localized string when one is
 * set, else the plain text field. When auto-detect is on, Awake and OnValidate read whether the
 * element sits on a World Space canvas from its parent canvas, and the manager uses that flag to
 * pick how it projects the element. isHovering lets disabling the object hide a tooltip it is
 * showing.
 */
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.UI;

public class TooltipTargetUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Position Settings")]
    [SerializeField] private TooltipPosition preferredPosition = TooltipPosition.Top;
    [SerializeField] private Vector2 margin = new Vector2(10, 10);
    
    [Header("Tooltip Content")]
    [TextArea(3, 10)]
    [SerializeField] private string tooltipText;
    [SerializeField] private LocalizedString tooltipString;

    [Header("Space Settings")]
    [Tooltip("Если включено, элемент находится на World Space Canvas. Если выключено - на Screen Space Canvas")]
    [SerializeField] private bool isWorldSpaceUI = false;
    
    [Header("Auto-detect Mode")]
    [Tooltip("Автоматически определять режим по родительскому Canvas")]
    [SerializeField] private bool autoDetectCanvasMode = true;

    [Header("References")]
    [SerializeField] private RectTransform targetRectTransform;

    private Canvas parentCanvas;
    private bool isHovering;

    void Awake()
    {
        if (targetRectTransform == null)
        {
            targetRectTransform = GetComponent<RectTransform>();
        }

        // Автоматическое определение режима
        if (autoDetectCanvasMode)
        {
            parentCanvas = GetComponentInParent<Canvas>();
            if (parentCanvas != null)
            {
                // This overwrites the Inspector value when auto-detect is on; if no parent canvas
                // is found, the value is left as it was.
                isWorldSpaceUI = parentCanvas.renderMode == RenderMode.WorldSpace;
            }
        }
    }

    void OnEnable()
    {
        if (isHovering)
        {
            // Passing null works because neither handler reads eventData.
            OnPointerEnter(null);
        }
    }

    void OnDisable()
    {
        if (isHovering)
        {
            // OnPointerExit clears isHovering, so the next OnEnable finds it false.
            OnPointerExit(null);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // The flag is set before the manager check, so SetTooltipText can still refresh the
        // tooltip once a manager exists.
        isHovering = true;
        
        if (TooltipManager.Instance == null)
        {
            return;
        }

        string content = GetContent();
        if (!string.IsNullOrEmpty(content))
        {
            TooltipManager.Instance.ShowTooltip(content, targetRectTransform, isWorldSpaceUI, preferredPosition, margin);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isHovering = false;
        
        if (TooltipManager.Instance != null)
        {
            // HideTooltip is global, so leaving this element hides the tooltip whichever target
            // opened it.
            TooltipManager.Instance.HideTooltip();
        }
    }
    
    private string GetContent()
    {
        // Localized text wins whenever the LocalizedString references an entry, even if
        // tooltipText is also filled.
        if (!tooltipString.IsEmpty)
        {
            return tooltipString.GetLocalizedString();
        }

        return tooltipText;
    }

    // Публичные методы для динамической смены тултипа
    public void SetTooltipText(string newText)
    {
        tooltipText = newText;
        // Если тултип обновляется не через локализацию, а напрямую, 
        // нужно обновить отображение.
        if (isHovering && TooltipManager.Instance != null)
        {
            // This shows newText itself rather than GetContent, so the panel updates at once even
            // when a localized string is set; empty text is ignored by the manager.
            TooltipManager.Instance.ShowTooltip(newText, targetRectTransform, isWorldSpaceUI, preferredPosition, margin);
        }
    }
    
    public string GetTooltipText()
    {
        return GetContent();
    }

    public void SetTooltipPosition(TooltipPosition position)
    {
        // The new position takes effect on the next show; a tooltip already open keeps its place.
        preferredPosition = position;
    }
    
    public void SetWorldSpaceMode(bool worldSpace)
    {
        // Like the position, the mode is read only on the next show.
        isWorldSpaceUI = worldSpace;
    }

    void OnValidate()
    {
        // Running only in edit mode keeps the Inspector checkbox in step with the canvas while
        // editing, without detecting again during play.
        if (autoDetectCanvasMode && Application.isEditor && !Application.isPlaying)
        {
            Canvas canvas = GetComponentInParent<Canvas>();
            if (canvas != null)
            {
                isWorldSpaceUI = canvas.renderMode == RenderMode.WorldSpace;
            }
        }
    }
}
