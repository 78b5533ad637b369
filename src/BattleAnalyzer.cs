/*
 * Evaluates battle conditions against the live battle held by a BattleController.
 * PickupTargetValue reads one number for a Target: combo, turns played, a castle's HP as a
 * percentage, or counts of units, distinct unit types or intact gimmicks filtered by
 * SkillHitFilter. IsMatch then compares that number with a threshold using the chosen Compare.
 * BattleCondition checks its own amount, while BattleConditionValue scans a list of thresholds and
 * returns the value paired with the nearest matching one. Missing data yields 0, which Less and
 * LessEqual treat as no match.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 戦闘分析クラス
/// </summary>
[RequireComponent(typeof(BattleController))]
public class BattleAnalyzer : MonoBehaviour {

  public enum Compare {
    Equal,
    Greater,
    Less,
    GreaterEqual,
    LessEqual
  }
  public enum Target {
    None,
    ComboNum,       // コンボ数
    TrunNum,        // 現在のターン目
    OwnCastleHpRate,
    AntiCastleHpRate,
    UnitNum,        // フィールド上の所持キャラ数
    TypeNum,    // フィールド上の属性数
    GimmickNum      // フィールド上のギミック数
  }

  public enum TypeCount {
    None,
    CharacterType,
    CharacterSubType,
    Region,
    Prefecture
  }
  /// <summary>
  /// バトル条件
  /// </summary>
  [System.Serializable]
  public class BattleCondition {
    public float amount;          // 判定する数値
    public Target target;         // 参照する対象
    public Compare compare;       // 対象との比較
    public TypeCount typeCount;       // 属性での参照する場合のタイプ
    public SkillHitFilter hitFilter;    // ターゲットの対象決め

    public bool IsMatch(BattleController bc, Battle.Side ownSide) {
      // Target None always matches without reading the battle.
      if (target == Target.None) {
        return true;
      }
      return BattleAnalyzer.IsMatch(bc, this, ownSide, amount);
    }
  }

  [Serializable]
  public class ConditionValue {
    public float amount;            // 閾値
    public float value;             // 値
  }

  [Serializable]
  public class BattleConditionValue {
    public ConditionValue[] conditionValues;            // 判定閾値配列

    /// <summary>
    /// 条件に見合う判定閾値が存在するか
    /// </summary>
    public bool IsConditionValue(BattleCondition condition, BattleController bc, Battle.Side ownSide) {
      // Null or empty threshold lists never match.
      if (conditionValues == null || conditionValues.Length <= 0) {
        return false;
      }

      // Returns true at the first threshold that passes, so their order does not change the
      // result; the target value is reread for each threshold.
      foreach (var self in conditionValues) {
        if (IsMatch(bc, condition, ownSide, self.amount)) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// バトル条件を満たす値あればを返す。複数存在する場合は最も最寄り
    /// </summary>
    public float GetConditionValue(BattleCondition condition, BattleController bc, Battle.Side ownSide) {
      ConditionValue conditionValue = null;
      // The target value is read once here and reused for every threshold.
      float target = PickupTargetValue(bc, condition, ownSide);
      foreach (var self in conditionValues) {
        if (!IsMatch(target, condition.compare, self.amount)) {
          continue;
        }

        if (conditionValue == null) {
          conditionValue = self;
        } else {
          // Among matches, Greater kinds keep the highest amount and Less kinds the lowest, the
          // threshold nearest the actual value. Example: actual 7 with GreaterEqual and thresholds
          // 3 (value 10) and 5 (value 20) returns 20.
          switch (condition.compare) {
          case Compare.Greater:
          case Compare.GreaterEqual:
            if (self.amount > conditionValue.amount) {
              conditionValue = self;
            }
            break;
          case Compare.Less:
          case Compare.LessEqual:
            if (self.amount < conditionValue.amount) {
              conditionValue = self;
            }
            break;
          // For Equal the first matching entry is kept.
          default:
            break;
          }
        }
      }
      // No matching threshold returns 0.
      if (conditionValue == null) {
        return 0;
      }
      return conditionValue.value;
    }
  }

  /// <summary>
  /// 判定
  /// </summary>
  public static bool IsMatch(float actual, Compare compare, float expect) {
    switch (compare) {
    case Compare.Equal:
      // Equal allows only tiny float differences, through Mathf.Approximately.
      return Mathf.Approximately(actual, expect);
    case Compare.Greater:
      return actual > expect;
    // Example: with expect 3, actuals 1 and 2.5 match, while 0 and 3 do not.
    case Compare.Less:
      return 0 < actual && actual < expect;  // 存在しない場合は除外
    case Compare.GreaterEqual:
      return actual >= expect;
    case Compare.LessEqual:
      return 0 < actual && actual <= expect; // 存在しない場合は除外
    }
    // Compare values not listed above give false.
    return false;
  }

  public static CastleController GetCastle(BattleController bc, Battle.Side side) {
    switch (side) {
    case Battle.Side.Former:
      return bc.battle.formerCastle;
    case Battle.Side.Latter:
      return bc.battle.latterCastle;
        default:
            // Neutral has no castle.
            return null;
    }
  }

  /// <summary>
  /// バトル条件から参照値を取得。取得できなかった場合は0が返却される
  /// </summary>
  public static float PickupTargetValue(BattleController bc, BattleCondition condition, Battle.Side ownSide) {
    // Target None and any target not listed give 0.
    switch (condition.target) {
    case Target.ComboNum:
      return bc.combo;
    case Target.TrunNum:
      // TrunNum reads the number of turns played, as the battle's saved currentTurn does.
      return bc.maxTurn - bc.remainTurn;
    case Target.OwnCastleHpRate:
    case Target.AntiCastleHpRate:
      CastleController castle;
      if (condition.target == Target.OwnCastleHpRate) {
        // A missing castle, or one without a castle gate, gives 0, so an HP-rate condition using
        // Less or LessEqual then fails.
        if ((ownSide == Battle.Side.Former && bc.battle.formerCastle == null) ||
            (ownSide == Battle.Side.Latter && bc.battle.latterCastle == null)) {
          return 0;
        }
        if ((ownSide == Battle.Side.Former && !bc.battle.formerCastle.hasCastleGate) ||
            (ownSide == Battle.Side.Latter && !bc.battle.latterCastle.hasCastleGate)) {
          return 0;
        }
        castle = GetCastle(bc, ownSide);
      } else {
        if ((ownSide == Battle.Side.Former && bc.battle.latterCastle == null) ||
            (ownSide == Battle.Side.Latter && bc.battle.formerCastle == null)) {
          return 0;
        }
        if ((ownSide == Battle.Side.Former && !bc.battle.latterCastle.hasCastleGate) ||
            (ownSide == Battle.Side.Latter && !bc.battle.formerCastle.hasCastleGate)) {
          return 0;
        }
        // The enemy castle of Former is latterCastle and the reverse. With a Neutral ownSide every
        // check above is skipped, GetCastle returns null, and the result is 0.
        castle = GetCastle(bc, Battle.GetAntiSide(ownSide));
      }
      if (castle != null) {
        // hpRate is scaled by 100, so an hpRate of 0.45 yields 45 and thresholds are compared as
        // percentages.
        return castle.castle.hpRate * 100;
      }
      return 0;
    case Target.UnitNum:
      return PickupUnitNum(bc.battle.allUnits, condition.hitFilter, ownSide);
    case Target.TypeNum:
      return PickupTypeNum(bc.battle.allUnits, condition, ownSide);
    case Target.GimmickNum:
      // Only gimmicks not yet destroyed are counted.
      return PickupGimmickNum(bc.battle.allNonDestroyGimmicks, condition.hitFilter, ownSide);
    }
    return 0;
  }

  public static int PickupUnitNum(UnitController[] units, SkillHitFilter hitFilter, Battle.Side ownSide) {
    // A filter that cannot hit units counts nothing, before any unit is examined.
    if (!hitFilter.canHitUnit) {
      return 0;
    }
    var num = 0;
    foreach (var unit in units) {
      // Each unit counts once when the filter accepts it for ownSide.
      if (SkillHitFilter.CanHitUnit(unit, hitFilter, ownSide)) {
        num++;
      }
    }
    return num;
  }

  public static int PickupTypeNum(UnitController[] units, BattleCondition condition, Battle.Side ownSide) {
    if (!condition.hitFilter.canHitUnit) {
      return 0;
    }
    var num = 0;
    // The distinct counts below apply only the side part of the filter, through FilterBySide, and
    // not the other rules of CanHitUnit.
    switch (condition.typeCount) {
    case TypeCount.CharacterType:
      num = GetCharacterTypeCount(units, condition.hitFilter, ownSide);
      break;
    case TypeCount.CharacterSubType:
      num = GetCharacterSubtypeCount(units, condition.hitFilter, ownSide);
      break;
    case TypeCount.Region:
      num = GetRegionTypeCount(units, condition.hitFilter, ownSide);
      break;
    case TypeCount.Prefecture:
      num = GetPrefectureTypeCount(units, condition.hitFilter, ownSide);
      break;
    default:
      // TypeCount None counts every unit, ignoring the side filter.
      num = units.Length;
      break;
    }
    return num;
  }

  public static int PickupGimmickNum(GimmickController[] gimmicks, SkillHitFilter hitFilter, Battle.Side ownSide) {
    if (!hitFilter.canHitGimmick) {
      return 0;
    }
    var num = 0;
    foreach (var gimmick in gimmicks) {
      if (SkillHitFilter.CanHitGimmick(gimmick, hitFilter, ownSide)) {
        num++;
      }
    }
    return num;
  }

  public static int GetCharacterTypeCount(UnitController[] targetUnits, SkillHitFilter filter,
      Battle.Side ownSide) {
    var typeRecord = new List<CharacterType>();
    foreach (var unit in targetUnits) {
      if (!SkillHitFilter.FilterBySide(unit.side, filter, ownSide)) {
        continue;
      }
      // Each value is recorded once, so allowed units of types A, A and B count 2.
      if (!typeRecord.Contains(unit.unit.character.characterType)) {
        typeRecord.Add(unit.unit.character.characterType);
      }
    }
    return typeRecord.Count;
  }

  public static int GetCharacterSubtypeCount(UnitController[] targetUnits, SkillHitFilter filter, Battle.Side ownSide) {
    var typeRecord = new List<CharacterSubtype>();
    foreach (var unit in targetUnits) {
      if (!SkillHitFilter.FilterBySide(unit.side, filter, ownSide)) {
        continue;
      }
      if (!typeRecord.Contains(unit.unit.character.characterSubtype)) {
        typeRecord.Add(unit.unit.character.characterSubtype);
      }
    }
    return typeRecord.Count;
  }

  public static int GetRegionTypeCount(UnitController[] targetUnits, SkillHitFilter filter, Battle.Side ownSide) {
    var typeRecord = new List<PrefectureRegion>();
    foreach (var unit in targetUnits) {
      if (!SkillHitFilter.FilterBySide(unit.side, filter, ownSide)) {
        continue;
      }
      if (!typeRecord.Contains(unit.unit.character.prefectureRegion)) {
        typeRecord.Add(unit.unit.character.prefectureRegion);
      }
    }
    return typeRecord.Count;
  }

  public static int GetPrefectureTypeCount(UnitController[] targetUnits, SkillHitFilter filter, Battle.Side ownSide) {
    var typeRecord = new List<Prefecture>();
    foreach (var unit in targetUnits) {
      if (!SkillHitFilter.FilterBySide(unit.side, filter, ownSide)) {
        continue;
      }
      if (!typeRecord.Contains(unit.unit.character.prefecture)) {
        typeRecord.Add(unit.unit.character.prefecture);
      }
    }
    return typeRecord.Count;
  }

  /// <summary>
  /// 条件を満たしているか。
  /// </summary>
  public static bool IsMatch(BattleController bc, BattleCondition condition, Battle.Side ownSide, float amount) {
    // Rereads the target value on each call.
    var actual = PickupTargetValue(bc, condition, ownSide);
    return IsMatch(actual, condition.compare, amount);
  }
}
