/*
 * Gives a 3D object a hover tooltip by projecting its world bounds to a screen rectangle and
 * passing that to TooltipManager's Rect overload. Bounds come from the collider when there is one
 * and useColliderBounds is on, otherwise from a Renderer on this object, otherwise from a
 * zero-size box at the transform. The projection uses Camera.main.
 */
using UnityEngine;

public class TooltipTarget3D : TooltipTarget
{
    [Header("3D Settings")]
    [SerializeField] private Collider targetCollider;
    [SerializeField] private bool useColliderBounds = true;

    private void Start()
    {
        // Если коллайдер не задан, попробуем найти его автоматически
        if (targetCollider == null)
        {
            // Only a Collider on this same GameObject is found here, not one on a child.
            targetCollider = GetComponent<Collider>();
        }
    }

    protected override void ShowTooltip()
    {
        // The localized string is shown when one is set, else the plain text.
        string text = localizedTooltipText.IsEmpty ? tooltipText : localizedTooltipText.GetLocalizedString();
        if (!string.IsNullOrEmpty(text))
        {
            Rect screenBounds = GetScreenBounds();
            TooltipManager.Instance.ShowTooltip(text, screenBounds, preferredPosition, margin);
        }
    }

    protected override void HideTooltip()
    {
        // HideTooltip on the manager hides whatever tooltip is shown, even one opened by another
        // target.
        TooltipManager.Instance.HideTooltip();
    }

    protected override Rect GetScreenBounds()
    {
        Bounds worldBounds;
        
        if (targetCollider != null && useColliderBounds)
        {
            worldBounds = targetCollider.bounds;
        }
        else
        {
            // Альтернативный вариант - использовать Renderer
            Renderer renderer = GetComponent<Renderer>();
            if (renderer != null)
            {
                worldBounds = renderer.bounds;
            }
            else
            {
                // В крайнем случае, используем трансформ
                worldBounds = new Bounds(transform.position, Vector3.zero);
            }
        }
        
        // A zero-size bounds box projects to a zero-size rectangle, and the manager then places
        // the tooltip around that single point.
        return BoundsToScreenRect(worldBounds);
    }

    // Конвертирует мировые bounds в экранные координаты (Rect)
    private Rect BoundsToScreenRect(Bounds bounds)
    {
        Camera cam = Camera.main;
        // All eight box corners are projected, because under perspective any of them can give the
        // extreme screen x or y.
        Vector3[] corners = new Vector3[8];
        
        // Получаем все 8 углов bounds
        corners[0] = bounds.min;
        corners[1] = bounds.max;
        // Corners 2 to 7 mix min and max per axis, so together with min and max they cover every
        // combination.
        corners[2] = new Vector3(corners[0].x, corners[0].y, corners[1].z);
        corners[3] = new Vector3(corners[0].x, corners[1].y, corners[0].z);
        corners[4] = new Vector3(corners[1].x, corners[0].y, corners[0].z);
        corners[5] = new Vector3(corners[0].x, corners[1].y, corners[1].z);
        corners[6] = new Vector3(corners[1].x, corners[0].y, corners[1].z);
        corners[7] = new Vector3(corners[1].x, corners[1].y, corners[0].z);

        // Находим минимальные и максимальные экранные координаты
        Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
        Vector2 max = new Vector2(float.MinValue, float.MinValue);

        foreach (var corner in corners)
        {
            Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(cam, corner);
            min = Vector2.Min(min, screenPoint);
            max = Vector2.Max(max, screenPoint);
        }

        // For example, corners projecting to x from 100 to 180 and y from 40 to 90 give Rect(100,
        // 40, 80, 50).
        return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
    }
}
