/// <summary>
/// Game action for killing the player
/// </summary>
public class KillPlayerGA : GameAction
{
	#region Properties

	/// <summary>The hero view to be killed</summary>
	public HeroView HeroView { get; private set; }

	#endregion

	#region Constructors

	/// <summary>
	/// Initializes a new instance of the KillPlayerGA class.
	/// </summary>
	/// <param name="heroView">The hero view to be killed.</param>
	public KillPlayerGA(HeroView heroView)
	{
		// Stores the given view as passed.
		this.HeroView = heroView;
	}
	#endregion
}
