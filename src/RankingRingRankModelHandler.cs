/*
 * Requests a ring ranking page or the friend ranking. The caller receives both the ranking data
 * and the max rank, each derived from the same parsed array, while errors go to the error callback
 * when Verified returns true for it.
 */
using System;
using ZaldeTia;
using UnityEngine;

public class RankingRingRankModelHandler : BaseModelHandler {
	private const string ResourcePath = "/api/ranking_ring_ranks";
	private Action<RankingRingRankModel[], int> onSuccess;
	private Action<HTTP> onError;

	public RankingRingRankModelHandler(Action<RankingRingRankModel[], int> _onSuccess, Action<HTTP> _onError) {
		onSuccess = _onSuccess;
		onError = _onError;
	}

	public void GetRingRanking(int page) {
		string url;
		// Page 0 requests the bare path; any other value, for example 2, appends ?page=2, and
		// negative values are appended the same way.
		if(page == 0) {
			url = ResourcePath;
		} else {
			url = ResourcePath + "?page=" + page;
		}
		Func<RankingRingRankModel[], bool> successCallback = delegate(RankingRingRankModel[] models) {
			if(this.Verified(onSuccess)) {
				onSuccess(RankingRingRankModel.GetRankingData(models), RankingRingRankModel.GetMaxRank(models));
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

	public void GetFriendRanking() {
		Func<RankingRingRankModel[], bool> successCallback = delegate(RankingRingRankModel[] models) {
			if(this.Verified(onSuccess)) {
				onSuccess(RankingRingRankModel.GetRankingData(models), RankingRingRankModel.GetMaxRank(models));
			}
			return true;
		};
		// Friend ranking uses the same path with /friend appended and takes no page number.
		Net.HTTP.GetAndParse(ResourcePath + "/friend", null, successCallback, null, (HTTP error) => {
			if(this.Verified(onError)) {
				onError(error);
				return false;
			}
			return true;
		});
	}
}
