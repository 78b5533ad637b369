/*
 * Plain record for one queued battle message. It pairs the action to display and the side it
 * concerns with a Timing and an integer parameter. BattleActionDispController builds these and
 * enqueues them on its view.
 */
using UnityEngine;

/// <summary>
/// TipsとComboメッセージの表示用(ひとつの表示単位を示す)のデータ
/// TimingはBattleActionDispController.OnXXXでどれくらいの優先度で表示するか
/// </summary>
public class BattleActionData {
  /// <summary>
  /// Messages for buffs, debuffs, ailments, combo counts, skill effects, gimmick breaks, smashes
  /// and revival, plus CommonAction as the generic fallback.
  /// </summary>
  public enum BattleAction {
    OwnAreaHeal,
    HPChangeDamage,
    HPChangeHeal,
    HPChangeVitality,
    NoOpTaunt,
    EveryTurnDamage,
    BuffAttack,
    BuffCastleAttack,
    BuffDefence,
    BuffMove,
    BuffDamageUp,
    BuffDamageDown,
    DebuffAttack,
    DebuffCastleAttack,
    DebuffDefence,
    DebuffMove,
    DebuffDamageUp,
    DebuffDamageDown,
    AilmentPoison,
    AilmentCurse,
    AilmentBlessing,
    AilmentCounter,
    AilmentSealing,
    AilmentIceFreezing,
    AilmentInvincible,
    AilmentVitality,
    AilmentTaunt,
    AilmentMetalized,
    AilmentMetalizedSpecialEnemy,
    AilmentPenetrate,
    AilmentPenetratePermanence,
    Combo3Hit,
    Combo5Hit,
    Combo10Hit,
    SkillAllEffect,
    SkillAllDamage,
    SkillAllHeal,
    GimmickBreakGrass,
    GimmickBreakFence,
    GimmickBreakFireFence,
    GimmickBreakWoodBox,
    GimmickBreakMine,
    Smash,
    ReviveBlessing,
    CommonAction
  }
  /// <summary>
  /// Event phases a message is tied to; the controller in this document enqueues with TurnChanging,
  /// CollisionSome and Stun.
  /// </summary>
  public enum Timing {
    TurnChanging,
    Shoot,
    CollisionSome,
    Smash,
    Stun,
    UseSkill
  }

  public Timing timing;
  public int timingParam;
  public BattleAction action;
  public Battle.Side side;

  public BattleActionData(Timing timing, Battle.Side side, BattleAction action) {
    this.timing = timing;
    // The three-argument form leaves timingParam at zero.
    this.timingParam = 0;
    this.action = action;
    this.side = side;
  }
  public BattleActionData(Timing timing, int timingParam, Battle.Side side, BattleAction action) {
    this.timing = timing;
    this.timingParam = timingParam;
    this.action = action;
    this.side = side;
  }
}
