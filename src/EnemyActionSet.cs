using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Set of enemy actions and their selection type
/// </summary>
[System.Serializable]
public class EnemyActionSet
{
    public List<EnemyAction> actions;
    /// <summary>
    /// Decides how an action is picked from this list.
    /// </summary>
    public ActionSelectionType selectionType;
}
