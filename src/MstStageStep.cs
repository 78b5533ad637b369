/*
 * Holds the per-step rules of a stage: turn limit and end condition, castle HP, HP heal and damage
 * rates on each side's turn, wall and gate movement, music and prefab. MstStageStepBase carries
 * the raw columns and MstStageStep adds typed enum views and lookup. FindByID locates a row in the
 * shared Mst.Instance.mstStageSteps array and, on first access, replaces that element with an
 * MstStageStep copy, so later lookups return the same converted object. CreateFromMstRing instead
 * builds a separate step from a ring's settings.
 */
using UnityEngine;
using System;

/// <summary>
/// DBで管理しているマスタデータと1対1に対応し、MST更新時に更新されるデータクラス。
/// </summary>
[System.Serializable]
public class MstStageStepBase : BaseModel {
	/// <summary>
	/// Raw step kind, read through MstStageStep.stepType; 0 maps to StepType.Invalid.
	/// </summary>
	public int		type_id						= 0;
	/// <summary>
	///　打ち切りターン数
	/// </summary>
	public int 		limit_turn_count;
	/// <summary>
	/// 終了条件 (打ち切り、ターン数)の場合にこれがたっている、一定ターンになると反対側の勝利となる）
	/// </summary>
	public int		limit_turn_end_type_id;
	
	/// <summary>
	/// 最大 HP
	/// </summary>
	public int?			 	enemy_castle_hp;

	/// <summary>
	/// 自分のターンで 自軍が移動した場合（自城陣地内）
	/// </summary>
	public float			user_own_area_character_heal_hp_rate;
	/// <summary>
	/// 自分のターンで 自軍が移動した場合（自城陣地内）
	/// </summary>
	public float			user_own_area_character_damage_hp_rate;
	/// <summary>
	/// 自分のターンで 自軍が移動した場合（敵城陣地内）
	/// </summary>
	public float			user_opponent_area_character_damage_hp_rate;
	/// <summary>
	/// 自分のターンで 自軍が全滅(NumToEnd)した場合（敵城陣地内）
	/// </summary>
	public float?			user_wipe_out_castle_damage_hp_coefficient;
	
	/// <summary>
	/// 自分のターンで 敵軍が移動した場合（自城陣地内）
	/// </summary>
	public float			enemy_own_area_character_heal_hp_rate;
	/// <summary>
	/// 自分のターンで 敵軍が移動した場合（自城陣地内）
	/// </summary>
	public float			enemy_own_area_character_damage_hp_rate;
	/// <summary>
	/// 自分のターンで 敵軍が移動した場合（相手城陣地内）
	/// </summary>
	public float			enemy_opponent_area_character_damage_hp_rate;
	/// <summary>
	/// 自分のターンで 敵軍が全滅(NumToEnd)した場合（敵城陣地内）
	/// </summary>
	public float?			enemy_wipe_out_castle_damage_hp_coefficient;

	/// <summary>
	/// 左右上下の壁 の移動量
	/// </summary>
	public float?			left_and_right_wall_move_coefficient;
	/// <summary>
	/// 天井の壁 の移動量
	/// </summary>
	public float?			castle_wall_move_coefficient;
	
	/// <summary>
	/// 自軍城の門 の移動量 
	/// </summary>
	public float?			user_gate_move_coefficient;
	/// <summary>
	/// 敵軍城の門 の移動量
	/// </summary>
	public float?			enemy_gate_move_coefficient;

	/// <summary>
	/// 再生BGM
	/// </summary>
	public string			bgm_name;
	/// <summary>
	/// 再生BGM
	/// </summary>
	public string			enemy_wipe_out_bgm_name;
	
	/// <summary>
	/// Stays 0 when the JSON omits it.
	/// </summary>
	public int				prefab_id					= 0;
}

[System.Serializable]
public class MstStageStep : MstStageStepBase {
	/// <summary>
	/// Values run from Invalid 0 to Rakujou 4, matching type_id as stored.
	/// </summary>
	public enum StepType {
		Invalid,
		Senmetsu,	// 戦場
		Koujou,		// 戦場→敵の城
		Boujou,		// 戦場→自分の城
		Rakujou,	// 昇降機
	}
	
	/// <summary>
	/// Numbered Invalid 0 through UnitCount 5 to match limit_turn_end_type_id.
	/// </summary>
	public enum LimitTurnEndType {
		Invalid,
		FormerWin,
		LatterWin,
		CastleHPRate,
		UnitHPRate,
		UnitCount,
	}

	/// <summary>
	/// Recomputed from type_id on each read and left out of JSON, so type_id stays the only stored
	/// form.
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	public MstStageStep.StepType stepType {
		get { return MstStageStep.TypeIDConvert(this.type_id);}
	}

	[Newtonsoft.Json.JsonIgnore]
	public MstStageStep.LimitTurnEndType limitTurnEndtype {
		get { return MstStageStep.LimitTurnEndTypeIDConvert(this.limit_turn_end_type_id);}
	}

	//-----------------------------------------------------------------
	// staticメソッド
	//-----------------------------------------------------------------
	public static MstStageStep FindByID(int id)
	{
		// FindIndex yields -1 when no row has the id, which CreateFromBaseAndCaching turns into
		// null.
		int index = System.Array.FindIndex(Mst.Instance.mstStageSteps, delegate(MstStageStepBase step) {
			return step.id == id;
		});
		return CreateFromBaseAndCaching(index);
	}
	
	/// <summary>
	/// Plain cast with no range check: 7 gives (StepType)7, which matches no named member.
	/// </summary>
	public static MstStageStep.StepType TypeIDConvert(int type_id) {
		return (MstStageStep.StepType)type_id;
	}

