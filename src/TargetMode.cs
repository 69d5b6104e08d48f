using System;
using System.Collections.Generic;

/// <summary>
/// Picks the targets of an effect that is not aimed by the player; may return null for none.
/// </summary>
[Serializable]
public abstract class TargetMode
{
    public abstract List<CombatantView> GetTargets();
}
