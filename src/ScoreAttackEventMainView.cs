/*
 * Main screen of the score attack event. It shows the user's score and rank from GameController
 * and routes buttons to the stage select, reward, ranking and help views. Each opened view is
 * destroyed through the close callback passed with it. The ranking button first loads page 1 of
 * the ranking under the operation lock, and it opens the ranking view only when that load
 * succeeded or returned data.
 */
using UnityEngine;
using System.Collections;

public class ScoreAttackEventMainView : MenuNavigationView {

	public MenuSceneGUIController guiController;

	[SerializeField]
	private UILabel rankingLabel;

	[SerializeField]
	private UISprite rankingSprite;

	[SerializeField]
	private UILabel outOfRankingLabel;

	[SerializeField]
	private UILabel highScoreLabel;

    [HideInInspector]
	public MstStage[] stages = null;

	public void Initialize() {
		// Same display rules as the reward list screen: with no ranking data, the score is 0 and
		// the out-of-ranking label is shown. With a null rank, the rank label and sprite are
		// hidden.
		ScoreAttackEventRankingModel userScoreAttackEventRanking = GameController.Instance.userScoreAttackEventRanking;

		if (userScoreAttackEventRanking != null)
		{
			highScoreLabel.text = userScoreAttackEventRanking.score.ToString();
			if (userScoreAttackEventRanking.rank != null)
			{
				rankingLabel.gameObject.SetActive(true);
				rankingLabel.text = userScoreAttackEventRanking.rank.ToString();
				rankingSprite.gameObject.SetActive (true);
				outOfRankingLabel.gameObject.SetActive(false);
			}
			else
			{
				outOfRankingLabel.gameObject.SetActive(true);
				rankingLabel.gameObject.SetActive(false);
				rankingSprite.gameObject.SetActive (false);
			}
		}
		else
		{
			rankingLabel.gameObject.SetActive(false);
			rankingSprite.gameObject.SetActive(false);
			outOfRankingLabel.gameObject.SetActive(true);
			highScoreLabel.text = "0";
		}
	}

	public void OnClickBackButton() 
	{
		guiController.onTransitionView = guiController.BackPreviousView;
		guiController.ChangeView();
	}

	public void OnClickChallengeButton()
	{
		// View作成前引数
		System.Action<ViewController> onCreateView = delegate (ViewController vc ) {

			// The `as` cast yields null for any other view type. Assigning stages would then
			// throw, so stages must stay null unless the created view is a StageSelectView.
			StageSelectView view = vc as StageSelectView;
			if (stages != null) {
				view.stages = stages;
			}
			
		};

		SeManager.instance.PlaySound (SeManager.SeType.se_ui_yes);
		guiController.onTransitionView = guiController.ShowStageSelectView;
			// The second callback runs when the opened view closes and destroys its GameObject.
			guiController.ChangeView(onCreateView, delegate(ViewController vc) {
			
			Destroy(vc.gameObject);
		});
	}

	public void OnClickEvaluationPointRewardButton()
	{

		SeManager.instance.PlaySound (SeManager.SeType.se_ui_yes);
		guiController.onTransitionView = guiController.ShowEvaluationPointView;
			guiController.ChangeView(null, delegate(ViewController vc) {
			
			Destroy(vc.gameObject);
		});

	}

	public void OnClickRankingRewardButton()
	{

		SeManager.instance.PlaySound (SeManager.SeType.se_ui_yes);
		guiController.onTransitionView = guiController.ShowRankingRewardView;
			guiController.ChangeView(null, delegate(ViewController vc) {
			
			Destroy(vc.gameObject);
		});

	}

	public void OnClickRankingButton()
	{
		SeManager.instance.PlaySound (SeManager.SeType.se_ui_yes);

		//初回は必ずn位を取るところから始まるはず。
		StartCoroutine(
			CallRankingDataAPI(1, (rankingModel, maxRank, isSuccess) => {
			
			// The success callback sets isSuccess even when the model array is null, so the view
			// can open with null rankings.
			if(rankingModel != null || isSuccess)
			{
				guiController.ShowScoreAttackRankingView(rankingModel, maxRank, null, delegate(ViewController vc) {
					
					Destroy(vc.gameObject);
				});
			}
		}));

	}

	public void OnClickHelpButton()
	{
		System.Action<ViewController> onClickBackButton = (vc) => {
			GameObject.Destroy (vc.gameObject);
		};

		// The help view uses the event-specific help page, and its back button destroys the help
		// view.
		guiController.ShowHelpView(HelpUrlList.ScoreAttackEventMain, null, onClickBackButton);
	}

	/// <summary>
	/// Requests the lock, starts the ranking request for the given page, waits frame by frame until
	/// a callback runs, then releases the lock and reports the result. maxRank stays -1 unless the
	/// response carried models. On a 409 status, the response body is parsed as an error message
	/// and shown in a dialog. Other errors only end the wait, leaving isSuccess false.
	/// </summary>
	private IEnumerator CallRankingDataAPI(int page, System.Action<ScoreAttackEventRankingModel[], int, bool> onFinish) {

		bool isFinish = false;

		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(this.gameObject);


        ScoreAttackEventRankingModel[] rankingModels = null;

		bool isSuccess = false;

		int maxRank = -1;

		ScoreAttackEventRankingModel.GetScoreAttackRankingData(page, delegate(ScoreAttackEventRankingModel[] models, int rank) {

			rankingModels = models;

			if(models != null)
			{
				maxRank = rank;
			}

			isSuccess = true;
			isFinish = true;
		}, delegate(ZaldeTia.HTTP http) {

			if(http != null)
			{
				if(http.response.StatusCode == 409)
				{
					GameController.ErrorMessage errorMessage = Newtonsoft.Json.JsonConvert.DeserializeObject<GameController.ErrorMessage>(http.response.DataAsText);
					if(errorMessage != null)
					{
						ConfirmDialog.Generate (navigationController, Localization.Format (LocalizationKey.ErrorTitle), errorMessage.error.message, ConfirmDialog.ButtonStyle.NotCloseOk);
					}
				}
			}


			isFinish = true;

		});


		while (!isFinish)
		{
			yield return 0;
		}

		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(this.gameObject);

		// onFinish runs after the lock is released, on both the success and error paths.
		if (onFinish != null) onFinish(rankingModels, maxRank, isSuccess);

	}

}