	public static MstStageStep.LimitTurnEndType LimitTurnEndTypeIDConvert(int limit_turn_end_type_id) {
		return (MstStageStep.LimitTurnEndType)limit_turn_end_type_id;
	}

	/// <summary>
	/// ステージ選択画面のタブボタン等生成用に使用 
	/// （1ステップ目の情報だけなので全体情報等はもっていない
	/// </summary>
	/// <param name="ring">Ring.</param>
	public static MstStageStep CreateFromMstRing(MstRing ring) {
		// The result is not added to Mst.Instance.mstStageSteps, so FindByID cannot find it.
		MstStageStep step = new MstStageStep();
		// Fixed id 1 and type Rakujou, since only the first step's data comes from the ring.
		step.id = 1;
		step.type_id = (int)MstStageStep.StepType.Rakujou;

		// 通常編成に対する終了条件 (移動あり 勝ち/開始時＆終了時まで)
		step.limit_turn_count = ring.limit_turn_count;
		step.limit_turn_end_type_id = (int)MstStageStep.LimitTurnEndType.FormerWin;
		// Castle HP is left null rather than taken from the ring.
		step.enemy_castle_hp = null;

		// 自分のターンの場合
		step.user_own_area_character_heal_hp_rate = ring.own_area_character_heal_hp_rate;
		step.user_own_area_character_damage_hp_rate = ring.own_area_character_damage_hp_rate;
		step.user_opponent_area_character_damage_hp_rate = ring.opponent_area_character_damage_hp_rate;
		step.user_wipe_out_castle_damage_hp_coefficient = ring.wipe_out_castle_damage_hp_coefficient;
		// 敵のターンの場合
		step.enemy_own_area_character_heal_hp_rate = ring.own_area_character_heal_hp_rate;
		step.enemy_own_area_character_damage_hp_rate = ring.own_area_character_damage_hp_rate;
		step.enemy_opponent_area_character_damage_hp_rate = ring.opponent_area_character_damage_hp_rate;
		step.enemy_wipe_out_castle_damage_hp_coefficient = ring.wipe_out_castle_damage_hp_coefficient;

		// 壁と門の移動量
		step.left_and_right_wall_move_coefficient = ring.left_and_right_wall_move_coefficient;
		step.castle_wall_move_coefficient = ring.castle_wall_move_coefficient;
		step.user_gate_move_coefficient = ring.gate_move_coefficient;
		step.enemy_gate_move_coefficient = ring.gate_move_coefficient;

		// サウンド.
		step.bgm_name = ring.bgm_name;
		step.enemy_wipe_out_bgm_name = ring.enemy_wipe_out_bgm_name;

		// リングの背景情報
		step.prefab_id = ring.prefab_id;

		// This later assignment replaces FormerWin, so the returned step ends with CastleHPRate.
		step.limit_turn_end_type_id = (int)MstStageStep.LimitTurnEndType.CastleHPRate;
		
		return step;
	}

	/// <summary>
	/// Dbから取得したStepの情報から キャストするフィールドだけをMstStageStepに格納する
	/// </summary>
	/// <param name="baseModel">Base model.</param>
	private static MstStageStep CreateFromBase(MstStageStepBase baseModel) {
		// Copies id and every field MstStageStepBase declares; nothing else inherited from
		// BaseModel is carried over, so a field added to the base must be copied here too.
		return new MstStageStep(){
			id = baseModel.id,
			type_id = baseModel.type_id,
			limit_turn_count = baseModel.limit_turn_count,
			limit_turn_end_type_id = baseModel.limit_turn_end_type_id,
			enemy_castle_hp = baseModel.enemy_castle_hp,
			user_own_area_character_heal_hp_rate = baseModel.user_own_area_character_heal_hp_rate,
			user_own_area_character_damage_hp_rate = baseModel.user_own_area_character_damage_hp_rate,
			user_opponent_area_character_damage_hp_rate = baseModel.user_opponent_area_character_damage_hp_rate,
			user_wipe_out_castle_damage_hp_coefficient = baseModel.user_wipe_out_castle_damage_hp_coefficient,
			enemy_own_area_character_heal_hp_rate = baseModel.enemy_own_area_character_heal_hp_rate,
			enemy_own_area_character_damage_hp_rate = baseModel.enemy_own_area_character_damage_hp_rate,
			enemy_opponent_area_character_damage_hp_rate = baseModel.enemy_opponent_area_character_damage_hp_rate,
			enemy_wipe_out_castle_damage_hp_coefficient = baseModel.enemy_wipe_out_castle_damage_hp_coefficient,
			left_and_right_wall_move_coefficient = baseModel.left_and_right_wall_move_coefficient,
			castle_wall_move_coefficient = baseModel.castle_wall_move_coefficient,
			user_gate_move_coefficient = baseModel.user_gate_move_coefficient,
			enemy_gate_move_coefficient = baseModel.enemy_gate_move_coefficient,
			bgm_name = baseModel.bgm_name,
			enemy_wipe_out_bgm_name = baseModel.enemy_wipe_out_bgm_name,
			prefab_id = baseModel.prefab_id,
		};
	}

	private static MstStageStep CreateFromBaseAndCaching(int index) {
		// Guards the -1 from a failed search as well as an index past the end.
		if (index < 0 || Mst.Instance.mstStageSteps.Length <= index) {
			return null;
		}
		// Converts only once: the shared array element is replaced in place, so every later
		// FindByID for this id skips CreateFromBase and returns the same instance, and changes to
		// it are seen by all callers.
		if (!(Mst.Instance.mstStageSteps[index] is MstStageStep)) {
			Mst.Instance.mstStageSteps[index] = CreateFromBase(Mst.Instance.mstStageSteps[index]);
		}
		return (MstStageStep)Mst.Instance.mstStageSteps[index];
	}
} // class
