/*
 * Difficulty master rows for fame scoring. Each row holds a step damage coefficient, point values
 * for double, triple and quadruple attacks, max-hit coefficient and constant, turn points for ten
 * steps, and a value for all units alive. Rows are found by id.
 */
using System;
using UnityEngine;

#region Plugin Classes

public class MstFameDifficulty : BaseModel
{
	public float step_damage_coefficient;
	public int double_attack_point;
	public int triple_attack_point;
	public int quadruple_attack_point;
	public float step_max_hit_coefficient;
	public float step_max_hit_constant;
	public int step1_turn_point;
	public int step2_turn_point;
	public int step3_turn_point;
	public int step4_turn_point;
	public int step5_turn_point;
	public int step6_turn_point;
	public int step7_turn_point;
	public int step8_turn_point;
	public int step9_turn_point;
	public int step10_turn_point;
	public int all_alive_point;

	public MstFameDifficulty()
	{
		
	}

	/// <summary>
	/// Linear search that returns null when no row has the id.
	/// </summary>
	public static MstFameDifficulty FindById(int id)
	{
		return System.Array.Find(Mst.Instance.mstFameDifficulties, fameDifficulty =>
		{
			return fameDifficulty.id == id;
		});
	}

	//----------------------------
	// *** DEBUG
	//----------------------------
	public void CreateDummy()
	{
		this.step_damage_coefficient				= 1.0f;
		this.double_attack_point 					= 1000;
		this.triple_attack_point 					= 2000;
		this.quadruple_attack_point 				= 3000;
		this.step_max_hit_coefficient 				= 1000;
		this.step_max_hit_constant 					= 5000;
		this.step1_turn_point 						= 1000;
		this.step2_turn_point 						= 2000;
		this.step3_turn_point 						= 3000;
		this.step4_turn_point 						= 4000;
		this.step5_turn_point 						= 5000;
		this.step6_turn_point 						= 6000;
		this.step7_turn_point 						= 7000;
		this.step8_turn_point 						= 8000;
		this.step9_turn_point 						= 9000;
		this.step10_turn_point 						= 10000;
		this.all_alive_point 						= 10000;
	}
}

#endregion
