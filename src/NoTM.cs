/*
 * Targets nothing: GetTargets returns null rather than an empty list.
 */
using System.Collections.Generic;

public class NoTM : TargetMode
{
    public override List<CombatantView> GetTargets()
    {
        return null;
    }
}
