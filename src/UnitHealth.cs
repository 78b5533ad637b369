using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ユニットの状態: one buff/debuff (bufferKind) or one ailment (ailmentKind) on a unit, with its
/// value and remaining turns. A unit keeps them in Unit.Status.healths; UnitHealthController adds,
/// counts down and removes them. Values are percentages when biasType is Rate (20 = 20%).
/// </summary>
[Serializable]
public class UnitHealth
{
	public enum HelthMode
	{
		Buffer,
		Ailment,
	}

	public enum BiasType
	{
		Value,
		Rate,
	}

	public enum BufferKind
	{
		None,
		Empty,
		All,
		AllOfBuffer,
		AllOfDebuffer,
		Attack,
		Defense,
		Hp,
		Move,
		CastleAttack,
		CauseDamageIncrease,
		ReceiveDamageDecrease,
		EveryTurnHeal,
		EveryTurnDamage,
		ReviveRemainTurn,
		SkillRemainTurn,
	}

	public enum AilmentKind
	{
		None,
		Empty,
		All,
		AilmentCounter,
		Blessing,
		Curse,
		Distrub,
		IceFreezing,
		Invincible,
		Metalized,
		Penetrate,
		Poison,
		Sealing,
		Taunt,
		Vitality,
	}

	public BufferKind bufferKind;
	public AilmentKind ailmentKind;
	public BiasType biasType;
	public float valueChange;
	public int maxTurn;
	public int currentTurn;
	public bool isForever;
	// 付与成功率 (%). 0 or less always succeeds.
	public float incidenceRate;
	public bool disableEffect;
	public bool isReleasedByEmptyHP;
	public AilmentCounter ailmentCounter;

	[NonSerialized] public string ownerGUID;
	[NonSerialized] public bool isEffectApplied;
	[NonSerialized] public UnitController taunterUnit;

	public HelthMode healthMode
	{
		get { return ailmentKind != AilmentKind.None ? HelthMode.Ailment : HelthMode.Buffer; }
	}

	public UnitHealth()
	{
	}

	public UnitHealth(UnitHealth source)
	{
		bufferKind = source.bufferKind;
		ailmentKind = source.ailmentKind;
		biasType = source.biasType;
		valueChange = source.valueChange;
		maxTurn = source.maxTurn;
		currentTurn = source.currentTurn;
		isForever = source.isForever;
		incidenceRate = source.incidenceRate;
		disableEffect = source.disableEffect;
		isReleasedByEmptyHP = source.isReleasedByEmptyHP;
		ailmentCounter = source.ailmentCounter;
		ownerGUID = source.ownerGUID;
		isEffectApplied = source.isEffectApplied;
		taunterUnit = source.taunterUnit;
	}

	public UnitHealth(BufferKind bufferKind, BiasType biasType, float valueChange, int maxTurn, bool isForever, AilmentKind ailmentKind, float incidenceRate, bool disableEffect, string ownerGUID)
	{
		this.bufferKind = bufferKind;
		this.biasType = biasType;
		this.valueChange = valueChange;
		this.maxTurn = maxTurn;
		this.isForever = isForever;
		this.ailmentKind = ailmentKind;
		this.incidenceRate = incidenceRate;
		this.disableEffect = disableEffect;
		this.ownerGUID = ownerGUID;
	}

	public UnitHealth(AilmentKind ailmentKind, BiasType biasType, float valueChange, int maxTurn)
	{
		this.ailmentKind = ailmentKind;
		this.biasType = biasType;
		this.valueChange = valueChange;
		this.maxTurn = maxTurn;
	}

	/// <summary>
	/// Rebuilds a saved or synced record. The taunter is stored as its index in the party facing
	/// the given side.
	/// </summary>
	public UnitHealth(UnitHealthForSerialize data, Battle.Side side)
	{
		bufferKind = data.bufferKind;
		ailmentKind = data.ailmentKind;
		biasType = data.biasType;
		valueChange = data.valueChange;
		maxTurn = data.maxTurn;
		currentTurn = data.currentTurn;
		isForever = data.isForever;
		incidenceRate = data.incidenceRate;
		disableEffect = data.disableEffect;
		isReleasedByEmptyHP = data.isReleasedByEmptyHP;
		isEffectApplied = data.isEffectApplied;
		ownerGUID = data.ownerGUID;
		ailmentCounter = data.ailmentCounter;
		if (data.taunterIndex >= 0)
		{
			taunterUnit = SingletonMonoBehaviour<BattleController>.Instance.battle.match.GetPartyAtOppositeSideOf(side).GetRawUnit(data.taunterIndex);
		}
	}

	public void DecreaseTurn()
	{
		if (!isForever && currentTurn > 0)
		{
			currentTurn--;
		}
	}

	public void ValueChagneSetting(float value)
	{
		valueChange = value;
	}

	public static UnitHealthForSerialize CreateSeriarizeData(UnitHealth health, Battle.Side side)
	{
		var data = new UnitHealthForSerialize();
		data.bufferKind = health.bufferKind;
		data.ailmentKind = health.ailmentKind;
		data.biasType = health.biasType;
		data.valueChange = health.valueChange;
		data.maxTurn = health.maxTurn;
		data.currentTurn = health.currentTurn;
		data.isForever = health.isForever;
		data.incidenceRate = health.incidenceRate;
		data.disableEffect = health.disableEffect;
		data.isReleasedByEmptyHP = health.isReleasedByEmptyHP;
		data.isEffectApplied = health.isEffectApplied;
		data.ownerGUID = health.ownerGUID;
		data.ailmentCounter = health.ailmentCounter;
		data.taunterIndex = -1;
		if (health.taunterUnit != null)
		{
			data.taunterIndex = SingletonMonoBehaviour<BattleController>.Instance.battle.match.GetPartyAtOppositeSideOf(side).GetUnitIndex(health.taunterUnit);
		}
		return data;
	}

