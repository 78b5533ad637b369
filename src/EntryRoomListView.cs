/*
 * Shows the list of joinable battle or CPU rooms, refreshes it from the server, and joins the room
 * the player taps. A tap in VsFriend mode asks for confirmation and then creates and joins through
 * MultiPlayController, which relies on OnCreateAndJoinRoom and OnBeginVsFriendBattle. Other modes
 * join the chosen room_id directly and finish in OnJoinRoom. Each server request first takes the
 * operation lock on this object, and the lock is released when the list arrives, when the join
 * fails, or just before the view moves to the reception screen. Both success paths open
 * EntryReceptionView as a visitor, and its leave callback reactivates this view and reloads the
 * room list.
 */
using System;
using System.Collections;
using ZaldeTia;
using UnityEngine;

public class EntryRoomListView : NavigationView
{
	[SerializeField]
	private UILabel passwordTextLabel;
	[SerializeField]
	private EntryRoomListController entryRoomListController;
	[SerializeField]
	private UIWidget noDataWidget;

	public MenuSceneGUIController guiController;
	public string roomPassword;
	public MultiPlayController.Mode multiModeCategory;
	/// <summary>
	/// A null or empty array makes UpdateRoomListUI show the no-data widget and pass the list an
	/// empty array.
	/// </summary>
	public RoomItemModel[] roomItems { get; set; }
	public UserPartyModel selectedParty { get; set; }
	public HelperModel helper;

	private RoomItemModel selectedRoomItem;
	/// <summary>
	/// OnCreateAndJoinRoom sets this and OnBeginVsFriendBattle reads it when adding the host slot,
	/// so the begin-battle step depends on create-and-join having stored members first.
	/// </summary>
	private RoomMembers friendBattleRoomMember;

	public void Initialize ()
	{
		// The assignment replaces any handler another view set, so join results from the shared
		// controller reach this instance.
		SingletonMonoBehaviour<MultiPlayController>.Instance.onJoinRoom = OnJoinRoom;

		// When no password is given, the label keeps its current text.
		if (roomPassword != null && roomPassword != string.Empty) {
			passwordTextLabel.text = roomPassword;
		}
		UpdateRoomListUI ();
	}

	public void OnClickRefreshButton ()
	{
		StartCoroutine (GetBattleRooms ());
	}

	public void OnClickBackButton ()
	{
		guiController.onTransitionView = guiController.BackPreviousView;
		guiController.ChangeView ();
	}

	private void UpdateRoomListUI ()
	{
		entryRoomListController.ResetList ();
		if (roomItems == null || roomItems.Length <= 0) {
			noDataWidget.gameObject.SetActive (true);
		} else {
			noDataWidget.gameObject.SetActive (false);
		}

		// The handler is rebuilt on every refresh. selectedRoomItem keeps the tapped room for the
		// later callbacks, which read its room_id and mst_stage_id.
		entryRoomListController.onClickItem = delegate (BaseModel selectedItemModel) {
			selectedRoomItem = (RoomItemModel)selectedItemModel;

			if (multiModeCategory == MultiPlayController.Mode.VsFriend) {
				ConfirmDialog dialog = ConfirmDialog.Generate (
					navigationController, string.Empty, Localization.Format (LocalizationKey.MultiPlayMessageJoinRoom),
					ConfirmDialog.ButtonStyle.YesNo);
				dialog.onYes = delegate(ViewController viewController) {
					SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock (gameObject);
					SingletonMonoBehaviour<MultiPlayController>.Instance.onBeginVsFriendBattle = OnBeginVsFriendBattle;
					SingletonMonoBehaviour<MultiPlayController>.Instance.onCreateAndJoinRoom = OnCreateAndJoinRoom;
					// The fourth argument is null here, unlike JoinRoom, which passes the tapped
					// room_id. In this path the room id is used later by BeginBattle_VsFriend in
					// OnCreateAndJoinRoom.
					SingletonMonoBehaviour<MultiPlayController>.Instance.CreateAndJoinRoom (
						multiModeCategory, SingletonMonoBehaviour<GameController>.Instance.user.id,
						selectedParty.id, null, roomPassword, helper.leader_character, OnErrorJoinRoom);
				};
			} else {
				SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock (gameObject);
				SingletonMonoBehaviour<MultiPlayController>.Instance.JoinRoom (
					multiModeCategory, SingletonMonoBehaviour<GameController>.Instance.user.id,
					selectedParty.id, selectedRoomItem.room_id, OnErrorJoinRoom);
			}
		};
		entryRoomListController.Initialize (multiModeCategory, roomItems ?? new RoomItemModel[0]);
	}

