/// <summary>
/// Hero skill tested by an event choice; each value reads the HeroData stat of the same name.
/// </summary>
public enum SkillType
{
    Strength,
    Agility,
    Intelligence,
    Willpower,
    Eloquence
}