	/// <summary>
	/// Sum of the Value-biased records of the kind: an amount added after the rate.
	/// </summary>
	public static float CalcBufferTotalAdd(UnitHealth[] healths, BufferKind kind)
	{
		float total = 0f;
		if (healths == null) return total;
		foreach (var health in healths)
		{
			if (health.bufferKind == kind && health.biasType == BiasType.Value)
			{
				total += health.valueChange;
			}
		}
		return total;
	}

	/// <summary>
	/// The multiplier of the Rate-biased records of the kind: 1 + 20% + 10% = 1.3. The damage
	/// kinds (cause increase, receive decrease) are added to a (1 + ...) factor by the damage
	/// formula, so they give the bare sum: 0.3.
	/// </summary>
	public static float CalcBufferTotalRate(UnitHealth[] healths, BufferKind kind)
	{
		float total = 0f;
		if (healths != null)
		{
			foreach (var health in healths)
			{
				if (health.bufferKind == kind && health.biasType == BiasType.Rate)
				{
					total += health.valueChange * 0.01f;
				}
			}
		}
		if (kind == BufferKind.CauseDamageIncrease || kind == BufferKind.ReceiveDamageDecrease)
		{
			return total;
		}
		return Mathf.Max(0f, 1f + total);
	}

	/// <summary>
	/// 付与成功率 as a chance out of 1: the record's own rate (%), halved for each ailment of the same
	/// kind the unit already has. A rate of 0 or less always succeeds.
	/// </summary>
	public static float CalcIncidenceRate(UnitHealth health, UnitHealth[] healths)
	{
		if (health.incidenceRate <= 0f) return 1f;
		float rate = health.incidenceRate * 0.01f;
		if (healths != null && health.healthMode == HelthMode.Ailment)
		{
			foreach (var h in healths)
			{
				if (h.ailmentKind == health.ailmentKind) rate *= 0.5f;
			}
		}
		return rate;
	}

	/// <summary>
	/// The ailment of the same kind already held, or null.
	/// </summary>
	public static UnitHealth GetAilment(UnitHealth[] healths, UnitHealth health)
	{
		if (healths == null || health.healthMode != HelthMode.Ailment) return null;
		return Array.Find(healths, h => h.ailmentKind == health.ailmentKind);
	}

	/// <summary>
	/// The ailments held, or null when there are none.
	/// </summary>
	public static UnitHealth[] GetAilments(UnitHealth[] healths)
	{
		if (healths == null) return null;
		var ret = Array.FindAll(healths, h => h.healthMode == HelthMode.Ailment);
		return ret.Length > 0 ? ret : null;
	}

	/// <summary>
	/// The buffs and debuffs held, or null when there are none.
	/// </summary>
	public static UnitHealth[] GetBuffers(UnitHealth[] healths)
	{
		if (healths == null) return null;
		var ret = Array.FindAll(healths, h => h.healthMode == HelthMode.Buffer && h.bufferKind != BufferKind.None);
		return ret.Length > 0 ? ret : null;
	}

	/// <summary>
	/// One buff per kind, the first of each, in the order held; empty when there are none.
	/// </summary>
	public static UnitHealth[] GetDistinctBuffer(UnitHealth[] healths)
	{
		var ret = new List<UnitHealth>();
		var buffers = GetBuffers(healths);
		if (buffers == null) return ret.ToArray();
		foreach (var health in buffers)
		{
			if (!ret.Exists(h => h.bufferKind == health.bufferKind)) ret.Add(health);
		}
		return ret.ToArray();
	}

	public static UnitHealth[] RemoveHealthByOwner(UnitHealth[] healths, string ownerGUID)
	{
		if (healths == null) return new UnitHealth[0];
		return Array.FindAll(healths, h => h.ownerGUID != ownerGUID);
	}

	/// <summary>
	/// A buff whose turns have run out is about to be removed.
	/// </summary>
	public static bool RemovingBufferCheck(UnitHealth health)
	{
		return !health.isForever && health.currentTurn <= 0;
	}
}

/// <summary>
/// 状態異常カウンター: the ailment given back to a unit that hits the holder.
/// </summary>
[Serializable]
public class AilmentCounter
{
	public UnitHealth.AilmentKind ailmentKind;
	public float valueChange;
	public int maxTurn;
}

/// <summary>
/// A UnitHealth as saved in the resume data and sent in SetUnitHealthSync; the taunter is its index
/// in the opposing party (-1 for none).
/// </summary>
[Serializable]
public class UnitHealthForSerialize
{
	public UnitHealth.BufferKind bufferKind;
	public UnitHealth.AilmentKind ailmentKind;
	public UnitHealth.BiasType biasType;
	public float valueChange;
	public int maxTurn;
	public int currentTurn;
	public bool isForever;
	public float incidenceRate;
	public bool disableEffect;
	public bool isReleasedByEmptyHP;
	public bool isEffectApplied;
	public string ownerGUID;
	public AilmentCounter ailmentCounter;
	public int taunterIndex = -1;
}
