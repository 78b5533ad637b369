/*
 * Holds one tactics character's float weights and correction values, addressed by the Culumn enum.
 * GetAdjust and SetAdjust map each of the 38 enum members to its matching field through a switch,
 * so other code reads or tunes a value by enum key without touching the private fields. The class
 * is serializable, so Unity stores these fields, including the private ones, inside the list kept
 * by MstTacticsCharacterData. In that list, id and character serve as lookup keys.
 */
using System;
using UnityEngine;

/// <summary>
/// Serializable lets Unity store this plain class as an element of a List field on a MonoBehaviour,
/// so its values can be set in the inspector.
/// </summary>
[Serializable]
public class MstTacticsCharacter
{
    /// <summary>
    /// Keys for GetAdjust and SetAdjust, taking implicit values 0 to 37 in declaration order. A new
    /// member needs its own field and a case in both switches, otherwise GetAdjust returns 1 for it
    /// and SetAdjust does nothing.
    /// </summary>
    public enum Culumn
    {
        AttackToUnitByDamage,
        AttackToUnitByHP,
        AttackToUnitByDefence,
        AttackToUnitByNearAce,
        AttackToHealUnit,
        AttackToSupportUnit,
        AttackToAttackerUnit,
        AttackToCastle,
        DefenseToCastle,
        ActiveDefenceToCastle,
        HealUnit,
        HealAceUnit,
        ReviveUnit,
        ReviveAceUnit,
        BuffUnit,
        BuffAceUnit,
        DebuffUnit,
        SetGimmickDirection,
        AttackCorrectOfHP,
        AttackCorrectOfDeffence,
        AttackCorrectOfAceDistance,
        DefenceCastleCorrect,
        ActiveDefenceCastleCorrectNear,
        ActiveDefenceCastleCorrectAttack,
        ActiveDefenceCastleCorrectArea,
        KillCorrect,
        HealCorrect,
        ReviveCorrect,
        BufCorrectMul,
        BufCorrectCon,
        DebufCorrectMul,
        DebufCorrectCon,
        CollisionGimmickCorrect,
        DamageGimmickCorrect,
        OtherEnemyCorrect,
        DirectionAdjustOwn,
        DirectionAdjustEnemy,
        DistanceCorrect,
    }
    /// <summary>
    /// Key matched by MstTacticsCharacterData.GetMstTacticsCharacter; if ids repeat, the first
    /// entry in list order is returned.
    /// </summary>
    public int id;
    /// <summary>
    /// Key matched by MstTacticsCharacterData.GetTable through equality with the given
    /// TacticsCharacter; duplicates resolve to the first entry in list order.
    /// </summary>
    public TacticsCharacter character;
    /// <summary>
    /// These are private but serialized, so Unity fills them from saved data while other code must
    /// go through GetAdjust and SetAdjust. None has an initializer, so a value never set in the
    /// inspector holds 0, not the 1 that GetAdjust uses as its fallback.
    /// </summary>
    [SerializeField] float AttackToUnitByDamage;
    [SerializeField] float AttackToUnitByHP;
    [SerializeField] float AttackToUnitByDefence;
    [SerializeField] float AttackToUnitByNearAce;
    [SerializeField] float AttackToHealUnit;
    [SerializeField] float AttackToSupportUnit;
    [SerializeField] float AttackToAttackerUnit;
    [SerializeField] float AttackToCastle;
    [SerializeField] float DefenseToCastle;
    /// <summary>
    /// This field is spelled Defense while its enum member reads Defence; both switches pair them
    /// explicitly, so renaming either side means updating both cases.
    /// </summary>
    [SerializeField] float ActiveDefenseToCastle;
    [SerializeField] float HealUnit;
    [SerializeField] float HealAceUnit;
    [SerializeField] float ReviveUnit;
    [SerializeField] float ReviveAceUnit;
    [SerializeField] float BuffUnit;
    [SerializeField] float BuffAceUnit;
    [SerializeField] float DebuffUnit;
    [SerializeField] float SetGimmickDirection;
    [SerializeField] float AttackCorrectOfHP;               // 対象のHPに依存する補正値
    [SerializeField] float AttackCorrectOfDeffence;         // 対象の防御力に依存する補正値
    [SerializeField] float AttackCorrectOfAceDistance;      // エースとの距離に依存する補正値
    [SerializeField] float DefenceCastleCorrect;            // 自動で防衛
    [SerializeField] float ActiveDefenceCastleCorrectNear;  // 能動的に防衛：守護対象との距離に依存する補正値
    [SerializeField] float ActiveDefenceCastleCorrectAttack;// 能動的に防衛：城への攻撃力に依存する補正値
    [SerializeField] float ActiveDefenceCastleCorrectArea;  // 能動的に防衛：防衛範囲内にいることに対する補正値
    [SerializeField] float KillCorrect;                     // 撃破
    [SerializeField] float HealCorrect;                     // 回復
    [SerializeField] float ReviveCorrect;                   // 復活
    [SerializeField] float BufCorrectMul;                   // バフ：補正値の乗算
    [SerializeField] float BufCorrectCon;                   // バフ：状態異常ケアに対する補正値
    [SerializeField] float DebufCorrectMul;                 // デバフ：補正値の乗算
    [SerializeField] float DebufCorrectCon;                 // デバフ：状態異常への無効に対する補正値
    [SerializeField] float CollisionGimmickCorrect;         // 衝突型ギミックを避ける
    [SerializeField] float DamageGimmickCorrect;            // ダメージを与えるギミックを避ける
    [SerializeField] float OtherEnemyCorrect;               // 自分以外の同系統の敵に対して
    [SerializeField] float DirectionAdjustOwn;              // 方向の調整：自分
    [SerializeField] float DirectionAdjustEnemy;            // 方向の調整：敵
    [SerializeField] float DistanceCorrect;                 // 距離の調整：越えた距離を対象が下回れば（伸ばしすぎて、元の位置に戻れなくなるのを回避）

