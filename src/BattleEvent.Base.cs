public partial class BattleEvent
{
	//
	// constructors
	//

	protected BattleEvent(BattleEventEnum type)
	{
		// Records the event kind once; the field is readonly, so it cannot change after
		// construction.
		this.type = type;
	}

	/// <summary>
	/// Factory helpers build a new subclass instance on each call, passing the argument straight to
	/// its constructor.
	/// </summary>
	public static PlayerDisconnectedBattleEvent			CreatePlayerDisconnected(int userId)	{ return new PlayerDisconnectedBattleEvent(userId); }
	public static TurnChangedBattleEvent				CreateTurnChanged(int turn)				{ return new TurnChangedBattleEvent(turn); }

	//
	// Members exposed to the world
	//

	public readonly BattleEventEnum type;
}
