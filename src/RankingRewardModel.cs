/*
 * Holds one ranking reward row for a schedule and prefecture: ranks start_rank to stop_rank earn
 * the optional character, item with count, zeni or diamond values.
 */
using Net;
using ZaldeTia;
using UnityEngine;

public class RankingRewardModel : BaseModel {

	private const string ResourcePathContribution = "/api/ranking_contribution_rewards?mst_prefecture_id=";

	private const string ResourcePathPrefecture = "/api/ranking_prefecture_rewards";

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

	public enum RewartType {
		Prefecture,
		Contribution
	}
}
