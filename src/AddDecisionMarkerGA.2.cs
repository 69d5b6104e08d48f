/// <summary>
/// Game action for adding a decision marker with a specified value
/// Simply registers a key-value pair without additional logic
/// </summary>
public class AddDecisionMarkerGA : GameAction
{
	#region Properties
	
	public string MarkerKey { get; private set; }
	/// <summary>
	/// Value is a float, so markers can hold fractional values.
	/// </summary>
	public float Value { get; private set; }
	#endregion

	#region Constructors

	/// <summary>
	/// Initializes a new instance of the AddDecisionMarkerGA class.
	/// </summary>
	/// <param name="markerKey">The key identifier for the decision marker.</param>
	/// <param name="value">The value to assign to the marker.</param>
	public AddDecisionMarkerGA(string markerKey, float value)
	{
		this.MarkerKey = markerKey;
		this.Value = value;
	}
	#endregion
}
