/*
 * Lets the player pick one of their parties for a stage, then either starts a solo battle or sets
 * up a multiplayer room. Each user party gets its own QuestPartyItemView, and only the one at the
 * wrapped page index is active; changing that index always re-syncs the widget with
 * GameController's party data and refreshes the action-point, campaign and start-button state. In
 * solo mode the start button hands stage, party and helper to onBattleStartButtonClick. In multi
 * mode it either lists rooms to join or creates a room, holding an operation lock and a 15 second
 * timeout until MultiPlayController calls back. multiModeCategory must be set before Initialize,
 * which reads it for the party views and button labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestPartySelectView : NavigationView
{
	[SerializeField]
	UILabel useActionPointLabel;
	[SerializeField]
	UILabel nowActionPointLabel;
	[SerializeField]
	Transform useActionPointView;
	[SerializeField]
	UIWidget partyListViewWidget;
	[SerializeField]
	Prefab partyItemViewPrefab;
	[SerializeField]
	PositionLabelController positionLabelController;
	[SerializeField]
	EventCharactersWidget eventCharactersWidget;
	[SerializeField]
	UISprite beforeArrow, laterArrow;
	[SerializeField]
	UIButton battleStartButton;
	[SerializeField]
	UIWidget stageNameWidget;
	[SerializeField]
	UILabel stageNameLabel;
	[SerializeField]
	CampaignBalloonController campaignBalloon;
	[SerializeField]
	UIWidget soloButtonTextWidget;
	[SerializeField]
	UIWidget multiButtonTextWidget;
	[SerializeField]
	UILabel multiButtonTextlabel;
	/// <summary>
	/// Backing field for the selected page; it holds the index into questPartyList and also
	/// user.parties, because both lists are built in the same order.
	/// </summary>
	private int _showPartyWidgetNum;
	private int showPartyWidgetNum 
	{
		get
		{
			return this._showPartyWidgetNum;
		}
		// Wraps the index only by a single end: with 3 parties, -1 becomes 2, 3 becomes 0, 5
		// becomes 0 and -4 becomes 2. Every assignment, even of the same value, refreshes the
		// shown widget.
		set
		{
			this._showPartyWidgetNum = value;
			if (this._showPartyWidgetNum <= -1)
			{
				this._showPartyWidgetNum = (this.maxDetailWidgetPage - 1);
			}
			else if (this._showPartyWidgetNum >= this.maxDetailWidgetPage)
			{
				this._showPartyWidgetNum = 0;
			}
			this.UpdateDetailWidget();
		}
	}
	/// <summary>
	/// Equals the number of party widgets built, which is also the number of user parties when the
	/// view was initialised.
	/// </summary>
	private int maxDetailWidgetPage
	{
		get
		{
			return this.questPartyList.Count;
		}
	}

	private MenuSceneGUIController guiController;
	private QuestMode questMode;
	private int mstStageId;
	/// <summary>
	/// Filled once by InitializeQuestPartyItemView, in user.parties order.
	/// </summary>
	private List<QuestPartyItemView> questPartyList = new List<QuestPartyItemView>();
	private HelperModel helperModel;
	private UserModel user;
	private MstStage mstStage;

	/// <summary>
	/// Hides every party widget, shows the selected one, then runs the same selection refresh that
	/// follows a page change.
	/// </summary>
	private void UpdateDetailWidget ()
	{
		foreach(QuestPartyItemView view in questPartyList)
		{
			view.gameObject.SetActive(false);
		}
		questPartyList[showPartyWidgetNum].gameObject.SetActive(true);
		OnCenteringFinished(questPartyList[showPartyWidgetNum].gameObject);
	}

	/// <summary>
	/// Receives the stage id, the selected party and the helper when a solo battle is started.
	/// </summary>
	public Action<int, UserPartyModel, HelperModel> onBattleStartButtonClick;
	public MultiPlayController.Mode multiModeCategory;
	private QuestPartyItemView currentSelectPartyWidget;

	/// <summary>
	/// Reads the party model held by the current widget, so it is valid only after
	/// OnCenteringFinished has set currentSelectPartyWidget.
	/// </summary>
	private UserPartyModel selectParty { get { return this.currentSelectPartyWidget.partyModel; } }

	/// <summary>
	/// Number of seconds WaitForCreateRoomTimeout waits before treating room creation as failed.
	/// </summary>
	private readonly float CREATE_ROOM_BROADCAST_TIME_OUT = 15.0f;
	private IEnumerator createRoomTimeoutCoroutine;

	[SerializeField]
	Transform passwordSettingButton;
	[SerializeField]
	Transform passwordContentView;
	[SerializeField]
	UILabel passwordTextLabel;

	/// <summary>
	/// Stays null when no password is entered; it is passed unchanged to room creation, room
	/// listing and the reception view.
	/// </summary>
	string roomPassword;
	private RoomMode roomMode;
	
	/// <summary>
	/// Stores roomMode before delegating; the other overload leaves roomMode unchanged, so multi
	/// callers that need New or a guest label must use this one.
	/// </summary>
	public void Initialize(QuestMode questMode, MenuSceneGUIController guiController,RoomMode roomMode, int mstStageId = 0, HelperModel helper = null)
	{
		this.roomMode = roomMode;
		Initialize (questMode, guiController,mstStageId,helper);
	}

	/// <summary>
	/// Stage, mode and helper are stored before _Initialize because the refresh it triggers reads
	/// mstStage, questMode and helperModel.
	/// </summary>
	public void Initialize(QuestMode questMode, MenuSceneGUIController guiController, int mstStageId = 0, HelperModel helper = null)
	{
		this.questMode = questMode;
		this.helperModel = helper;
		this.mstStageId = mstStageId;
		this.guiController = guiController;

		// A stage id of 0 or one that is not found gives null, which hides the stage name here and
		// the action point view in UpdateVisual.
		mstStage = MstStage.FindByID (mstStageId);
		
		if (mstStage != null) {
			stageNameLabel.text = mstStage.name;
		} else {
			stageNameWidget.gameObject.SetActive (false);
		}
		
		this._Initialize ();
		
		//ソロパーティ選択の場合
		if (questMode == QuestMode.Solo) {
			InitializeWhenSoloMode ();	
		} else {
			InitializeWhenMultiMode ();
		}
		
	}

	/// <summary>
	/// Builds the party widgets first, since the index setter below needs questPartyList to be
	/// filled.
	/// </summary>
	void _Initialize()
	{
		this.user = SingletonMonoBehaviour<GameController>.Instance.user;
		InitializeQuestPartyItemView ();

		//最後に表示したパーティを表示する 
		var activePartyNum = PlayerPrefs.GetInt("LastViewedActiveParty",0);
		// A stored index outside the party range is wrapped by the setter; for example, a stored 7
		// with 3 parties selects party 0.
		this.showPartyWidgetNum = activePartyNum;

		OnCenteringFinished(questPartyList[showPartyWidgetNum].gameObject); // ここで現在のパーティーを参照する＆更新する
	}

	/// <summary>
	/// Solo mode hides the password controls and shows the solo label on the start button. The
	/// event character widget stays visible only when the stage lists at least one event character.
	/// </summary>
	private void InitializeWhenSoloMode()
	{
		passwordSettingButton.gameObject.SetActive (false);
		passwordContentView.gameObject.SetActive (false);
		soloButtonTextWidget.gameObject.SetActive (true);
		multiButtonTextWidget.gameObject.SetActive (false);
		if (!HasEventCharacter ()) {
			eventCharactersWidget.gameObject.SetActive (false);
		}
	}

	private void InitializeWhenMultiMode()
	{
		// Registers the room-created callback so the reply from CreateAndJoinRoom comes back to
		// this view.
		SingletonMonoBehaviour<MultiPlayController>.Instance.onCreateAndJoinRoom = this.OnCreateAndJoinRoom;
		eventCharactersWidget.gameObject.SetActive (false);
		soloButtonTextWidget.gameObject.SetActive (false);
		multiButtonTextWidget.gameObject.SetActive (true);

		// VsCpu uses the co-op labels and every other mode uses the versus labels; RoomMode.New
		// picks the host text and any other room mode picks the guest text.
		if (multiModeCategory == MultiPlayController.Mode.VsCpu) {
			//協力
			if (roomMode == RoomMode.New) {
				multiButtonTextlabel.text = Localization.Get (LocalizationKey.MultiPlayStartButtonHost);
			} else {
				multiButtonTextlabel.text = Localization.Get (LocalizationKey.MultiPlayStartButtonGuest);
			}
		} else {
			//対戦
			if (roomMode == RoomMode.New) {
				multiButtonTextlabel.text = Localization.Get (LocalizationKey.MultiBattleStartButtonHost);
			} else {
				multiButtonTextlabel.text = Localization.Get (LocalizationKey.MultiBattleStartButtonGuest);
			}
		}
	}

	/// <summary>
	/// True when any of the stage's three event character ids is set.
	/// </summary>
	private bool HasEventCharacter()
	{
		return mstStage.mst_stage_character_event1_id != null || mstStage.mst_stage_character_event2_id != null || mstStage.mst_stage_character_event3_id != null;
	}

	/// <summary>
	/// Creates one item view under partyListViewWidget per user party, using this view's helper,
	/// long-press handler and multiplayer mode.
	/// </summary>
	private void InitializeQuestPartyItemView()
	{
		int index = 0;
		
		foreach (UserPartyModel party in user.parties)
		{
			QuestPartyItemView partyItemView = this.InstantiateView(partyListViewWidget.gameObject,this.partyItemViewPrefab.gameObject) as QuestPartyItemView;
			// Prefixes the object name with the list index, for example "0_" for the first party.
			partyItemView.gameObject.name = index + "_" + partyItemView.gameObject.name;
			partyItemView.Initialize (party,helperModel,this.OnCharacterItemLongPress,multiModeCategory);
			// Only the first widget starts active; the index setter then switches to the restored
			// party.
			if(index == 0)
			{
				partyItemView.gameObject.SetActive(true);
			}
			else
			{
				partyItemView.gameObject.SetActive(false);
			}
			
			this.questPartyList.Add(partyItemView);
			
			index++;
		}
	}

	/// <summary>
	/// A left swipe moves to the next party and a right swipe to the previous one, wrapping at
	/// either end; other directions are ignored.
	/// </summary>
	public void OnSwipe (SwipeGesture gesture)
	{
		FingerGestures.SwipeDirection direction = gesture.Direction;
		if(direction == FingerGestures.SwipeDirection.Left)
		{
			showPartyWidgetNum++;
		}
		else if(direction == FingerGestures.SwipeDirection.Right)
		{
			showPartyWidgetNum--;
		}
	}

	public void OnClickRightArrowButton()
	{
		showPartyWidgetNum++;
	}

	public void OnClickLeftArrowButton()
	{
		showPartyWidgetNum--;
	}

	/// <summary>
	/// Refreshes the stage and party state for the current selection, and records the party as last
	/// viewed when it is full.
	/// </summary>
	void UpdateVisual()
	{
		//ステージのアクションポイント

		if (mstStage != null) {
			if (questMode == QuestMode.Solo) {
				//イベント出演キャラクター
				eventCharactersWidget.Initialize(mstStage);
				
			}
			
			campaignBalloon.Hide();

			// The stage's base cost is shown first and is replaced below when the user's stage
			// data carries a campaign cost.
			this.useActionPointLabel.text = this.mstStage.action_point.ToString();

			UserStagesModel stageData;
			// Event stages look up the user's progress through the event-specific finder; other
			// stages use the plain one.
			int? mstEventID = mstStage.mst_stage_event_id;
			if(mstEventID == null){
				stageData = UserStagesModel.FindByMstStageID(this.mstStageId);
			}else{
				stageData = UserStagesModel.FindByMstStageID_Event(this.mstStageId);

			}
			if(stageData != null)
			{
				// A campaign cost replaces the shown cost even when the campaign has no text; the
				// balloon is only queued when there is text for it.
				if(stageData.campaign_action_point != null){
					if (CampaignUtil.IsCampaignHaveText(CampaignUtil.CampaignKind.ActionPointDown))
					{
						campaignBalloon.Show();
						campaignBalloon.Enqueue(CampaignUtil.CampaignKind.ActionPointDown);
						campaignBalloon.UpdateLabel();
					}
					this.useActionPointLabel.text = stageData.campaign_action_point.Value.ToString();
				}
				
			}

			if (stageData != null) {
				if (stageData.special_skill_campaign) {
					if (CampaignUtil.IsCampaignHaveText(CampaignUtil.CampaignKind.SpecialSkillLevelRateUp))
					{
						campaignBalloon.Show();
						campaignBalloon.Enqueue(CampaignUtil.CampaignKind.SpecialSkillLevelRateUp);
						campaignBalloon.UpdateLabel();
					}
				}
			}


			//ヘルパーキャンペーンが有効か
			if(questMode == QuestMode.Solo){
				// Friend point campaigns depend on mode: solo checks the helper campaign and multi
				// checks the guest campaign.
				CampaignUtil.UpdateBalloonVisualForCommon(campaignBalloon, CampaignUtil.CampaignKind.FriendPointUpSoloStageHelper);
			}
			
			if(questMode == QuestMode.Multi){
				CampaignUtil.UpdateBalloonVisualForCommon(campaignBalloon, CampaignUtil.CampaignKind.FriendPointUpMultiStageGuest);
			}

			this.nowActionPointLabel.text = this.user.NowActionPoint().ToString();
			
		}
		else
		{
			campaignBalloon.Hide();
			this.useActionPointView.gameObject.SetActive(false);
		}

		// Battle can only start with a full party; this is also what enables the button again
		// after a solo click has disabled it.
		if(this.selectParty.isFull == false)
		{
			this.battleStartButton.isEnabled = false;
		}
		else
		{
			this.battleStartButton.isEnabled = true;
		}

		// Only a full party is stored as last viewed, so a non-full party is never restored at the
		// next open.
		if( 0 <= this._showPartyWidgetNum && this._showPartyWidgetNum <= user.parties.Length - 1) {
			var selectView = SingletonMonoBehaviour<GameController>.Instance.user.parties[this._showPartyWidgetNum];
			if (selectView != null && selectView.isFull) {
				PlayerPrefs.SetInt("LastViewedActiveParty",this._showPartyWidgetNum);
			}
			// Clears the index handed back from party editing, so OnUpdatedUserPartyList applies
			// it at most once.
			SingletonMonoBehaviour<GameController>.Instance.currentSelectPartyIndex = null;
		}
	}

	/// <summary>
	/// Runs when the party edit view closes, and re-selects the party that was being edited.
	/// </summary>
	private void OnUpdatedUserPartyList()
	{
		// Unity's overloaded equality makes a destroyed view compare equal to null, so a late
		// callback does nothing.
		if (this == null) return;
		
		this.user = SingletonMonoBehaviour<GameController>.Instance.user;
		
		//最後に表示したパーティまたはパーティ編集で表示したパーティを表示する 
		if(SingletonMonoBehaviour<GameController>.Instance.currentSelectPartyIndex != null)
		{
			// An index outside the current party count is ignored, and the previous selection
			// stays; for example, 5 with 3 parties keeps the current page.
			var activePartyNum = SingletonMonoBehaviour<GameController>.Instance.currentSelectPartyIndex.Value;
			if( 0 <= activePartyNum && activePartyNum < this.user.parties.Length)
			{
				showPartyWidgetNum = activePartyNum;
			}
		}
		
		// Refreshes again so the reloaded user data reaches the widget even when the index did not
		// change.
		OnCenteringFinished(questPartyList[showPartyWidgetNum].gameObject);
	}

	/// <summary>
	/// Takes the item view from the centred object and brings it in line with the current
	/// GameController party data, then updates the labels, campaigns and button state.
	/// </summary>
	private void OnCenteringFinished(GameObject go)
	{
		if(go == null){
			return;
		}
		// A null widget or a widget without a party model stops the refresh before UpdateVisual
		// runs.
		this.currentSelectPartyWidget = go.GetComponentInChildren<QuestPartyItemView>();
		if(this.currentSelectPartyWidget == null || this.selectParty == null)
		{
			return;
		}

		// Compares the widget's stored party with the fresh party at the same index, and rebuilds
		// the widget only when a visible field differs.
		if(this.ShouldUpdatePartyView(this.selectParty,SingletonMonoBehaviour<GameController>.Instance.user.parties[showPartyWidgetNum]))
		{
			this.currentSelectPartyWidget.Initialize(SingletonMonoBehaviour<GameController>.Instance.user.parties[showPartyWidgetNum],helperModel,this.OnCharacterItemLongPress,multiModeCategory);
		}

		// party_number counts from 1, so party 1 maps to position 0.
		this.positionLabelController.UpdateVisual(this.selectParty.party_number - 1);
		
		this.UpdateVisual();
	}

	/// <summary>
	/// Returns true when the cost or the leader differs. When both parties are full, a different
	/// character in any of the first three member slots also counts.
	/// </summary>
	private bool ShouldUpdatePartyView(UserPartyModel oldStateParty, UserPartyModel newStateParty)
	{
		// コストが違えば
		if (oldStateParty.cost != newStateParty.cost) {
			return true;
		}
		
		// パーティの状態が (-1,-1,-1) (-1,-1,-1) -> (-1,10-1) (-1,-1,-1)
		if (oldStateParty.isFull && newStateParty.isFull) {
			// Members are compared only when both parties are full; a change to a party that is
			// not full is caught only through cost or leader.
			if (oldStateParty.partyMembers[0].mst_character_id != newStateParty.partyMembers[0].mst_character_id || oldStateParty.partyMembers[1].mst_character_id != newStateParty.partyMembers[1].mst_character_id || oldStateParty.partyMembers[2].mst_character_id != newStateParty.partyMembers[2].mst_character_id) {
				return true;
			}
		}
		
		if (oldStateParty.leader_number != newStateParty.leader_number) {
			return true;
		}
		
		// 更新の必要はなし
		return false;
	}

	private void OnCharacterItemLongPress(PartyMemberController partyMemberController)
	{
		this.guiController.OnCharacterLongPress(partyMemberController.characterIconSlot);
	}

	/// <summary>
	/// Opens party editing scrolled to the shown party; closing it reloads the party list and
	/// destroys the edit view.
	/// </summary>
	public void OnClickPartyEditButton()
	{
		Action<ViewController> onAppeared = (viewController) =>
		{
			PartyEditView partyEditView = viewController as PartyEditView;
			partyEditView.ScrollToSpecifiedParty(this.showPartyWidgetNum);
		};
		
		Action<ViewController> onClose = (viewController) =>
		{
			this.OnUpdatedUserPartyList();
			Destroy(viewController.gameObject);
		};
		
		this.guiController.onTransitionView = this.guiController.ShowPartyEditView;
		this.guiController.ChangeView(onAppeared,onClose,false);
	}

	public void OnClickBattleStartButton()
	{
		//ソロプレイの場合は連打防止の為にクリック直後はボタン無効
		if (questMode == QuestMode.Solo) {
			// Disabled against repeated taps; UpdateVisual enables the button again for a full
			// party.
			battleStartButton.isEnabled = false;
		}

		//選択したパーティを取得
		if(this.selectParty.isEmpty == true)
		{
			// An empty party shows an error dialog and starts nothing.
			ConfirmDialog.Generate(
			this.navigationController,
			Localization.Format(LocalizationKey.ErrorMessageBattleStartPartyInvalid),
			ConfirmDialog.ButtonStyle.Ok);
		}
		else
		{
			// Only event stages are checked for expiry; an expired event shows a dialog and stops
			// here.
			if (this.mstStage != null && this.mstStage.mst_stage_event_id != null) {
				// イベント(ストーリー以外)の場合はタイムアウトチェックの実施
				bool result = this.EventTimeOutCheck ();
				if (result) {
					ConfirmDialog.Generate (
						this.navigationController,
	                    Localization.Format(LocalizationKey.ErrorTitle),
	                    Localization.Get(LocalizationKey.ErrorMessageEventTimeOutCommon) + Localization.Get(LocalizationKey.ErrorMessageEventTimeOutQuest),
					ConfirmDialog.ButtonStyle.NotCloseOk);
					return;
				}
			}
			
			// Runs before any battle or room flow starts.
			SerializeManager.Clear ();

			// Hands the quest-select history to GameController for solo battles, where
			// StageSelectView later reads it to refocus the stage that was played.
			if(this.guiController.questSelectNavigator.hasHistory && this.questMode == QuestMode.Solo)
			{
				SingletonMonoBehaviour<GameController>.Instance.questSelectNavigator = this.guiController.questSelectNavigator;
			}
			
			//ソロの場合はそのままバトルスタート(S-Select次はバトルスタートプレビューを表示)
			if(this.questMode == QuestMode.Solo)
			{
				if(this.onBattleStartButtonClick != null)
				{
					this.onBattleStartButtonClick(this.mstStageId,selectParty,helperModel);
				}
			}

			//マルチプレイの場合はルーム作成
			else
			{
				//部屋作成
				if(this.roomMode == RoomMode.New)
				{
					//戦力制限チェック
					if( multiModeCategory == MultiPlayController.Mode.VsPlayers ) {
						// Creating a versus room requires a battle point above zero; 0 or less
						// shows a dialog and stops.
						int battlePoint = SingletonMonoBehaviour<GameController>.Instance.user.NowBattlePoint();
						if( battlePoint <= 0 ) {
							ConfirmDialog.Generate(this.navigationController, "対戦力が足りないので\n出発できません", ConfirmDialog.ButtonStyle.Ok, true);
							return;
						}
					}
					this.CreateBattleRoom(mstStageId);
				}
				
				//部屋に入る
				else
				{
					// Any room mode other than New lists the existing rooms to join.
					this.JoinBattleRoom();
				}
			}
		}
	}

	/// <summary>
	/// Returns true when the event has ended.
	/// </summary>
	private bool EventTimeOutCheck()
	{
		//終了時間チェック（期間終了の場合はタイムアウトとして処理）
		MstStageEvent eventData = MstStageEvent.FindByID(mstStage.mst_stage_event_id.Value);
		// Missing event data counts as not ended.
		if(eventData != null){
			System.DateTime endDate = System.DateTime.Parse(eventData.stop_at);
			System.DateTime nowDate = System.DateTime.Now;
			// CompareTo returns -1 only when the end time is earlier than the local current time;
			// an end equal to now still counts as running.
			if(endDate.CompareTo(nowDate) == -1){
				return true;
			}
		}

		return false;
	}

	public void OnClickBackButton()
	{
		this.guiController.onTransitionView = this.guiController.BackPreviousView;
		this.guiController.ChangeView(null,null,false);
	}

	public void OnClickPasswordSettingButton()
	{
		Action<ViewController> onAppeared = (viewController) =>
		{
			EntryConditionDialog partyConditionDialog = viewController as EntryConditionDialog;
			partyConditionDialog.title = Localization.Format(LocalizationKey.PasswordSettingTitle);
			partyConditionDialog.description = Localization.Format(LocalizationKey.PasswordSettingDescription);
			partyConditionDialog.notice = Localization.Format(LocalizationKey.PasswordSettingWarning);
			
			// The help link type follows the mode: VsPlayers, VsFriend, and a general type for
			// every other mode.
			if(multiModeCategory == MultiPlayController.Mode.VsPlayers)
			{
				partyConditionDialog.helpUrlParamType = HelpUrlParamType.NationalRecruitPass;
			}
			else if(multiModeCategory == MultiPlayController.Mode.VsFriend)
			{
				partyConditionDialog.helpUrlParamType = HelpUrlParamType.FriendRecruitPass;
			}
			else
			{
				partyConditionDialog.helpUrlParamType = HelpUrlParamType.RecruitPass;
			}
			
			partyConditionDialog.onClickSubmitButton = () =>
			{
				// An empty entry is stored as null and shown as "---".
				this.roomPassword = !string.IsNullOrEmpty(partyConditionDialog.password)?partyConditionDialog.password : null;
				if(!string.IsNullOrEmpty(roomPassword))
				{
					this.passwordTextLabel.text = roomPassword;
				}
				else
				{
					this.passwordTextLabel.text = "---";
				}
			};
		};

		Action<ViewController> onClose = (viewController) =>
		{
			Destroy(viewController.gameObject);
		};
		
		this.guiController.onTransitionView = this.guiController.ShowEntryConditionDialog;
		this.guiController.ChangeView(onAppeared, onClose, false);
	}

	private void JoinBattleRoom()
	{
		StartCoroutine(GetBattleRooms());
	}

	/// <summary>
	/// Locks input, waits for the room list request to finish, then opens the room list, or shows a
	/// communication error if the request failed.
	/// </summary>
	private IEnumerator GetBattleRooms(RoomSlotModel memberSlot = null)
	{
		RoomItemModel[] battleRooms = null;
		bool isFinished = false;

		// The lock is released after the wait below, whether the request succeeded or not.
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(gameObject);
		// Both the success and error callbacks end the wait; only success sets battleRooms, so
		// null afterwards means failure.
		SingletonMonoBehaviour<MultiPlayController>.Instance.ShowRoomList(
			multiModeCategory,
			this.roomPassword,
			(RoomItemModel[] rooms) => {
				battleRooms = rooms;
				isFinished = true;
			},
			(ZaldeTia.HTTP http) => {
				isFinished = true;
			}
		);

		// Yields one frame at a time until a callback has fired.
		while (!isFinished) {
			yield return 0;
		}

		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);

		// The room list view receives the party, mode, password, helper and rooms before its
		// Initialize call.
		if (battleRooms != null) {
			Action<ViewController> onAppeared = (viewController) => 
			{
				EntryRoomListView entryRoomListView = viewController as EntryRoomListView;
				entryRoomListView.selectedParty = selectParty;
				entryRoomListView.multiModeCategory = multiModeCategory;
				entryRoomListView.roomPassword = roomPassword;
				entryRoomListView.helper = helperModel;
				entryRoomListView.roomItems = battleRooms;
				entryRoomListView.Initialize();
			};
			
			this.guiController.onTransitionView = this.guiController.ShowEntryRoomListView;
			this.guiController.ChangeView(
				onAppeared,
				(viewController) => {
					Destroy(viewController.gameObject);
				},
				false
			);
		} else {
			ConfirmDialog.Generate(
			this.navigationController,
                Localization.Format(LocalizationKey.ErrorTitle),
                Localization.Format(LocalizationKey.ErrorMessageCommunication),
			ConfirmDialog.ButtonStyle.NotCloseOk);
		}
	}

	/// <summary>
	/// Locks input and asks MultiPlayController to create and join a room; the result arrives
	/// through OnCreateAndJoinRoom, OnErrorJoinRoom or the timeout.
	/// </summary>
	private void CreateBattleRoom(int mstStageId)
	{
		// The timeout clears this callback, so it is registered again when a new room is created
		// after a timeout.
		if(SingletonMonoBehaviour<MultiPlayController>.Instance.onCreateAndJoinRoom == null)
		{
			SingletonMonoBehaviour<MultiPlayController>.Instance.onCreateAndJoinRoom = OnCreateAndJoinRoom;
		}
		
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(gameObject);

		Action<MultiPlayController.JoinError> cb = OnErrorJoinRoom;
		// VsCpu rooms pass the stage id and no leader character; other modes pass no stage and the
		// helper's leader character.
		if(multiModeCategory == MultiPlayController.Mode.VsCpu)
		{
			SingletonMonoBehaviour<MultiPlayController>.Instance.CreateAndJoinRoom(multiModeCategory, SingletonMonoBehaviour<GameController>.Instance.user.id, selectParty.id, mstStageId ,this.roomPassword, null, cb);
		}
		else
		{
			SingletonMonoBehaviour<MultiPlayController>.Instance.CreateAndJoinRoom(multiModeCategory, SingletonMonoBehaviour<GameController>.Instance.user.id, selectParty.id, null ,this.roomPassword, helperModel.leader_character, cb);
		}

		// The coroutine is kept so that success or error can stop it.
		createRoomTimeoutCoroutine = WaitForCreateRoomTimeout();
		StartCoroutine(createRoomTimeoutCoroutine);
	}


	/// <summary>
	/// Called by MultiPlayController once room creation finishes; null members mean the room could
	/// not be set up.
	/// </summary>
	void OnCreateAndJoinRoom(RoomMembers roomMembers)
	{
		if (this == null) return;
		
		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);
		
		// On success the timeout coroutine is stopped here, so it cannot fire later and show a
		// timeout error.
		if (roomMembers != null) {
			StopCreateRoomTimeoutCoroutine();
			Action<ViewController> onAppeared = (viewController) =>
			{
				EntryReceptionView receptionView = viewController as EntryReceptionView;
				
                // VsFriend rooms open reception as Host and every other mode as New.
                receptionView.Initialize(
					this.guiController,
					multiModeCategory,
					multiModeCategory == MultiPlayController.Mode.VsFriend ? RoomMode.Host : RoomMode.New,
					mstStageId,
					roomMembers,
					selectParty,
					helperModel,
					this.roomPassword,
					null
                    );
				
			};
			
			// When reception closes, a VsFriend setup reactivates this view if it is inactive.
			Action<ViewController> onClose = (viewController) =>
			{
				if (this != null && multiModeCategory == MultiPlayController.Mode.VsFriend && !gameObject.activeInHierarchy) {
					gameObject.SetActive(true);
				}
			};

			guiController.onTransitionView = guiController.ShowEntryReceptionView;
			guiController.ChangeView(onAppeared, onClose, false);
			
		} else {
			StopCreateRoomTimeoutCoroutine();
			ShowConfirmDialog(Localization.Format(LocalizationKey.ErrorTitle), Localization.Format(LocalizationKey.ErrorMessageCommunication));
		}
	}

	/// <summary>
	/// Ends a create or join attempt: stops the timeout, releases the input lock and shows the
	/// message for the error kind.
	/// </summary>
	void OnErrorJoinRoom(MultiPlayController.JoinError error)
	{
		if (this == null) return;
		
		StopCreateRoomTimeoutCoroutine();
		
		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);
		
		if (error == MultiPlayController.JoinError.RoomNotFound) {
			ShowConfirmDialog(Localization.Format(LocalizationKey.ErrorTitle), Localization.Format(LocalizationKey.MultiPlayErrorJoinRoom));
		} else if (error == MultiPlayController.JoinError.TimeOut) {
			ShowConfirmDialog(Localization.Format(LocalizationKey.ErrorTitle), Localization.Format(LocalizationKey.ErrorMessageTimeOut));
		}else{
			ShowConfirmDialog(Localization.Format(LocalizationKey.ErrorTitle), Localization.Format(LocalizationKey.ErrorMessageUnknown));
		}
	}

	private void ShowConfirmDialog(string title, string message)
	{
		ConfirmDialog.Generate(
		this.navigationController,
        title,
        message,
		ConfirmDialog.ButtonStyle.NotCloseOk);
	}

	/// <summary>
	/// Safe to call more than once; the reference is cleared after the first stop.
	/// </summary>
	private void StopCreateRoomTimeoutCoroutine()
	{
		if (createRoomTimeoutCoroutine != null) {
			StopCoroutine(createRoomTimeoutCoroutine);
			createRoomTimeoutCoroutine = null;
		}
	}

	/// <summary>
	/// Counts as a timeout only when nothing stops this coroutine within
	/// CREATE_ROOM_BROADCAST_TIME_OUT seconds.
	/// </summary>
	IEnumerator WaitForCreateRoomTimeout()
	{
		yield return new WaitForSeconds(CREATE_ROOM_BROADCAST_TIME_OUT);
		
		// The view may have been destroyed while waiting.
		if (this == null) {
			yield break;
		}
		
		//イベントハンドラ削除
		MultiPlayController controller = SingletonMonoBehaviour<MultiPlayController>.Instance;
		// Clears the handler so a late room-created reply no longer reaches this view.
		controller.onCreateAndJoinRoom = null;
		createRoomTimeoutCoroutine = null;
		// Reports the timeout through the normal error path, which also releases the input lock.
		OnErrorJoinRoom(MultiPlayController.JoinError.TimeOut);
	}
}
