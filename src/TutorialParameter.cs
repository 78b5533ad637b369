using System;
using UnityEngine;

/// <summary>
/// The tutorial battle's data, as the tutorial scene's object holds it: its stage, its three steps
/// (MstTutorial.STEP_COUNT), the enemies placed in each step (by tutorial enemy id, fetched by
/// TutorialManager), the helper and where the party stands. The factories fit that data to the
/// player's account and the tutorial master.
/// </summary>
public class TutorialParameter : SingletonMonoBehaviour<TutorialParameter>
{
	/// <summary>
	/// The enemies of one step, in spawn slots 1 to 4.
	/// </summary>
	[Serializable]
	public class StepPositions
	{
		public MstStagePositionGroup[] enemies;
	}

	public HelperModel helperData = new HelperModel() { name = "Helper", level = 1, mst_prefecture_id = 1 };

	public MstStage mstStageData = new MstStage() { name = "Tutorial", character_heal_hp_rate = 0.1f, character_respawn_hp_rate = 0.5f, castle_heal_hp_rate = 0.1f };

	public MstStageStep[] mstStepData = new MstStageStep[] { TutorialStep(1), TutorialStep(2), TutorialStep(3) };

	public StepPositions[] mstStepPositionsData = new StepPositions[] {
		new StepPositions() { enemies = new MstStagePositionGroup[] { Enemy(1, 1, 0f, 3f, true, false) } },
		new StepPositions() { enemies = new MstStagePositionGroup[] { Enemy(2, 1, -1.5f, 3.5f, true, false), Enemy(2, 1, 1.5f, 3.5f, false, false) } },
		new StepPositions() { enemies = new MstStagePositionGroup[] { Enemy(3, 2, 0f, 3f, true, true) } },
	};

	public UserPartyModel partyPositionData = new UserPartyModel() {
		character1_position_x = 0.5f, character1_position_y = 0.8f, character2_position_x = 0.2f, character2_position_y = 0.5f,
		character3_position_x = 0.8f, character3_position_y = 0.5f, helper_character_position_x = 0.5f, helper_character_position_y = 0.2f,
	};

	private static MstStageStep TutorialStep(int id)
	{
		return new MstStageStep() {
			id = id, type_id = (int)MstStageStep.StepType.Senmetsu, limit_turn_count = 20, enemy_castle_hp = 3000,
			user_own_area_character_heal_hp_rate = 0.05f, user_opponent_area_character_damage_hp_rate = 0.05f,
			enemy_own_area_character_heal_hp_rate = 0.05f, enemy_opponent_area_character_damage_hp_rate = 0.05f,
		};
	}

	private static MstStagePositionGroup Enemy(int group, int mstCharacterEnemyId, float x, float y, bool leader, bool boss)
	{
		return new MstStagePositionGroup() {
			position_group_id = group, mst_character_enemy_id = mstCharacterEnemyId,
			position_x = x, position_y = y, leader = leader, boss = boss, ace = false,
		};
	}

	/// <summary>
	/// The helper leads with the tutorial master's helper character.
	/// </summary>
	public static HelperModel CreateHelperModel(HelperModel data, int mstCharacterId)
	{
		HelperModel helper = HelperModel.CreateCopyForSerialize(data);
		helper.leader_character = UserCharacterModel.CreateCharacterForMstCharacter(MstCharacter.FindByID(mstCharacterId));
		helper.friendType = MstFriendPoint.Type.SoloQuestHelper;
		return helper;
	}

	public static MstStage CreateMstStageForParameter(MstStage data)
	{
		return data;
	}

	/// <summary>
	/// Each step takes its background from the tutorial master (step_prefab_id_1 for index 0).
	/// </summary>
	public static MstStageStep CreateMstStageStepForParameter(MstStageStep data, MstTutorial mstTutorial, int index)
	{
		switch (index)
		{
		case 0: data.prefab_id = mstTutorial.step_prefab_id_1; break;
		case 1: data.prefab_id = mstTutorial.step_prefab_id_2; break;
		case 2: data.prefab_id = mstTutorial.step_prefab_id_3; break;
		}
		return data;
	}

	/// <summary>
	/// Step number from 1. The enemies are looked up among the tutorial enemies by their id; each
	/// step pays the tutorial master's zeni for it.
	/// </summary>
	public static StepPositionsModel CreateStepPositionsForParameter(StepPositions data, int stepNumber)
	{
		var model = new StepPositionsModel();
		model.zeni = Mst.Instance.mstTutorials[0].GetStepZeni(stepNumber);
		var positions = new PositionModelForEnemy[4];
		for (int i = 0; i < positions.Length && i < data.enemies.Length; i++)
		{
			positions[i] = new PositionModelForEnemy() { mstStagePositionGroup = data.enemies[i] };
		}
		model.position1 = positions[0];
		model.position2 = positions[1];
		model.position3 = positions[2];
		model.position4 = positions[3];
		return model;
	}

	/// <summary>
	/// The player's party, standing where the tutorial places it.
	/// </summary>
	public static UserPartyModel TutorialPositionUserPartyModel(UserPartyModel positions, UserPartyModel party)
	{
		party.character1_position_x = positions.character1_position_x;
		party.character1_position_y = positions.character1_position_y;
		party.character2_position_x = positions.character2_position_x;
		party.character2_position_y = positions.character2_position_y;
		party.character3_position_x = positions.character3_position_x;
		party.character3_position_y = positions.character3_position_y;
		party.helper_character_position_x = positions.helper_character_position_x;
		party.helper_character_position_y = positions.helper_character_position_y;
		return party;
	}
}
