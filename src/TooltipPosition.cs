/// <summary>
/// Eight placements; TooltipManager indexes its candidate positions in this declaration order.
/// </summary>
public enum TooltipPosition
{
    Left,
    TopLeft,
    Top,
    TopRight,
    Right,
    BottomRight,
    Bottom,
    BottomLeft
} 
