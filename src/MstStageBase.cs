using System;

/// <summary>
/// マスタ：ステージ
/// </summary>
[Serializable]
public class MstStageBase : BaseModel
{
	public string name;
	public string description;

	/// <summary>
	/// Null when the stage belongs to no area; FindStages skips such stages.
	/// </summary>
	public int? mst_stage_area_id;
	public int? mst_stage_id;
    public int? mst_stage_event_id;

	/// <summary>
	/// Up to ten optional step ids; null slots are skipped when building the step list.
	/// </summary>
	public int? mst_stage_step1_id; //NULL OK
	public int? mst_stage_step2_id; //NULL OK
	public int? mst_stage_step3_id; //NULL OK
	public int? mst_stage_step4_id; //NULL OK
	public int? mst_stage_step5_id; //NULL OK
	public int? mst_stage_step6_id; //NULL OK
	public int? mst_stage_step7_id; //NULL OK
	public int? mst_stage_step8_id; //NULL OK
	public int? mst_stage_step9_id; //NULL OK
	public int? mst_stage_step10_id; //NULL OK

	public int action_point;
	public int exp;
	public int contribution;
	public int zeni;
	public float special_skill_level_up_rate;
	public float character_heal_hp_rate;
	public float character_respawn_hp_rate;
	public float castle_heal_hp_rate;
	public bool special_skill_turn_inherit;
	public bool buff_and_debuff_inherit;
	public bool status_ailment_inherit;
	public bool guide_display;

	public int? mst_stage_character_event1_id; //NULL OK
	public int? mst_stage_character_event2_id; //NULL OK
	public int? mst_stage_character_event3_id; //NULL OK
	public int? mst_stage_character_event_id; //NULL OK

	public int? mst_fame_difficulty_id; //NULL OK
    public int? bond_exp;
}
