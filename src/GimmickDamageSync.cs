/*
 * Frame-stamped damage dealt by a gimmick, with the target kept as a plain index and the source as
 * a side-and-unit index; the constructor takes the frame count first, then the amount.
 */
using UnityEngine;

/// <summary>
/// ギミックによるダメージ共有情報
/// </summary>
public class GimmickDamageSync : DamageSync
{
    /// <summary>
    /// 対象の情報を保持
    /// </summary>
    public int targetIndex;

    /// <summary>
    /// 攻撃元キャラクタの情報を保持
    /// </summary>
    public SideAndUnitIndex attacker;

    public GimmickDamageSync(int fixedFrameSinceShot, int amount, int targetIndex, SideAndUnitIndex attacker) : base(fixedFrameSinceShot, amount)
    {
        this.targetIndex = targetIndex;
        this.attacker = attacker;
    }
}
