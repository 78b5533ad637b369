using UnityEngine;

[System.Serializable]
/// <summary>
/// 回復の共有情報
/// </summary>
public class UnitHealSync : HealSync
{
    /// <summary>
    /// 回復対象
    /// </summary>
    public SideAndUnitIndex target;

    /// <summary>
    /// 生命力を参照したならtrue
    /// </summary>
    public bool vitality;

    /// <summary>
    /// コンボ効果ならtrue
    /// </summary>
    public bool isCombo;

    /// <summary>
    /// Note the argument order: the target comes before the amount.
    /// </summary>
    public UnitHealSync(SideAndUnitIndex target, int amount, bool vitality, bool isCombo, int fixedFrameSinceShot) : base(amount, fixedFrameSinceShot)
    {
        this.target = target;
        this.vitality = vitality;
        this.isCombo = isCombo;
    }
}
