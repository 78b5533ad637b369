/*
 * Renders one row of a scrolling list of friends, friend requests, quest helpers or rooms, and
 * relays taps on it to callbacks set by the owning list. Awake creates the character icon slot
 * once. Initialize then stores the mode and model, hides the detail views, and turns on the one
 * view and region background that match both the mode and the model's runtime type. The click
 * handlers later hand that same stored model back, cast to the type the mode implies. For
 * multi-CPU rooms, a tap may first load the active stage events before the click callback fires.
 */
using System;
using System.Collections;
using UnityEngine;

public class FriendButton : ItemInfiniteScrollBase
{
	public enum ViewMode
	{
		Friend,
		FriendRequestSending,
		FriendRequestReceiving,
		HelpreFriendRequest,
		QuestHelper,
		BattleRoom,
		MultiCpuRoom,
	}

	/// <summary>
	/// Size in pixels forced onto the icon slot widget in Awake, overriding whatever size the
	/// prefab defines.
	/// </summary>
	private const int CHARACTER_ICON_WIDTH = 155;
	private const int CHARACTER_ICON_HEIGHT = 132;

	// ============================================================
	// Serialize property
	// ============================================================
	[SerializeField] GameObject	characterIconContainer;		// This view is instanciated by prefab.
	[SerializeField] Prefab		characterIconSlotPrefab;
	[SerializeField] UILabel	userCharacterLevelLabel;
	[SerializeField] GameObject	commonItemBackground;
	[SerializeField] UIWidget[] commonItemBackgroundWidgets;
	[SerializeField] GameObject	helperItemBackground;
	[SerializeField] UIWidget[] helperItemBackgroundWidgets;
	[SerializeField] FriendItemView friendItemView;
	[SerializeField] FriendItemView friendRequestReceivingItemView;
	[SerializeField] FriendItemView friendRequestSendingItemView;
	[SerializeField] FriendItemView helperFriendRequestView;
	[SerializeField] FriendItemView	battleRoomItemView;
	[SerializeField] FriendItemView	multiCpuRoomItemView;
	[SerializeField] FriendItemView helperItemView;
	
	// ============================================================
	// Event callback
	// ============================================================
	public Action<BaseModel> 	onClickItem;
	public Action<CharacterIconSlot> onLongPressCharacterIcon;
	public Action<UserFriendRequestModel> onRequestAccept;
	public Action<UserFriendRequestModel> onRequestReject;
	public Action<UserFriendRequestModel> onRequestCancel;
	public Action<HelperModel> onRequestFriend;
	
	// ============================================================
	// Property
	// ============================================================
	private BaseModel friendData;
	private ViewMode viewMode;
	private CharacterIconSlot characterIconSlot;
	
	/// <summary>
	/// Region of the displayed user's prefecture; its id selects which background widget is shown.
	/// </summary>
	private MstPrefectureRegion region;
	
	// ============================================================
	// MonoBehaviour Method
	// ============================================================
	
	/// <summary>
	/// Awake
	/// </summary>
	private void Awake ()
	{
		// The slot is created once here and reused by every later Initialize call on this row.
		GameObject obj = NGUITools.AddChild(characterIconContainer, characterIconSlotPrefab.gameObject);
		characterIconSlot = obj.GetComponent<CharacterIconSlot>();
		UIWidget widget = obj.GetComponent<UIWidget>();
		// The size is applied only when the prefab root carries a UIWidget; otherwise the prefab's
		// own size stays.
		if (widget != null) {
			widget.width = CHARACTER_ICON_WIDTH;
			widget.height = CHARACTER_ICON_HEIGHT;
		}
	}
	
