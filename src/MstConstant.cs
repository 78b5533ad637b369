/*
 * A set of tuning values for battle damage, movement, HP, point recovery, diamond costs, ranking
 * rates, room limits and boss BGM switching, stored in Mst.Instance.mstConstants and found by id.
 * Most fields are plain data read elsewhere. The class derives only two values itself: an
 * interrupt HP rate and a random damage factor.
 */
using System;
using UnityEngine;

#region Plugin Classes

[System.Serializable]
public class MstConstant
{
	public int id;
	public float character_attack_coefficient;
	public float character_defense_coefficient;
	public float character_affinity_coefficient;
	public float character_god_coefficient;
	public float character_hit_count_coefficient;
	public float character_random_max;
	public float character_random_min;
	public float character_smash_coefficient;
	public float character_favorable_affinity_coefficient;
	public float character_unfavorable_affinity_coefficient;
	public float character_move_coefficient;
	public int character_move_constant;
	public float castle_attack1_coefficient;
	public float castle_attack2_coefficient;
	public float castle_god_coefficient;
	public float castle_hit_count_coefficient;
	public float castle_random_max;
	public float castle_random_min;
	public float ring_character_hp_coefficient;
	public int ring_character_hp_constant;
	public float ring_castle_hp1_coefficient;
	public float ring_castle_hp2_coefficient;
	public int ring_castle_hp_constant;
	public float interrupt_character_damage_hp_rate;
	public int zeni_max;
	public int friend_point_max;
	public int action_point_recover_minute;
	public int battle_point_recover_minute;
	public int announcement_limited_day;
	public int announcement_list_size;
	public int continue_need_diamond;
	public int extend_character_count;
	public int extend_character_max_limit;
	public int extend_character_max_need_diamond;
	public int recover_action_point_need_diamond;
	public int recover_battle_point_need_diamond;
	public string room_ring_start_text;
	public int room_ring_higher_diff_rank;
	public int character_hp_bar_size;
	public int strengthing_zeni_constant;
	public float strengthing_same_prefecture_exp_rate;
	public float ranking_character_hp_rate;
	public float ranking_character_attack_rate;
	public float ranking_character_castle_attack_rate;
	public float ranking_character_defense_rate;
	public float ranking_character_move_rate;
	public int room_limit_second;
	public string contact_text;
	public float bgm_change_boss_hp_decrease_rate;
	public string boss_hp_decrease_bgm_name;

	public MstConstant()
	{
		
	}

	public float interruptHpRate
	{
		get
		{
			// The stored value is divided by 100, so a stored 25 gives 0.25.
			return this.interrupt_character_damage_hp_rate / 100.0f;
		}
	}

	/// <summary>
	/// toUnit true picks the character random range, and false picks the castle range.
	/// </summary>
	public float getRandomNumber(bool toUnit)
	{
		// When a RandomForDamage singleton exists, its Range supplies the roll, so damage
		// randomness can come from that object; otherwise Unity's global Random is used.
		if (SingletonMonoBehaviour<RandomForDamage>.Instance != null)
		{
			return (toUnit) ?
				SingletonMonoBehaviour<RandomForDamage>.Instance.Range(character_random_min, character_random_max) :
					SingletonMonoBehaviour<RandomForDamage>.Instance.Range(castle_random_min, castle_random_max);
		}

		// UnityEngine.Random.Range with float arguments includes both ends, so the min and max
		// fields are inclusive bounds here.
		return (toUnit) ?
			UnityEngine.Random.Range(character_random_min, character_random_max) :
				UnityEngine.Random.Range(castle_random_min, castle_random_max);
	}

	// Find By ID
	static public MstConstant FindByID(int id)
	{
		return System.Array.Find(Mst.Instance.mstConstants, constant => 
		{
			return constant.id == id;
		});
	}
}

#endregion
