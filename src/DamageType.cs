/// <summary>
/// Kind of damage a hit deals; a Bludgeoning blow shakes the target and plays its hurt sound.
/// </summary>
public enum DamageType
{
    None,
    Bludgeoning
}
