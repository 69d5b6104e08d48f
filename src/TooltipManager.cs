/*
 * Shows one tooltip panel beside a target, given either a RectTransform or a rectangle in screen
 * pixels. Both show paths set the text, activate the panel and rebuild its layout to record its
 * size. The RectTransform path then waits for the end of the frame in a coroutine to measure the
 * target, while the Rect path places the panel at once. Placement converts the target rectangle
 * into the tooltip canvas's local space, takes one of eight offset candidates and clamps it inside
 * the canvas. updateCoroutine holds the one pending placement, and each new show and each
 * HideTooltip stops it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Менеджер тултипов - единственный источник показа тултипов
/// Поддерживает World Space и Screen Space Canvas
/// </summary>
public class TooltipManager : MonoBehaviour
{
    /// <summary>
    /// The first manager to wake sets this in Awake, and any later copy destroys its own
    /// GameObject.
    /// </summary>
    public static TooltipManager Instance;

    [Header("Tooltip References")]
    [SerializeField] private RectTransform tooltipPanel;
    [SerializeField] private TextMeshProUGUI tooltipText;
    
    [Header("Default Settings")]
    [SerializeField] private Vector2 defaultMargin = new Vector2(20, 20);
    
    /// <summary>
    /// This is taken from tooltipPanel in Awake; it is the transform whose layout is rebuilt and
    /// whose anchoredPosition is set.
    /// </summary>
    private RectTransform rectTransform;
    /// <summary>
    /// This is the canvas above the panel; its render mode decides which camera ScreenToCanvasRect
    /// uses.
    /// </summary>
    private Canvas tooltipCanvas;
    private RectTransform canvasRectTransform;
    /// <summary>
    /// This holds the pending placement from the RectTransform overload, and is null when none is
    /// waiting.
    /// </summary>
    private Coroutine updateCoroutine;
    /// <summary>
    /// This is the panel size measured right after the text was set; PositionTooltip reads the live
    /// rect instead when either side is zero or less.
    /// </summary>
    private Vector2 lastTooltipSize;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        if (tooltipPanel != null)
        {
            rectTransform = tooltipPanel.GetComponent<RectTransform>();
            tooltipCanvas = tooltipPanel.GetComponentInParent<Canvas>();
            
            if (tooltipCanvas == null)
            {
                Debug.LogError("TooltipPanel must be a child of a Canvas!");
                // Returning here leaves canvasRectTransform null and skips HideTooltip, so the
                // panel keeps its scene state and PositionTooltip never moves it.
                return;
            }
            
            canvasRectTransform = tooltipCanvas.GetComponent<RectTransform>();
        }

        HideTooltip();
    }

    /// <summary>
    /// Показывает тултип рядом с целевым RectTransform
    /// </summary>
    public void ShowTooltip(string text, RectTransform targetRectTransform, bool useWorldSpaceForTarget, 
        TooltipPosition preferredPosition = TooltipPosition.Top, Vector2? margin = null)
    {
        // Empty text, a missing target or an inactive target returns early and leaves any tooltip
        // already shown untouched.
        if (string.IsNullOrEmpty(text) || targetRectTransform == null)
        {
            return;
        }
        
        // Проверяем, что объект активен в иерархии
        if (!targetRectTransform.gameObject.activeInHierarchy)
        {      
            return;
        }

        // Останавливаем предыдущее обновление позиции если есть
        if (updateCoroutine != null)
        {
            // Stopping this keeps a placement still waiting for the previous target from moving
            // the panel after this one.
            StopCoroutine(updateCoroutine);
        }

        tooltipText.text = text;
        tooltipPanel.gameObject.SetActive(true);

        // Предварительный расчет размера тултипа
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        // The layout rebuild above runs first, so this size reflects the new text and not the
        // previous one.
        lastTooltipSize = rectTransform.rect.size;
        
        // Запускаем обновление позиции с небольшой задержкой
        updateCoroutine = StartCoroutine(UpdateTooltipPositionCoroutine(targetRectTransform, useWorldSpaceForTarget, 
            preferredPosition, margin ?? defaultMargin));
    }

    /// <summary>
    /// Показывает тултип рядом с целевым объектом (использует screen-space коллайдер)
    /// </summary>
    public void ShowTooltip(string text, Rect targetScreenBounds, TooltipPosition preferredPosition = TooltipPosition.Top, Vector2? margin = null)
    {
        // Only empty text is rejected, so any Rect, even a zero-sized one, gets placed.
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        
        // A pending pass of the RectTransform overload would move the tooltip back to its target.
        if (updateCoroutine != null)
        {
            StopCoroutine(updateCoroutine);
            updateCoroutine = null;
        }
        
        tooltipText.text = text;
        tooltipPanel.gameObject.SetActive(true);

        // Предварительный расчет размера тултипа
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        lastTooltipSize = rectTransform.rect.size;

        // Pending canvas updates are flushed here because placement happens in this same call, not
        // at the end of the frame.
        Canvas.ForceUpdateCanvases();
        
        PositionTooltip(targetScreenBounds, preferredPosition, margin ?? defaultMargin);
    }

    /// <summary>
    /// Measures the target after the frame's layout has run, so its corners are current, then
    /// places the panel and clears the handle.
    /// </summary>
    private IEnumerator UpdateTooltipPositionCoroutine(RectTransform targetRectTransform, bool useWorldSpaceForTarget,
        TooltipPosition preferredPosition, Vector2 margin)
    {
        // Ждем конца кадра для получения актуальных размеров
        yield return new WaitForEndOfFrame();
        
        // Принудительно обновляем layout
        LayoutRebuilder.ForceRebuildLayoutImmediate(targetRectTransform);
        Canvas.ForceUpdateCanvases();

        Rect targetBounds;
        // The flag picks how the target's corners become pixels: World Space looks for a camera,
        // Screen Space uses the canvas render mode.
        if (useWorldSpaceForTarget)
        {
            targetBounds = GetWorldSpaceRect(targetRectTransform);
        }
        else
        {
            targetBounds = GetScreenSpaceRect(targetRectTransform);
        }

        PositionTooltip(targetBounds, preferredPosition, margin);
        // Clearing the handle lets later shows and HideTooltip see that no placement is pending.
        updateCoroutine = null;
    }

    /// <summary>
    /// Получает bounds для объекта в World Space
    /// </summary>
    private Rect GetWorldSpaceRect(RectTransform rectTransform)
    {
        // This prefers the camera of the target's own canvas and falls back to Camera.main.
        Camera cam = rectTransform.GetComponentInParent<Canvas>()?.worldCamera;
        if (cam == null)
        {
            cam = Camera.main;
        }
        
        if (cam == null)
        {
            Debug.LogError("No camera found for World Space mode!");
            // Without a camera, a fixed 100 by 100 rectangle at the screen origin keeps placement
            // going.
            return new Rect(0, 0, 100, 100);
        }

        // Получаем 4 угла объекта в мировых координатах
        Vector3[] corners = new Vector3[4];
        // All four corners are projected, because a rotated or tilted element can make any of them
        // the extreme on screen.
        rectTransform.GetWorldCorners(corners);

        // Конвертируем мировые координаты в экранные
        Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
        Vector2 max = new Vector2(float.MinValue, float.MinValue);

        for (int i = 0; i < 4; i++)
        {
            Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(cam, corners[i]);
            
            if (screenPoint.x < min.x) min.x = screenPoint.x;
            if (screenPoint.y < min.y) min.y = screenPoint.y;
            if (screenPoint.x > max.x) max.x = screenPoint.x;
            if (screenPoint.y > max.y) max.y = screenPoint.y;
        }

        // For example, projected x values of 300, 310, 420 and 410 give an xMin of 300 and a width
        // of 120.
        return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
    }

    /// <summary>
    /// Получает bounds для объекта в Screen Space
    /// </summary>
    private Rect GetScreenSpaceRect(RectTransform rectTransform)
    {
        Canvas targetCanvas = rectTransform.GetComponentInParent<Canvas>();
        if (targetCanvas == null)
        {
            Debug.LogError("Target RectTransform must be in a Canvas!");
            return new Rect(0, 0, 100, 100);
        }

        // Для Screen Space Overlay может не быть камеры
        Vector3[] corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);
        
        Camera cam = null;
        // For Overlay canvases cam stays null, and WorldToScreenPoint then takes the world x and y
        // as pixels.
        if (targetCanvas.renderMode == RenderMode.ScreenSpaceCamera)
        {
            cam = targetCanvas.worldCamera;
        }

        // Для Overlay - используем стандартное преобразование
        Vector2 bottomLeft = RectTransformUtility.WorldToScreenPoint(cam, corners[0]);
        Vector2 topRight = RectTransformUtility.WorldToScreenPoint(cam, corners[2]);

        return new Rect(bottomLeft.x, bottomLeft.y, topRight.x - bottomLeft.x, topRight.y - bottomLeft.y);
    }

    private void PositionTooltip(Rect targetScreenBounds, TooltipPosition preferredPosition, Vector2 margin)
    {
        // Both references are set only when Awake found the panel and its canvas; otherwise the
        // tooltip stays where it is.
        if (rectTransform == null || canvasRectTransform == null)
        {            
            return;
        }

        // Используем сохраненный размер или текущий
        Vector2 tooltipSize = lastTooltipSize;
        if (tooltipSize.x <= 0 || tooltipSize.y <= 0)
        {
            tooltipSize = rectTransform.rect.size;
        }

        // The clamp in CalculateBestPosition treats this size as extending half each way from the
        // canvas-local origin.
        Vector2 canvasSize = canvasRectTransform.rect.size;

        // Конвертируем bounds в локальные координаты Canvas
        Rect canvasTargetBounds = ScreenToCanvasRect(targetScreenBounds);

        // Находим лучшую позицию
        Vector2 newPosition = CalculateBestPosition(
            canvasTargetBounds, 
            tooltipSize, 
            canvasSize, 
            preferredPosition, 
            margin
        );

        // Применяем позицию
        rectTransform.anchoredPosition = newPosition;
    }

    /// <summary>
    /// Конвертирует прямоугольник из экранных координат в локальные координаты Canvas
    /// </summary>
    private Rect ScreenToCanvasRect(Rect screenRect)
    {
        // Получаем камеру для конвертации
        Camera cam = tooltipCanvas.renderMode == RenderMode.ScreenSpaceCamera 
            ? tooltipCanvas.worldCamera 
            : (tooltipCanvas.renderMode == RenderMode.ScreenSpaceOverlay) 
                ? null 
                : (tooltipCanvas.worldCamera != null ? tooltipCanvas.worldCamera : Camera.main);

        // Конвертируем левый нижний угол
        Vector2 localMin;
        // For a World Space canvas the camera comes from worldCamera or Camera.main, and for an
        // Overlay canvas it is null.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            canvasRectTransform, 
            new Vector2(screenRect.x, screenRect.y), 
            cam, 
            out localMin
        );

        // Конвертируем правый верхний угол
        Vector2 localMax;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            canvasRectTransform, 
            new Vector2(screenRect.x + screenRect.width, screenRect.y + screenRect.height), 
            cam, 
            out localMax
        );

        // Size comes from the two converted corners, so the canvas scale is already applied: with
        // a scale factor of 2, a 200-pixel target becomes 100 units wide.
        return new Rect(localMin.x, localMin.y, localMax.x - localMin.x, localMax.y - localMin.y);
    }

    /// <summary>
    /// Вычисляет лучшую позицию для тултипа с учетом границ экрана
    /// </summary>
    private Vector2 CalculateBestPosition(Rect targetBounds, Vector2 tooltipSize, Vector2 canvasSize, 
        TooltipPosition preferredPosition, Vector2 margin)
    {
        // Границы Canvas в локальных координатах
        Vector2 canvasHalfSize = canvasSize * 0.5f;
        // Each candidate below is a centre point, so it is pushed out by half the tooltip size
        // plus the margin from the matching edge.
        Vector2 tooltipHalfSize = tooltipSize * 0.5f;

        // Вычисляем все возможные позиции
        Vector2[] possiblePositions = new Vector2[]
        {
            new Vector2(targetBounds.xMin - tooltipHalfSize.x - margin.x, targetBounds.center.y), // Left
            new Vector2(targetBounds.xMin - tooltipHalfSize.x - margin.x, targetBounds.yMax + tooltipHalfSize.y + margin.y), // TopLeft
            new Vector2(targetBounds.center.x, targetBounds.yMax + tooltipHalfSize.y + margin.y), // Top
            new Vector2(targetBounds.xMax + tooltipHalfSize.x + margin.x, targetBounds.yMax + tooltipHalfSize.y + margin.y), // TopRight
            new Vector2(targetBounds.xMax + tooltipHalfSize.x + margin.x, targetBounds.center.y), // Right
            new Vector2(targetBounds.xMax + tooltipHalfSize.x + margin.x, targetBounds.yMin - tooltipHalfSize.y - margin.y), // BottomRight
            new Vector2(targetBounds.center.x, targetBounds.yMin - tooltipHalfSize.y - margin.y), // Bottom
            new Vector2(targetBounds.xMin - tooltipHalfSize.x - margin.x, targetBounds.yMin - tooltipHalfSize.y - margin.y)  // BottomLeft
        };

        // Indexing relies on this array following TooltipPosition's declaration order; only the
        // preferred candidate is used, and the other seven are never tried.
        Vector2 bestPosition = possiblePositions[(int)preferredPosition];
        
        // Ограничиваем позицию так, чтобы тултип не выходил за границы Canvas
        bestPosition.x = Mathf.Clamp(bestPosition.x, -canvasHalfSize.x + tooltipHalfSize.x, canvasHalfSize.x - tooltipHalfSize.x);
        // Example: with a 1920x1080 canvas, a 300x100 tooltip, margin 20 and a target spanning x
        // 800 to 900 and y 480 to 520, Top gives (850, 590), which clamps to (810, 490), so the
        // panel stays on the canvas but can overlap the target.
        bestPosition.y = Mathf.Clamp(bestPosition.y, -canvasHalfSize.y + tooltipHalfSize.y, canvasHalfSize.y - tooltipHalfSize.y);

        return bestPosition;
    }

    public void HideTooltip()
    {
        // Stopping the pending placement keeps it from moving the panel after it is hidden.
        if (updateCoroutine != null)
        {
            StopCoroutine(updateCoroutine);
            updateCoroutine = null;
        }
        
        // This is null-checked because Awake calls it even when no panel is assigned.
        if (tooltipPanel != null)
        {
            tooltipPanel.gameObject.SetActive(false);
        }
    }
}
