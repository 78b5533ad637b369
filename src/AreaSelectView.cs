/*
 * Shows the area buttons for one map cycle. GameController.Instance.viewMapCycle picks which
 * sprite widget is active and which areas fill the child AreaNameViews, and latestMapCycle limits
 * the forward arrow. A map change waits for the cloud animator to move out of its start state and
 * through its show state, then steps the cycle, rebuilds the views and fires the hide trigger. An
 * area click opens stage selection through guiController and records a QuestSelectStep, which
 * ReloadViewAfterBattle later replays to return to the same screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// エリア選択画面
/// </summary>
public class AreaSelectView : NavigationView
{
	/// <summary>
	/// Full state paths. The code hashes them and compares the result with the nameHash of layer 0
	/// of the cloud animator.
	/// </summary>
	private const string CHANGE_NEXT_STATE_NAME = "Base Layer.@show_next";
	private const string CHANGE_PREV_STATE_NAME = "Base Layer.@show_prev";
	private const string HIDE_NEXT_STATE_NAME = "Base Layer.@hide_next";
	private const string HIDE_PREV_STATE_NAME = "Base Layer.@hide_prev";
	private const string DEFAULT_STATE_NAME = "Base Layer.@start_position";
	
	private const string SHOW_NEXT_TRIGGER_NAME = "page_show_next";
	private const string SHOW_PREV_TRIGGER_NAME = "page_show_prev";
	private const string HIDE_TRIGGER_NAME = "hide";

	private const string MAKIMONO_ANIMATOR_NAME = "Makimono";
	private const string MAKIMONO_SHOW_TRIGGER_NAME = "page_show";

	public MenuSceneGUIController guiController;
	[SerializeField] private List<Transform> areaSpritesWidgetList = new List<Transform>();
	[SerializeField] private GameObject leftArrowButton;
	[SerializeField] private GameObject rightArrowButton;
	[SerializeField] private Color disableColor;
	[SerializeField] private Animator cloudAnimator;

	/// <summary>
	/// Filled in Awake in hierarchy order. Initialize assigns areas by position, so the order of
	/// the child views decides which button shows which area.
	/// </summary>
	private List<AreaNameView> areaNameViewList = new List<AreaNameView>();

	private int cloudState
	{
		get { return cloudAnimator.GetCurrentAnimatorStateInfo(0).nameHash; }
	}

	public System.Action onClickRemoveButton;

	public QuestMode questMode;

	protected override void Awake()
	{
		base.Awake();
		foreach (AreaNameView nameView in gameObject.GetComponentsInChildren<AreaNameView>())
		{
			areaNameViewList.Add(nameView);
		}
	}

	/// <summary>
	/// The resume callback is set first, then the views are built for the requested lap, and only
	/// then is the saved selection replayed.
	/// </summary>
	public void Initialize(MenuSceneGUIController controller, int viewLap, QuestMode questMode)
	{
		guiController = controller;
		SetUICallBack();
		Initialize(viewLap, questMode);

		//バトルから戻ってきたら選択していた箇所の選択画面に戻る
		ReloadViewAfterBattle();
	}

	public void Initialize(int viewLap, QuestMode questMode)
	{
		// Areas go to child views by position, so the number of areas must not exceed the number
		// of AreaNameView children. Any extra views keep their earlier contents.
		var areas = MstStageArea.FindAreasByLap(viewLap);
		this.questMode = questMode;

		int index = 0;
		foreach (var area in areas)
		{
			areaNameViewList[index].Initialize(area, disableColor, questMode);
			areaNameViewList[index].onClickDelegate = OnClickAreaButton;
			index++;
		}

		UpdateVisual();
	}

	private void UpdateVisual()
	{
		rightArrowButton.SetActive(false);
		leftArrowButton.SetActive(false);
		
		for (int i=0; i < areaSpritesWidgetList.Count; i++)
		{
			// viewMapCycle counts from 1, so cycle 1 shows widget 0. For example, with
			// viewMapCycle 2 only areaSpritesWidgetList[1] stays active.
			if (i + 1 == GameController.Instance.viewMapCycle)
			{
				areaSpritesWidgetList[i].gameObject.SetActive(true);
			}
			else
			{
				areaSpritesWidgetList[i].gameObject.SetActive(false);
			}
		}

		var animaterComponets = areaSpritesWidgetList[GameController.Instance.viewMapCycle - 1].gameObject.GetComponentsInChildren<Animator>();
		// Only animators whose controller is named Makimono get the show trigger, and they get it
		// again on every refresh.
		foreach (var animatorController in animaterComponets)
		{
			if (animatorController.runtimeAnimatorController.name != MAKIMONO_ANIMATOR_NAME)
				continue;
			
			animatorController.SetTrigger(MAKIMONO_SHOW_TRIGGER_NAME);
		}

		if (this.rightArrowButton == null || this.leftArrowButton == null)
			return;

		// The right arrow appears when a later cycle exists, the left arrow when the cycle is past
		// 1. With viewMapCycle 1 and latestMapCycle 3, only the right arrow shows.
		if (GameController.Instance.viewMapCycle < GameController.Instance.latestMapCycle)
		{
			rightArrowButton.SetActive(true);
		}
		else
		{
			rightArrowButton.SetActive(false);
		}
		
		if (GameController.Instance.viewMapCycle > 1)
		{
			leftArrowButton.SetActive(true);
		}
		else
		{
			leftArrowButton.SetActive(false);
		}
	}

	public void MapChange(FingerGestures.SwipeDirection direction)
	{
		// Input is ignored unless the cloud is in its start state, so a swipe made during a
		// transition cannot start a second coroutine.
		if (this.cloudState != Animator.StringToHash(DEFAULT_STATE_NAME))
			return;
		StartCoroutine(MapChangeRoutine(direction));
	}

	private IEnumerator MapChangeRoutine(FingerGestures.SwipeDirection direction)
	{
		// 次のマップへ
		if (direction == FingerGestures.SwipeDirection.Left)
		{
			// A left swipe moves forward and stops at latestMapCycle.
			if (GameController.Instance.viewMapCycle >= GameController.Instance.latestMapCycle)
				yield break;
			
			this.cloudAnimator.SetTrigger(SHOW_NEXT_TRIGGER_NAME);
			// The code first waits for the trigger to move the animator out of the start state,
			// then waits for the show-next state to end. Only then does the map swap.
			while (this.cloudState == Animator.StringToHash(DEFAULT_STATE_NAME))
			{
				yield return 0;
			}
			while (this.cloudState == Animator.StringToHash(CHANGE_NEXT_STATE_NAME))
			{
				yield return 0;
			}

			// The cycle is incremented before Initialize because Initialize and UpdateVisual both
			// read viewMapCycle.
			GameController.Instance.viewMapCycle++;
			this.Initialize(GameController.Instance.viewMapCycle, this.questMode);
			cloudAnimator.SetTrigger(HIDE_TRIGGER_NAME);
		}

		// 前のマップへ
		else if (direction == FingerGestures.SwipeDirection.Right)
		{
			// A right swipe moves back and stops at cycle 1. The wait-and-swap sequence mirrors
			// the forward branch.
			if (GameController.Instance.viewMapCycle <= 1)
				yield break;
			
			this.cloudAnimator.SetTrigger(SHOW_PREV_TRIGGER_NAME);
			while (this.cloudState == Animator.StringToHash(DEFAULT_STATE_NAME))
			{
				yield return 0;
			}
			while (this.cloudState == Animator.StringToHash(CHANGE_PREV_STATE_NAME))
			{
				yield return 0;
			}
			
			GameController.Instance.viewMapCycle--;
			this.Initialize(GameController.Instance.viewMapCycle, this.questMode);
			cloudAnimator.SetTrigger(HIDE_TRIGGER_NAME);
		}
	}

	#region delegates
	public void OnClickBackButton()
	{
		if (onClickRemoveButton != null)
			onClickRemoveButton();

		Remove();
	}
	
	public void OnClickEventButton()
	{
		// Passed as the second ChangeView callback, and it destroys the view it receives.
		System.Action<ViewController> onDespryDelegate = delegate(ViewController vc)
		{
			Destroy(vc.gameObject);
		};

		// onTransitionView is set before ChangeView so that the change leads to event quest
		// selection.
		this.guiController.onTransitionView = this.guiController.ShowEventQuestSelectView;
		this.guiController.ChangeView(null, onDespryDelegate);
	}

	public void OnClickAreaButton(AreaNameView nameView)
	{
		OnClickAreaButton(nameView.stageArea);
	}

	private void OnClickAreaButton(MstStageArea mstStageArea)
	{
		// Runs with the new view. It records the cycle and area in the navigator so
		// ReloadViewAfterBattle can return here, then gives StageSelectView the playable stages
		// and the area button id.
		System.Action<ViewController> onViewChangedDelegate = delegate(ViewController vc)
		{
			guiController.questSelectNavigator.Add(new QuestSelectStep(GameController.Instance.viewMapCycle, mstStageArea));
			var choiceStages = MstStage.FindStages(mstStageArea.id);
			StageSelectView stageSelectView = vc as StageSelectView;
			// When FindStages returns null, the stages field of the new view is left unset.
			if (choiceStages != null)
			{
				stageSelectView.stages = UserStagesModel.ChoosePlayableStage(choiceStages);
			}
			stageSelectView.areaButtonID = mstStageArea.button_id;
		};

		System.Action<ViewController> onDespryDelegate = delegate(ViewController vc)
		{
			Destroy(vc.gameObject);
		};
		
		this.guiController.onTransitionView = this.guiController.ShowStageSelectView;
		this.guiController.ChangeView(onViewChangedDelegate, onDespryDelegate);
	}

	#endregion

	private void SetUICallBack()
	{
		// On resume, the sprites and arrows are redrawn from the current viewMapCycle.
		DidResumedDelegate = delegate(NavigationView view)
		{
			UpdateVisual();
		};
	}

	public void OnClickLeftArrowButton()
	{
		// The left arrow acts as a right swipe (previous map), and the right arrow acts as a left
		// swipe (next map).
		MapChange(FingerGestures.SwipeDirection.Right);
	}

	public void OnClickRightArrowButton()
	{
		MapChange(FingerGestures.SwipeDirection.Left);
	}

	/// <summary>
	/// バトルから戻ってきたときのリロード処理
	/// </summary>
	private void ReloadViewAfterBattle()
	{
		QuestSelectNavigator navigator = GameController.Instance.questSelectNavigator;
		// With no history this is a plain area screen and nothing is replayed.
		if (navigator == null || !navigator.hasHistory)
			return;

		// An area step is checked first. The code restores its cycle, rebuilds the views and
		// reopens stage selection if an area was recorded. It then removes the step so the step is
		// replayed only once.
		QuestSelectStep step = navigator.Extract(QuestSelectStep.SelectStep.AreaSelectView);
		//エリア選択ビューから戻ってきたらサブエリア選択画面を表示する
		if (step != null)
		{
			GameController.Instance.viewMapCycle = step.viewMapCycle;
			Initialize(GameController.Instance.viewMapCycle, this.questMode);
			if (step.mstStageArea != null)
			{
				OnClickAreaButton(step.mstStageArea);
			}
			GameController.Instance.questSelectNavigator.Remove(step);
			return;
		}

		// Checked only when no area step was found. Event quest selection is reopened the same
		// way.
		step = navigator.Extract(QuestSelectStep.SelectStep.EventQuestSelectView);
		//イベントクエスト選択ビューから戻ってきたらイベントクエスト選択画面を表示する
		if (step != null)
		{
			GameController.Instance.viewMapCycle = step.viewMapCycle;
			Initialize(GameController.Instance.viewMapCycle, this.questMode);

			OnClickEventButton();
			GameController.Instance.questSelectNavigator.Remove(step);
		}
	}
}
