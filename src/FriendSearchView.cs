/*
 * Drives a friend-search screen: it shows the player's own code with a copy button, enables
 * searching once the search label has text, and opens a profile view for the entered code.
 * Initialize must run first, because it stores the GUI controller that every transition uses.
 * Searching the player's own code opens their own profile directly. Any other code runs the
 * SearchUser coroutine, which refreshes the stored friend and outgoing-request lists, queries the
 * code, and then opens a profile whose mode depends on those lists, all while an operation lock on
 * this object is held.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class FriendSearchView : NavigationView
{
	[SerializeField]
	private UILabel userIDLabel;

	[SerializeField]
	private UILabel searchFriendIDLabel;

	[SerializeField]
	private UIButton searchButton;

	[SerializeField]
	private UIInput userIdInput;

	private MenuSceneGUIController guiController;

	/// <summary>
	/// True whenever the search label is non-empty; InputComplete uses it to switch the search
	/// button on or off.
	/// </summary>
	private bool searchFriendID { get { return searchFriendIDLabel.text != string.Empty; } }

	public void Initialize(MenuSceneGUIController controller)
	{
		guiController = controller;

		// The button stays disabled until InputComplete finds text in the search label.
		searchButton.isEnabled = false;

		var user = GameController.Instance.user;
		userIDLabel.text = user.code;

		userIdInput.onValidate = InputValidationUtil.Validate;
	}
	
	public void OnClickBackButton()
	{
		guiController.onTransitionView = guiController.BackPreviousView;
		guiController.ChangeView ( null, null, false );
	}

	public void OnClickSearchButton()
	{
		if ( String.IsNullOrEmpty ( searchFriendIDLabel.text ) ) { return; }

		var user = GameController.Instance.user;
		// For the player's own code the server search is skipped, and their profile opens in User
		// mode, using the first party's leader when at least one party exists.
		if ( searchFriendIDLabel.text.Equals ( user.code ) )
		{
			Action<ViewController> initialize = vc =>
			{
				var userProfileView = vc as UserProfileView;
				
				var playerUser = GameController.Instance.user;
				userProfileView.viewMode = UserProfileView.ViewMode.User;
				userProfileView.user = playerUser;
				
				if ( playerUser.parties != null && 0 < playerUser.parties.Length )
				{
					userProfileView.leaderCharacter = playerUser.parties [ 0 ].leader;
				}
				
				userProfileView.isBackable = true;
			};
			
			guiController.onTransitionView = guiController.ShowPlayerProfileView;
			guiController.ChangeView ( initialize, vc => UnityEngine.Object.Destroy ( vc.gameObject ), false );
			return;
		}

		StartCoroutine ( SearchUser () );
	}

	public void OnClickCopyIDButton()
	{
		if ( !String.IsNullOrEmpty ( userIDLabel.text ) )
		{
			UniPasteBoard.SetClipBoardString ( userIDLabel.text );
			ShowConfirmDialog ( Localization.Format ( LocalizationKey.UserIdCopyTitle ), Localization.Format ( LocalizationKey.UserIdCopyConfirm ) );
		}
	}

	private IEnumerator SearchUser ()
	{
		// The lock is released only after the SearchUser request has completed, so input stays
		// locked across all three requests.
		OperationLockManager.Instance.RequestOperationLock ( gameObject );

		yield return StartCoroutine ( GameController.Instance.GetFriends ( 
			friends => 
			{
				// A null result leaves the previously stored friend list in place.
				if ( friends != null ) { GameController.Instance.userFriends = new List<UserFriendModel> ( friends ); }
			}, 
			null ) );
		
		yield return StartCoroutine ( CallFriendRequestSendingListAPI () );

		// Both refreshes above finish first, so the stored friend and request lists are updated,
		// whenever those calls returned data, before the success callback picks the view mode.
		yield return StartCoroutine ( GameController.Instance.SearchUser ( searchFriendIDLabel.text, 
			searchUser =>
			{
				Action<ViewController> initialize = vc =>
				{
					var userProfileView = vc as UserProfileView;
					
					userProfileView.user = searchUser;
					userProfileView.leaderCharacter = searchUser.leader_character;
					userProfileView.isBackable = true;
					
					// Mode priority: an existing friend gets FriendRemove, someone with a pending
					// outgoing request gets FriendRequesting, and anyone else gets FriendRequest.
					if ( FriendUtil.isFriend ( searchUser.id ) )
					{
						userProfileView.viewMode = UserProfileView.ViewMode.FriendRemove;
					}
					else if ( FriendUtil.isFriendRequesting ( searchUser.id ) )
					{
						userProfileView.viewMode = UserProfileView.ViewMode.FriendRequesting;
					}
					else
					{
						userProfileView.viewMode = UserProfileView.ViewMode.FriendRequest;
					}
				};
				
				guiController.onTransitionView = guiController.ShowPlayerProfileView;
				guiController.ChangeView ( initialize, vc => UnityEngine.Object.Destroy ( vc.gameObject ), false );
			}, 
			() => 
			{
				// On failure an error dialog is shown that names the searched code.
				ShowConfirmDialog ( Localization.Format ( LocalizationKey.ErrorTitle ), Localization.Format ( LocalizationKey.ErrorMessageFriendSearching, searchFriendIDLabel.text ) );
			}, null ) );

		OperationLockManager.Instance.UnrequestOperationLock ( gameObject );
	}

	/// <summary>
	///	フレンド申請中リストを取得
	/// </summary>
	private IEnumerator CallFriendRequestSendingListAPI ()
	{
		UserFriendRequestModel[] requestingList = null;
		bool isFinished = false;
		
		UserFriendRequestModel.ShowRequestingList (
			resultList => { isFinished = true; requestingList = resultList; }, 
			response => { isFinished = true; });
		
		// Polls once per frame until either callback fires; after the error callback
		// requestingList stays null and the stored list is not replaced.
		while ( !isFinished ) { yield return 0; }

		if ( requestingList != null )
		{
			GameController.Instance.userFriendsRequesting = new List<UserFriendRequestModel> ( requestingList );
		}
	}

	/// <summary>
	///	フレンドお知らせリスト取得
	/// </summary>
	public static IEnumerator GetUserInvitations ( Action<UserInvitationModel[]> onFinish, GameObject lockObject )
	{
		UserInvitationModel[] userInvitations = null;
		bool isFinished = false;
		
		// The lock on lockObject is held while waiting and released before onFinish runs; onFinish
		// receives null if the error callback fired.
		OperationLockManager.Instance.RequestOperationLock ( lockObject );
		
		UserInvitationModel.GetAll (
			invitations => { isFinished = true; userInvitations = invitations; }, 
			error => { isFinished = true; });
		
		while ( !isFinished ) { yield return 0; }
		
		OperationLockManager.Instance.UnrequestOperationLock ( lockObject );
		
		if ( onFinish != null) { onFinish ( userInvitations ); }
	}

	private void ShowConfirmDialog ( string title, string message )
	{
		ConfirmDialog.Generate ( navigationController, title, message, ConfirmDialog.ButtonStyle.NotCloseOk, false );
	}

	// NGUIイベント
	public void InputComplete ()
	{
		if ( searchFriendID ) { searchButton.isEnabled = true; }
		else { searchButton.isEnabled = false; }
	}
}
