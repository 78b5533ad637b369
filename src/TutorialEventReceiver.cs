/*
 * Forwards tutorial enter and exit notifications, wrapped with their state in a TutorialEvent, to
 * every component on the same game object through SendMessage. The exit event also carries a
 * callback that a receiver may invoke; at checkpoint 4 it reports tutorial completion when that
 * manager instance exists.
 */
using System;
using UnityEngine;

public class TutorialEvent
{
	public TutorialManager.TutorialState state;
	public Action onExitTutorialEvent = null;
}

public class TutorialEventReceiver : MonoBehaviour
{
	public void EnterTutorial(TutorialManager.TutorialState state)
	{
		TutorialEvent tutorialEvent = new TutorialEvent ();
		tutorialEvent.state = state;
		gameObject.SendMessage ("OnEnterTutorial", tutorialEvent);
	}
	
	public void ExitTutorial(TutorialManager.TutorialState state)
	{
		TutorialEvent tutorialEvent = new TutorialEvent ();
		tutorialEvent.state = state;
		tutorialEvent.onExitTutorialEvent = () => {
			if(TutorialManager.Instance.tutorialState == TutorialManager.TutorialState.CHECK_POINT_4)
			{
				Debug.Log ("Fox will SendLtv_OnTutorialFinished()");
				if(FoxManager.Instance != null)
				{
					FoxManager.Instance.SendLtv_OnTutorialFinished();
				}
			}
		};
		gameObject.SendMessage ("OnExitTutorial", tutorialEvent);
	}
}
