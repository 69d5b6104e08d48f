/// <summary>
/// When a subscribed reaction runs: before the action's own steps or after them.
/// </summary>
public enum ReactionTiming
{
    PRE,
    POST
}
