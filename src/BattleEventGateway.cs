/// <summary>
/// Empty abstract base class that declares no members for subclasses to inherit.
/// </summary>
public abstract class BattleEventGateway
{
	
}
