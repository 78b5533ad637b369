/*
 * Pushes a touching unit by a fixed wind velocity on every physics step. Awake rotates (0,
 * windVelocity) by direction degrees about z, for example 90 degrees and 2 give (−2, 0).
 * OnCollideEnter starts a coroutine that keeps calling OnHitWind while isValid holds, the unit's
 * status is attacking and it has move distance left. OnCollideExit or a failed check clears
 * isValid and ends the loop.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(GimmickController))]
public class GimmickWindController : MonoBehaviour {

	private UnitController contactedUnit = null;

	[SerializeField]
	private float windVelocity = 0;

	[SerializeField]
	private float direction = 0;

	private Vector2 velocity;

	 private bool isValid = false;

	private Coroutine windCoroutine = null;

	private void Awake () {

		Quaternion q = Quaternion.Euler (0, 0, direction);
		velocity = Matrix4x4.TRS (Vector3.zero, q, Vector3.one).MultiplyVector (new Vector3 (0.0f, windVelocity, 0.0f));

	}

	 private IEnumerator WindCoroutine () {
	 	while (isValid) {
	 		if (contactedUnit != null) {
		 		// 本人のスキルが有効 AND　効果残存（ワールド外移動）
		 		if (contactedUnit.unit.status.isAttack && contactedUnit.remainingMoveDistance > 0) {
		 			contactedUnit.OnHitWind (velocity);
		 		} else {
		 			isValid	 = false;
		 			contactedUnit = null;
		 		}
		 	} else {
		 		isValid = false;
		 	}
		 	yield return new WaitForFixedUpdate ();
		}
	 }

	public void OnCollideEnter (UnitController contactedUnit) {
		// A different unit forces a restart of the coroutine. The same unit while the loop is
		// still valid changes nothing.
		if (this.contactedUnit != contactedUnit) {
			isValid	= false;
		}
		if (!isValid) {
			isValid = true;
			this.contactedUnit = contactedUnit;
			if (windCoroutine != null) {
				StopCoroutine (windCoroutine);
			}
			windCoroutine = StartCoroutine (WindCoroutine ());
		}

	}

	public void OnCollideExit () {
		isValid = false;

	}

}
