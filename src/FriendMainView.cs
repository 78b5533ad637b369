/*
 * Hub view of the friend menu. It opens the friend list, search, request list and help views, and
 * shows a badge with the number of received friend requests. Initialize subscribes to
 * GameController's received-request update event and draws the badge once. DidDisappear removes
 * that subscription, so the two calls must be paired.
 */
using System;
using UnityEngine;

public class FriendMainView : NavigationView
{
	// ============================================================
	// Property
	// ============================================================
	public MenuSceneGUIController guiController;
	
	// ============================================================
	// Serialize property
	// ============================================================
	[SerializeField] NotiyController receiveRequestNotiy;

	public void Initialize ()
	{
		// add eventHandler
		SingletonMonoBehaviour<GameController>.Instance.onUpdatedReceivingRequestFriends += OnUpdateReceivingRequestFriends;
		
		UpdateReceiveRequestNotiy();
	}	
	
	private void UpdateReceiveRequestNotiy ()
	{
		// The badge is hidden first and shown again only when there is at least one received
		// request, with the count as its number; a null list counts as none.
		receiveRequestNotiy.Hide();
		
		if (SingletonMonoBehaviour<GameController>.Instance.userFriendsReceivingRequest == null
			|| SingletonMonoBehaviour<GameController>.Instance.userFriendsReceivingRequest.Count <= 0) {
			return;
		}
		
		receiveRequestNotiy.Show();
		receiveRequestNotiy.UpdateNum(SingletonMonoBehaviour<GameController>.Instance.userFriendsReceivingRequest.Count);
	}
	
	// ============================================================
	// eventHandler method
	// ============================================================
	
	private void OnUpdateReceivingRequestFriends ()
	{
		// when destoryed gameOjbect,同階層のQuestSceneGUIからイベントが呼ばれるとエラーになるのでここで防ぐ。
		if (this == null) {
			return;
		}
		
		UpdateReceiveRequestNotiy();
	}
	
	// ============================================================
	// Event callback
	// ============================================================
	public void OnClickBackButton ()
	{
		Remove();
	}
	
	public void OnClickFriendListButton ()
	{
		Action<ViewController> onStarted = (vc) => {
			var friendListView = vc as FriendListView;
			// The list view starts its own fetch only when Initialize is called here, at the start
			// of the transition.
			friendListView.Initialize();
		};
		
		guiController.onTransitionView = guiController.ShowFriendListView;
		guiController.ChangeView(onStarted, (vc) => {
			Destroy(vc.gameObject);
		});
	}
	
	public void OnClickFriendSearchButton ()
	{
		guiController.onTransitionView = guiController.ShowFriendSearchView;
		// The search view needs no setup, so only the dismissal handler is passed.
		guiController.ChangeView(null, (vc) => {
			Destroy(vc.gameObject);
		});
	}
	
	public void OnClickFriendRequestButton ()
	{
		Action<ViewController> onStarted = (vc) => {
			var friendRequestListView = vc as FriendRequestListView;
			friendRequestListView.Initialize();
		};
		
		guiController.onTransitionView = guiController.ShowFriendRequestListView;
		guiController.ChangeView(onStarted, (vc) => {
			Destroy(vc.gameObject);
		});
	}
	
	public void OnClickHelpButton ()
	{
		Action<ViewController> onWebViewDismissed = (vc) => {
			Destroy(vc.gameObject);
		};
		
		guiController.ShowHelpView(HelpUrlList.Friend, null, onWebViewDismissed);
	}
	
	// ============================================================
	// Private method
	// ============================================================
	private void ShowConfirmDialog (string title, string message)
	{
		ConfirmDialog.Generate(navigationController, title, message, ConfirmDialog.ButtonStyle.NotCloseOk);
	}
	
	public override void DidDisappear ()
	{
		// remove eventHandler
		SingletonMonoBehaviour<GameController>.Instance.onUpdatedReceivingRequestFriends -= OnUpdateReceivingRequestFriends;
		
		base.DidDisappear();
	}
}
