/*
 * Requests the reward tiers of a ranking, either per prefecture or per contribution within one
 * prefecture, and passes the parsed array to the caller. The enum picks which of the two paths is
 * used, and only the contribution path uses prefectureID.
 */
using System;
using System.Runtime.Serialization.Json;
using UnityEngine;
using ZaldeTia;

public class ScoreAttackEventRankingRewardModel : BaseModel
{
    private const string ResourcePathContribution = "/api/ranking_contribution_rewards?mst_prefecture_id=";
    private const string ResourcePathPrefecture = "/api/ranking_prefecture_rewards";

    public enum RewartType
    {
        Prefecture,
        Contribution
    }

    /// <summary>
    /// Each row spans start_rank to stop_rank, and the nullable fields below describe what the row
    /// grants.
    /// </summary>
    public int mst_ranking_schedule_id;
    public int mst_prefecture_id;
    public int start_rank;
    public int stop_rank;

    public int? mst_character_id;
    public int? mst_item_id;
    public int? character_level;
    public int? count;
    public int? zeni;
    public int? diamond;


    public static void GetContributionRankingRewards(int prefectureID, RewartType type, Action<ScoreAttackEventRankingRewardModel[]> onSuccess, Action<HTTP> onError)
    {
        string resourcePath = string.Empty;
        if (type == RewartType.Prefecture)
        {
            resourcePath = ResourcePathPrefecture;
        }
        else if (type == RewartType.Contribution)
        {
            // The ID is appended straight after the query key, so prefecture 13 gives
            // "/api/ranking_contribution_rewards?mst_prefecture_id=13".
            resourcePath = ResourcePathContribution + prefectureID.ToString();
        }
        Debug.Log("resourcePath:" + resourcePath);
        Func<ScoreAttackEventRankingRewardModel[], bool> onSuccessFunc = (model) =>
        {
            if (onSuccess != null)
            {
                onSuccess(model);
            }
            return true;
        };

        // Both this request and the prefecture one share the same success wrapper, which forwards
        // the parsed array and always returns true.
        Net.HTTP.GetAndParse(resourcePath, null, onSuccessFunc, null,
                     response =>
                     {
                         // Errors are passed to onError, and the handler always returns true.
                         if (onError != null)
                             onError(response);

                         return true;
                     });
    }


}