	/// <summary>
	/// フレンド部屋・CPU部屋のリストを取得するメソッド. レスポンス待ちを行うためコルーチンで呼び出す必要がある.
	/// </summary>
	private IEnumerator GetBattleRooms ()
	{
		// This stays null when the error callback fires, which is how the code after the loop
		// tells failure from success. On failure the current list stays on screen.
		RoomItemModel[] battleRooms = null;
		bool isFinished = false;

		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock (gameObject);
		SingletonMonoBehaviour<MultiPlayController>.Instance.ShowRoomList (
			multiModeCategory, roomPassword,
			delegate (RoomItemModel[] rooms) {
				battleRooms = rooms;
				isFinished = true;
			}, delegate(HTTP http) {
				isFinished = true;
			});
		// Polls once per frame until either callback fires, and the lock stays held for the whole
		// wait.
		while (!isFinished) {
			yield return 0;
		}

		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock (gameObject);

		if (battleRooms != null) {
			roomItems = battleRooms;
			UpdateRoomListUI ();
		} else {
			ShowConfirmDialog (Localization.Format (LocalizationKey.ErrorMessageCommunication));
		}

		yield break;
	}

	private ConfirmDialog ShowConfirmDialog (string message)
	{
		return ConfirmDialog.Generate (navigationController, message, ConfirmDialog.ButtonStyle.NotCloseOk);
	}

	private void OnJoinRoom (RoomMembers roomMembers)
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null, so a
		// callback that arrives after this view is gone does nothing.
		if (this == null || roomMembers == null) {
			return;
		}

		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock (gameObject);

		Action<ViewController> prepareViewCallback = delegate(ViewController vc) {
			EntryReceptionView entryReceptionView = vc as EntryReceptionView;
			entryReceptionView.onLeaveRoom = delegate {
				if (this == null) {
					return;
				}
				gameObject.SetActive (true);
				StartCoroutine (GetBattleRooms ());
			};
			// Rooms without a stage id pass 0.
			entryReceptionView.Initialize (guiController, multiModeCategory, RoomMode.Visitor, selectedRoomItem.mst_stage_id.HasValue ?
				selectedRoomItem.mst_stage_id.Value : 0, roomMembers, selectedParty, null,
				roomPassword);
		};

