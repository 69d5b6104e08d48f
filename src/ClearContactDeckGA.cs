/// <summary>
/// Holds no data; its type alone separates it from other game actions.
/// </summary>
public class ClearContactDeckGA : GameAction
{
	public ClearContactDeckGA() {}
}
