/*
 * Shows ring rankings in two panels: a paged country list of up to ten rows per page and a friend
 * list, plus a row for the player's own rank. GetData starts the country page request and waits
 * for the friend ranking before requesting the player's rank. The own-rank row falls back to the
 * player's entry in the friend list when the player is absent from the rank result. Each request
 * runs in a coroutine that polls a flag set by its handler's callbacks. OnDestroy suspends the
 * handlers and stops the stored coroutines.
 */
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZaldeTia;
using System;

public class RankingListView : NavigationView
{
	/// <summary>
	/// Rows per country page; rankToPage divides ranks by this value.
	/// </summary>
	private const int MAX_CELL_NUM = 10;
	private enum PanelType
	{
		Country = 0,
		Friend
	}
	#region ReferenceField

	public MenuSceneGUIController guiController;	
	[SerializeField]
	private Prefab rankingListButtonPrefab;
	[SerializeField]
	private UIPanel countryPanel;
	[SerializeField]
	private UIGrid countryGrid;
	[SerializeField]
	private UIScrollView countryScrollView;
	[SerializeField]
	private UIButton gotoNextButton;
	[SerializeField]
	private UIButton gotoBackButton;
	[SerializeField]
	private UIWidget myRankingWidget;
	[SerializeField]
	private UIPanel friendPanel;
	[SerializeField]
	private UIGrid friendGrid;
	[SerializeField]
	private UIScrollView friendScrollView;
	[SerializeField]
	private GameObject countryRankLoadingIcon;
	[SerializeField]
	private GameObject myRankLoadingIcon;
	[SerializeField]
	private GameObject friendRankLoadingIcon;

	#endregion

	#region process field
	
	/// <summary>
	/// Country page currently shown, starting at 1.
	/// </summary>
	private int nowPage = 1;
	private int maxPage = 1;
	/// <summary>
	/// Page holding the player's own rank; it is set once GetMyRank finds the player and stays 0
	/// until then.
	/// </summary>
	private int myPage = 0;
	private RankingRingRankModel[] countryRankingModels;
	private RankingRingRankModel[] myRankingModels;
	private RankingRingRankModel myRankingModel;
	private RankingRingRankModel[] friendRankingModels;
	private RankingListButton myRankingButton;
	private List<RankingListButton> countryButtonList = new List<RankingListButton>();
	private List<RankingListButton> friendButtonList = new List<RankingListButton>();
	
	private PanelType type;
	private RankingRingRankModelHandler countryRankHandler;
	private RankingRingRankModelHandler myRankHandler;
	private RankingRingRankModelHandler friendRankHandler;
	
	private IEnumerator countryRankCoroutine;
	private IEnumerator myRankCoroutine;
	private IEnumerator friendRankCoroutine;
	
	#endregion

	public void Initialize()
	{
		type = PanelType.Country;
		friendPanel.gameObject.SetActive(false);

		StartCoroutine(GetData());
	}

	private IEnumerator GetData()
	{
		// The country page request is not awaited, so it can finish before or after the friend and
		// own-rank requests.
		countryRankCoroutine = GetCountryRingRank( nowPage, delegate(RankingRingRankModel[] models)
		{
			countryRankingModels = models;
			UpdateCountryView();
		});
		StartCoroutine(countryRankCoroutine);
		
		friendRankCoroutine = GetFriendRank();
		yield return StartCoroutine(friendRankCoroutine);

		myRankCoroutine = GetMyRank();
		StartCoroutine(myRankCoroutine);
	}

	private void MyRankingChangeView()
	{
		nowPage = myPage;
		PageChange();
	}
	
	private void UpdateCountryView()
	{
		type = PanelType.Country;
		UpdateScrollView( countryScrollView ,countryGrid, countryRankingModels, countryButtonList);
		// Enables the page buttons from the latest page count: on page 1 of 3, only next is
		// enabled.
		gotoNextButton.isEnabled = nowPage < maxPage;
		gotoBackButton.isEnabled = nowPage > 1;
	}

	private void UpdateFriendView()
	{
		type = PanelType.Friend;
		// Friend rows are built once; later visits to the friend tab keep the existing rows.
		if (friendButtonList.Count > 0)
		{
			return;
		}
		UpdateScrollView(friendScrollView, friendGrid, friendRankingModels, friendButtonList);
	}

