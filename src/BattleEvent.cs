/// <summary>
/// Two battle event types, each carrying one readonly value: a disconnected player's user id, or
/// the new turn number. Each is tagged with its matching BattleEventEnum value.
/// </summary>
public class PlayerDisconnectedBattleEvent : BattleEvent
{
    public readonly int userId;

    public PlayerDisconnectedBattleEvent(int userId) : base(BattleEventEnum.PlayerDisconnected)
    {
        this.userId = userId;
    }
}

public class TurnChangedBattleEvent : BattleEvent
{
    public readonly int turn;

    public TurnChangedBattleEvent(int turn) : base(BattleEventEnum.TurnChanged)
    {
        this.turn = turn;
    }
}
