/*
 * Scene singleton that turns battle events into BattleActionData messages and enqueues them on a
 * BattleActionDispView. Each On method chooses the action and a Timing. Own-area heal, vitality,
 * poison and taunt messages are queued for turn change, buff and ailment messages for
 * CollisionSome, and revival for Stun. Callers supply the side the message concerns.
 */
using UnityEngine;

public class BattleActionDispController
  : SingletonMonoBehaviour<BattleActionDispController> {

  [SerializeField]
  private BattleActionDispView dispView = default;

  /// <summary>
  /// 自陣地回復
  /// </summary>
  public void OnHealInOwnArea(Battle.Side side) {
    // Queued for turn change and tagged with the healed side.
    dispView.Enqueue(new BattleActionData(BattleActionData.Timing.TurnChanging, side, BattleActionData.BattleAction.OwnAreaHeal));
  }

  /// <summary>
  /// 勝利効果による回復
  /// </summary>
  public void OnHealByLeaderSkill(Battle.Side side) {
  }

  /// <summary>
  /// HP参照によるデメリット
  /// </summary>
  public void OnHealByVitality(Battle.Side side) {
    dispView.Enqueue(new BattleActionData(BattleActionData.Timing.TurnChanging, side, BattleActionData.BattleAction.HPChangeVitality));
  }

  public void OnHealByGimmick(Battle.Side side) {

  }

  public void OnDamageByGimmick(Battle.Side side) {

  }

  public void OnDamageByPoison(Battle.Side side) {
    // Poison damage is shown as the generic EveryTurnDamage message.
    dispView.Enqueue(new BattleActionData(BattleActionData.Timing.TurnChanging, side, BattleActionData.BattleAction.EveryTurnDamage));
  }

  public void OnGetAilment(UnitHealth health, Battle.Side side) {
    var type = BattleActionData.BattleAction.CommonAction;
    // Buff kinds take priority: when bufferKind is set, ailmentKind is never examined.
    if (health.bufferKind != UnitHealth.BufferKind.None) {
      switch (health.bufferKind) {
      case UnitHealth.BufferKind.Attack:
        // A positive valueChange selects the buff message; zero or negative selects the debuff
        // one.
        if (health.valueChange > 0) {
          type = BattleActionData.BattleAction.BuffAttack;
        } else {
          type = BattleActionData.BattleAction.DebuffAttack;
        }
        break;
      case UnitHealth.BufferKind.CastleAttack:
        if (health.valueChange > 0) {
          type = BattleActionData.BattleAction.BuffCastleAttack;
        } else {
          type = BattleActionData.BattleAction.DebuffCastleAttack;
        }
        break;
      case UnitHealth.BufferKind.Defense:
        if (health.valueChange > 0) {
          type = BattleActionData.BattleAction.BuffDefence;
        } else {
          type = BattleActionData.BattleAction.DebuffDefence;
        }
        break;
      case UnitHealth.BufferKind.Move:
        if (health.valueChange > 0) {
          type = BattleActionData.BattleAction.BuffMove;
        } else {
          type = BattleActionData.BattleAction.DebuffMove;
        }
        break;
      case UnitHealth.BufferKind.CauseDamageIncrease:
        // Raising damage dealt shows BuffDamageUp, lowering it shows DebuffDamageDown.
        if (health.valueChange > 0) {
          type = BattleActionData.BattleAction.BuffDamageUp;
        } else {
          type = BattleActionData.BattleAction.DebuffDamageDown;
        }
        break;
      case UnitHealth.BufferKind.ReceiveDamageDecrease:
        // Here a positive change lowers damage taken, so it maps to BuffDamageDown, and a
        // non-positive one maps to DebuffDamageUp.
        if (health.valueChange > 0) {
          type = BattleActionData.BattleAction.BuffDamageDown;
        } else {
          type = BattleActionData.BattleAction.DebuffDamageUp;
        }
        break;
      default:
        // Any other buff kind returns without queueing a message.
        return;
      }
    } else if (health.ailmentKind != UnitHealth.AilmentKind.None) {
      // Reached only when bufferKind is None.
      switch (health.ailmentKind) {
      case UnitHealth.AilmentKind.Poison:
        type = BattleActionData.BattleAction.AilmentPoison;
        break;
      case UnitHealth.AilmentKind.Curse:
        type = BattleActionData.BattleAction.AilmentCurse;
        break;
      case UnitHealth.AilmentKind.Blessing:
        type = BattleActionData.BattleAction.AilmentBlessing;
        break;
      case UnitHealth.AilmentKind.AilmentCounter:
        type = BattleActionData.BattleAction.AilmentCounter;
        break;
      case UnitHealth.AilmentKind.Sealing:
        type = BattleActionData.BattleAction.AilmentSealing;
        break;
      case UnitHealth.AilmentKind.IceFreezing:
        type = BattleActionData.BattleAction.AilmentIceFreezing;
        break;
      case UnitHealth.AilmentKind.Invincible:
        type = BattleActionData.BattleAction.AilmentInvincible;
        break;
      case UnitHealth.AilmentKind.Vitality:
        type = BattleActionData.BattleAction.AilmentVitality;
        break;
      case UnitHealth.AilmentKind.Taunt:
        type = BattleActionData.BattleAction.AilmentTaunt;
        break;
      case UnitHealth.AilmentKind.Metalized:
        type = BattleActionData.BattleAction.AilmentMetalized;
        break;
      case UnitHealth.AilmentKind.Penetrate:
        type = BattleActionData.BattleAction.AilmentPenetrate;
        break;
      default:
        // Any other ailment kind returns without queueing a message.
        return;
      }
    }
    // Also reached when both kinds are None, which queues CommonAction.
    dispView.Enqueue(new BattleActionData(BattleActionData.Timing.CollisionSome, side, type));
  }

  public void OnTurnStart(UnitController uc) {
    var healths = uc.healthController.healths;
    // A unit with no health entries queues nothing.
    if (healths == null) return;
    for (int i = 0; i < healths.Length; i++) {
      // One NoOpTaunt per Taunt entry, so a unit with two taunt entries queues two messages.
      if (healths[i].ailmentKind == UnitHealth.AilmentKind.Taunt) {
        dispView.Enqueue(new BattleActionData(BattleActionData.Timing.TurnChanging, uc.side, BattleActionData.BattleAction.NoOpTaunt));
      }
    }
  }

  /// <summary>
  /// コンボカウント増
  /// </summary>
  public void OnCombo(int count, Battle.Side side) {

  }

  /// <summary>
  /// スキル発動演出
  /// </summary>
  public void OnEmitSkill(SkillBehaviour skillBehaviour, Battle.Side side) {
    if (skillBehaviour.angleMode != SkillBehaviour.AngleMode.Field) {
      return;
    }
  }

  public void OnDestroyGimmick(GimmickController gimmickController, Battle.Side side) {
  }

  public void OnSmash(Battle.Side side) {
  }

  public void OnReviveByBlessing(Battle.Side side) {
    // Revival is queued under Stun timing, not TurnChanging.
    dispView.Enqueue(new BattleActionData(BattleActionData.Timing.Stun, side, BattleActionData.BattleAction.ReviveBlessing));
  }
}
