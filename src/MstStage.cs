/*
 * Holds stage master rows, kept in Mst.Instance.mstStages as base-class elements. Lookups convert
 * each found element in place into a MstStage and return that cached instance. Each stage can name
 * up to ten steps through nullable ids, which are resolved through MstStageStep.FindByID on each
 * access. FindPlayableArea joins the user's playable stage ids with these rows to list the
 * distinct areas they belong to.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

/// <summary>
/// マスタ：ステージ
/// </summary>
[Serializable]
public class MstStage : MstStageBase
{
	/// <summary>
	/// A null step id gives null, and so does an id that MstStageStep.FindByID cannot find.
	/// </summary>
	[JsonIgnore]
	public MstStageStep mstStageStep1 { get { return (mst_stage_step1_id != null) ? MstStageStep.FindByID((int)mst_stage_step1_id) : null; } }
	[JsonIgnore]
	public MstStageStep mstStageStep2 { get { return (mst_stage_step2_id != null) ? MstStageStep.FindByID((int)mst_stage_step2_id) : null; } }
	[JsonIgnore]
	public MstStageStep mstStageStep3 { get { return (mst_stage_step3_id != null) ? MstStageStep.FindByID((int)mst_stage_step3_id) : null; } }
	[JsonIgnore]
	public MstStageStep mstStageStep4 { get { return (mst_stage_step4_id != null) ? MstStageStep.FindByID((int)mst_stage_step4_id) : null; } }
	[JsonIgnore]
	public MstStageStep mstStageStep5 { get { return (mst_stage_step5_id != null) ? MstStageStep.FindByID((int)mst_stage_step5_id) : null; } }
	[JsonIgnore]
	public MstStageStep mstStageStep6 { get { return (mst_stage_step6_id != null) ? MstStageStep.FindByID((int)mst_stage_step6_id) : null; } }
	[JsonIgnore]
	public MstStageStep mstStageStep7 { get { return (mst_stage_step7_id != null) ? MstStageStep.FindByID((int)mst_stage_step7_id) : null; } }
	[JsonIgnore]
	public MstStageStep mstStageStep8 { get { return (mst_stage_step8_id != null) ? MstStageStep.FindByID((int)mst_stage_step8_id) : null; } }
	[JsonIgnore]
	public MstStageStep mstStageStep9 { get { return (mst_stage_step9_id != null) ? MstStageStep.FindByID((int)mst_stage_step9_id) : null; } }
	[JsonIgnore]
	public MstStageStep mstStageStep10 { get { return (mst_stage_step10_id != null) ? MstStageStep.FindByID((int)mst_stage_step10_id) : null; } }

	/// <summary>
	/// Each getter runs twice, once for the null check and once for Add, so one slot costs two
	/// lookups. Empty slots are skipped, so positions shift: with only steps 1 and 3 set, the array
	/// has length 2 and step 3 is at index 1.
	/// </summary>
	[JsonIgnore] 
	public MstStageStep[] mstStageSteps {
		get
		{
			var result = new List<MstStageStep>();
			if(mstStageStep1 != null) result.Add(mstStageStep1);
			if(mstStageStep2 != null) result.Add(mstStageStep2);
			if(mstStageStep3 != null) result.Add(mstStageStep3);
			if(mstStageStep4 != null) result.Add(mstStageStep4);
			if(mstStageStep5 != null) result.Add(mstStageStep5);
			if(mstStageStep6 != null) result.Add(mstStageStep6);
			if(mstStageStep7 != null) result.Add(mstStageStep7);
			if(mstStageStep8 != null) result.Add(mstStageStep8);
			if(mstStageStep9 != null) result.Add(mstStageStep9);
			if(mstStageStep10 != null) result.Add(mstStageStep10);

			return result.ToArray();
		}
	}

	/// <summary>
	/// healHpRate and reviveHpRate give read-only access to the base fields, under other names.
	/// </summary>
	[JsonIgnore]
	public float healHpRate { get { return this.character_heal_hp_rate; } }
	[JsonIgnore]
	public float reviveHpRate { get { return this.character_respawn_hp_rate; } }

	public static MstStage CreateFromMstRing(MstRing mstRing)
	{
		return new MstStage();
	}

	//////////////////////////////////////////////////////////////////////
	// find
	//

	/// <summary>
	/// 指定IDのステージマスタを探して返す
	/// 見つからなかった場合はnullが返る
	/// </summary>
	public static MstStage FindByID(int id)
	{
		// Returns null when no row has the id; otherwise it returns the cached MstStage for that
		// row.
		int index = Array.FindIndex(Mst.Instance.mstStages, stage => stage.id == id);
		return CreateFromBaseAndCaching(index);
	}

	/// <summary>
	/// プレイヤーが現在挑戦できるエリアを取得
	/// </summary>
	public static int[] FindPlayableArea()
	{
		// For each playable stage id, the first stage row with that id supplies its area. Ids with
		// no row are skipped, and each area appears once, in order of first appearance: stages 101
		// (area 1), 102 (area 1) and 201 (area 2) give [1, 2].
		int[] areaIds = UserStagesModel.GetPlayableStagesID();
		
		List<int> playableArea = new List<int>();
		for (int i = 0; i < areaIds.Length; i++)
		{
			for (int j = 0; j < Mst.Instance.mstStages.Length; j++) 
			{
				if (areaIds[i] == Mst.Instance.mstStages[j].id)
				{
					// The cast throws InvalidOperationException when a matched stage has a null
					// mst_stage_area_id.
					int mstStageAreaId = (int)Mst.Instance.mstStages[j].mst_stage_area_id;
					if (!playableArea.Contains(mstStageAreaId))
					{
						playableArea.Add(mstStageAreaId);
					}
					// Stops after the first matching row for this id.
					break;
				}
			}
		}
		return playableArea.ToArray();
	}

	//////////////////////////////////////////////////////////////////////
	// find all (filterd)
	//

	/// <summary>
	/// 該当するステージ一覧を返す
	/// </summary>
	public static MstStage[] FindStages(int id)
	{
		// Rows with a null area id are skipped. The result keeps master order and is empty when
		// nothing matches.
		MstStageBase[] baseArea = System.Array.FindAll(Mst.Instance.mstStages, (MstStageBase stage) => (stage.mst_stage_area_id != null && (int)stage.mst_stage_area_id == id));
		return CreateArrayFromBase(baseArea);
	}

	/// <summary>
	/// 該当するステージ一覧を返す
	/// </summary>
	public static MstStage[] FindByEventID(int id)
	{
		// Same filtering as FindStages, but on mst_stage_event_id.
		MstStageBase[] baseArea = System.Array.FindAll(Mst.Instance.mstStages, (MstStageBase stage) => (stage.mst_stage_event_id != null && (int)stage.mst_stage_event_id == id));
		return CreateArrayFromBase(baseArea);
	}

	//////////////////////////////////////////////////////////////////////
	// internal functions
	//

	/// <summary>
	/// MstStageで必要なフィールドだけを渡す用
	/// ベースクラスをnewしようとする時に使う
	/// </summary>
	public static MstStage CreateFromBase(MstStageBase baseModel)
	{
		// Copies the full MstStageBase field list; a field added to the base class is lost in
		// cached instances unless it is also added here.
		return new MstStage{
			id                                  	= baseModel.id,
			name                                	= baseModel.name,
			description                         	= baseModel.description,
			mst_stage_area_id						= baseModel.mst_stage_area_id,
			mst_stage_id                        	= baseModel.mst_stage_id,
			mst_stage_event_id						= baseModel.mst_stage_event_id,
			mst_stage_step1_id                    	= baseModel.mst_stage_step1_id,
			mst_stage_step2_id                    	= baseModel.mst_stage_step2_id,
			mst_stage_step3_id                    	= baseModel.mst_stage_step3_id,
			mst_stage_step4_id                    	= baseModel.mst_stage_step4_id,
			mst_stage_step5_id                    	= baseModel.mst_stage_step5_id,
			mst_stage_step6_id                    	= baseModel.mst_stage_step6_id,
			mst_stage_step7_id                    	= baseModel.mst_stage_step7_id,
			mst_stage_step8_id                    	= baseModel.mst_stage_step8_id,
			mst_stage_step9_id                    	= baseModel.mst_stage_step9_id,
			mst_stage_step10_id                    	= baseModel.mst_stage_step10_id,
			action_point                        	= baseModel.action_point,
			exp                                 	= baseModel.exp,
            contribution							= baseModel.contribution,
            zeni									= baseModel.zeni,
			special_skill_level_up_rate 			= baseModel.special_skill_level_up_rate,
			character_heal_hp_rate              	= baseModel.character_heal_hp_rate,
			character_respawn_hp_rate           	= baseModel.character_respawn_hp_rate,
			castle_heal_hp_rate         			= baseModel.castle_heal_hp_rate,
			special_skill_turn_inherit				= baseModel.special_skill_turn_inherit,
			buff_and_debuff_inherit				    = baseModel.buff_and_debuff_inherit,
			status_ailment_inherit					= baseModel.status_ailment_inherit,
			guide_display                       	= baseModel.guide_display,
			mst_stage_character_event1_id			= baseModel.mst_stage_character_event1_id,
			mst_stage_character_event2_id			= baseModel.mst_stage_character_event2_id,
			mst_stage_character_event3_id			= baseModel.mst_stage_character_event3_id,
			mst_stage_character_event_id			= baseModel.mst_stage_character_event_id,
			mst_fame_difficulty_id                  = baseModel.mst_fame_difficulty_id,
            bond_exp                                = baseModel.bond_exp
		};
	}

	/// <summary>
	/// キャッシュを見て無ければ作る
	/// </summary>
	private static MstStage CreateFromBaseAndCaching(int index)
	{
		// Turns the -1 from a failed FindIndex into null.
		if(index < 0 || Mst.Instance.mstStages.Length <= index) return null;
		
		// キャッシュにデータがないよの印
		if(!(Mst.Instance.mstStages[index] is MstStage)) {
			// Replaces the element in the shared array, so later lookups reuse this instance.
			Mst.Instance.mstStages[index] = CreateFromBase(Mst.Instance.mstStages[index]);
		}
		return (MstStage)Mst.Instance.mstStages[index];
	}

	/// <summary>
	/// Rows already converted are added as they are; the others go through FindByID, which converts
	/// them in the shared array.
	/// </summary>
	private static MstStage[] CreateArrayFromBase(MstStageBase[] baseModels)
	{
		var result = new List<MstStage>();
		foreach(MstStageBase baseModel in baseModels) {
			// キャッシュにデータがある場合
			if(baseModel is MstStage) {
				result.Add((MstStage)(baseModel));
			}
			// 最初の読み込みの場合
			else {
				result.Add(FindByID(baseModel.id));
			}
		}

		return result.ToArray();
	}
}
