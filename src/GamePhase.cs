/// <summary>
/// Phases of the map turn cycle kept by PhaseManager. Mulligan is the opening before the first
/// player phase; the cycle then runs player, enemy, chaos and back to player.
/// </summary>
public enum GamePhase
{
    Mulligan,
    PlayerPhase,
    EnemyPhase,
    ChaosPhase
}
