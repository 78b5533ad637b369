/*
 * Per-rarity master row: star count, sale and strengthening amounts with level coefficients,
 * evolution cost, and stun castle damage rates for user and enemy.
 */
using UnityEngine;

#region Plugin Classes

[System.Serializable]
public class MstCharacterRare : BaseModel
{
	public int star;
	public int sale_zeni;
	public int sale_zeni_level_coefficient;
	public int strengthening_exp;
	public int strengthening_exp_level_coefficient;
	public int evolution_zeni;
	public float user_stun_castle_damage_hp_rate;
	public float enemy_stun_castle_damage_hp_rate;

	
	public MstCharacterRare()
	{
		
	}

	
	public static MstCharacterRare FindByID(int id)
	{
		return System.Array.Find(Mst.Instance.mstCharacterRares, rare => 
		{
			return rare.id == id;
		});
	}

	/// <summary>
	/// Keys on the star value instead of the row id, and returns the first matching row or null.
	/// </summary>
	public static MstCharacterRare FindByStar(int star)
	{
		return System.Array.Find(Mst.Instance.mstCharacterRares, rare =>
		{
			return rare.star == star;
		});
	}
}

#endregion
