/*
 * Lists the active event quests as buttons, building them only after both the active event master
 * data and the user's event stages have loaded. The loading coroutine waits on two independent
 * requests and stores their results in shared singletons. It then rebuilds the scroll list, and if
 * the quest-select history names an event, it scrolls to that event and re-enters it. Scrolling is
 * deferred to Update through focusEventItemIndex, and a redraw requested while the view is
 * inactive happens in OnEnable through the redraw flag. OnDestroy suspends the requests and stops
 * the coroutine.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using ZaldeTia;
using Domain;

public class EventQuestSelectView : NavigationView
{
	public MenuSceneGUIController guiController;
	[SerializeField]
	private UnityEngine.Transform scrollArea;
	[SerializeField]
	private Prefab eventQuestButtonPrefab;
	[SerializeField]
	private UIScrollBar scrollBar;
	[SerializeField]
	private GameObject loadingIcon;

	private const string eventQuestButtonFormat = "EventQuestButton{0:000}";
	private QuestMode questMode;
	private UserStagesModel[] stages;
	private MstStageEvent[] mstEventStages;
	/// <summary>
	/// Holds the events already given a button in this pass, so a repeated entry in the master
	/// array is skipped.
	/// </summary>
	List<MstStageEvent> userEvents = new List<MstStageEvent> ();
	/// <summary>
	/// Kept in the order the buttons were added, which the scroll percentage and the step lookup
	/// rely on.
	/// </summary>
	List<EventQuestButton> eventQuestButtons = new List<EventQuestButton> ();
	/// <summary>
	/// -1 means no focus is pending; any other value is used once by the next Update.
	/// </summary>
	private int focusEventItemIndex = -1;

	private UserStageModelHandler userStageModelHandler;
	private MstStageEventHandler mstStageEventHandler;
	private IEnumerator userEventsCoroutine;

	private bool redraw = false;

	private void Update (){
		if(focusEventItemIndex >= 0){
			// focusEventItem個所にフォーカスをあてる
			float percent = (float)(focusEventItemIndex + 1) / (float)eventQuestButtons.Count;
			scrollBar.value = percent;
			scrollBar.ForceUpdate ();
			focusEventItemIndex = -1;
		}
	}

	public void Initialize (QuestMode questMode)
	{
		this.questMode = questMode;

		// The enumerator is kept so that OnDestroy can stop this particular run.
		userEventsCoroutine = CallUserEventsAPI ();
		StartCoroutine (userEventsCoroutine);
	}

	private IEnumerator CallUserEventsAPI ()
	{
		this.loadingIcon.SetActive (true);

		bool finishMst = false;
		bool finishUser = false;

		mstStageEventHandler = new MstStageEventHandler (
			delegate(MstStageEvent[] activeMst) {
			Mst.Instance.mstStageEvents = activeMst;
			this.mstEventStages = activeMst;
			finishMst = true;
		}, (error) => {
			finishMst = true;
		});
		mstStageEventHandler.GetActiveMstEvent ();

		userStageModelHandler = new UserStageModelHandler (
			delegate(UserStagesModel[] stageData) {
			SingletonMonoBehaviour<GameController>.Instance.userEventStages = stageData;
			this.stages = stageData;
			finishUser = true;
		}, (error) => {
			finishUser = true;
		});
		userStageModelHandler.GetEventStages ();

		// Each flag is set on both success and error, so the loop ends once both requests have
		// answered either way.
		while (!finishMst || !finishUser) {
			yield return 0;
		}

		// If either request fails or returns an empty result, an error dialog appears. The loading
		// icon stays visible because only SetMainUI hides it.
		if (stages != null && stages.Length > 0 && mstEventStages != null && mstEventStages.Length > 0) {
			//本来はレスポンス確認後に呼び出されている部分の処理
			this.SetMainUI (this.questMode);
			ReloadViewAfterBattle ();
		} else {
			//エラー文表示
			ConfirmDialog.Generate (navigationController, Localization.Format (LocalizationKey.ErrorTitle),
			                        Localization.Format (LocalizationKey.ErrorMessageCommunication), ConfirmDialog.ButtonStyle.Ok);
		}
	}

	private void SetMainUI (QuestMode questMode)
	{
		this.loadingIcon.SetActive (false);
		userEvents.Clear ();
		eventQuestButtons.Clear ();

		if (this.scrollArea == null) {
			return;
		}

		// Buttons from a previous build are destroyed here. Destroy takes effect at the end of the
		// frame, so they can remain for the rest of this frame.
		EventQuestButton[] buttons = this.scrollArea.GetComponentsInChildren<EventQuestButton> ();

		if (buttons != null && buttons.Length > 0) {
			foreach (EventQuestButton go in buttons) {
				GameObject.Destroy (go.gameObject);
			}
		}

		for (int i = 0; i < mstEventStages.Length; i++) {
			// スコア特務はマルチプレイヤーでは実施できない
			if (questMode == QuestMode.Multi) {
				if (mstEventStages [i].type_id == (int)MstStageEventTypeId.ScoreAttack) { // スコア特務
					continue;
				}
			}

			if (userEvents.Contains (mstEventStages [i])) {
				continue;
			}
			
			AddQuestButton (mstEventStages [i], (MstCampaigns.GetDailyCampaign () != null), questMode);
			userEvents.Add (mstEventStages [i]);
		}

		UITable uitable = this.scrollArea.GetComponent<UITable> ();
		if (uitable != null) {
			uitable.repositionNow = true;
		}
	}

	private void AddQuestButton (MstStageEvent stageEvent, bool isDailyCampaign, QuestMode questMode)
	{
		DateTime dtNow = DateTime.Now;
		// stop_at must be parseable by DateTime.Parse. Expired events get no button and no entry
		// in eventQuestButtons.
		DateTime dtStop = DateTime.Parse (stageEvent.stop_at);
		if (dtStop.CompareTo (dtNow) == -1) {
			//dtNow is later than the dtStop;
			return;
		}

		EventQuestButton button = InstantiateView (scrollArea.gameObject, eventQuestButtonPrefab.gameObject) as EventQuestButton;

		button.name = string.Format (eventQuestButtonFormat, stageEvent.id);
		button.guiController = this.guiController;
		button.isDailyCampaign = isDailyCampaign;
		button.Initialize (stageEvent, questMode);

		eventQuestButtons.Add (button);
	}

	public void OnClickBackButton ()
	{
		guiController.onTransitionView = guiController.BackPreviousView;
		guiController.ChangeView ();
	}

	private void ReloadViewAfterBattle ()
	{
		QuestSelectStep step = this.GetLastQuestSelectStep ();
		if (step == null) {
			return;
		}

		// The step's event may have expired or been filtered out. In that case nothing is focused
		// or re-entered, and the EventQuestSelectView step is not removed.
		int eventItemIndex = eventQuestButtons.FindIndex (t => t.eventID == step.eventId);
		if (eventItemIndex < 0) {
			return;
		}
		focusEventItemIndex = eventItemIndex;

		EventQuestButton targetButton = eventQuestButtons [eventItemIndex];
		// Re-entry happens only when the event is still playable and the character check passes.
		// Otherwise the StageSelectView step is dropped from the history.
		if (targetButton.playableEvent && guiController.VerifyCanGetCharacter ()) {
			bool scoreAttack = MstStageEvent.FindByID (step.eventId).type_id == (int)MstStageEventTypeId.ScoreAttack; // スコア特務
			Action<ViewController> prepareViewCallback = delegate(ViewController vc) {
				MstStage[] stages = MstStage.FindByEventID (step.eventId);
				if (scoreAttack) {
					ScoreAttackEventMainView scoreAttackView = vc as ScoreAttackEventMainView;
					if (stages != null) {
						scoreAttackView.stages = stages;
					}
					return;
				}
				StageSelectView nextView = vc as StageSelectView;
				if (stages != null) {
					nextView.stages = stages;
				}
			};

			Action<ViewController> transitionCompleteCallback = delegate(ViewController vc) {
				GameObject.Destroy (vc.gameObject);

				// Redraws only while a view whose name contains EventQuestSelectView is still in
				// the navigation stack. If this object is inactive, the redraw waits for OnEnable.
				List<string> viewNames = new List<string> (navigationController.viewNames);
				string currentViewName =
					viewNames.Find (n => n.Contains ("EventQuestSelectView"));
				if (currentViewName != null) {
					if (this.gameObject.activeInHierarchy) {
						SetMainUI (step.questMode);
						SingletonMonoBehaviour<GameController>.Instance.questSelectNavigator.Remove (step);
					} else {
						redraw = true;
					}
				}
			};

			guiController.questSelectNavigator.Add (new QuestSelectStep (eventQuestButtons [eventItemIndex].eventID, SingletonMonoBehaviour<GameController>.Instance.viewMapCycle));
			if (scoreAttack) {
				guiController.onTransitionView = guiController.ShowScoreAttackEventMainView;
			} else {
				guiController.onTransitionView = guiController.ShowStageSelectView;
			}
			guiController.ChangeView (prepareViewCallback, transitionCompleteCallback);
		} else {
			SingletonMonoBehaviour<GameController>.Instance.questSelectNavigator
				.Remove (QuestSelectStep.SelectStep.StageSelectView);
		}

		// Runs after both branches and takes the EventQuestSelectView step out of the history.
		SingletonMonoBehaviour<GameController>.Instance.questSelectNavigator
			.Remove (QuestSelectStep.SelectStep.EventQuestSelectView);
	}

	private void OnEnable ()
	{
		if (redraw) {
			QuestSelectStep step = this.GetLastQuestSelectStep ();
			if (step != null) {
				redraw = false;
				SetMainUI (step.questMode);
				SingletonMonoBehaviour<GameController>.Instance.questSelectNavigator.Remove (step);
			}
		}
	}

	private QuestSelectStep GetLastQuestSelectStep ()
	{
		QuestSelectNavigator questSelectNavigator = SingletonMonoBehaviour<GameController>.Instance.questSelectNavigator;

		if (questSelectNavigator == null || !questSelectNavigator.hasHistory) {
			return null;
		}

		// Extract is followed by a type check, so a step of any other kind yields null.
		QuestSelectStep step = questSelectNavigator.Extract (QuestSelectStep.SelectStep.EventQuestSelectView);

		if (step == null) {
			return null;
		}

		if (step.selectStep != QuestSelectStep.SelectStep.EventQuestSelectView) {
			return null;
		}

		return step;
	}

	private void OnDestroy ()
	{
		if (this.userStageModelHandler != null) {
			this.userStageModelHandler.Suspend ();
		}

		if (this.mstStageEventHandler != null) {
			this.mstStageEventHandler.Suspend ();
		}

		if (this.userEventsCoroutine != null) {
			StopCoroutine (this.userEventsCoroutine);
		}
	}
}
