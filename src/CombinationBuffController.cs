/*
 * Adds up bond level-up coefficients for a set of levels and applies each positive total as a rate
 * buff to one former-side unit at its start step. Initialize resets the five totals, looks up a
 * master row for each positive level, and passes the rows to GetCobinationBuff. GetCobinationBuff
 * sums the coefficients and calls ApplyCombinationBuff once per stat kind.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CombinationBuffController : MonoBehaviour
{
	private MstBondLevelUp[] combinationBuffs;

	private float attackRate;

	private float castleAttackRate;

	private float defenceRate;

	private float moveRate;

	private float hpRate;

	public CombinationBuffController()
	{
	}

	/// <summary>
	/// index is a position in the former party's unit list. If no level is positive, this returns
	/// with every rate zero, and combinationBuffs keeps its previous value.
	/// </summary>
	public void Initialize(int[] levels, int index)
	{
		this.attackRate = 0f;
		this.castleAttackRate = 0f;
		this.defenceRate = 0f;
		this.moveRate = 0f;
		this.hpRate = 0f;
		List<MstBondLevelUp> list = new List<MstBondLevelUp>();
		foreach (int num in levels)
		{
			if (num > 0)
			{
				MstBondLevelUp item = MstBondLevelUp.FindLevel(num);
				list.Add(item);
			}
		}
		if (list.Count <= 0)
		{
			return;
		}
		this.combinationBuffs = list.ToArray();
		this.GetCobinationBuff(this.combinationBuffs, index);
	}

	public void GetCobinationBuff(MstBondLevelUp[] buffs, int index)
	{
		// Example: rows with attack coefficients 0.05 and 0.1 give an attackRate of 0.15. The
		// fields are added to without a reset here, so calling this directly after Initialize
		// accumulates on top of earlier totals.
		foreach (MstBondLevelUp mstBondLevelUp in buffs)
		{
			this.attackRate += mstBondLevelUp.attack_coefficient;
			this.castleAttackRate += mstBondLevelUp.castle_attack_coefficient;
			this.defenceRate += mstBondLevelUp.defense_coefficient;
			this.moveRate += mstBondLevelUp.move_coefficient;
			this.hpRate += mstBondLevelUp.hp_coefficient;
		}
		this.ApplyCombinationBuff(UnitHealth.BufferKind.Attack, this.attackRate, index);
		this.ApplyCombinationBuff(UnitHealth.BufferKind.CastleAttack, this.castleAttackRate, index);
		this.ApplyCombinationBuff(UnitHealth.BufferKind.Defense, this.defenceRate, index);
		this.ApplyCombinationBuff(UnitHealth.BufferKind.Move, this.moveRate, index);
		this.ApplyCombinationBuff(UnitHealth.BufferKind.Hp, this.hpRate, index);
	}

	public void ApplyCombinationBuff(UnitHealth.BufferKind kind, float rate, int index)
	{
		// A total of zero or less applies no buff.
		if (rate <= 0f)
		{
			return;
		}
		UnitHealth param = new UnitHealth(kind, UnitHealth.BiasType.Rate, rate, 0, true, UnitHealth.AilmentKind.None, 0f, true, null);
		// index must be a valid position in the former party's unit list.
		UnitController[] array = SingletonMonoBehaviour<BattleController>.Instance.battle.match.former.units.ToArray();
		array[index].healthController.SetUnitHealthOnStartStep(param);
	}
}