		guiController.onTransitionView = guiController.ShowEntryReceptionView;
		guiController.ChangeView (prepareViewCallback);
	}

	private void OnErrorJoinRoom (MultiPlayController.JoinError error)
	{
		if (this == null) {
			return;
		}

		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock (gameObject);

		// Only RoomNotFound reloads the list once OK is pressed. Every other error shows a generic
		// message and leaves the list as it is.
		if (error == MultiPlayController.JoinError.RoomNotFound) {
			ConfirmDialog errorDialog = ShowConfirmDialog (Localization.Format (LocalizationKey.MultiPlayErrorJoinRoom));
			errorDialog.onOk = delegate(ViewController vc) {
				StartCoroutine (GetBattleRooms ());
			};
		} else {
			ShowConfirmDialog (Localization.Format (LocalizationKey.ErrorMessageUnknown));
		}
	}

	private void OnBeginVsFriendBattle (RoomFriendBattleModel roomFriendBattle, SocketIoManager.PlayersInRingModel players)
	{
		// joined_usersに押し込む
		SetFriendBattleRoomSlots (roomFriendBattle);

		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock (gameObject);

		Action<ViewController> prepareViewCallback = delegate(ViewController vc) {
			EntryReceptionView entryReceptionView = vc as EntryReceptionView;
			entryReceptionView.onLeaveRoom = delegate {
				if (this == null) {
					return;
				}
				gameObject.SetActive (true);
				StartCoroutine (GetBattleRooms ());
			};
			// Unlike OnJoinRoom, this passes the host-augmented friendBattleRoomMember, the helper
			// and the battle model.
			entryReceptionView.Initialize (guiController, multiModeCategory, RoomMode.Visitor, selectedRoomItem.mst_stage_id.HasValue ?
				selectedRoomItem.mst_stage_id.Value : 0, friendBattleRoomMember, selectedParty, helper,
				roomPassword, roomFriendBattle);
		};

		guiController.onTransitionView = guiController.ShowEntryReceptionView;
		guiController.ChangeView (prepareViewCallback);
	}

	private void OnCreateAndJoinRoom (RoomMembers roomMembers)
	{
		if (this == null || roomMembers == null) {
			return;
		}

		friendBattleRoomMember = roomMembers;

		// バトル開始の承諾処理
		SingletonMonoBehaviour<BattleEventGatewayController>.Instance.Init (true);
		// On failure the error callback releases the lock, leaves the room and reloads the list
		// after OK. Success is not handled in this method.
		SingletonMonoBehaviour<MultiPlayController>.Instance.BeginBattle_VsFriend (selectedRoomItem.room_id, delegate (HTTP error) {
			SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock (gameObject);
			SingletonMonoBehaviour<MultiPlayController>.Instance.LeaveRoom ();
			// エラー文言表示
			ConfirmDialog errorDialog = ShowConfirmDialog (Localization.Format (LocalizationKey.MultiPlayErrorJoinRoom));
			errorDialog.onOk = delegate(ViewController vc) {
				StartCoroutine (GetBattleRooms ());
			};
		});
	}

	/// <summary>
	/// Builds slot 1 for the host from the room2 data and appends it to the end of
	/// friendBattleRoomMember.joined_users. It copies through a list because arrays cannot grow.
	/// </summary>
	private void SetFriendBattleRoomSlots (RoomFriendBattleModel roomFriendBattle)
	{
		//0: HostSlotの作成
		RoomSlotModel hostSlot = RoomSlotModel.CreateDummy ();
		hostSlot.slot_no = 1;
		//leaderキャラの設定
		hostSlot.leader_number = roomFriendBattle.party.room2.leader_number;

		//ユーザー情報
		RoomSlotModel.User hostUserInformation = RoomSlotModel.User.CreateDummy ();
		hostUserInformation.id = roomFriendBattle.user.room2 [0].id;
		hostUserInformation.level = roomFriendBattle.user.room2 [0].level;
		hostUserInformation.name = roomFriendBattle.user.room2 [0].name;
		hostUserInformation.mst_prefecture_id = roomFriendBattle.user.room2 [0].mst_prefecture_id;
		hostUserInformation.ring_rank = roomFriendBattle.host.room2.ring_rank;
		//leader_characterの設定
		UserCharacterModel[] userCharacters =
			Array.FindAll (roomFriendBattle.room_characters, t => t.user_id == hostUserInformation.id);
		// leader_number is 1-based over this user's characters in room_characters order, so
		// leader_number 2 picks userCharacters[1].
		hostUserInformation.mst_character_id = userCharacters [hostSlot.leader_number - 1].mst_character_id;
		hostUserInformation.character_level = userCharacters [hostSlot.leader_number - 1].level;

		//ユーザ情報を設定
		hostSlot.user = hostUserInformation;
		//キャラ情報をセット
		hostSlot.party_characters = userCharacters;

		//1: 既に登録している情報にHostSlotの情報を組込みを行う
		var multiplayerFrienBattleRoom =
			new System.Collections.Generic.List<RoomSlotModel> (friendBattleRoomMember.joined_users);
		multiplayerFrienBattleRoom.Add (hostSlot);
		friendBattleRoomMember.joined_users = multiplayerFrienBattleRoom.ToArray ();
	}
}
