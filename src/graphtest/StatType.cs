namespace graphtest
{
    /// <summary>
    /// The hero's five characteristics, as changed by Player.ApplyCharacteristicChange and
    /// GlobalGameManager.ModifyStat.
    /// </summary>
    public enum StatType
    {
        Strength,
        Agility,
        Intelligence,
        Willpower,
        Eloquence
    }
}
