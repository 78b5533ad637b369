/*
 * Shows the player's own event rank above the reward list. It then passes the shared GUI
 * controller to the embedded reward list and starts it. The rank label and sprite appear only when
 * a ranking record exists and its rank has a value. A missing record, or a rank without a value,
 * shows the out-of-ranking label instead.
 */
using UnityEngine;

public class ScoreAttackEventRankingRewardListView : NavigationView
{
	public MenuSceneGUIController guiController;
	[SerializeField] private UILabel rankingLabel;
	[SerializeField] private UISprite rankingSprite;
	[SerializeField] private UILabel outOfRankingLabel;
	[SerializeField] private ScoreAttackEventRewardListView rewardListView;
	
	public void Initialize()
	{
		var scoreAttackEventRanking = SingletonMonoBehaviour<GameController>.Instance.userScoreAttackEventRanking;
		if (scoreAttackEventRanking != null) 
		{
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
		}
		// The reward bands below the rank load themselves.
		rewardListView.guiController = guiController;
		rewardListView.Initialize();
	}

	public void OnClickBackButton()
	{
		// Sets the transition to the controller's previous-view handler, then triggers it with
		// ChangeView.
		guiController.onTransitionView = guiController.BackPreviousView;
		guiController.ChangeView();
	}
}
