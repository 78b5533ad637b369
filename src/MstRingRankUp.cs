/*
 * Holds rank thresholds, where each row says how many points one rank step needs. The cumulative
 * totals are built by summing the rows rather than being stored. The user-facing progress values
 * are derived from those sums.
 */
using System;

/// <summary>
/// マスタ：リングランクアップ
/// </summary>
public class MstRingRankUp : BaseModel
{
	public int rank;
    public int need_rank_point;

	public static MstRingRankUp FindByID(int id)
	{
		return Array.Find(Mst.Instance.mstRingRankUps, rankUp => rankUp.id == id);
	}
    
	public static MstRingRankUp FindByRank(int rank)
	{
		return Array.Find(Mst.Instance.mstRingRankUps, rankUp => rankUp.rank == rank);
	}
    
	public static bool IsRankUpData(int rank)
	{
		int index = Array.FindIndex(Mst.Instance.mstRingRankUps, rankUp => rankUp.rank == rank);
        // FindIndex gives -1 when no row has this rank.
        return index > -1;
	}
    
	/// <summary>
	/// Sums need_rank_point over every row with rank at or below the argument, in any row order;
	/// with rows (1,10), (2,20) and (3,30), rank 2 gives 30, and rank 0 gives 0.
	/// </summary>
	public static int RankNeedPoint(int rank)
	{
		int needPoint = 0;
		foreach (MstRingRankUp item in Mst.Instance.mstRingRankUps)
		{
			if (item.rank <= rank)
			{
				needPoint += item.need_rank_point;
			}
		}
		return needPoint;
	}
    
	/// <summary>
	/// Gives points earned within the current step; when no row exists for the next rank, the top
	/// rank's last step is used, so with the rows above, rank 3 and 70 points gives 70 - 30 = 40,
	/// and rank 2 with 45 points gives 45 - 30 = 15.
	/// </summary>
	public static int CurrentRankGetPoint(UserModel user)
	{
		int rank = user.ring_rank;
		if (!IsRankUpData(rank + 1))
		{
			rank--;
		}
		return user.ring_rank_point - MstRingRankUp.RankNeedPoint(rank);
	}
    
	/// <summary>
	/// Gives the size of the step that CurrentRankGetPoint measures: rank 2 gives RankNeedPoint(3)
	/// - RankNeedPoint(2) = 60 - 30 = 30, and at top rank 3 the same step is returned.
	/// </summary>
	public static int RankUpNeedPoint(UserModel user)
	{
		int rank = user.ring_rank;
		if (!IsRankUpData(rank + 1))
		{
			rank--;
		}
		
		int currentNeedPoint = MstRingRankUp.RankNeedPoint(rank);
		int nextNeedPoint = MstRingRankUp.RankNeedPoint(rank + 1);
		return nextNeedPoint - currentNeedPoint;
	}

    //////////////////////////////////////////////////////////////////////
    // デバッグ用
    //

    public static MstRingRankUp CreateDummy(
		int rank,
		int needRankPoint
    )
	{
        // id is left unset, so FindByID cannot find this dummy.
        return new MstRingRankUp
		{
			rank = rank,
			need_rank_point = needRankPoint,
		};
	}

}
