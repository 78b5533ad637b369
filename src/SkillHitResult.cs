/*
 * Holds the serialized settings for what a skill hit does. It covers which value the hit targets,
 * how damage, self damage and HP cure are worked out, which quantity serves as a base, a gimmick
 * type, and the numbers val, valSecond and skillValueArray. It only stores data; nothing here
 * reads the fields.
 */
using UnityEngine;

/// <summary>
/// Serializable lets Unity save an instance inline with the component that holds it.
/// </summary>
[System.Serializable]
public class SkillHitResult {

	/// <summary>
	/// Damages the type.
	/// </summary>
	public enum DamageType {
		Usual,
		RateDamageMax,
		RateDamageNow,
		AttackBaseDamage,
		ConstPointDamage
	}

	public ValueTarget valueTarget;
	public DamageType damageType;
	public SelfDamageType selfDamageType;
	public HpCureType hpCureType;
	public ValueBase valueBase;
	public Gimmick.GimmickType gimmickType;
	
	public float[] skillValueArray;
	
	public float val;
	
	public float valSecond;
	
	public UnitHealth health;

	public enum DrainValueType {
		None,
		Heal,
		Damage,
	}
	
	public enum ValueTarget	{
		None,
		HpDamage,
		HpCure,
		SkillTurnDamage,
		Health,
		Revive,
		ReviveTurnCure,
		Warp,
		AdditionalDamage,
		HealthCure,
		SelfDamage,
		Drain,
		TransHealth,
		ReviveTurnAddByBeat,
		HealthAndDamage,
		Gimmick,
	}
	
	public enum SelfDamageType {
		None,
		MaxHp,
		NowHp,
		Last1,
	}
	
	public enum HpCureType {
		None,
		Rate,
		Point,
	}
	
	// 基準にする情報
	public enum ValueBase {
		None,
		SelfHP,
		SelfCastleHP,
		GimmickCount,
		OwnSideUnitCount,
		AntiSideUnitCount,
	}

	/// <summary>
	/// 敵にビートポイントダメージをを与えるとき
	/// 増加方法
	/// </summary>
	public enum AddByBeatType {
		None,
		AdditionalTurn,
		Damage,
	}
}
