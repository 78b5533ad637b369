/*
 * Turn-range rows that map a step's clear turn count to a point coefficient.
 */
using UnityEngine;

#region Plugin Classes

public class MstFameStepClearTurn : BaseModel
{
	public int turn_from;
	public int turn_to;
	public float point_coefficient;

	public MstFameStepClearTurn()
	{
		
	}

	public static float FindByPointCoefficient(int turns)
	{
		var pointCoefficient = 1.0f;
		foreach (var stepClearTurn in Mst.Instance.mstFameStepClearTurns)
		{
			// Both bounds are inclusive, and the first matching row in array order wins. When no
			// range covers the count, 1.0 is returned.
			if (turns >= stepClearTurn.turn_from && turns <= stepClearTurn.turn_to)
			{
				pointCoefficient = stepClearTurn.point_coefficient;
				break;
			}
		}
		return pointCoefficient;
	}
}

#endregion