	/// <summary>
	/// Initialize with the specified _modelData.
	/// </summary>
	/// <param name="_modelData">Model data.</param>
	public void Initialize (ViewMode _viewMode, BaseModel _modelData)
	{
		// A null model leaves the row showing whatever the previous Initialize set up, including
		// the old mode.
		if (_modelData == null) {
			return;
		}
		
		viewMode = _viewMode;
		friendData = _modelData;
		// Start from the common background with these detail views hidden, so that only the
		// matching branch below turns one back on.
		commonItemBackground.SetActive(true);
		helperItemBackground.SetActive(false);
		friendItemView.gameObject.SetActive(false);
		friendRequestReceivingItemView.gameObject.SetActive(false);
		friendRequestSendingItemView.gameObject.SetActive(false);
		battleRoomItemView.gameObject.SetActive(false);
		helperItemView.gameObject.SetActive(false);
		helperFriendRequestView.gameObject.SetActive(false);
		
		// Each branch needs both the mode and the model's runtime type to match; the friend and
		// request branches read the leader character straight from the model.
		if (viewMode == ViewMode.Friend && friendData is UserFriendModel) {
			
			friendItemView.gameObject.SetActive(true);
			UserFriendModel userFriendModel = (UserFriendModel)friendData;
			friendItemView.friend = userFriendModel;
			
			region = MstPrefectureRegion.FindRegion(MstPrefecture.FindByID(userFriendModel.mst_prefecture_id));
			ShowFriendButtonBackground(region);
			
			SetLeaderCharacter(userFriendModel.leader_character);
		}
		else if (viewMode == ViewMode.FriendRequestReceiving && friendData is UserFriendRequestModel) {
			
			friendRequestReceivingItemView.gameObject.SetActive(true);
			UserFriendRequestModel userFriendRequestModel = (UserFriendRequestModel)friendData;
			friendRequestReceivingItemView.friend = userFriendRequestModel;
			
			region = MstPrefectureRegion.FindRegion(MstPrefecture.FindByID(userFriendRequestModel.mst_prefecture_id));
			ShowFriendButtonBackground(region);
			
			SetLeaderCharacter(userFriendRequestModel.leader_character);
		}
		else if (viewMode == ViewMode.FriendRequestSending && friendData is UserFriendRequestModel) {
	
			friendRequestSendingItemView.gameObject.SetActive(true);
			UserFriendRequestModel userFriendRequestModel = (UserFriendRequestModel)friendData;
			friendRequestSendingItemView.friend = userFriendRequestModel;
			
			region = MstPrefectureRegion.FindRegion(MstPrefecture.FindByID(userFriendRequestModel.mst_prefecture_id));
			ShowFriendButtonBackground(region);
			
			SetLeaderCharacter(userFriendRequestModel.leader_character);
		}
		else if (viewMode == ViewMode.BattleRoom && _modelData is RoomItemModel) {
			battleRoomItemView.gameObject.SetActive(true);
			RoomItemModel roomItemModel = (RoomItemModel) _modelData;
			battleRoomItemView.room = roomItemModel;
			
			region = MstPrefectureRegion.FindRegion(MstPrefecture.FindByID(roomItemModel.mst_prefecture_id));
			ShowFriendButtonBackground(region);
			
			// Rooms carry only a master character and a level, so a new user character model is
			// built from the master data and given the room's level before it is shown.
			UserCharacterModel characterModel = UserCharacterModel.CreateCharacterForMstCharacter(roomItemModel.mstCharacter);
			characterModel.level = roomItemModel.character_level;
			SetLeaderCharacter(characterModel);
		}
		else if (viewMode == ViewMode.MultiCpuRoom && _modelData is RoomItemModel) {
			multiCpuRoomItemView.gameObject.SetActive(true);
			RoomItemModel roomItemModel = (RoomItemModel)_modelData;
			multiCpuRoomItemView.room = roomItemModel;

			region = MstPrefectureRegion.FindRegion(MstPrefecture.FindByID(roomItemModel.mst_prefecture_id));
			ShowFriendButtonBackground(region);
			
			UserCharacterModel characterModel = UserCharacterModel.CreateCharacterForMstCharacter(roomItemModel.mstCharacter);
			characterModel.level = roomItemModel.character_level;
			SetLeaderCharacter(characterModel);
		}
		else if (viewMode == ViewMode.QuestHelper && _modelData is HelperModel) {
			// Helper modes switch to the helper background set and pick the region widget from the
			// helper array instead.
			commonItemBackground.SetActive(false);
			helperItemBackground.SetActive(true);
			helperItemView.gameObject.SetActive(true);
			HelperModel helperModel = (HelperModel)_modelData;
			helperItemView.helper = helperModel;
			
			region = MstPrefectureRegion.FindRegion(MstPrefecture.FindByID(helperModel.mst_prefecture_id));
			ShowFriendButtonBackground_Helper(region);
			
			SetLeaderCharacter(helperModel.leader_character);
		}
		else if (viewMode == ViewMode.HelpreFriendRequest && _modelData is HelperModel) {
			commonItemBackground.SetActive(false);
			helperItemBackground.SetActive(true);
			helperFriendRequestView.gameObject.SetActive(true);
			HelperModel helperModel = (HelperModel)_modelData;
			helperFriendRequestView.helper = helperModel;
			
			region = MstPrefectureRegion.FindRegion(MstPrefecture.FindByID(helperModel.mst_prefecture_id));
			ShowFriendButtonBackground_Helper(region);
			
			SetLeaderCharacter(helperModel.leader_character);
		}				
	}
	