	private void UpdateMyRankView()
	{
		if (myRankingButton == null)
		{
			myRankingButton = (RankingListButton)InstantiateView(myRankingWidget.gameObject, rankingListButtonPrefab.gameObject);
		}

		// When the player is not in the own-rank result, the row shows the player's entry from the
		// friend list as MyRankOutSide. If friend data is also missing, the row is left
		// uninitialized.
		if (myRankingModel == null)
		{
			if (friendRankingModels == null)
			{
				return;
			}

			var selfModel = Array.Find(friendRankingModels, model => SingletonMonoBehaviour<GameController>.Instance.user.id == model.user_id);
			myRankingButton.Initialize(selfModel, this, RankingListButton.ButtonType.MyRankOutSide);
		}
		else
		{
			myRankingButton.Initialize(myRankingModel, this, RankingListButton.ButtonType.MyRankButton);
			// Clicking the own-rank row moves the country list to the player's page.
			myRankingButton.onClickPlayerRank = MyRankingChangeView;
		}
	}

	private void UpdateScrollView(UIScrollView scrollView, UIGrid grid, RankingRingRankModel[] models, List<RankingListButton> list)
	{
		// Hides every pooled row first, so rows beyond the new model count stay hidden, and null
		// models leave the list empty.
		foreach (var button in list)
		{
			button.gameObject.SetActive(false);
		}

		if (models == null)
		{
			return;
		}
		
		for (int i = 0; i < models.Length; i++)
		{
			RankingListButton button;
			if (i < list.Count)
			{
				button = list[i];
				button.gameObject.SetActive(true);
			}
			else
			{
				button = (RankingListButton)InstantiateView(grid.gameObject, rankingListButtonPrefab.gameObject);
				list.Add(button);
			}

			var rankingModel = models[i];
			button.Initialize(rankingModel, this, RankingListButton.ButtonType.RankingButton);
			// Only country rows open a friend profile on click; friend rows get no handler here.
			if (type == PanelType.Country)
			{
				button.onClickRankingList = delegate(RankingRingRankModel model) {
					guiController.ShowFriendProfile(model.code, model.user_id, gameObject);
				};
			}
		}
		// Orders the grid children by each button's rank, ascending, so the displayed order
		// follows rank rather than creation order.
		grid.sorting = UIGrid.Sorting.Custom;
		grid.onCustomSort = delegate(Transform a, Transform b) {
			int rankA = a.GetComponent<RankingListButton>().rank;
			int rankB = b.GetComponent<RankingListButton>().rank;
			return rankA.CompareTo(rankB);
		};
		grid.Reposition();
		scrollView.ResetPosition();
	}
	
	private void PageChange()
	{
		// The page holding the player's rank is served from the models cached by GetMyRank without
		// a request. Any other page disables both page buttons until its request completes and
		// UpdateCountryView enables them again.
		if (nowPage == myPage)
		{
			countryRankingModels = myRankingModels;
			UpdateCountryView();
		}
		else
		{
			gotoNextButton.isEnabled = false;
			gotoBackButton.isEnabled = false;
			StartCoroutine(GetCountryRingRank( nowPage, delegate(RankingRingRankModel[] models)
			{
				countryRankingModels = models;
				UpdateCountryView();
			}));
		}
	}

	private IEnumerator GetCountryRingRank(int page, Action<RankingRingRankModel[]> onFinish)
	{
		countryRankLoadingIcon.SetActive(true);
		bool isFinished = false;
		RankingRingRankModel[] rankingModels = null;
		// A new handler replaces the previous one in countryRankHandler, so OnDestroy suspends
		// only the latest country request.
		countryRankHandler = new RankingRingRankModelHandler(delegate(RankingRingRankModel[] models, int maxRank) {
			isFinished = true;
			rankingModels = models;
			if (models != null)
			{
				// With maxRank 25, rankToPage gives ceil(2.5) = 3 pages; a null result leaves
				// maxPage unchanged.
				maxPage = rankToPage(maxRank);
			}
		}, delegate(HTTP error) {
			// On error the coroutine still ends and passes null to onFinish, which hides every
			// country row.
			isFinished = true;
		});
		countryRankHandler.GetRingRanking(page);
		while (!isFinished)
		{
			yield return 0;
		}

		countryRankLoadingIcon.SetActive(false);
		if (onFinish != null)
		{
			onFinish(rankingModels);
		}
	}
	
