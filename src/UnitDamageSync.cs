/*
 * Frame-stamped damage to a unit identified by side and index; the amount is handed to DamageSync,
 * and ToString shows only the amount.
 */
using System;
using UnityEngine;

/// <summary>
/// ダメージの共有情報
/// </summary>
[System.Serializable]
public class UnitDamageSync : DamageSync
{
    /// <summary>
    /// 対象の情報を保持
    /// </summary>
    public SideAndUnitIndex target;

    public UnitDamageSync(int fixedFrameSinceShot, int amount, SideAndUnitIndex target) : base(fixedFrameSinceShot, amount)
    {
        this.target = target;
    }

    public override string ToString()
    {
        return "[UnitDamageSync] amount = " + amount;
    }
}
