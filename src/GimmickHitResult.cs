/*
 * Describes one effect a gimmick applies to a unit it hits: a kind, a value, and a health effect
 * used by the Health kind.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GimmickHitResult {
	public enum ValueTarget : int {
		None = 0,
		HpDamage = 1,
		HpDamageAtRate = 2,
		HpCure = 3,
		HpCureAtRate = 4,
		Health = 5
	}

	public ValueTarget valueTarget;
	public float val;
	public UnitHealth health;

	/// <summary>
	/// Also copies the health into a new UnitHealth, so scaling one copy leaves the other
	/// unchanged.
	/// </summary>
	public GimmickHitResult(GimmickHitResult hitResult) {
		this.valueTarget = hitResult.valueTarget;
		this.val = hitResult.val;
		this.health = new UnitHealth(hitResult.health);
	}	

}
