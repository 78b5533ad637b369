/*
 * Menu of reward categories for the score attack event. Each button plays the confirm sound and
 * sets the GUI controller's transition to the matching view. It then calls ChangeView with a
 * callback that destroys the view controller it is given. The fame rank button opens the unit sale
 * view, and the three evaluation point buttons all open the same evaluation point view.
 */
using UnityEngine;

public class ScoreAttackEventRewardDetailView : MenuNavigationView
{
	public MenuSceneGUIController guiController;

	public void Initialize()
	{
		Debug.Log("ScoreAttackEventRewardDetailView-Initialize");
	}

	public void OnClickBackButton()
	{
		guiController.onTransitionView = guiController.BackPreviousView;
		guiController.ChangeView();
	}

	public void OnClickFameRankRewardButton()
	{
		SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes);
		guiController.onTransitionView = guiController.ShowUnitSaleView;
		guiController.ChangeView(null, viewController => 
		{ 
			Destroy(viewController.gameObject); 
		});
	}
	
	public void OnClickRankingRewardButton()
	{
		SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes);
		guiController.onTransitionView = guiController.ShowRankingRewardView;
		guiController.ChangeView(null, viewController => 
		{ 
			Destroy(viewController.gameObject); 
		});
	}

	public void OnClickHigherEvaluationPointRewardButton()
	{
		SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes);
		// The higher, middle and beginner buttons run identical code, so the opened view cannot
		// tell which one was tapped.
		guiController.onTransitionView = guiController.ShowEvaluationPointView;
		guiController.ChangeView(null, viewController => 
		{ 
			Destroy(viewController.gameObject); 
		});
	}

	public void OnClickMiddleEvaluationPointRewardButton()
	{
		SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes);
		guiController.onTransitionView = guiController.ShowEvaluationPointView;
		guiController.ChangeView(null, viewController => 
		{ 
			Destroy(viewController.gameObject); 
		});
	}

	public void OnClickBeginnerEvaluationPointRewardButton()
	{
		SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes);
		guiController.onTransitionView = guiController.ShowEvaluationPointView;
		guiController.ChangeView(null, viewController => 
		{ 
			Destroy(viewController.gameObject); 
		});
	}
}
