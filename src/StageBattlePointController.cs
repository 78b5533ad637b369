public class StageBattlePointController : UnityEngine.MonoBehaviour
{
    private int stageTotalBattlePoint;

    // Damage dealt in the step and the step's battle point, kept by BattleController.
    public int totalDamage;
    public int totalStapBattlePoint;

    /// <summary>難易度別の名声マスター</summary>
    private MstFameDifficulty mstFameDifficult;

    public void Initialize(int difficulty)
    {
        mstFameDifficult = MstFameDifficulty.FindById(difficulty);
    }

	/// <summary>
	/// Reads the master loaded by Initialize, so Initialize must be called first or this throws
	/// whenever noDead is true.
	/// </summary>
	public int GetNoDeadBonusPoint(bool noDead)
	{
        return noDead ? mstFameDifficult.all_alive_point : 0;
	}
}
