/*
 * Handles gimmicks that place a health effect on units entering them and remove it when they leave
 * or the gimmick breaks, finding effects by the gimmick's guidStr. GimmickController calls
 * Initialize, then OnCollideEnter, OnCollideExit and OnChangeTurn, and the hit itself is sent back
 * through onHitGimmick.
 */
using UnityEngine;
using System;

/// <summary>
/// 陣の色に応じて処理を変えるような処理
/// </summary>
[RequireComponent(typeof(GimmickController))]
public class GimmickJinController : MonoBehaviour {
	private GimmickController gimmickController = null;

	//最後に衝突したユニット
	private UnitController contactedUnit;

	/// <summary>
	/// 衝突したユニットに対してあたり判定
	/// </summary>
	public Action<UnitController> onHitGimmick;

	void Awake() {
		gimmickController = GetComponent<GimmickController>();
	}

	public void Initialize(Action<UnitController> onHit) {
		if (gimmickController != null) {
			// Subscribing here makes a break remove this gimmick's effects from all units.
			gimmickController.onBreaked += this.OnBreakedGimmick;
		}

		if (onHit != null) {
			onHitGimmick = onHit;
		}
	}

	public void OnChangeTurn() {
		this.contactedUnit = null;
	}

	public void OnCollideEnter(UnitController otherUnit) {
		// 同じユニットが２回ヒットされても、処理しない
		if (contactedUnit == otherUnit) {
			return;
		}

		// Remembered before the check below, so a unit that already has the effect is still
		// treated as the last contact until OnChangeTurn forgets it.
		contactedUnit = otherUnit;

		bool containHealth = contactedUnit.healthController.ContainHealthByOwner(gimmickController.guidStr);

		// バフがすでにユニットにいれていれば当たっていることにするが、処理は行わない
		if (containHealth) {
			return;
		}

		OnHitGimmick(contactedUnit);
	}

	private void OnHitGimmick(UnitController contactedUnit) {
		if (onHitGimmick != null) {
			onHitGimmick(contactedUnit);
		}
	}

	public void OnCollideExit(UnitController otherUnit) {
		if (otherUnit == null) {
			return;
		}

		// Units with no health effects have nothing to remove.
		if ( otherUnit.healthController.healths == null || otherUnit.healthController.healths.Length == 0) {
			return;
		}

		if (otherUnit.healthController.ContainHealthByOwner(gimmickController.guidStr)) {
			//追加された効果がオーナーとともにあるならば削除
			otherUnit.healthController.RemoveHealthByOwner(gimmickController.guidStr);
		}
	}

	//ギミック壊れた時のハンドル
	public void OnBreakedGimmick(GimmickController gimmickController) {
		//バトルに存在するユニットの枷オブジェクトを除外
		foreach (UnitController unit in SingletonMonoBehaviour<BattleController>.Instance.battle.allUnits) {
			if (unit.healthController.ContainHealthByOwner(gimmickController.guidStr)) {
				//追加された効果がオーナーとともにあるならば削除
				unit.healthController.RemoveHealthByOwner(gimmickController.guidStr);
			}
		}
	}
}
