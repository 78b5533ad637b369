/*
 * Fetches pages of the contribution ranking from the server and hands the parsed
 * RankingContributionModel array to onSuccess; both requests pass a failed response to onError
 * when one is given.
 */
using UnityEngine;
using System;
using HTTP = ZaldeTia.HTTP;
using Net;

public class RankingContributionModel : BaseModel {
	public int? rank;
	public int? user_id;
	public int? score;
	public string name;
	public string code;
	public int? mst_character_id;
	public int? max_rank;

	protected static readonly string ResourcePath = "/api/ranking_contributions/";

	public static void GetMyRankPage(Action<RankingContributionModel[]> onSuccess, Action<HTTP> onError) {
		// Requests the resource path with a further slash appended and no page parameter.
		Net.HTTP.GetAndParse<RankingContributionModel[]> (ResourcePath + "/",
			null,
			(models) => {
				if (onSuccess != null) {
					onSuccess (models);
				}
				return true;
			},
			null,
			(HTTP response) => {
				if (onError != null) {
					onError (response);
				}
				return true;
			}
		);
	}

	public static void GetRankPage(int rankingPage, Action<RankingContributionModel[]> onSuccess, Action<HTTP> onError) {
		// The page number goes into the query string, so page 3 requests
		// /api/ranking_contributions/?page=3.
		Net.HTTP.GetAndParse<RankingContributionModel[]> (ResourcePath + "?page=" + rankingPage.ToString (),
			null,
			(models) => {
				if (onSuccess != null) {
					onSuccess (models);
				}
				return true;
			},
			null,
			(HTTP response) => {
				if (onError != null) {
					onError (response);
				}
				return true;
			}
		);
	}
}
