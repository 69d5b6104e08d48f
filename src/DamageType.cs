/// <summary>
/// Kind of damage a hit deals; a Bludgeoning blow makes the target flinch and plays its hurt sound.
/// </summary>
public enum DamageType
{
    None,
    Bludgeoning
}
