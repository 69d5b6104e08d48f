/// <summary>
/// Carries a change to movement points, and the value is fixed at construction.
/// </summary>
public class ChangeMovementPointsGA : GameAction
{
    public int PointsChange { get; private set; }

    public ChangeMovementPointsGA(int pointsChange)
    {
        PointsChange = pointsChange;
    }
}
