/// <summary>
/// Battle sync data pairing a timing kind (win condition, starting gate, game end, leave room) with
/// a user ID; ToString formats both for logging.
/// </summary>
public class CommonTimingSync : BattleSync.Data
{
    public enum Kind
    {
        WinCondition,
        StartingGate,

        GameEnd,
        LeaveRoom,
    }

    public Kind kind;
    public int userId;

    public CommonTimingSync(Kind kind, int userId)
    {
        this.kind = kind;
        this.userId = userId;
    }

    public override string ToString()
    {
        return string.Format(
            "[CommonTimingSync | kind: {0}, userId: {1}]",
            kind.ToString(), userId);
    }
}
