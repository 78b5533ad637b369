/*
 * Shows the player's friend list with a count against the friend limit and a user-chosen sort
 * order. Initialize starts a coroutine that fetches the friends, caches them in GameController and
 * wires the row callbacks. UpdateView redraws from the fetched array and does nothing until that
 * array exists. Tapping a row reloads that user's profile before opening the profile view.
 * Removing a friend there refreshes the array from the GameController copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendListView : NavigationView
{
	// Sort status type.
	private FriendStatusSortMode statusSortMode = FriendStatusSortMode.AddFriend;
	public MenuSceneGUIController guiController;
	
	[SerializeField] FriendListController friendListController;
	[SerializeField] UILabel friendCountingLabel;
	[SerializeField] UILabel sortTypeLabel;
	
	
	[SerializeField] GameObject	loadingIcon;
	
	
	private UserFriendModel[] friends;
	private UserFriendModelHandler userFriendModelHandler;
	
	/// <summary>
	/// Kept so that OnDestroy can stop the fetch if the view goes away mid-request.
	/// </summary>
	private IEnumerator getUserFriendsCoroutine;

	private void OnEnable ()
	{
		UpdateView();
	}
	
	public void Initialize ()
	{
		getUserFriendsCoroutine = GetFriendsList();
		StartCoroutine(getUserFriendsCoroutine);
	}
	
	private void UpdateView ()
	{
		// Null until GetFriendsList succeeds, so enabling the view before then draws nothing.
		if (friends == null) {
			return;
		}
		
		friendListController.Initialize(FriendListUtil.Sort(friends, statusSortMode, OrderSortMode.Descending), FriendButton.ViewMode.Friend);
		// Shows the count against the limit; for example, 12 friends with a limit of 50 gives
		// "12/50".
		friendCountingLabel.text = friends.Length + "/" + SingletonMonoBehaviour<GameController>.Instance.user.friend_max;
		SetSortTypeLabel();
	}
	
	// ============================================================
	// Event callback
	// ============================================================
	
	public void OnClickBackButton ()
	{
		guiController.onTransitionView = guiController.BackPreviousView;
		guiController.ChangeView(null, null);
	}
	
	public void OnClickSortButton ()
	{
		Action<ViewController> onStarted = (vc) => {
			var sortFriendListDialog = vc as SortFriendListDialog;
			sortFriendListDialog.friendStatusSortMode = this.statusSortMode;
			// Applying a sort in the dialog stores the new mode and redraws immediately.
			sortFriendListDialog.onClickSortApplyButton = (FriendStatusSortMode statusSortMode) => {
				this.statusSortMode = statusSortMode;
				UpdateView();
			};
		};
		
		guiController.onTransitionView = guiController.ShowSortFriendListDialog;
		guiController.ChangeView(onStarted, (vc) => {
			Destroy(vc.gameObject);
		});
	}
	
	private void SetSortTypeLabel ()
	{
		switch (statusSortMode)
		{
		case FriendStatusSortMode.AddFriend:
			sortTypeLabel.text = Localization.Format(LocalizationKey.SortStatusAddFriend);
			break;
		case FriendStatusSortMode.LastLogin:
			sortTypeLabel.text = Localization.Format(LocalizationKey.SortStatusLastLogin);
			break;
		case FriendStatusSortMode.UserLevel:
			sortTypeLabel.text = Localization.Format(LocalizationKey.SortStatusLevel);
			break;
		case FriendStatusSortMode.UserPrefecture:
			sortTypeLabel.text = Localization.Format(LocalizationKey.SortStatusPrefectures);
			break;
		}
	}
	
	// ============================================================
	// GameObject Events
	// ============================================================
	/// <summary>
	/// Gets the friends list.
	/// </summary>
	/// <returns>The friends list.</returns>
	private IEnumerator GetFriendsList ()
	{
		friendListController.SetActiveNoDataView(false);
		loadingIcon.SetActive(true);
		// The success callback fills this local result. The failure callback only ends the wait
		// and leaves it null, so the error dialog is shown.
		UserFriendModel[] friends = null;
		bool isFinished = false;
		
		userFriendModelHandler = new UserFriendModelHandler(
			dataModel => {
				isFinished = true;
				friends = dataModel;
			},
			response => {
				isFinished = true;
			}
		);
		
		userFriendModelHandler.GetFriends();
		
		while (!isFinished) {
			yield return 0;
		}
		
		if (friends != null) {
			
			loadingIcon.SetActive(false);
			// GameController keeps its own list copy; OnRemovedFriend later reads the friends back
			// from there.
			SingletonMonoBehaviour<GameController>.Instance.userFriends = new List<UserFriendModel>(friends);
			FriendUtil.UpdatedFriendsRequestingList();			
			this.friends = friends;
			UpdateView();
			
			// Row callbacks are wired only after a successful fetch.
			friendListController.onClickItem = (BaseModel modelData) => {
				UserFriendModel friendData = (UserFriendModel)modelData;
				
				// 最新情報を表示するためAPIで情報を更新する
				StartCoroutine(CallUserAPI(friendData.code));
			};
			
			friendListController.onLongPressCharacterIcon = (CharacterIconSlot characterIconSlot) => {
				guiController.OnCharacterLongPress(characterIconSlot);
			};
		} else {
			ShowConfirmDialog(Localization.Format(LocalizationKey.ErrorTitle), Localization.Format(LocalizationKey.ErrorMessageCommunication));
		}
	}
	
	/// <summary>
	/// Calls the user API.
	/// </summary>
	private IEnumerator CallUserAPI (string code)
	{
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(this.gameObject);
		UserLeaderModel getUser = null;
		bool isFinish = false;
		UserLeaderModel.Show(code, 
			(user)=> {
				getUser = user;
				isFinish = true;
			}, 
			(http) => {
				// A 409 status ends the wait with getUser still null, which leads to the
				// unknown-error dialog below; that case returns false, and other errors return
				// true.
				if (http != null && http.response.StatusCode == 409) {
					// not found user.
					isFinish = true;
					return false;
				}
				return true;
			});
		while (!isFinish) {
			yield return 0;
		}
		
		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(this.gameObject);
		
		if (getUser != null) {
			Action<ViewController> onStarted = (vc)=>{
				var userProfileView = vc as UserProfileView;
				userProfileView.user = getUser;
				userProfileView.leaderCharacter = getUser.leader_character;
				userProfileView.viewMode = UserProfileView.ViewMode.FriendRemove;
				userProfileView.isBackable = true;
					
				// 削除してリストを更新する。
				userProfileView.onRemovedFriend = this.OnRemovedFriend;
			};
			
			guiController.onTransitionView = guiController.ShowPlayerProfileView;
			guiController.ChangeView(onStarted, (vc)=>{
				Destroy(vc.gameObject);
			});
			
		} else {
			ShowConfirmDialog(Localization.Format(LocalizationKey.ErrorTitle), Localization.Format(LocalizationKey.ErrorMessageUnknown));
		}
	}
	
	private void OnRemovedFriend ()
	{
		// Only the cached array is replaced here; the list is redrawn from it the next time
		// UpdateView runs, such as from OnEnable.
		this.friends = SingletonMonoBehaviour<GameController>.Instance.userFriends.ToArray();
	}
	
	private void ShowConfirmDialog (string title, string message)
	{
		ConfirmDialog.Generate(navigationController, title, message, ConfirmDialog.ButtonStyle.NotCloseOk);
	}
	
	void OnDestroy()
	{
		if (userFriendModelHandler != null) {
			// Suspend the pending request and stop the fetch coroutine, so the fetch does not
			// continue after the view is destroyed.
			userFriendModelHandler.Suspend();
		}
		
		if (getUserFriendsCoroutine != null) {
			StopCoroutine(getUserFriendsCoroutine);
		}
	}
}
