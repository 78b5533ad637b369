/// <summary>
/// HP設定の共有情報
/// </summary>
public class SetUnitHealthSync : LiveSync
{
    /// <summary>
    /// Tags where a health change came from: step start, a conversation, debug, or anything else.
    /// </summary>
    public enum SourceTiming
    {
        AtStartStep,
        InConversation,
        Other,
        ByDebug,
    }

    /// <summary>
    /// 効果を受ける対象
    /// </summary>
    public SideAndUnitIndex target;

    /// <summary>
    /// 効果は適用しなくてもいいが、変更後のHP
    /// </summary>
    public UnitHealthForSerialize healthForSerialize;
    public SideAndUnitIndex taunter;

    public SetUnitHealthSync(SideAndUnitIndex target, UnitHealthForSerialize healthForSerialize, SideAndUnitIndex taunter, int fixedFrameSinceShot)
        : base(fixedFrameSinceShot)
    {
        this.target = target;
        this.healthForSerialize = healthForSerialize;
        this.taunter = taunter;
    }

    /// <summary>
    /// Builds a new UnitHealth on every call from the serialized form plus target.side; callers
    /// that need a single instance should keep the result.
    /// </summary>
    public UnitHealth GetUnitHealth()
    {
        return new UnitHealth(healthForSerialize, target.side);
    }
}
