using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// すり抜けるごとにダメージを与えるような処理
/// </summary>
public class GimmickIntervalHitController : MonoBehaviour {
	private UnitController contactedUnit;

	private Coroutine hitCoroutine;

	[SerializeField]
	private float hitResultInterval = 0.032f;

	/// <summary>
	/// 衝突したユニット
	/// </summary>
	public Action<UnitController> onHitGimmick;

	/// <summary>
	/// 与ダメージは有効か
	/// </summary>
	private bool isDamageValid;

	private IEnumerator UpdateHit() {
		// The loop stops itself once the unit is gone or no longer attacking.
		while (isDamageValid) {
			OnHitGimmick();
			yield return new WaitForSeconds(hitResultInterval);
		}
		yield return 0;
	}

	private void OnHitGimmick() {
		if (contactedUnit != null) {
			if (contactedUnit.unit.status.isAttack && onHitGimmick != null) {
				onHitGimmick(contactedUnit);
			} else {
				isDamageValid = false;
			}
		} else {
			isDamageValid = false;
		}
	}

	public void OnCollideEnter(UnitController contactedUnit) {
		// A different unit resets the flag, so a new coroutine starts for that unit. The old one
		// is stopped before the new one starts.
		if (this.contactedUnit != contactedUnit) {
			this.isDamageValid = false;
		}

		if (!isDamageValid) {
			this.isDamageValid = true;
			this.contactedUnit = contactedUnit;
			if (hitCoroutine != null) {
				StopCoroutine(hitCoroutine);
			}
			hitCoroutine = StartCoroutine(UpdateHit());
		}
	}

	public void OnCollideExit() {
		this.isDamageValid = false;
	}
}
