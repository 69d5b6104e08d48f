using System.Collections.Generic;

public class HeroTM : TargetMode
{

    //for now ignore the current selected Hero and just pick local singleton
    public override List<CombatantView> GetTargets()
    {
        // Always returns one target, the hero from HeroSystem.
        var list = new List<CombatantView>();
        list.Add(HeroSystem.Instance.HeroView);
        return list;
    }
}
