/*
 * Result of finishing a stage battle: step rewards, first-clear, area-complete and character-event
 * rewards, user status before and after, bond changes and special-skill level-ups. Boolean
 * properties report whether each reward array has entries. Two factories build results without a
 * request: one from tutorial master data and the current user, for playback before the end
 * response arrives, and one with fixed dummy rewards for tests.
 */
using Newtonsoft.Json;
using UnityEngine;

public class UserStageResultModel : BaseModel
{
	public StageResultStepModel steps;
	public MstStageFirstClearReward[] stage_first_clear_rewards;
	public MstStageAreaCompleteReward[] area_complete_rewards;
    public MstStageFirstClearReward[] character_event1_rewards;
    public MstStageFirstClearReward[] character_event2_rewards;
    public MstStageFirstClearReward[] character_event3_rewards;
    public MstStageFirstClearReward[] character_event_complete_rewards;
	public int friend_point;
    public UserStatus before_user_status;
    public UserStatus after_user_status;
    
	// before_bonds_status：クリアする前のフレンドステータス
	// after_bonds_status ：クリアした後のフレンドステータス
    public BondStatus[] before_bonds_status;
    public BondStatus[] after_bonds_status;
	public int? fame_point_reward_point;
    public SpecialSkillLevelUp[] special_skill_level_ups;

    public UserStageResultModel() { }

    public bool stage_first_clear
    {
        get
        {
            // True only for a non-null, non-empty array; null and an empty array both give false.
            return stage_first_clear_rewards != null && stage_first_clear_rewards.Length > 0;
        }
    }

    public bool area_complete
    {
        get
        {
            return area_complete_rewards != null && area_complete_rewards.Length > 0;
        }
    }
    
	public bool character_event
	{
		get
		{
            // True if any one of the three event reward arrays has an entry;
            // character_event_complete_rewards is checked separately.
            return (character_event1_rewards != null && character_event1_rewards.Length > 0) || 
                   (character_event2_rewards != null && character_event2_rewards.Length > 0) ||
                   (character_event3_rewards != null && character_event3_rewards.Length > 0);
		}
	}
    
	public bool character_event_complete
	{
		get
		{
            return character_event_complete_rewards != null && character_event_complete_rewards.Length > 0;
		}
	}
    
    private MstStage _mstStage;
	/// <summary>
	/// Only CreateDataForTutorial assigns it, through the private setter.
	/// </summary>
	public MstStage mstStage
	{   
        get
        {
            return _mstStage;
        }
		private set
		{
			_mstStage = value;
		}
    }
    
    /// <summary>
    /// クエスト報酬をクライアント側で作成する（UserStagebattle:end のレスポンスが返ってくる前にクライアント側で再生したい場合に使用）
    /// <summary>
    public static UserStageResultModel CreateDataForTutorial(UserStageBattlesModel stageModel) {

        UserStageResultModel data = new UserStageResultModel();

        data.mstStage = stageModel.mstStage;
        // Requires the GameController singleton and its user; the user's current maxima serve as
        // the before values.
        var userModel = SingletonMonoBehaviour<GameController>.Instance.user;

        var beforeUserStatus = new UserStatus();
        {
            // The before status is fixed at level 1 with 0 zeni and 0 exp.
            beforeUserStatus.zeni = 0;
            beforeUserStatus.level = 1;
            beforeUserStatus.exp = 0;
            beforeUserStatus.action_point_max = userModel.action_point_max;
            beforeUserStatus.cost_max = userModel.cost_max;
            beforeUserStatus.friend_max = userModel.friend_max;
        }
        data.before_user_status = beforeUserStatus;

        var afterUserStatus = new UserStatus();
        // Only the first tutorial record is read.
        var mstTutorial = Mst.Instance.mstTutorials[0];
        {
            // After zeni is the three step amounts plus the clear bonus, e.g. 100, 200, 300 and
            // 500 give 1100.
            afterUserStatus.zeni = mstTutorial.battle_zeni_step_1+mstTutorial.battle_zeni_step_2+mstTutorial.battle_zeni_step_3+mstTutorial.battle_zeni_stage_clear;
            afterUserStatus.level = 2;
            afterUserStatus.exp = MstUserLevelUp.LevelNeedExp(2);
            var userLevelUpMst = MstUserLevelUp.FindByLevel(2);
            // Each maximum grows by the level-2 increment, e.g. action_point_max 20 with
            // action_point_up 2 gives 22.
            afterUserStatus.action_point_max = userModel.action_point_max + userLevelUpMst.action_point_up;
            afterUserStatus.cost_max = userModel.cost_max + userLevelUpMst.cost_up;
            afterUserStatus.friend_max = userModel.friend_max + userLevelUpMst.friend_up;
        }
        data.after_user_status = afterUserStatus;

        var stepData = new StageResultStepModel();
        {
            var step1 = new ResultStepPositionModel();
            step1.zeni = mstTutorial.battle_zeni_step_1;
            var step2 = new ResultStepPositionModel();
            step2.zeni = mstTutorial.battle_zeni_step_2;
            var step3 = new ResultStepPositionModel();
            // Step 3 carries the clear bonus, so with the numbers above the steps show 100, 200
            // and 800, summing to the after zeni of 1100.
            step3.zeni = mstTutorial.battle_zeni_step_3 + mstTutorial.battle_zeni_stage_clear;
            stepData.step1 = step1;
            stepData.step2 = step2;
            stepData.step3 = step3;
        }
        data.steps = stepData;

        return data;
    }

	/// <summary>
	/// テスト用データの作成
	/// <summary>
	public static UserStageResultModel CreateDummyForTest()
	{
        // Only steps and the two reward arrays are set, so stage_first_clear and area_complete are
        // true while character_event and character_event_complete are false.
        UserStageResultModel data = new UserStageResultModel();
		data.steps = new StageResultStepModel();
        
		var mstStageFirstClearRewards = new MstStageFirstClearReward[]
		{
			MstStageFirstClearReward.CreateDummyForTest(1, 2, null, 5, 2, null, null),
			MstStageFirstClearReward.CreateDummyForTest(1, null, 1, null, 3, null, null),
			MstStageFirstClearReward.CreateDummyForTest(1, null, 2, null, 1, null, null),
			MstStageFirstClearReward.CreateDummyForTest(1, null, null, null, null, 10, null),
			MstStageFirstClearReward.CreateDummyForTest(1, null, null, null, null, null, 9)
		};

		data.stage_first_clear_rewards = mstStageFirstClearRewards;
        
		var mstStageAreaCompleteRewards = new MstStageAreaCompleteReward[]
		{
			MstStageAreaCompleteReward.CreateDummyForTest(6, 2, null, 4, 3, null, null),
			MstStageAreaCompleteReward.CreateDummyForTest(6, null, 1, null, 3, null, null),
			MstStageAreaCompleteReward.CreateDummyForTest(6, null, 2, null, 6, null, null),
			MstStageAreaCompleteReward.CreateDummyForTest(6, null, null, null, null, 5, null),
			MstStageAreaCompleteReward.CreateDummyForTest(6, null, null, null, null, null, 6)
		};
		data.area_complete_rewards = mstStageAreaCompleteRewards;      

		return data;
	}
}
