/*
 * One adjustment entry read by Gimmick.GetChangeValue: value is a flat amount for MAX_HP and
 * LIMITED_TURN, and a percentage for the two rate targets.
 */
using System;
using UnityEngine;

[Serializable]
public class GimmickValueChange
{
	public float value;

	public GimmickValueChange.TargetValue target;

	public GimmickValueChange()
	{
	}

	public enum TargetValue
	{
		MAX_HP,
		DAMAGE_RATE,
		BUFFER_RATE,
		LIMITED_TURN
	}
}
