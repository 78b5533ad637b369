/*
 * Shows one StageButton per stage of an area or event, with a banner picked by quest type, and
 * refocuses the scroll on a stage chosen earlier. Start builds the buttons, reads the quest type
 * from the first stage, loads the banner and looks up the saved step; the next Update applies that
 * scroll position once. Picking a stage records a step in the GUI controller's navigator, then
 * opens party selection for multi or helper selection for solo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StageSelectView : NavigationView {

	/// <summary>
	/// 通常クエストかイベントクエストかを判別するState
	/// </summary>
	public enum QuestSelectType
	{
		StorySelectType,
		EventSelectType
	}

	// Load assetのState
	private enum LoadState
	{
		/// <summary>
		/// No banner load has started yet.
		/// </summary>
		Default,

		Loading,

		Loaded,
	}

	[SerializeField] UITable scrollGrid;
	[SerializeField] UIScrollBar scrollBar;
	[SerializeField] Prefab stageButtonPrefab;
	[SerializeField] UILabel stageDescriptionLabel;
	public MenuSceneGUIController guiController;
	[SerializeField] UITexture bannerBackgroundTexture;
	[SerializeField] UIWidget bannerLoadingIconWidget;
	[HideInInspector] public QuestMode questMode;
	[HideInInspector] public RoomMode roomMode;

	// エリアボタン情報
	[HideInInspector] public MstStage[] stages;

	// エリアボタンID(通常クエスト)
	[HideInInspector] public int areaButtonID;

	// エリアボタンID(イベント)
	[HideInInspector] public int eventImgID;

	// 遷移前のクエストの種類(通常 or イベント)
	[HideInInspector] public QuestSelectType questSelectType;

	// Load状態のState
	private LoadState state = LoadState.Default;

	// Grid
	private string stageButtonFormat = "{0:00}_StageButton";

	// 前回のStage格納
	private int focusStageItemIndex = -1;

	// 一度だけ実行
	void Start()
	{
		// When stages is null no buttons are built, and the view still repositions and loads the
		// story banner.
		if (stages != null) {
			for (int i = 0; i < stages.Length; i++) {
				// Button names count down from the end; with 3 stages, index 0 is named
				// "03_StageButton" and index 2 is "01_StageButton".
				var script = NGUITools.AddChild (scrollGrid.gameObject, stageButtonPrefab.gameObject);
				var component = script.GetComponent<StageButton>();
				component.Initialize(this.guiController, stages[i], questMode, navigationController);
				component.onClickButton = OnClickBattleStartButton;
				component.name = String.Format(stageButtonFormat, stages.Length - i);
			}

			// The description shown comes from the last stage in the array.
			stageDescriptionLabel.text = stages[stages.Length - 1].description;

			// イベントクエストか判別
			if (stages[0].mst_stage_event_id != null && stages[0].mst_stage_event_id != null) {
				// イベント
				questSelectType = QuestSelectType.EventSelectType;
				// The first stage alone decides whether the whole list is treated as an event.
				MstStageEvent mstStageEventData = MstStageEvent.FindByID((int)stages[0].mst_stage_event_id);
				if (mstStageEventData != null) {
					eventImgID = mstStageEventData.image_id;
				}
			}else{
				// 通常
				questSelectType = QuestSelectType.StorySelectType;
			}
		}

		// Grid並び替え
		scrollGrid.Reposition();

		// 背景画像をロードする
		selectBackgroundTexture();

		// どのStageから探索に行ったか(前回情報保存)
		ReloadViewAfterBattle();
	}

	// Update
	void Update()
	{
		// リロードここで行う
		if (this.focusStageItemIndex >= 0) {
			// Converts the index into a scroll value. With 10 stages, index 2 gives (10 - 3) / 10
			// = 0.7, index 9 gives 0 and index 0 gives 0.9.
			float scrollValue = (float)(stages.Length - (this.focusStageItemIndex + 1)) / (float)stages.Length;
			// スクロールに値通知
			scrollBar.value = scrollValue;
			// Scrollバーを更新
			scrollBar.ForceUpdate();
			// スクロールの初期化
			focusStageItemIndex = -1;
		}
	}

	/// <summary>
	/// Input
	/// </summary>
	public void OnClickBackButton()
	{
		this.guiController.onTransitionView = this.guiController.BackPreviousView;
		this.guiController.ChangeView(null,null,false);
	}

	/// <summary>
	/// Input
	/// </summary>
	public void OnClickBattleStartButton(int selectedStageId)
	{
		// The step added here is what ReloadViewAfterBattle later extracts to restore focus.
		this.guiController.questSelectNavigator.Add(new QuestSelectStep(MstStage.FindByID(selectedStageId)));
		// Multi goes straight to party selection with the stored roomMode; solo first passes
		// through helper selection.
		if (questMode == QuestMode.Multi) {
			Action<ViewController> onAppeared = (viewController) => {
				QuestPartySelectView partySelectView = viewController as QuestPartySelectView;
				partySelectView.Initialize(questMode,this.guiController,roomMode,selectedStageId);
			};
			this.guiController.onTransitionView = this.guiController.ShowQuestPartySelectionView;
			this.guiController.ChangeView(onAppeared);
		} else {
			Action<ViewController> onAppeared = (viewController) => {
				HelperSelectView helperSelectView = viewController as HelperSelectView;
				// Solo helper selection is opened with MultiPlayController.Mode.Invalid.
				helperSelectView.Initialize(guiController, questMode, selectedStageId, roomMode, MultiPlayController.Mode.Invalid);
			};
			guiController.onTransitionView = guiController.ShowHelperSelectView;
			guiController.ChangeView(onAppeared);
		}
	}

	/// <summary>
	/// 背景画像(通常 or イベント判定)
	/// </summary>
	public void selectBackgroundTexture()
	{
		string path;

		if (questSelectType == QuestSelectType.StorySelectType) {
			path = StoryBannerBackground();
		} else {
			path = EventBannerBackground();
		}

		// The callback assigns null as the texture when the asset failed to load.
		LoadBannerBackgroundTexture(path, (Texture bannerBackGround)  => {
			this.bannerBackgroundTexture.mainTexture = bannerBackGround;
		});
	}

	/// <summary>
	/// 通常画像
	/// </summary>
	public string StoryBannerBackground()
	{
		string bannerName = "StageSelectHeader/";
		// IDs 1 to 6 pick a regional header; any other value, 0 included, falls back to the
		// default banner.
		switch (areaButtonID) {
		case 1:
			bannerName += "StageSelectHeader_HokkaidouTouhoku";
			break;
		case 2:
			bannerName += "StageSelectHeader_Kanto";
			break;
		case 3:
			bannerName += "StageSelectHeader_Tyubu";
			break;
		case 4:
			bannerName += "StageSelectHeader_Kinki";
			break;
		case 5:
			bannerName += "StageSelectHeader_TyugokuShikoku";
			break;
		case 6:
			bannerName += "StageSelectHeader_KyusyuOkinawa";
			break;
		default:
			bannerName += "StageSelectBanner";
			break;
		}
		return bannerName;
	}

	/// <summary>
	/// イベント画像
	/// </summary>
	public string EventBannerBackground()
	{
		string bannerName = "EventStageHeader/EventStageHeader{0:000000}";
		// Pads the image id to six digits; for example, 42 gives
		// "EventStageHeader/EventStageHeader000042".
		bannerName = String.Format(bannerName, eventImgID);
		return bannerName;
	}

	/// <summary>
	/// Loading画像
	/// </summary>
	private void LoadBannerBackgroundTexture(string path, Action<Texture> onComplete)
	{
		// A request made while another is loading is dropped without calling its callback.
		if (state == LoadState.Loading) {
			return;
		}
		state = LoadState.Loading;
		bannerLoadingIconWidget.gameObject.SetActive (true);

		// Once the load returns, the state becomes Loaded and the loading icon is hidden.
		SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<Texture>(path, (t) => {
			state = LoadState.Loaded;
			if (onComplete != null) {
				if (t != null) {
					onComplete(t);
				} else {
					onComplete(null);
				}
			}
			bannerLoadingIconWidget.gameObject.SetActive (false);
		});
	}

	/// <summary>
	/// 前回参照しているStageの再読み込みをここで行う
	/// </summary>
	private void ReloadViewAfterBattle()
	{
		// This navigator is handed over by QuestPartySelectView when a solo battle starts with
		// history.
		QuestSelectNavigator stack = SingletonMonoBehaviour<GameController>.Instance.questSelectNavigator;
		if(stack == null || !stack.hasHistory) return;
		// Only the stage-select step is used; its stage id is matched against this view's stages.
		QuestSelectStep stageSelectStep = stack.Extract(global::QuestSelectStep.SelectStep.StageSelectView);
		if(stageSelectStep == null) return;
		// A stage not found gives -1, which Update ignores.
		focusStageItemIndex = Array.FindIndex(stages, t => t.id == stageSelectStep.mstStage.id);
		// Removing the step means the focus is restored only once.
		SingletonMonoBehaviour<GameController>.Instance.questSelectNavigator.Remove(stageSelectStep);
	}
}
