/*
 * Paged list of ring rank-up rewards. Initialize groups all master rewards into one list per rank,
 * computes the page count and makes the grid sort cells by rank. UpdateView fills a pool of reused
 * RankRewardButton cells for the current page. The next and back handlers move nowPage and redraw.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RankRewardView : NavigationView
{
	public MenuSceneGUIController guiController;

	[SerializeField]
	private Prefab rankRewardButtonPrefab;

	[SerializeField]
	private UIGrid uiGrid;

	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private UIButton gotoNextButton;

	[SerializeField]
	private UIButton gotoBackButton;

	private List<List<MstRingRankUpReward>> rewardAllList;

	private int nowPage = 1;
	private int maxPage = 1;

	[SerializeField]
	private int MAX_CELL_NUM = 25;

	//ボタンは使いまわすため一ページ以内のものでリストを作る
	private List<RankRewardButton> rewardCellList = new List<RankRewardButton> ();

	public void Initialize()
	{
		MstRingRankUpReward[] rankUpRewards = MstRingRankUpReward.GetAll ();
		if(rankUpRewards == null)
		{
			return;
		}

		Dictionary<int,List<MstRingRankUpReward>> rankupList = new Dictionary<int,List<MstRingRankUpReward>> ();

		foreach(MstRingRankUpReward r in rankUpRewards)
		{
			int rank = r.mstRingRankUp.rank;
			if(!rankupList.ContainsKey(rank))
			{
				rankupList [rank] = new List<MstRingRankUpReward> ();
			}

			List<MstRingRankUpReward> values = rankupList [rank];
			values.Add (r);
		}

		this.rewardAllList = new List<List<MstRingRankUpReward>> (rankupList.Values);
		// Example: 60 ranks at 25 per page gives ceil(2.4) = 3 pages.
		this.maxPage = Mathf.CeilToInt ((float)this.rewardAllList.Count / (float)this.MAX_CELL_NUM);

		// Order within a page follows each button's rank field, which RankRewardButton.Initialize
		// sets.
		this.uiGrid.onCustomSort = (Transform a , Transform b) =>
		{
			int x = a.GetComponent<RankRewardButton>().rank;
			int y = b.GetComponent<RankRewardButton>().rank;
			return x.CompareTo(y);
		};
		this.uiGrid.sorting = UIGrid.Sorting.Custom;

	    this.UpdateView ();
	}

	public void UpdateView()
	{
		// All pooled cells are hidden first so that cells past the end of a short page stay
		// hidden. For example, page 3 of 60 ranks uses cells 0-9 and leaves 10-24 off.
		foreach(RankRewardButton b in this.rewardCellList)
		{
			b.gameObject.SetActive(false);
		}

		int start = (this.nowPage - 1) * this.MAX_CELL_NUM;
		for(int i=0; i<this.MAX_CELL_NUM; i++)
		{
			if(start+i >= this.rewardAllList.Count)
			{
				break;
			}

			RankRewardButton rewardButton;

			// A cell is created only when the pool has no entry at this index, so the pool grows
			// to the size of the largest page shown.
			if(this.rewardCellList.Count > i)
			{
				rewardButton = this.rewardCellList[i];
				rewardButton.gameObject.SetActive(true);
			} else {
				rewardButton = (RankRewardButton)this.InstantiateView(this.uiGrid.gameObject,this.rankRewardButtonPrefab.gameObject);
				this.rewardCellList.Add(rewardButton);
			}

			rewardButton.Initialize (this.rewardAllList [start + i]);
		}
		
		this.uiGrid.Reposition ();
		this.scrollView.ResetPosition ();
		
		// The button states keep nowPage within 1..maxPage, because the click handlers themselves
		// do not clamp it.
		this.gotoNextButton.isEnabled = this.nowPage < this.maxPage;
		this.gotoBackButton.isEnabled = this.nowPage > 1;
	}

	public void OnClickBackButton()
	{
		this.guiController.onTransitionView = this.guiController.BackPreviousView;
		this.guiController.ChangeView ();
	}

	public void OnClickGotoNextButton()
	{
		this.nowPage++;
		this.UpdateView ();
	}

	public void OnClickGotoBackButton()
	{
		this.nowPage--;
		this.UpdateView ();
	}

	public void OnClickHelpButton()
	{
		Action<ViewController> destroyAction = (vc) => {
			Destroy(vc.gameObject);
		};
		this.guiController.ShowHelpView(HelpUrlList.BattleRank, null, destroyAction);
	}
}
