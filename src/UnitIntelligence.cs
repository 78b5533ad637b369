/*
 * Carries out a chosen approach case by driving the unit's ShooterController. It fires either a
 * plain shot or, for special skills, a shot made after switching the unit into skill standby.
 * Tap-triggered skills also start a coroutine that stops the tap near the target. Initialize must
 * run before Run, since it caches the UnitController used for standby and side lookups.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// ユニットのショットを管理
/// </summary>
public class UnitIntelligence : MonoBehaviour
{
	/// <summary>
	/// World-space distance to the target within which the tap is stopped.
	/// </summary>
	private const float TapMargin = 1.0f;
	UnitController unitController;

	public void Initialize()
	{
		this.unitController = this.GetComponent<UnitController>();
	}

	public void Run(ApproachCase ac, Battle battle, ShooterController shooter, Action OnStartAiming = null, Action OnShootFinish = null)
	{
		switch (ac.behaviour)
		{
		case ApproachCase.Behaviour.Shoot:
			// The vector points from the target back to the unit, the reverse of the direction
			// toward the target.
			Vector3 assumedVelocityQ = ac.fromPosition - ac.toPosition;
			shooter.AutoDragAndShoot(assumedVelocityQ, OnStartAiming, OnShootFinish);
			break;
		case ApproachCase.Behaviour.SpecialSkill:
			// Toggles only when not already in standby, so a repeated Run does not switch standby
			// off.
			if (!this.unitController.isSkillStandby) this.unitController.ToggleSkillStandby();
			Vector3 assumedVelocityS = ac.fromPosition - ac.toPosition;
			shooter.AutoDragAndShoot(assumedVelocityS, OnStartAiming, OnShootFinish);
			if (ac.fromUnit.specialSkill.triggerType == SkillBehaviour.TriggerType.Tap)
			{
				this.StartCoroutine(CheckTapRoutine(ac));
			}
			break;
		default:
			Debug.LogError("UnitInteligens.Run() : invalid approach");
			break;
		}
	}

	/// <summary>
	/// 目標位置に近ければ、タップ状態を終わらせる.
	/// </summary>
	/// <returns>The tap routine.</returns>
	/// <param name="ac">Approach case.</param>
	private IEnumerator CheckTapRoutine(ApproachCase ac)
	{
		// Checks every frame until the unit's attack is over and stops the tap once the unit is
		// within TapMargin of the target.
		bool attacked = false;
		while (!attacked || ac.fromUnit.unit.status.isAttack)
		{
			attacked = attacked || ac.fromUnit.unit.status.isAttack;
			Vector3 ws = ac.toPosition;

			ws -= ac.fromUnit.transform.position;
			float distance = ws.magnitude;
			if (distance < TapMargin)
			{
				ac.fromUnit.TapStop();
				yield break;
			}
			// Waits one frame between distance checks.
			yield return 0;
		}
	}

	private UnitController GetNearyUnit(Battle battle, bool isAntiSide)
	{
		Battle.Side side = this.unitController.side;
		if (isAntiSide) side = this.unitController.antiSide;
		return BattleController.GetNearyUnit(battle.match.GetPartyAtSide(side), this.unitController);//必ず取れる(unitおらん場合一応nullでかえる)
	}


}