	private IEnumerator GetMyRank()
	{
		myRankLoadingIcon.SetActive(true);
		bool isFinished = false;
		bool isSuccess = false;
		myRankHandler = new RankingRingRankModelHandler(delegate(RankingRingRankModel[] models, int maxRank) {
			isFinished = true;
			isSuccess = true;
			myRankingModels = models;
			if (myRankingModels == null)
			{
				return;
			}
			// Finds the current user's entry by user id; when it is found, myPage becomes the page
			// that contains its rank.
			myRankingModel = Array.Find(myRankingModels, model => SingletonMonoBehaviour<GameController>.Instance.user.id == model.user_id);
			if (myRankingModel != null)
			{
				myPage = rankToPage(myRankingModel.rank);
			}
		}, delegate(HTTP error) {
			isFinished = true;
			isSuccess = false;
		});
		myRankHandler.GetRingRanking(0);
		while (!isFinished)
		{
			yield return 0;
		}

		// On error the loading icon stays visible and the own-rank row is not updated.
		if (isSuccess)
		{
			myRankLoadingIcon.SetActive(false);
			UpdateMyRankView();
		}
	}

	private IEnumerator GetFriendRank()
	{
		friendRankLoadingIcon.SetActive(true);
		bool isFinished = false;
		friendRankHandler = new RankingRingRankModelHandler(delegate(RankingRingRankModel[] models, int maxRank) {
			friendRankingModels = models;
			isFinished = true;
		}, delegate(HTTP error) {
			isFinished = true;
		});
		friendRankHandler.GetFriendRanking();
		while (!isFinished)
		{
			yield return 0;
		}

		friendRankLoadingIcon.SetActive(false);
	}

	private int rankToPage(int rank)
	{
		// Rank 10 gives page 1, rank 11 gives page 2, and rank 0 gives 0.
		return Mathf.CeilToInt(rank / (float)MAX_CELL_NUM);
	}
	
	#region UI Event

	public void OnClickGotoNextButton()
	{
		nowPage++;
		PageChange();
	}

	public void OnClickGotoBackButton()
	{
		nowPage--;
		PageChange();
	}
	
	public void OnClickFriendButton()
	{
		friendPanel.gameObject.SetActive(true);
		countryPanel.gameObject.SetActive(false);
		UpdateFriendView();
	}

	public void OnClickCountryButton()
	{
		friendPanel.gameObject.SetActive(false);
		countryPanel.gameObject.SetActive(true);
		// Switching back to the country tab only lays out the existing rows again and sends no new
		// request.
		countryGrid.Reposition();
	}
	
	public void OnClickBackButton()
	{
		guiController.onTransitionView = guiController.BackPreviousView;
		guiController.ChangeView(null, null, false);
	}
	
	public void OnClickHelpButton() {
		Action<ViewController> onDestroyCallback = delegate(ViewController vc) {
			// After the help view closes, GetData runs again when country data, friend data, or
			// both own-rank results are missing. && binds tighter than ||, so own-rank data counts
			// as missing only when both of its fields are null.
			if (countryRankingModels == null
					|| myRankingModel == null && myRankingModels == null
					|| friendRankingModels == null)
			{
				StartCoroutine(GetData());
			}
			Destroy(vc.gameObject);
		};
		guiController.ShowHelpView(HelpUrlList.BattleRanking, null, onDestroyCallback);
	}

	#endregion

	#region unity events
	
	private void OnDestroy()
	{
		if (countryRankHandler != null)
		{
			countryRankHandler.Suspend();
		}
		if (myRankHandler != null)
		{
			myRankHandler.Suspend();
		}
		if (friendRankHandler != null)
		{
			friendRankHandler.Suspend();
		}
		if (countryRankCoroutine != null)
		{
			StopCoroutine(countryRankCoroutine);
		}
		if (myRankCoroutine != null)
		{
			StopCoroutine(myRankCoroutine);
		}
		if (friendRankCoroutine != null)
		{
			StopCoroutine(friendRankCoroutine);
		}
	}
	
	#endregion
}
