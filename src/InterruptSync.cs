/// <summary>
/// 沈黙の共有情報
/// </summary>
public class InterruptSync : BattleSync.Data
{
    /// <summary>
    /// 対象の情報を保持
    /// </summary>
    public SideAndUnitIndex target;
    public int penalty;

    /// <summary>
    /// Both values are stored as given; this record extends BattleSync.Data directly, so it has no
    /// fixedFrameSinceShot from LiveSync.
    /// </summary>
    public InterruptSync(SideAndUnitIndex target, int penalty)
    {
        this.target = target;
        this.penalty = penalty;
    }
}
