/// <summary>
/// Sync record carrying a full snapshot of the shared stage progress, tagged with the point in the
/// turn flow where it was taken; Create stamps the owner id and timing before copying the snapshot.
/// </summary>
[System.Serializable]
public class ForceTurnSync : BattleSync.Data
{
    public StageProgressData.SharedData data;
    public Timing timing;

    public ForceTurnSync() : base()
    {
    }

    public enum Timing
    {
        StepInitialize,
        AttackEnd,
        TurnChangeEnd,
    }

    public void CreateSyncData(BattleDataReadable readable)
    {
        this.data = readable.GetSharedData();
    }

    public static ForceTurnSync Create(UserModel user, int turn, BattleDataReadable data, Timing timing)
    {
        var _this = new ForceTurnSync();

        _this.ownerId = user.id;
        _this.timing = timing;
        _this.CreateSyncData(data);

        return _this;
    }

    public override string ToString()
    {
        // Prints 0 for a side whose first unit status entry is null, so an empty former slot gives
        // formerUnit1HP=0.
        return string.Format("[ForceSync] ownerId={0} stepAndTurnAndContinue={1} formerUnit1HP={2} latterUnit1HP={3}",
                             ownerId, 
                             stepTurnContinue,
                             data.formerUnitStatus[0] != null ? this.data.formerUnitStatus[0].remainHP : 0,
                             data.latterUnitStatus[0] != null ? this.data.latterUnitStatus[0].remainHP : 0);
    }
}
