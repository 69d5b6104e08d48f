/// <summary>
/// How an enemy picks from an EnemyActionSet: one random action, or every action in order.
/// </summary>
public enum ActionSelectionType
{
    RandomSingle,
    AllInOrder
}
