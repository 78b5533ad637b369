/*
 * Gimmick healing on an indexed target; unlike the gimmick damage record, the constructor takes
 * the amount before the frame count.
 */
using UnityEngine;

/// <summary>
/// ギミックによる回復
/// </summary>
public class GimmickHealSync : HealSync
{
    /// <summary>
    /// 対象の情報を保持
    /// </summary>
    public int targetIndex;

    public GimmickHealSync(int amount, int fixedFrameSinceShot, int targetIndex) : base(amount, fixedFrameSinceShot)
    {
        this.targetIndex = targetIndex;
    }
}
