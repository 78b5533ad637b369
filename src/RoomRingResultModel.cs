/*
 * Carries the ring rank status before and after a battle, plus any rank-up rewards, and supplies
 * fixed sample results for testing.
 */
using System;
using rallaren;

/// <summary>
/// リングバトル結果モデル
/// </summary>
[Serializable]
public class RoomRingResultModel : BaseModel
{
    // 戦績更新前
    public UserRankStatus before_user_status;

    // 戦績更新後
    public UserRankStatus after_user_status;

    //ランクアップ報酬
    public RankUpRewardModel[] rank_up_rewards;

    /// <summary>
    /// In this sample the rank stays 1 while rank points go from 50 to 150 and contribution goes
    /// from 100 to 200. rank_up_rewards is left null, not empty.
    /// </summary>
    public static RoomRingResultModel CreateDummyNoRankUp()
    {
        var result = new RoomRingResultModel();
        result.before_user_status = UserRankStatus.CreateDummyForTest(1,50,100);
        result.after_user_status = UserRankStatus.CreateDummyForTest(1,150,200);
        return result;
    }

    /// <summary>
    /// Rank goes 1 to 3; the four rewards cover a character, zeni, diamonds and an item.
    /// </summary>
    public static RoomRingResultModel CreateDummyRankUp()
    {
        var result = new RoomRingResultModel();
        result.before_user_status = UserRankStatus.CreateDummyForTest(1,50,100);
        // Rank points go from 50 to 550 and contribution from 100 to 200 alongside the rank
        // change.
        result.after_user_status = UserRankStatus.CreateDummyForTest(3,550,200);
        result.rank_up_rewards = new RankUpRewardModel[4]
        {
            RankUpRewardModel.CreateDummyForTest(mstCharacterId : 2, mstItemId : null, count : 1, zeni : 0, diamond : 0),
            RankUpRewardModel.CreateDummyForTest(mstCharacterId : null, mstItemId : null, count : 0, zeni : 1, diamond : 0),
            RankUpRewardModel.CreateDummyForTest(mstCharacterId : null, mstItemId : null, count : 0, zeni : 0, diamond : 10),
            RankUpRewardModel.CreateDummyForTest(mstCharacterId : null, mstItemId : 20, count : 1, zeni : 0, diamond : 0),
        };
        return result;
    }
}

/// <summary>
/// ランクステータスモデル
/// </summary>
[Serializable]
public class UserRankStatus
{
    // リングランク
    public int ring_rank;

    // リングランクポイント
    public int ring_rank_point;

    // 貢献ポイント
    public int contribution_point;

    /// <summary>
    /// The arguments map in order to ring_rank, ring_rank_point and contribution_point.
    /// </summary>
    public static UserRankStatus CreateDummyForTest(
        int rank,
        int rankPoint,
        int contributionPoint
    )
    {
        var result = new UserRankStatus
        {
            ring_rank = rank,
            ring_rank_point = rankPoint,
            contribution_point = contributionPoint,
        };
        return result;
    }
}
