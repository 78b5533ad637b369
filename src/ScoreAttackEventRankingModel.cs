/*
 * Fetches one page of the score-attack ranking and hands the caller the ranking rows together with
 * a max-rank value. GetScoreAttackRankingData builds the request path. Its success lambda then
 * splits the parsed array with GetRankingData and GetMaxRank. Both read the last element, and when
 * that element carries max_rank it is treated as a trailer rather than a ranking row.
 */
using System;
using System.Runtime.Serialization.Json;
using UnityEngine;
using ZaldeTia;

public class ScoreAttackEventRankingModel : BaseModel
{
    protected static readonly string ResourcePath = "/api/ranking_fames";

    public int? rank;
    public int user_id;
    public int score;
    public string name;
    public string code;
    public int mst_prefecture_id;
    public int mst_character_id;
    /// <summary>
    /// Set only on the trailing element and null on ordinary rows, which is how GetRankingData and
    /// GetMaxRank tell the trailer apart.
    /// </summary>
    public int? max_rank;


    public static void GetScoreAttackRankingData(int page, Action<ScoreAttackEventRankingModel[],int> onSuccess, Action<HTTP> onError)
    {
        string path;
        // Page 0 sends the bare path and any other page adds a query, so page 3 requests
        // "/api/ranking_fames?page=3".
        if (page == 0)
        {
            path = ResourcePath;
        }
        else
        {
            path = ResourcePath + "?page=" + page;
        }

        Func<ScoreAttackEventRankingModel[], bool> onSuccessFunc = (models) =>
        {
            if (onSuccess != null)
            {
                onSuccess(GetRankingData(models), GetMaxRank(models));
            }
            return true;
        };

        Net.HTTP.GetAndParse(path, null, onSuccessFunc, null,
                     response =>
                     {
                         if (onError != null)
                             onError(response);
                         // The error handler returns false only for HTTP status 409 and true for
                         // every other status, in both cases after onError has already run.
                         if (response.response.StatusCode == 409)
                         {
                             return false;
                         }

                         return true;
                     });

    }

    static int GetMaxRank(ScoreAttackEventRankingModel[] rankings)
    {
        int max_rank = 0;
        // Null or single-element arrays give 0, even when that single element holds max_rank.
        if (rankings == null || rankings.Length <= 1) return max_rank;
        if (rankings[rankings.Length - 1].max_rank != null) max_rank = (int)rankings[rankings.Length - 1].max_rank;
        return max_rank;
    }

    static ScoreAttackEventRankingModel[] GetRankingData(ScoreAttackEventRankingModel[] rankings)
    {
        if (rankings == null || rankings.Length == 0) return null;
        // Example: 21 elements whose last has max_rank 500 yield a 20-entry copy. If the last
        // max_rank is null, the input array itself is returned uncopied, and a lone trailer
        // element yields an empty array.
        if (rankings[rankings.Length - 1].max_rank == null) return rankings;

        ScoreAttackEventRankingModel[] model = new ScoreAttackEventRankingModel[rankings.Length - 1];
        Array.Copy(rankings, model, model.Length);
        return model;
    }
}
