/*
 * Computes a tooltip centre in screen pixels from a target's centre and the tooltip's size. It
 * offsets by half the tooltip size plus 10 pixels toward the chosen side, then moves the result
 * back inside the screen. Only the target's centre point is used, so the target's own size never
 * widens the gap.
 */
using UnityEngine;
using TMPro;

public static class TooltipPositioner
{
    public static Vector2 CalculatePosition(Vector2 targetCenter, Vector2 tooltipSize, TooltipPosition preferredPosition)
    {
        // The bounds run from 0 to Screen.width and Screen.height, so the result is in pixels from
        // the bottom-left corner.
        Vector2 screenBounds = new Vector2(Screen.width, Screen.height);
        
        // Рассчитываем позицию для каждого направления
        Vector2 position = GetPositionForDirection(targetCenter, tooltipSize, preferredPosition);
        return AdjustToScreenBounds(position, tooltipSize, screenBounds);
    }

    private static Vector2 GetPositionForDirection(Vector2 targetCenter, Vector2 size, TooltipPosition direction)
    {
        float offset = 10f; // Отступ между тултипом и целевым объектом
        
        switch (direction)
        {
            case TooltipPosition.Left:
                return targetCenter + new Vector2(-size.x/2 - offset, 0);
            case TooltipPosition.TopLeft:
                return targetCenter + new Vector2(-size.x/2 - offset, size.y/2 + offset);
            case TooltipPosition.Top:
                return targetCenter + new Vector2(0, size.y/2 + offset);
            case TooltipPosition.TopRight:
                return targetCenter + new Vector2(size.x/2 + offset, size.y/2 + offset);
            case TooltipPosition.Right:
                return targetCenter + new Vector2(size.x/2 + offset, 0);
            case TooltipPosition.BottomRight:
                return targetCenter + new Vector2(size.x/2 + offset, -size.y/2 - offset);
            case TooltipPosition.Bottom:
                return targetCenter + new Vector2(0, -size.y/2 - offset);
            case TooltipPosition.BottomLeft:
                return targetCenter + new Vector2(-size.x/2 - offset, -size.y/2 - offset);
            // Any value outside the eight named cases returns the target centre unchanged.
            default:
                return targetCenter;
        }
    }

    private static Vector2 AdjustToScreenBounds(Vector2 position, Vector2 size, Vector2 screenBounds)
    {
        // Example: on an 800-pixel-wide screen, a 200-wide tooltip at x 750 has its right edge at
        // 850, so x becomes 700. When the tooltip is wider than the screen, the left-edge check
        // applies first.
        Vector2 halfSize = size / 2;
        
        // Корректируем позицию по X
        if (position.x - halfSize.x < 0)
            position.x = halfSize.x;
        else if (position.x + halfSize.x > screenBounds.x)
            position.x = screenBounds.x - halfSize.x;

        // Корректируем позицию по Y
        if (position.y - halfSize.y < 0)
            position.y = halfSize.y;
        else if (position.y + halfSize.y > screenBounds.y)
            position.y = screenBounds.y - halfSize.y;

        return position;
    }
}