    /// <summary>
    /// Reads one value through a switch that covers every declared Culumn member, so any declared
    /// key returns its field as stored; for example, a stored 0.5 for KillCorrect returns 0.5.
    /// </summary>
    public float GetAdjust(Culumn culumn)
    {
        // Cases are not in declaration order (AttackToCastle comes first), which has no effect
        // because a switch matches by value, not position.
        switch (culumn)
        {
            // Each case returns a float by value, so changing the result leaves this entry
            // untouched; use SetAdjust to store a new value.
            case Culumn.AttackToCastle:
                return AttackToCastle;
            case Culumn.AttackToUnitByDamage:
                return AttackToUnitByDamage;
            case Culumn.AttackToUnitByHP:
                return AttackToUnitByHP;
            case Culumn.AttackToUnitByDefence:
                return AttackToUnitByDefence;
            case Culumn.AttackToUnitByNearAce:
                return AttackToUnitByNearAce;
            case Culumn.AttackToHealUnit:
                return AttackToHealUnit;
            case Culumn.AttackToSupportUnit:
                return AttackToSupportUnit;
            case Culumn.AttackToAttackerUnit:
                return AttackToAttackerUnit;
            case Culumn.DefenseToCastle:
                return DefenseToCastle;
            case Culumn.ActiveDefenceToCastle:
                return ActiveDefenseToCastle;
            case Culumn.HealUnit:
                return HealUnit;
            case Culumn.HealAceUnit:
                return HealAceUnit;
            case Culumn.ReviveUnit:
                return ReviveUnit;
            case Culumn.ReviveAceUnit:
                return ReviveAceUnit;
            case Culumn.BuffUnit:
                return BuffUnit;
            case Culumn.BuffAceUnit:
                return BuffAceUnit;
            case Culumn.DebuffUnit:
                return DebuffUnit;
            case Culumn.SetGimmickDirection:
                return SetGimmickDirection;
            case Culumn.AttackCorrectOfHP:
                return AttackCorrectOfHP;
            case Culumn.AttackCorrectOfDeffence:
                return AttackCorrectOfDeffence;
            case Culumn.AttackCorrectOfAceDistance:
                return AttackCorrectOfAceDistance;
            case Culumn.DefenceCastleCorrect:
                return DefenceCastleCorrect;
            case Culumn.ActiveDefenceCastleCorrectNear:
                return ActiveDefenceCastleCorrectNear;
            case Culumn.ActiveDefenceCastleCorrectAttack:
                return ActiveDefenceCastleCorrectAttack;
            case Culumn.ActiveDefenceCastleCorrectArea:
                return ActiveDefenceCastleCorrectArea;
            case Culumn.KillCorrect:
                return KillCorrect;
            case Culumn.HealCorrect:
                return HealCorrect;
            case Culumn.ReviveCorrect:
                return ReviveCorrect;
            case Culumn.BufCorrectMul:
                return BufCorrectMul;
            case Culumn.BufCorrectCon:
                return BufCorrectCon;
            case Culumn.DebufCorrectMul:
                return DebufCorrectMul;
            case Culumn.DebufCorrectCon:
                return DebufCorrectCon;
            case Culumn.CollisionGimmickCorrect:
                return CollisionGimmickCorrect;
            case Culumn.DamageGimmickCorrect:
                return DamageGimmickCorrect;
            case Culumn.OtherEnemyCorrect:
                return OtherEnemyCorrect;
            case Culumn.DirectionAdjustOwn:
                return DirectionAdjustOwn;
            case Culumn.DirectionAdjustEnemy:
                return DirectionAdjustEnemy;
            case Culumn.DistanceCorrect:
                return DistanceCorrect;
            // Reached only for values outside the declared members, such as (Culumn)38 cast from
            // an integer, which return 1 instead of throwing.
            default:
                return 1;
        }
    }

