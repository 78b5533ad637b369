using UnityEngine;

/// <summary>
/// The tutorial battle's data, set on the tutorial scene's object: its stage, steps, enemy
/// positions per step, the helper and where the party stands. The factories fit that data to the
/// player's account and the tutorial master.
/// </summary>
public class TutorialParameter : SingletonMonoBehaviour<TutorialParameter>
{
	public HelperModel helperData = new HelperModel();
	public MstStage mstStageData = new MstStage();
	public MstStageStep[] mstStepData = new MstStageStep[0];
	public StepPositionsModel[] mstStepPositionsData = new StepPositionsModel[0];
	public UserPartyModel partyPositionData = new UserPartyModel();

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
	/// Step number from 1; each step pays the tutorial master's zeni for it.
	/// </summary>
	public static StepPositionsModel CreateStepPositionsForParameter(StepPositionsModel data, int stepNumber)
	{
		data.zeni = Mst.Instance.mstTutorials[0].GetStepZeni(stepNumber);
		return data;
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
