/*
 * Shows a paged leaderboard for the score attack event, ten entries per page, with the player's
 * high score and rank at the top. Initialize takes the first page of models and the total rank
 * count. The next and back buttons change nowPage, and PageChange fetches that page through a
 * coroutine that locks input until the server answers, then redraws. Row buttons are pooled in
 * countryButtonList and reused across pages, and the grid sorts them by rank.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScoreAttackEventRankingView : NavigationView
{
	private const int MAX_CELL_NUM  = 10;
	public MenuSceneGUIController guiController;
	
	[SerializeField] private UILabel rankingLabel;
	[SerializeField] private UISprite rankingSprite;
	[SerializeField] private UILabel outOfRankingLabel;
	
	[SerializeField] private UILabel highScoreLabel;
	
	[SerializeField] Prefab scoreAttackEventRankingButtonPrefab;
	[SerializeField] UIGrid uiGrid;
	[SerializeField] UIScrollView scrollView;
	[SerializeField] UIButton gotoBackButton;
	[SerializeField] UIButton gotoNextButton;

	/// <summary>
	/// Pages are counted from 1. maxPage is recomputed from the total rank count in Initialize and
	/// after each fetch that returns models.
	/// </summary>
	int nowPage = 1;
	int maxPage = 1;

	ScoreAttackEventRankingModel[] countryRankingModels;
	ScoreAttackEventRankingModel myRankingModel;
	ScoreAttackEventRankingButton myRankingButton;

	/// <summary>
	/// Pool of row buttons. It only grows, and rows beyond the current page's count stay hidden.
	/// </summary>
	List<ScoreAttackEventRankingButton> countryButtonList = new List<ScoreAttackEventRankingButton>();
	
	public void Initialize(ScoreAttackEventRankingModel[] model, int rank)
	{
		countryRankingModels = model;
		
		var scoreAttackEventRanking = SingletonMonoBehaviour<GameController>.Instance.userScoreAttackEventRanking;
		if (scoreAttackEventRanking != null) 
		{
			highScoreLabel.text = scoreAttackEventRanking.score.ToString();

			if (scoreAttackEventRanking.rank != null && scoreAttackEventRanking.rank.HasValue) 
			{
				rankingLabel.gameObject.SetActive (true);
				rankingLabel.text = scoreAttackEventRanking.rank.ToString ();
				rankingSprite.gameObject.SetActive (true);
				
				outOfRankingLabel.gameObject.SetActive (false);
			} else 
			{
				outOfRankingLabel.gameObject.SetActive (true);
				
				rankingLabel.gameObject.SetActive (false);
				rankingSprite.gameObject.SetActive (false);
			}
		} else 
		{
			rankingLabel.gameObject.SetActive (false);
			rankingSprite.gameObject.SetActive (false);
			
			outOfRankingLabel.gameObject.SetActive (true);
			
			highScoreLabel.text = "0";
		}
		
		// Example: rank 25 gives ceil(2.5) = 3 pages, and rank 0 gives 0 pages, so the next button
		// stays off.
		maxPage = Mathf.CeilToInt(rank / 10.0f);

		UpdateCountryView();
	}

	private IEnumerator CallScoreAttackRankingData(int page, System.Action<ScoreAttackEventRankingModel[]> onFinish)
	{
		var isFinish = false;
		// The lock is released only after one of the two callbacks sets isFinish, so input stays
		// blocked while the request runs.
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(gameObject);
		ScoreAttackEventRankingModel[] rankingModels = null;
		ScoreAttackEventRankingModel.GetScoreAttackRankingData(page,
			(models, maxRank) => 
			{
				rankingModels = models; 

				// A response with null models leaves maxPage unchanged.
				if (models != null) 
				{
					maxPage = Mathf.CeilToInt(maxRank / 10.0f);
				}

				// onFinish runs even with null models, and the redraw then hides every row. The
				// error path does not call onFinish, so no redraw happens there.
				if( onFinish != null )	{	onFinish( rankingModels );	}
				isFinish = true; 
			},
			(http) => 
			{
				// Only a 409 response shows a dialog, using the server's message. Other failures
				// just end the wait.
				if (http != null && http.response.StatusCode == 409) 
				{
					var error = Newtonsoft.Json.JsonConvert.DeserializeObject<GameController.ErrorMessage>( http.response.DataAsText );
					if( error != null )	
					{	
						ConfirmDialog.Generate(navigationController, 
						                        Localization.Format(LocalizationKey.ErrorTitle),
						                        error.error.message, 
						                        ConfirmDialog.ButtonStyle.NotCloseOk);
					}
				}
				
				isFinish = true;
			});
		while (!isFinish)	{	yield return 0;	}
		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);
	}
	
	private int rankToPage(int rank)
	{
		return Mathf.CeilToInt(rank / 10.0f);
	}

	public void UpdateCountryView()
	{
		UpdateScrollView(scrollView, uiGrid, countryRankingModels, countryButtonList);
		
		// Page 1 disables back and the last page disables next.
		gotoNextButton.isEnabled = (nowPage < maxPage);
		gotoBackButton.isEnabled = (nowPage > 1);
	}

	private void UpdateScrollView(UIScrollView scrollView, UIGrid grid, ScoreAttackEventRankingModel[] models, List<ScoreAttackEventRankingButton> list)
	{
		// Every pooled row is hidden first, so rows left over from a longer page do not stay on
		// screen.
		foreach (var button in list)	{	button.gameObject.SetActive(false);	}
		if (models == null)			{	return;	}
		
		for (var i = 0; i < models.Length; i++)
		{
			ScoreAttackEventRankingButton scoreAttackEventRankingButton = null;
			if (i < list.Count)
			{
				scoreAttackEventRankingButton = list[i];
				scoreAttackEventRankingButton.gameObject.SetActive (true);
			} else
			{
				scoreAttackEventRankingButton = InstantiateView(grid.gameObject, scoreAttackEventRankingButtonPrefab.gameObject) as ScoreAttackEventRankingButton; 
				list.Add(scoreAttackEventRankingButton);
			}

			var model = models[i];
			scoreAttackEventRankingButton.Initialize(model, this, ScoreAttackEventRankingButton.ButtonType.RankingButton);
			// The handler is assigned, not added, so each redraw replaces the previous one.
			scoreAttackEventRankingButton.onClickScoreAttackEventButton = rankingModel =>
			{
				guiController.ShowFriendProfile(rankingModel.code, rankingModel.user_id, gameObject);
			};
		}
		
		// Sorting by each button's rank field orders the rows by rank, whatever their order in the
		// pool.
		grid.sorting = UIGrid.Sorting.Custom;
		grid.onCustomSort = (a, b) => 
		{
			var aScript = a.GetComponent<ScoreAttackEventRankingButton>();
			var bScript = b.GetComponent<ScoreAttackEventRankingButton>();		
			return aScript.rank.CompareTo(bScript.rank);
		};
		grid.Reposition();
		
		// Resets the scroll view to its starting position after each redraw.
		scrollView.ResetPosition();
	}
	
	public void OnClickBackButton()
	{
		guiController.onTransitionView = guiController.BackPreviousView;
		guiController.ChangeView();
	}
	
	public void OnClickGotoBackButton()
	{
		Debug.Log("public void OnClickGotoBackButton()");
		// nowPage has no bound check here. It depends on UpdateCountryView disabling the buttons
		// at the first and last page.
		nowPage--;
		PageChange();
	}
	
	public void OnClickGotoNextButton()
	{
		Debug.Log("public void OnClickGotoNextButton()");
		nowPage++;
		PageChange();
	}

	private void PageChange()
	{
		// The fetched models replace countryRankingModels only inside the success callback.
		StartCoroutine(CallScoreAttackRankingData(nowPage, 
		    models => 
		{ 
			countryRankingModels = models; 
			UpdateCountryView();
		}));
	}
}
