/*
 * Fetches the fame point rewards for one difficulty tier with a GET, and parses them into the top
 * point value and a list of rewards.
 */
using UnityEngine;
using System;
using ZaldeTia;

[Serializable]
public class ScoreAttackEventEvaluationPointRewardModel : BaseModel
{
    private const string ResourcePath = "/api/users/own/fame_point_rewards?mst_fame_difficulty_id=";

    public enum RewartType
    {
        BeginnerReward,
        MiddleReward,
        HigherReward,
    }

    public int max_fame_point;
    public EvaluationPointReward[] rewards;

    public static void GetEvaluationPointRewards(RewartType type,
        Action<ScoreAttackEventEvaluationPointRewardModel> onSuccess, Action<HTTP> onError)
    {
        // Each enum member appends its query value: Beginner 1, Middle 2 and Higher 3. A value
        // outside these three leaves the resource empty.
        string resource = string.Empty;

        if (type == RewartType.BeginnerReward)
        {
            resource = ResourcePath + "1";
        }
        else if(type == RewartType.MiddleReward)
        {
            resource = ResourcePath + "2";
        }
        else if (type == RewartType.HigherReward)
        {
            resource = ResourcePath + "3";
        }

        // 通常のレスポンスのパス
        Func<ScoreAttackEventEvaluationPointRewardModel, bool> onCommonResponce = (model) =>
        {
            if(onSuccess != null)
            {
                onSuccess(model);
            }
            return true;
        };


        // The parsed model goes to onSuccess and the failing HTTP object to onError, each only
        // when that callback is supplied.
        Net.HTTP.GetAndParse<ScoreAttackEventEvaluationPointRewardModel>(resource, null,
            onCommonResponce, null, (HTTP response) =>
            {
                if(onError != null)
                {
                    onError(response);
                }
                return true;
            });
    }
}

[Serializable]
public class EvaluationPointReward
{
    /// <summary>
    /// Every field after point is nullable, so a reward can fill in only the kinds it grants.
    /// </summary>
    public int point;
    public int? mst_character_id;
    public int? mst_item_id;
    public int? character_level;
    public int? count;
    public int? zeni;
    public int? diamond;
    public int? friend_point;
}
