/*
 * Holds one ring-rank ranking entry; a server list may end with an entry carrying max_rank, which
 * GetMaxRank reads and GetRankingData drops.
 */
using UnityEngine;
using ZaldeTia;
using System;
using Net;

public class RankingRingRankModel : BaseModel {
	public int rank;
	public int user_id;
	public int score;
	public string name;
	public string code;
	public int level;
	public int ring_rank;
	public int mst_prefecture_id;
	public int mst_character_id;
	public int character_level;
	public int? max_rank;

	public static int GetMaxRank (RankingRingRankModel[] rankings) {
		// Stays 0 for null or empty input, or when the last entry has no max_rank.
		int maxRank = 0;
		if (rankings == null || rankings.Length == 0) {
			return maxRank;
		}

		if (rankings[rankings.Length -1].max_rank != null) {
			maxRank = rankings[rankings.Length -1].max_rank.Value;
		}
		return maxRank;
	}

	public static RankingRingRankModel[] GetRankingData(RankingRingRankModel[] rankings) {
		if (rankings == null || rankings.Length == 0) {
			return null;
		}
		if (rankings[rankings.Length -1].max_rank == null) {
			return rankings;
		}

		// With max_rank set on the last entry, e.g. eleven entries, only the first ten are copied
		// out.
		RankingRingRankModel[] data = new RankingRingRankModel[rankings.Length - 1];
		Array.Copy(rankings, data, data.Length);
		return data;
	}
}
