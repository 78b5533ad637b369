/*
 * Per-user state of one stage, plus static helpers over the stage lists held by the GameController
 * singleton. Instances come from JSON or from ParseMyPageStageModel, which reads positional rows;
 * the lookups search userStages or userEventStages linearly by model id or mst_stage_id, returning
 * null when the singleton, the list or a match is missing. Master stage and event records are
 * resolved by id on each property access.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using System.Collections.Generic;

#region POST and PATH Parameter Class

[Serializable]
public class UserStagesModel : BaseModel
{
    public int mst_stage_id;
    public bool @new;
    public bool cleared;
    public bool character_event1_cleared;
    public bool character_event2_cleared;
    public bool character_event3_cleared;
    public int? campaign_action_point;
    public bool special_skill_campaign;
    public bool day_of_week_campaign; // 曜日ｷｬﾝﾍﾟｰﾝ

	public MstStage mstStage
	{
		get
		{
            return MstStage.FindByID(mst_stage_id);
		}
	}

    public MstStageEvent mstStageEvent{
        get{
            // Throws InvalidOperationException when the stage has no mst_stage_event_id, since
            // .Value is read on a null int?; mstStage must also be found.
            return MstStageEvent.FindByID(mstStage.mst_stage_event_id.Value);
        }
    }

	// ステージIDの一覧取得
	public static int[] GetPlayableStagesID() {
		// Ids keep the order of GameController.userStages.
		List<int> playableIds = new List<int>();
		foreach(var userStage in SingletonMonoBehaviour<GameController>.Instance.userStages){
			playableIds.Add(userStage.mst_stage_id);
		}
		return playableIds.ToArray();
	}

	// MstStageの一覧取得
	public static MstStage[] ChoosePlayableStage(MstStage[] stages) {
        // Keeps the order of the user's stages, not of stages: user ids [5, 2] with stages [2, 3,
        // 5] give [5, 2]. Stages the user lacks are left out, and only the first stage with a
        // matching id is added.
        List<MstStage> list = new List<MstStage>();
		var stageIds = GetPlayableStagesID();
		// ソートされているのでindex順にする
		for(int i = 0; i < stageIds.Length; i ++)
		{
			for(int j = 0; j < stages.Length; j++)
			{
				if(stages[j].id == stageIds[i])
				{
					list.Add(stages[j]);
					break;
				}
			}
		}
		return list.ToArray();
	}

    public static UserStagesModel[] ParseMyPageStageModel(object[][] data)
	{
        List<UserStagesModel> list = new List<UserStagesModel>();
        foreach(var d in data)
		{
            UserStagesModel userStageModel = new UserStagesModel();
			// Each row must hold at least nine values in fixed order: stage id, new, cleared,
			// three event flags, campaign action point, skill campaign, weekday campaign.
			userStageModel.mst_stage_id = int.Parse (d[0].ToString());
			// Convert.ToBoolean on a string accepts only "True" or "False" in any case and throws
			// FormatException otherwise, so a value of 1 fails.
			userStageModel.@new = Convert.ToBoolean(d[1].ToString());
			userStageModel.cleared = Convert.ToBoolean(d[2].ToString());
            userStageModel.character_event1_cleared = Convert.ToBoolean(d[3].ToString());
            userStageModel.character_event2_cleared = Convert.ToBoolean(d[4].ToString());
            userStageModel.character_event3_cleared = Convert.ToBoolean(d[5].ToString());
            // Only index 6 may be null; a null anywhere else throws when ToString is called on it.
            if(d[6] != null)
            {
				userStageModel.campaign_action_point = int.Parse(d[6].ToString());
            } 
            else 
            {
                userStageModel.campaign_action_point = null;
            }
            userStageModel.special_skill_campaign = Convert.ToBoolean(d[7].ToString());
            userStageModel.day_of_week_campaign = Convert.ToBoolean(d[8].ToString());
            list.Add(userStageModel);
		}
        return list.ToArray();
	}
    
    // stage一致で該当するModelを返す
    public static UserStagesModel FindByID(int id){
        if(SingletonMonoBehaviour<GameController>.Instance == null){
            return null;
        }
		if(SingletonMonoBehaviour<GameController>.Instance.userStages == null){
			return null;
		}
        foreach(var stage in SingletonMonoBehaviour<GameController>.Instance.userStages){
            if(stage != null){
                // Matches the model's own id, not mst_stage_id; FindByMstStageID searches by
                // master stage id.
                if(stage.id == id){
                    return stage;
                }
            }
        }
        return null;
    }
    
    // eventStage一致で該当するModelを返す
    public static UserStagesModel FindByID_Event(int id){
        if(SingletonMonoBehaviour<GameController>.Instance == null){
            return null;
        }
        if(SingletonMonoBehaviour<GameController>.Instance.userEventStages == null){
            return null;
        }
        foreach(var stage in SingletonMonoBehaviour<GameController>.Instance.userEventStages){
            if(stage != null){
                if(stage.id == id){
                    return stage;
                }
            }
        }
        return null;
    }
    
    // mst_stage_idで該当するModelを返す（コンプリートしているステージはmyPage開始時に返ってこないので）
    public static UserStagesModel FindByMstStageID(int id){
        if(SingletonMonoBehaviour<GameController>.Instance == null){
            return null;
        }
        if(SingletonMonoBehaviour<GameController>.Instance.userStages == null){
            return null;
        }
        foreach(var stage in SingletonMonoBehaviour<GameController>.Instance.userStages){
            if(stage != null){
                if(stage.mst_stage_id == id){
                    return stage;
                }
            }
        }
        return null;
    }
    
    // mst_stage_idで該当するModelを返す（コンプリートしているステージはmyPage開始時に返ってこないので）
    public static UserStagesModel FindByMstStageID_Event(int id){
        if(SingletonMonoBehaviour<GameController>.Instance == null){
            return null;
        }
        if(SingletonMonoBehaviour<GameController>.Instance.userEventStages == null){
            return null;
        }
        foreach(var stage in SingletonMonoBehaviour<GameController>.Instance.userEventStages){
            if(stage != null){
                if(stage.mst_stage_id == id){
                    return stage;
                }
            }
        }
        return null;
    }

    public static bool IsScoreAttackEventAlive (UserStagesModel[] userEvents)
    {
        bool res = false;
        // userEvents must be non-null; the result is true when any element's event has type_id 5,
        // and each element's mstStageEvent lookup throws for a stage without an event id.
        foreach (var userEvent in userEvents) {
            if (userEvent.mstStageEvent != null && userEvent.mstStageEvent.type_id == 5) {
                res = true;
            }
        }
        return res;
    }
}
#endregion