    /// <summary>
    /// Writes one value in place, mirroring GetAdjust key for key, so SetAdjust(k, v) followed by
    /// GetAdjust(k) returns v for every declared member. An entry returned by a
    /// MstTacticsCharacterData lookup is the list element itself, so calling this on it changes
    /// what every later lookup sees.
    /// </summary>
    public void SetAdjust(Culumn culumn,float adjust)
    {
        // There is no default case, so an undeclared value such as (Culumn)38 matches nothing and
        // leaves every field unchanged without an error.
        switch (culumn)
        {
            case Culumn.AttackToCastle:
                AttackToCastle = adjust;
                break;
            case Culumn.AttackToUnitByDamage:
                AttackToUnitByDamage = adjust;
                break;
            case Culumn.AttackToUnitByHP:
                AttackToUnitByHP = adjust;
                break;
            case Culumn.AttackToUnitByDefence:
                AttackToUnitByDefence = adjust;
                break;
            case Culumn.AttackToUnitByNearAce:
                AttackToUnitByNearAce = adjust;
                break;
            case Culumn.AttackToHealUnit:
                AttackToHealUnit = adjust;
                break;
            case Culumn.AttackToSupportUnit:
                AttackToSupportUnit = adjust;
                break;
            case Culumn.AttackToAttackerUnit:
                AttackToAttackerUnit = adjust;
                break;
            case Culumn.DefenseToCastle:
                DefenseToCastle = adjust;
                break;
            // Writes the Defense-spelled field, matching the read in GetAdjust.
            case Culumn.ActiveDefenceToCastle:
                ActiveDefenseToCastle = adjust;
                break;
            case Culumn.HealUnit:
                HealUnit = adjust;
                break;
            case Culumn.HealAceUnit:
                HealAceUnit = adjust;
                break;
            case Culumn.ReviveUnit:
                ReviveUnit = adjust;
                break;
            case Culumn.ReviveAceUnit:
                ReviveAceUnit = adjust;
                break;
            case Culumn.BuffUnit:
                BuffUnit = adjust;
                break;
            case Culumn.BuffAceUnit:
                BuffAceUnit = adjust;
                break;
            case Culumn.DebuffUnit:
                DebuffUnit = adjust;
                break;
            case Culumn.SetGimmickDirection:
                SetGimmickDirection = adjust;
                break;
            case Culumn.AttackCorrectOfHP:
                AttackCorrectOfHP = adjust;
                break;
            case Culumn.AttackCorrectOfDeffence:
                AttackCorrectOfDeffence = adjust;
                break;
            case Culumn.AttackCorrectOfAceDistance:
                AttackCorrectOfAceDistance = adjust;
                break;
            case Culumn.DefenceCastleCorrect:
                DefenceCastleCorrect = adjust;
                break;
            case Culumn.ActiveDefenceCastleCorrectNear:
                ActiveDefenceCastleCorrectNear = adjust;
                break;
            case Culumn.ActiveDefenceCastleCorrectAttack:
                ActiveDefenceCastleCorrectAttack = adjust;
                break;
            case Culumn.ActiveDefenceCastleCorrectArea:
                ActiveDefenceCastleCorrectArea = adjust;
                break;
            case Culumn.KillCorrect:
                KillCorrect = adjust;
                break;
            case Culumn.HealCorrect:
                HealCorrect = adjust;
                break;
            case Culumn.ReviveCorrect:
                ReviveCorrect = adjust;
                break;
            case Culumn.BufCorrectMul:
                BufCorrectMul = adjust;
                break;
            case Culumn.BufCorrectCon:
                BufCorrectCon = adjust;
                break;
            case Culumn.DebufCorrectMul:
                DebufCorrectMul = adjust;
                break;
            case Culumn.DebufCorrectCon:
                DebufCorrectCon = adjust;
                break;
            case Culumn.CollisionGimmickCorrect:
                CollisionGimmickCorrect = adjust;
                break;
            case Culumn.DamageGimmickCorrect:
                DamageGimmickCorrect = adjust;
                break;
            case Culumn.OtherEnemyCorrect:
                OtherEnemyCorrect = adjust;
                break;
            case Culumn.DirectionAdjustOwn:
                DirectionAdjustOwn = adjust;
                break;
            case Culumn.DirectionAdjustEnemy:
                DirectionAdjustEnemy = adjust;
                break;
            case Culumn.DistanceCorrect:
                DistanceCorrect = adjust;
                break;
        }
    }
};