	// ============================================================
	// Private method
	// ============================================================
	
	private void ShowFriendButtonBackground(MstPrefectureRegion region)
	{
		// Shows only the widget at index region.id - 1 and hides the rest; for example, region id
		// 3 shows element 2. An id outside 1..Length hides every widget.
		for (int i=0; i < commonItemBackgroundWidgets.Length; i++){
			if (i == region.id - 1) {
				commonItemBackgroundWidgets[i].gameObject.SetActive(true);
			}
			else{
				commonItemBackgroundWidgets[i].gameObject.SetActive(false);
			}
			
		}
	}
		
	private void ShowFriendButtonBackground_Helper(MstPrefectureRegion region)
	{
		// Same selection as the common background, applied to the helper widget array.
		for (int i=0; i < helperItemBackgroundWidgets.Length; i++){
			if (i == region.id - 1) {
				helperItemBackgroundWidgets[i].gameObject.SetActive(true);
			}
			else{
				helperItemBackgroundWidgets[i].gameObject.SetActive(false);
			}
			
		}
	}
	
	private void SetLeaderCharacter(UserCharacterModel leaderCharacter)
	{
		// A null leader leaves the previous icon and level text untouched.
		if(leaderCharacter == null) {
			return;
		}
		
		characterIconSlot.character = new Character(leaderCharacter);
		// The wrapper reads onLongPressCharacterIcon when the press happens, so a handler assigned
		// after Initialize is still reached.
		characterIconSlot.onLongPress = (CharacterIconSlot characterIcon) => {
			if (onLongPressCharacterIcon != null) {
				onLongPressCharacterIcon(characterIcon);
			}
		};
		characterIconSlot.isShowNewLabel = false;
		userCharacterLevelLabel.text = leaderCharacter.level.ToString();
	}
	
	// ============================================================
	// Event callback
	// ============================================================
	
	/// <summary>
	/// Raises the click item event.
	/// </summary>
	public void OnClickItem ()
	{
		// Multi-CPU room taps need the stage event master data; when it is not loaded yet, it is
		// fetched first and the click callback runs afterwards. Otherwise the callback runs at
		// once.
		if (viewMode == ViewMode.MultiCpuRoom && Mst.Instance.mstStageEvents == null) {
			// Get mst data that end date has not been over.
			if (onClickItem != null) {
				StartCoroutine(CallUserEventsAPI(() => {
					onClickItem(friendData);
				}));
			}
		}
		else {
			if (onClickItem != null) {
				onClickItem(friendData);
			}
		}
	}
	
	private IEnumerator CallUserEventsAPI (Action onFinished)
	{
		// Lock user operations on this object while the request is pending; the lock is released
		// only after the event data arrives.
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(this.gameObject);
		bool finish = false;
		
		// UserEventsAPI.
		MstStageEvent.GetActiveEventMst((activeMst) => {
			Mst.Instance.mstStageEvents = activeMst;
			finish = true;
		});
		
		// Polls once per frame until the response callback has stored the event data in
		// Mst.Instance.
		while (!finish) {
			yield return 0;
		}
		
		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(this.gameObject);
		
		if (onFinished != null) {
			onFinished();
		}
	}
	
	/// <summary>
	/// Raises the click request accept button event.
	/// </summary>
	public void OnClickRequestAcceptButton ()
	{
		if (onRequestAccept != null) {
			// The cast requires friendData to be a UserFriendRequestModel, which holds in the two
			// request modes.
			onRequestAccept((UserFriendRequestModel)friendData);
		}
	}
	
	/// <summary>
	/// Raises the click request reject button event.
	/// </summary>
	public void OnClickRequestRejectButton ()
	{
		if (onRequestReject != null) {
			onRequestReject((UserFriendRequestModel)friendData);
		}
	}
	
	/// <summary>
	/// Raises the click request cancel button event.
	/// </summary>
	public void OnClickRequestCancelButton ()
	{
		if (onRequestCancel != null) {
			onRequestCancel((UserFriendRequestModel)friendData);
		}
	}
	
	public void OnClickFriendRequestButton ()
	{
		if (onRequestFriend != null) {
			// The cast requires friendData to be a HelperModel, as in the two helper modes.
			onRequestFriend((HelperModel)friendData);
		}
	}
}
