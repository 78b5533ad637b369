/*
 * Runs the party-editing screen. It builds one PartyMembersWidget per user party and shows one at
 * a time. It also lists the user's Normal-category characters 50 per page as candidates to add to
 * the shown party. Swipes and arrow buttons change showPartyWidgetNum, whose setter wraps the
 * index, activates that widget and goes through SelectEditingParty to UpdateVisual, which
 * refreshes cost labels, button states and in-party marks. While a multiplayer room is joined,
 * SetUIDelegate hooks view-change, footer and room-destroyed callbacks so that leaving the screen
 * first asks to exit the room. ClearUIDelegate removes them before sub-views open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PartyEditView : NavigationView
{
	/// <summary>
	/// Characters per list page; SetMaxPage divides the filtered character count by this.
	/// </summary>
	private const int PAGE_CHARACTER_MAX = 50;

	#region Serialize

	[SerializeField]
	private UILabel					currentCostLabel					= null;
	[SerializeField]
	private UILabel					maxCostLabel						= null;
	[SerializeField]
	private UIButton					leaderChangeButton					= null;
	[SerializeField]
	private UIWidget					partyListViewWidget					= null;
	[SerializeField]
	private UISprite					leftArrowSprite						= null;
	[SerializeField]
	private UISprite					rightArrowSprite					= null;
	[SerializeField]
	private CharacterListController	characterListController				= null;
	[SerializeField]
	private PositionLabelController	positionLabelController				= null;
	[SerializeField]
	private Color						costOverLabelColor;
	[SerializeField]
	private Prefab						partyMenbersWidgetPrefab			= null;
	[SerializeField]
	List<PartyMembersWidget>			partyStatusWidgetList				= new List<PartyMembersWidget>();
	[SerializeField]
	private UIButton					itemPositionChangeButton			= null;
	[SerializeField]
	private UILabel					statusSortLabel						= null;
	[SerializeField]
	private UILabel					orderSortLabel						= null;
	[SerializeField]
	private UIButton					backPageButton						= null;
	[SerializeField]
	private UIButton					nextPageButton						= null;
	[SerializeField]
	private UILabel					pageCurrentLabel					= null;
	[SerializeField]
	private UILabel					pageMaxLabel						= null;

	#endregion

	#region Private Properties

	private MenuSceneGUIController		guiController						= null;
	private UserModel					userModel							= null;
	private PartyMembersWidget			selectPartyMembersWidget			= null;
	/// <summary>
	/// Index into partyStatusWidgetList of the visible widget; written only through
	/// showPartyWidgetNum so the wrap rule always applies.
	/// </summary>
	private int						_showPartyWidgetNum					= 0;
	/// <summary>
	/// Set just before navigating back so OnChangeView lets the transition through without the
	/// room-exit prompt.
	/// </summary>
	private bool						backButtonClick						= false;
	/// <summary>
	/// Set by ScrollToSpecifiedParty; passed to ChangeLeader, and together with hasChangedLeader
	/// makes the back button send the party update before leaving.
	/// </summary>
	private bool isBackButtonLeaderChange;
	/// <summary>
	/// Kept so OnDestroyedRoom can close a still-open exit prompt.
	/// </summary>
	private ConfirmDialog				exitRoomConfirmDialog				= null;
	/// <summary>
	/// This flag and the next one make OnChangeView skip the room-exit prompt while the screen is
	/// moving to another menu or to character detail.
	/// </summary>
	private bool						toOtherMenu							= false;
	private bool						toCharacterDetail					= false;
	private bool						hasChangedLeader					= false;
	/// <summary>
	/// currentPage starts at 1 (set in InitializeCharacterList); maxPage is computed once in
	/// SetMaxPage.
	/// </summary>
	private int						currentPage							= 0;
	private int						maxPage							= 0;
	
	/// 表示しているパーティウィジェット番号
	public int showPartyWidgetNum
	{
		get {
			return _showPartyWidgetNum;
		}
		
		// Any negative value wraps to the last widget and any value at or past Count goes to 0,
		// not modulo: with 3 widgets, -1 gives 2, and 3 or 5 give 0. Every assignment refreshes
		// the widgets, even when the value is unchanged.
		private set {
			_showPartyWidgetNum = value;
			
			if (_showPartyWidgetNum <= -1) {
				// マイナスになったら末尾
				_showPartyWidgetNum = partyStatusWidgetList.Count - 1;
			}
			else if (partyStatusWidgetList.Count <= _showPartyWidgetNum) {
				// インデックスを超えたら最初へ
				_showPartyWidgetNum = 0;
			}
			
			UpdatePartyWidget();
		}
	}

	#endregion

	#region Function

	/// <summary>
	/// パーティウィジェットを更新
	/// </summary>
	private void UpdatePartyWidget()
	{
		// Hides every widget and then shows only the selected one, so exactly one party is visible
		// after each index change.
		for (int i = 0; i < partyStatusWidgetList.Count; i++) {
			partyStatusWidgetList[i].gameObject.SetActive(false);
		}
		
		partyStatusWidgetList[showPartyWidgetNum].gameObject.SetActive(true);
		SelectEditingParty(partyStatusWidgetList[showPartyWidgetNum].gameObject);
	}

	public bool IsBackButtonClick()
	{
		return backButtonClick;
	}
	
	/// <summary>
	/// 表示しているパーティ
	/// 編集していないパーティに合わせると、入れ替えコマンドを送信してしまう
	/// </summary>
	private UserPartyModel editParty
	{
		// Reads and writes go through whichever widget SelectEditingParty last chose, so this
		// needs that selection to have happened first.
		get
		{
			return selectPartyMembersWidget.party;
		}
		set
		{
			selectPartyMembersWidget.UpdateWidget(value);
		}
	}

	/// <summary>
	/// ステータスソートモードを返す
	/// </summary>
	public StatusSortMode statusSortMode
	{
		get
		{
			return characterListController.statusSortMode;
		}
	}

	#endregion

	#region Public Method

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize(UserModel userModel, MenuSceneGUIController guiController)
	{
		// The order matters: the party widgets must exist before SelectEditingParty indexes them,
		// and the selection must be set before UpdateVisual reads editParty. SetMaxPage runs
		// before UpdatePageWidget so the next-page button sees the real maxPage.
		this.userModel = userModel;
		this.guiController = guiController;
		SingletonMonoBehaviour<GameController>.Instance.onUpdatedParty += UpdateVisual;
		InitializeCharacterList();
		InitializePartyList();
		SelectEditingParty(partyStatusWidgetList[showPartyWidgetNum].gameObject);
		SetUIDelegate();
		ShowTutorialDescriptionDialog();
		SetSortLabel();
		
		SetMaxPage();
		UpdatePageWidget();
	}
	
	/// <summary>
	/// 編集するパーティを選択
	/// </summary>
	private void SelectEditingParty(GameObject centeredObject)
	{
		// When switching to a different widget, clears its character and party icon selections so
		// a pending selection does not carry over to another party.
		PartyMembersWidget partyMembersWidget = centeredObject.GetComponent<PartyMembersWidget>();
		
		if (selectPartyMembersWidget != null && selectPartyMembersWidget != partyMembersWidget) {
			selectPartyMembersWidget.ResetSelectionCharacterIcon();
			selectPartyMembersWidget.ResetSelectionPartyIcon();
		}
		
		selectPartyMembersWidget = partyMembersWidget;
		
		// The label index is party_number minus 1, so party 1 maps to 0.
		positionLabelController.UpdateVisual(editParty.party_number - 1);
		UpdateVisual();
	}
	
	#endregion
	
	#region Initialize
	
	/// <summary>
	/// キャラクター一覧の初期化
	/// </summary>
	private void InitializeCharacterList()
	{
		var models = PickNormalCharacter(userModel.characters);
		currentPage = 1;
		characterListController.Initialize(models,currentPage);
		// A tap on a candidate goes to the selected party widget; a long press opens character
		// detail.
		characterListController.onTapIconSlot = SelectCandidateIconSlot;
		characterListController.onLongPressIconSlot = OnCharacterLongPress;
	}

	/// <summary>
	/// Array.FindAll returns a new array, which is empty when no character is Normal.
	/// </summary>
	private UserCharacterModel[] PickNormalCharacter(UserCharacterModel[] characters)
	{
		//ノーマルキャラのリストを作る
		return Array.FindAll(characters, (UserCharacterModel model) => model.mstCharacter.CompareCategory(CharacterCategory.Normal));
	}

	/// <summary>
	/// パーティ一覧の初期化
	/// </summary>
	private void InitializePartyList()
	{
		// One widget per entry of userModel.parties, in that order, so a widget's list index
		// equals the party's position. Names get an index prefix such as "0_". All widgets share
		// one local position and only the first starts active.
		int partyIndex = 0;
		
		foreach (var party in userModel.parties) {
			
			PartyMembersWidget w = InstantiateView(partyListViewWidget.gameObject, partyMenbersWidgetPrefab.gameObject) as PartyMembersWidget;
			w.name = partyIndex + "_" + w.name;
			w.gameObject.transform.localPosition = new Vector3(0, 78, 0);
			(w as PartyMembersWidget).Initialize(party, UpdateVisual, OnCharacterLongPress, guiController);
			
			if (partyIndex == 0) {
				w.gameObject.SetActive(true);
			}
			else {
				w.gameObject.SetActive(false);
			}
			
			partyStatusWidgetList.Add(w as PartyMembersWidget);
			partyIndex++;
		}
	}

	#endregion

	#region Gesture

	/// <summary>
	/// パーティ一覧のスワイプ
	/// </summary>
	public void OnSwipe(SwipeGesture gesture)
	{
		// Only swipes that start over the party list's collider count. The check casts a ray from
		// the UI camera up to 1000 units. A left swipe goes to the next party and a right swipe to
		// the previous one, wrapping through the setter; other directions are ignored.
		Collider collider = partyListViewWidget.GetComponent<Collider>();
		
		if (collider == null) {
			return;
		}
		
		Ray ray = UICamera.mainCamera.ScreenPointToRay(gesture.StartPosition);
		RaycastHit hit;
		
		bool isRay = collider.Raycast(ray, out hit, 1000);
		
		if (!isRay) {
			return;
		}
		
		FingerGestures.SwipeDirection swipeDir = gesture.Direction;
		
		if (swipeDir == FingerGestures.SwipeDirection.Left) {
			showPartyWidgetNum++;
		}
		else if (swipeDir == FingerGestures.SwipeDirection.Right) {
			showPartyWidgetNum--;
		}
	}

	#endregion
	
	#region IBButton

	/// <summary>
	/// 次へボタン
	/// </summary>
	public void	OnClickRightArrowButton()
	{
		showPartyWidgetNum++;
	}
	
	/// <summary>
	/// 戻るボタン
	/// </summary>
	public void OnClickLeftArrowButton()
	{
		showPartyWidgetNum--;
	}

	#endregion

	#region UIButton

	/// <summary>
	/// ヘルプボタン
	/// </summary>
	public void OnClickHelpButton()
	{
		// The help view's close callback destroys that view's object.
		Action<ViewController> closeCallback = (vc) =>
		{
			Destroy(vc.gameObject);
		};
		
		guiController.ShowHelpView(HelpUrlList.Party, null, closeCallback);
	}

	/// <summary>
	/// 投入候補アイコンをタップした
	/// </summary>
	public void SelectCandidateIconSlot(CharacterIconSlot selectIconSlot)
	{
		// Forwards the tap to the shown party widget, then refreshes cost and in-party marks.
		selectPartyMembersWidget.SelectCandidateIconSlot(selectIconSlot);
		UpdateVisual();
	}
	
	/// <summary>
	/// 投入候補アイコンを長押しした
	/// </summary>
    public void OnCharacterLongPress(CharacterIconSlot characterIconSlot)
	{
		// Long presses on empty slots do nothing.
		if (characterIconSlot.character == null) {
			return;
		}
		// The flag keeps OnChangeView from prompting. The delegates are cleared here and restored
		// by OnBackFromCharacterDetail, which also rebuilds the current page.
		toCharacterDetail = true;
		ClearUIDelegate();
		
		if (characterIconSlot.character != null) {
			guiController.OnCharacterLongPress(characterIconSlot, OnBackFromCharacterDetail);
		}
	}

    /// <summary>
	/// リーダー変更ボタン
	/// </summary>
	public void OnClickLeaderChangeButton()
	{
		// Leader change is refused while the party cost exceeds cost_max. hasChangedLeader is
		// recorded so the back button knows to send the update.
		if (editParty.cost > userModel.cost_max) {
			ShowCostOverDialog();
		} else {
			hasChangedLeader = true;
			selectPartyMembersWidget.ChangeLeader(isBackButtonLeaderChange);
		}
	}

	/// <summary>
	/// ソートラベルの設定
	/// </summary>
	private void SetSortLabel()
	{
		SortListDialog.SetSortLabel(characterListController.statusSortMode, statusSortLabel, characterListController.orderSortMode, orderSortLabel);
	}
	
	#endregion
	
	#region Private Method

	/// <summary>
	/// 表示を更新
	/// </summary>
	private void UpdateVisual()
	{
		// リソース破棄後の呼び出しを防ぐ
		if (this == null) {
			// `this == null` is Unity's destroyed-object check; the handler unsubscribes itself so
			// the singleton stops calling into a dead view.
			SingletonMonoBehaviour<GameController>.Instance.onUpdatedParty -= UpdateVisual;
			return;
		}
		
		// Both buttons are enabled only while the shown party is full.
		leaderChangeButton.isEnabled = editParty.isFull;
		itemPositionChangeButton.isEnabled = editParty.isFull;
		
		// For example, cost 52 with cost_max 50 shows "52" in costOverLabelColor next to "/50",
		// while 50 or less shows white.
		if (editParty.cost > userModel.cost_max) {
			currentCostLabel.color = costOverLabelColor;
		}
		else {
			currentCostLabel.color = Color.white;
		}
		
		currentCostLabel.text = editParty.cost.ToString();
		maxCostLabel.text = "/" + userModel.cost_max;
		
		// Marks each slot on the current page according to whether its character is in the shown
		// party.
		foreach (var iconSlot in characterListController.iconSlotList) {
			// パーティのメンバーならエフェクトを付ける
			var isMember = editParty.IsPartyMember(iconSlot.character.userCharacterModel);

			if (isMember) {
				CharacterIconSlot.ChangeInPartyWidget(iconSlot, true);
			}
			else {
				CharacterIconSlot.ChangeInPartyWidget(iconSlot, false);
			}
		}

		// Publishes the shown widget index to GameController after every refresh.
		SingletonMonoBehaviour<GameController>.Instance.currentSelectPartyIndex = showPartyWidgetNum;
	}

	/// <summary>
	/// 指定のパーティにスクロールする
	/// </summary>
	/// <param name="partyNumber">Party number.</param>
	public void ScrollToSpecifiedParty(int partyNumber, bool isBackButtonLeaderChange = false)
	{
		// partyNumber is used as a widget index and wraps through the setter.
		this.isBackButtonLeaderChange = isBackButtonLeaderChange;
		showPartyWidgetNum = partyNumber;
		partyStatusWidgetList[showPartyWidgetNum].gameObject.SetActive(true);
		SelectEditingParty(partyStatusWidgetList[showPartyWidgetNum].gameObject);
	}
	
	public override void DidDisappear()
	{
		// Removes the event subscription and the room delegates before the base class handles the
		// disappearance.
		SingletonMonoBehaviour<GameController>.Instance.onUpdatedParty -= UpdateVisual;
		ClearUIDelegate();
		
		base.DidDisappear();
	}
	
	/// <summary>
	/// 配置編集ボタン
	/// </summary>
	public void OnClickPositionEditButton()
	{
		// Blocked while over cost. On close, the delegates are restored only if the dialog was
		// left with its back button. The dialog's party is written back through editParty into the
		// widget in either case.
		if (editParty.cost > userModel.cost_max) {
			ShowCostOverDialog();
		} else {
			ClearUIDelegate();
			Action<ViewController> initializeDialog = (vc) =>
			{
				UnitPositionEditView dialog = vc as UnitPositionEditView;
				dialog.party = editParty;
			};
			Action<ViewController> removeDialog = (vc) =>
			{
				UnitPositionEditView dialog = vc as UnitPositionEditView;
				if (dialog.IsBackButtonClick()) {
					SetUIDelegate();
				}

				editParty = dialog.party;
				Destroy(vc.gameObject);
			};
			guiController.onTransitionView = guiController.ShowUnitPositionEditView;
			guiController.ChangeView(initializeDialog, removeDialog);
		}
	}
	
	#endregion
	
	#region IBButton
	
	/// <summary>
	/// 戻るボタン
	/// </summary>
	public void OnClickBackButton()
	{
		// Runs as a coroutine so the party update request can finish before navigating.
		StartCoroutine(OnClickBackButtonAction());
	}

	private IEnumerator OnClickBackButtonAction()
	{

		// The request is sent only when the screen was opened with isBackButtonLeaderChange and a
		// leader change happened here.
		if (isBackButtonLeaderChange && hasChangedLeader) {
			yield return StartCoroutine(selectPartyMembersWidget.UpdatePartyModelRequest());
		}

		// Set before ChangeView so OnChangeView returns true for this transition.
		backButtonClick = true;
		guiController.onTransitionView = guiController.BackPreviousView;
		guiController.ChangeView();
	}

	/// <summary>
	/// ソートボタンタップ
	/// </summary>
	public void OnClickSortButton()
	{
		// When the sort dialog closes, the delegates are re-hooked, selections are reset, and the
		// list marks and sort labels are refreshed for the new order.
		ClearUIDelegate();
		Action<ViewController> initializeDialog = (vc) =>
		{
			SortListDialog dialog = vc as SortListDialog;
			dialog.Initialize(characterListController);
		};
		Action<ViewController> removeDialog = (vc) =>
		{
			SetUIDelegate();
			SortListDialog dialog = vc as SortListDialog;
			selectPartyMembersWidget.ResetSelectionCharacterIcon();
			selectPartyMembersWidget.ResetSelectionPartyIcon();
			selectPartyMembersWidget.UpdatePartyIconSlotLabel();
			UpdateVisual();
			Destroy(vc.gameObject);
			SetSortLabel();
		};
		guiController.onTransitionView = guiController.ShowSortListDialog;
		guiController.ChangeView(initializeDialog, removeDialog);
	}

	public void OnClickBackPageButton()
	{
		// Unlike the next-page handler there is no bound check here; UpdatePageWidget disables
		// this button when currentPage is 1.
		characterListController.ClearList();

		currentPage--;
		IconInitialize();	
		
		UpdatePageWidget();
		selectPartyMembersWidget.ResetSelectionCharacterIcon();
		UpdateVisual();
	}
	
	public void OnClickNextPageButton()
	{
		// Stops at maxPage; for example, on page 3 of 3 nothing happens.
		if (currentPage >= maxPage)
		{
			return;
		}
		characterListController.ClearList();

		currentPage++;
		IconInitialize();		

		UpdatePageWidget();
		selectPartyMembersWidget.ResetSelectionCharacterIcon();
		UpdateVisual();
	}

	/// <summary>
	/// Re-filters the characters and rebuilds the list for currentPage, then refreshes the marks.
	/// </summary>
	private void IconInitialize()
	{
		var models = PickNormalCharacter(userModel.characters);
		characterListController.Initialize(models,currentPage);
		UpdateVisual();
	}

	private void SetMaxPage()
	{
		var models = PickNormalCharacter(userModel.characters);
		// Ceiling division: 100 characters give 2 pages, 120 give 3, and 0 give 0, which leaves
		// both page buttons disabled on page 1.
		if (models.Length % PAGE_CHARACTER_MAX == 0) {
			maxPage = models.Length / PAGE_CHARACTER_MAX;
		}
		else
		{
			maxPage = (models.Length / PAGE_CHARACTER_MAX) + 1;
		}
		pageMaxLabel.text = maxPage.ToString();
	}
	
	private void UpdatePageWidget()
	{
		pageCurrentLabel.text = currentPage.ToString();
		// Back is enabled above page 1 and next below maxPage.
		backPageButton.isEnabled = currentPage > 1;
		nextPageButton.isEnabled = currentPage < maxPage;
	}
	#endregion

	#region Multi

	/// <summary>
	/// マルチプレイルームで画面遷移した場合
	/// </summary>
	/// <returns>復帰処理を行う場合は true </returns>
	private bool OnChangeView()
	{
		// ルーム接続をしていない場合
		if (!SingletonMonoBehaviour<MultiPlayController>.Instance.isJoinedRoom || backButtonClick || toOtherMenu || toCharacterDetail) {
			// Returning true lets the view change go ahead: outside a room, or when leaving by
			// back, to another menu or to character detail. Otherwise the exit prompt is shown and
			// false holds the change until OnLeaveRoomOwnByFooter retries it.
			return true;
		}
		
		SingletonMonoBehaviour<MultiPlayController>.Instance.onLeaveRoomOwn = OnLeaveRoomOwnByFooter;
		LeaveRoom();
		
		return false;
	}

	/// <summary>
	/// コストオーバー時の警告ダイアログ
	/// </summary>
	private void ShowCostOverDialog()
	{
		// Shared by the leader-change and position-edit buttons when the cost is over the limit.
		ConfirmDialog.Generate(navigationController, Localization.Get(LocalizationKey.ErrorMassageCannotLeaderChangeOrPlaceSetting), ConfirmDialog.ButtonStyle.Ok, false);
	}

	/// <summary>
	/// 退室確認ダイアログを表示
	/// </summary>
	private void LeaveRoom()
	{
		exitRoomConfirmDialog = ConfirmDialog.Generate(navigationController, Localization.Get(LocalizationKey.MultiPlayRoomExitConfirm),
		                                                       ConfirmDialog.ButtonStyle.YesNo, true);
		
		// On Yes, operations are locked on this object until OnLeaveRoomOwnByFooter releases the
		// lock after the room is left.
		exitRoomConfirmDialog.onYes = (vc) =>
		{
			SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(gameObject);
			SingletonMonoBehaviour<MultiPlayController>.Instance.LeaveRoom();
			exitRoomConfirmDialog = null;
		};
		
		// On No, the room delegates are re-hooked and the user stays on the screen.
		exitRoomConfirmDialog.onNo = (vc) =>
		{
			SetUIDelegate();
			exitRoomConfirmDialog = null;
		};
	}
	
	/// <summary>
	/// 部屋が消滅した場合
	/// </summary>
	private void OnDestroyedRoom()
	{
		// The room callback can fire after this view is destroyed, so it returns early in that
		// case.
		if (this == null) {
			return;
		}
		// If the room disappears while the exit prompt is open, the prompt is closed and
		// OnDispAddDiamondView is cleared.
		if (exitRoomConfirmDialog != null) {
			guiController.OnDispAddDiamondView = null;
			exitRoomConfirmDialog.Remove();
			exitRoomConfirmDialog = null;
		}
	}

	/// <summary>
	/// 退室が完了した
	/// </summary>
	private void OnLeaveRoomOwnByFooter()
	{
		if (this == null) {
			return;
		}
		// Releases the lock taken in onYes and retries the held view change. onChangeView is
		// cleared so the retry is not intercepted again.
		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);
		guiController.RetryChangeView();
		guiController.onChangeView = null;
	}
	
	/// <summary>
	/// フッターのボタンを選択した
	/// </summary>
	/// <param name="state">State.</param>
	private void OnFooterButtonClicked(RootMenuState state)
	{
		// Only the OtherMenu footer state sets the flag and listens for the root view change.
		toOtherMenu = state == RootMenuState.OtherMenu;
		
		if (toOtherMenu) {
			guiController.onRootViewChanged = OnRootViewChanged;
		}
	}
	
	/// <summary>
	/// ルート画面が変わった場合
	/// </summary>
	private void OnRootViewChanged(RootMenuState state)
	{
		// Clears the flag; the delegates are re-hooked only when the new root state is OtherMenu.
		toOtherMenu = false;
		
		if (state == RootMenuState.OtherMenu) {
			SetUIDelegate();
		}
	}

	/// <summary>
	/// キャラ詳細画面から戻ってきた
	/// </summary>
	private void OnBackFromCharacterDetail()
	{
		// Restores the state cleared by OnCharacterLongPress and reloads the current page.
		toCharacterDetail = false;
		SetUIDelegate();
		IconInitialize();
	}

	#region UIDelegate
	
	private void SetUIDelegate()
	{
		// Hooks nothing when no room is joined.
		if (!SingletonMonoBehaviour<MultiPlayController>.Instance.isJoinedRoom) {
			return;
		}
		
		guiController.onChangeView = OnChangeView;
		guiController.onClickFooterButton = OnFooterButtonClicked;
        // Removing before adding keeps repeated calls from subscribing the handler more than once.
        SingletonMonoBehaviour<MultiPlayController>.Instance.onDestroyedRoom -= OnDestroyedRoom;
        SingletonMonoBehaviour<MultiPlayController>.Instance.onDestroyedRoom += OnDestroyedRoom;
	}

	private void ClearUIDelegate()
	{
		// Runs whether or not a room is joined.
		guiController.onChangeView = null;
		guiController.onClickFooterButton = null;
        SingletonMonoBehaviour<MultiPlayController>.Instance.onDestroyedRoom -= OnDestroyedRoom;
	}
	
	#endregion

	#endregion

	#region Tutorial

	/// <summary>
	/// パーティ編集チュートリアル時の説明ダイアログ
	/// </summary>
	private void ShowTutorialDescriptionDialog()
	{
		// tutorial_party_status が true の場合はすでに閲覧済みなので表示しない
        if (SingletonMonoBehaviour<GameController>.Instance.user.tutorial_party_status != null && SingletonMonoBehaviour<GameController>.Instance.user.tutorial_party_status.Value == true) {
            // The dialog is skipped only when the status is true; null or false shows it.
            return;
        }

		// 説明ダイアログを表示
		Action<ViewController> initialize = (vc) => {
			TutorialDescriptionDialog dialog = vc as TutorialDescriptionDialog;
			TutorialTextureList[] tutorialTextureLists = { TutorialTextureList.PartyEditTexture };
			dialog.Initialize(TutorialDescriptionDialog.StepViewMode.One, tutorialTextureLists);
			//OKボタン処理実装
			dialog.onClickOKButton = () => {
				//APIを再度叩きステータスを更新
				UserTutorialStatusModel.Update(
					TutorialManager.TutorialState.CHECK_POINT_6,
					null,
					null,
					null,
					//ローカルデータも変更
					(response) =>
					{
						// Sets the local flag inside the callback passed to the status update, so
						// later visits skip the dialog.
						SingletonMonoBehaviour<GameController>.Instance.user.tutorial_party_status = true;
					},
					null
				);
			};
		};

		guiController.ShowTutorialDescriptionDialog(initialize, null);
	}

	#endregion
}
