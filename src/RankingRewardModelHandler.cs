/*
 * Fetches ranking reward lists from one of two endpoints chosen by reward type. It passes the
 * parsed array to the success callback, or the HTTP error to the error callback, each only when
 * Verified returns true for that callback.
 */
using System;
using ZaldeTia;
using UnityEngine;

public class RankingRewardModelHandler : BaseModelHandler {
	private const string ResourcePathContribution = "/api/ranking_contribution_rewards?mst_prefecture_id=";
	private const string ResourcePathPrefecture = "/api/ranking_prefecture_rewards";
	private Action<RankingRewardModel[]> onSuccess;
	private Action<HTTP> onError;


	public RankingRewardModelHandler(Action<RankingRewardModel[]> _onSuccess, Action<HTTP> _onError) {
		onSuccess = _onSuccess;
		onError = _onError;
	}

	public void GetRankingRewards(int prefectureID, RankingRewardModel.RewartType type) {
		string url = string.Empty;
		switch(type) {
			case RankingRewardModel.RewartType.Prefecture:		url = ResourcePathPrefecture;																break;
			// Contribution appends the prefecture id, so 13 gives
			// ranking_contribution_rewards?mst_prefecture_id=13. Prefecture ignores the id, and
			// any other type leaves the URL empty.
			case RankingRewardModel.RewartType.Contribution:	url = ResourcePathContribution + prefectureID.ToString();		break;
		}
		Func<RankingRewardModel[], bool> successCallback = delegate(RankingRewardModel[] model) {
			if(this.Verified(onSuccess)) {
				onSuccess(model);
			}
			return true;
		};
		Net.HTTP.GetAndParse(url, null, successCallback, null, (HTTP error) => {
			if(this.Verified(onError)) {
				onError(error);
				return false;
			}
			return true;
		});
	}
}
