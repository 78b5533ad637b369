/*
 * Loads a prefecture's ranking entry from the server by prefecture id, and builds one from a
 * positional array.
 */
using UnityEngine;
using System;
using HTTP = ZaldeTia.HTTP;
using Net;
using Football;

public class RankingPrefectureModel : BaseModel {
	public int? rank;
	public int mst_prefecture_id;
	public int score;
	public int change;

	protected static readonly string ResourcePath = "/api/ranking_prefectures";

	public static void GetMyRanking(int prefectureID, Action<RankingPrefectureModel> onSuccess, Action<HTTP> onError) {

		Net.HTTP.GetAndParse<RankingPrefectureModel> (ResourcePath + "?mst_prefecture_id=" + prefectureID.ToString(),
			null,
			(model) => {
				if (onSuccess != null) {
					onSuccess (model);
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

	/// <summary>
	/// Reads four values by position: rank (null allowed), prefecture id, score and change; e.g.
	/// [null, 13, 500, -2] gives rank null, prefecture 13, score 500, change -2.
	/// </summary>
	public static RankingPrefectureModel ParseMyPagePrefectureRankingModel(object[] data) {

		var model = new RankingPrefectureModel ();
		if (data [0] != null) {
			model.rank = int.Parse (data [0].ToString ());
		} else {
			model.rank = null;
		}
		// These values go through ToString and int.Parse, so a null or non-integer entry throws,
		// as does an array shorter than four.
		model.mst_prefecture_id = int.Parse (data [1].ToString ());
		model.score = int.Parse (data [2].ToString());
		model.change = int.Parse (data [3].ToString ());
		return model;
	}
}
