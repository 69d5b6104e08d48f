/// <summary>
/// Game action for killing an enemy in battle
/// </summary>
public class KillEnemyGA : GameAction
{
	#region Properties

	/// <summary>The enemy view to be killed</summary>
	public EnemyView EnemyView { get; private set; }

	#endregion

	#region Constructors

	/// <summary>
	/// Initializes a new instance of the KillEnemyGA class.
	/// </summary>
	/// <param name="enemyView">The enemy view to be killed.</param>
	public KillEnemyGA(EnemyView enemyView)
	{
		// Stores the given view as passed.
		this.EnemyView = enemyView;
	}
	#endregion
}
