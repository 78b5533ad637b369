/*
 * Holds one ring master row: turn limit, heal and damage rates, movement coefficients, BGM names
 * and a prefab id.
 */
using System;

/// <summary>
/// マスタ：リング
/// </summary>
[Serializable]
public class MstRing : BaseModel
{
	public int limit_turn_count;

    public float own_area_character_heal_hp_rate;
    public float own_area_character_damage_hp_rate;
    public float opponent_area_character_damage_hp_rate;
    public float wipe_out_castle_damage_hp_coefficient;
    public float left_and_right_wall_move_coefficient;
    public float castle_wall_move_coefficient;
    public float gate_move_coefficient;

	public string bgm_name;
    public string enemy_wipe_out_bgm_name;
    public int prefab_id;

    public string created_at;
    public string updated_at;

	/// <summary>
	/// Ignores the row's data, so every ring reports StepType.Rakujou.
	/// </summary>
	public MstStageStep.StepType stepType { get { return MstStageStep.StepType.Rakujou; } }
}
