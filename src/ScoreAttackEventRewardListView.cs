/*
 * Builds the ranking reward table for the player's prefecture. Initialize starts CallRewardAPI,
 * which waits for the server and then passes the reward bands to SetContainer. SetContainer walks
 * the bands in rank order starting at 1 and adds one row per band. It ends with an extra row for
 * players outside the ranking.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScoreAttackEventRewardListView : MenuNavigationView
{
	public MenuSceneGUIController guiController;
	[SerializeField] Prefab scoreAttackEventRewardListButtonPrefab;
	[SerializeField] UIGrid uiGrid;
	[SerializeField] UIScrollView scrollView;
	[SerializeField] UIButton gotoBackButton;
	[SerializeField] UIButton gotoNextButton;

	List<List<MstRingRankUpReward>> rewardAllList;

	public void Initialize()
	{
		Debug.Log("25:public void Initialize()");
		ScoreAttackEventRankingRewardModel[] rankingRewardModels = null;
		// The fetch runs as a coroutine, so the rows appear after Initialize has returned.
		StartCoroutine(CallRewardAPI(ScoreAttackEventRankingRewardModel.RewartType.Prefecture,
			models =>
			{
				rankingRewardModels = models;
				Debug.Log("rankingRewardModels.Length:" + (rankingRewardModels != null ? rankingRewardModels.Length : 0));
				SetContainer(models);
			}));
		UpdateView();
	}

	private void SetContainer(ScoreAttackEventRankingRewardModel[] rewardModels)
	{
		// A null or empty response leaves the grid empty, with not even the out-of-ranking row.
		if(rewardModels == null || rewardModels.Length <= 0)
		{
			return;
		}

		// Only maxRank, the largest stop_rank of all bands, steers the loop; minRank is only
		// written to the log.
		var minRank = rewardModels[0].start_rank;			
		var maxRank = rewardModels[0].stop_rank;

		foreach(var rewardModel in rewardModels)
		{
			if(minRank > rewardModel.start_rank)
			{
				minRank = rewardModel.start_rank;
			}

			if(maxRank < rewardModel.stop_rank)
			{
				maxRank = rewardModel.stop_rank;
			}
		}

		Debug.Log("nowRank-------------------:" + minRank);
		Debug.Log("endRank-------------------:" + maxRank);

		var nowRank = 1;
		var endRank = 1;
		var rankFlg = true;

		// The loop ends when the last band placed stops at the largest stop rank; if no band
		// starts at 1 or the bands leave a gap, the loop stops at the first rank no band starts at.
		while(rankFlg)
		{
			Debug.Log("99:---------------------------------");
			var bandFound = false;
			// Each pass scans every band for the one starting at nowRank, so bands may arrive in
			// any order. Example: bands (1,1), (2,3) and (4,10) make rows 1, 2–3 and 4–10, with
			// nowRank going 1 → 2 → 4 → 11.
			foreach(var rewardModel in rewardModels)
			{
				if(nowRank == rewardModel.start_rank)
				{
					bandFound = true;
					nowRank = rewardModel.start_rank;
					endRank = rewardModel.stop_rank;
					Debug.Log("startRank:" + nowRank);
					Debug.Log("stopRank:" + endRank);
					var obj = InstantiateView(uiGrid.gameObject, scoreAttackEventRewardListButtonPrefab.gameObject) as ScoreAttackEventRankingRewardListButton; 
					obj.Initialize(nowRank, endRank, rewardModel);
					nowRank = endRank+1;
					break;
				}
			}
			if(!bandFound)
			{
				rankFlg = false;
			}
			// The extra row gets start 100000 and a null model, which the row button shows as the
			// out-of-ranking entry.
			if(maxRank == endRank)
			{  
				rankFlg = false;
				//最後の１件だけ手動でプラスする
				var obj = InstantiateView(uiGrid.gameObject, scoreAttackEventRewardListButtonPrefab.gameObject) as ScoreAttackEventRankingRewardListButton; 
				obj.Initialize(100000, 0, null);     
			}
		}

		uiGrid.Reposition();	
		scrollView.ResetPosition();
	}

	public void UpdateView()
	{
	}

	private IEnumerator CallRewardAPI(ScoreAttackEventRankingRewardModel.RewartType rewardType,
		System.Action<ScoreAttackEventRankingRewardModel[]> onFinished)
	{
		var isFinish = false;
		ScoreAttackEventRankingRewardModel[] rewardModels = null;
		
		// The prefecture id is read with .Value, so the user must have a prefecture set.
		ScoreAttackEventRankingRewardModel.GetContributionRankingRewards(SingletonMonoBehaviour<GameController>.Instance.user.mst_prefecture_id.Value,
			rewardType,
			models =>
			{
				rewardModels = models;
				isFinish = true;
			},
			http =>
			{
				// The error callback only ends the wait, so onFinished then receives null models.
				isFinish = true;
			});
		
		while(!isFinish)
		{
			yield return 0;
		}

		if(onFinished != null)
		{
			onFinished(rewardModels);
		}
	}

	public void OnClickBackButton()
	{
		guiController.onTransitionView = guiController.BackPreviousView;
		guiController.ChangeView();
	}
}
