/*
 * Runs the multiplayer waiting room where a host and guests gather before a co-op quest against
 * the CPU, a matched battle against other players, or a two-player friend battle. Initialize
 * stores the room data and assigns a set of MultiPlayController and GameController callbacks. Each
 * server or socket event then updates roomMembers (whose setter mirrors joined_users into
 * roomSlots), the prepared-user list or roomStatus, and calls UpdateMainUI to rebuild the slot
 * views and the OK button. Guests toggle a ready flag and broadcast it, while the host starts once
 * canStartBattle passes; the matching begin-battle callback then builds a BattleSetting and hands
 * it to GameController. Leaving goes through a confirm dialog, a socket leave and a five-second
 * fallback, and several coroutines poll flags set by asynchronous RoomModel callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class EntryReceptionView : NavigationView
{
	/// <summary>
	/// The local player's own state. Guests move between PrepareInProgress and PrepareFinished with
	/// the OK button. MatchingBattleWaiting is set only by ShowMatchReadyDialog and makes the guest
	/// click and prepared-user handlers ignore input until a cancel path sets PrepareInProgress
	/// again.
	/// </summary>
	public enum RoomStatus
	{
		PrepareInProgress,
		PrepareFinished,
		MatchingBattleWaiting
	}

	[SerializeField]
	private GameObject multiModeSlotsContainer;

	[SerializeField]
	private GameObject friendModeSlotsContainer;

	[SerializeField]
	private Prefab entryReceptionItemPrefab;

	[SerializeField]
	private UIButton okButton;

	[SerializeField]
	private UILabel okButtonLabel;

	[SerializeField]
	private UILabel passwordTextLabel;

	[SerializeField]
	private CampaignBalloonController campaignBalloon;

	/// <summary>
	/// Containers for the VsCpu and VsPlayers layout; InstantiateEntryReceptionViews does nothing
	/// unless their count equals the candidate list, which MultiModeInitialize pads to four.
	/// </summary>
	[SerializeField]
	private GameObject[] fourPlayerSlots;

	/// <summary>
	/// Containers for the VsFriend layout; FriendModeInitialize pads the candidate list to two to
	/// match them.
	/// </summary>
	[SerializeField]
	private GameObject[] twoPlayerSlots;

	/// <summary>
	/// Set after the escape key has opened the leave dialog, so later presses open no further
	/// dialogs.
	/// </summary>
	private bool escapeButtonClicked;

	/// <summary>
	/// Blocks a second host start press; every UpdateMainUI clears it so a refreshed room can be
	/// started again.
	/// </summary>
	private bool battleStartButtonClicked;

	/// <summary>
	/// This flag and the two below mark a view change as internal navigation (party edit, character
	/// detail, footer to the other menu), so OnChangeView lets it through instead of leaving the
	/// room.
	/// </summary>
	private bool toPartyEdit;

	private bool toOtherMenu;

	private bool toCharacterDetail;

	/// <summary>
	/// Seconds WaitForLeaveRoomTimeout waits before forcing the leave cleanup itself.
	/// </summary>
	private readonly float LEAVE_ROOM_BROADCAST_TIME_OUT = 5f;

	/// <summary>
	/// Seconds the match-ready dialog waits before WaitForMatchingTimeout switches it to timeout
	/// mode.
	/// </summary>
	private readonly float WAITING_MATCHING_ROOM_RING_TIME_OUT = 30f;

	/// <summary>
	/// Raised on every exit path: own leave, leave through the footer, the room being destroyed, or
	/// returning from character detail to a room that was destroyed meanwhile.
	/// </summary>
	public System.Action onLeaveRoom;

	private MenuSceneGUIController guiController;

	private MultiPlayController.Mode multiModeCategory;

	/// <summary>
	/// Recomputed by each UpdateMainUI from whether the first joined slot belongs to the local
	/// user; slot 0 is treated as the host.
	/// </summary>
	private MultiPlayController.PlayerType playerType = MultiPlayController.PlayerType.Host;

	private RoomMode roomMode;

	private int mstStageId;

	private RoomMembers _roomMembers = null;

	private HelperModel helper;

	private UserPartyModel selectedParty = null;

	/// <summary>
	/// One displayed character per slot, rebuilt by UpdateMainUI. Null entries pad empty slots, and
	/// in VsCpu the whole array goes to BeginBattle_VsCpu.
	/// </summary>
	private List<UserCharacterModel> candidateBattleCharacters = new List<UserCharacterModel>();

	/// <summary>
	/// User ids of members who marked themselves ready. It never holds the same id twice through
	/// OnPreparedUser, and canStartBattle compares its count with joined users minus the host.
	/// </summary>
	private List<int> prepareFinishedMembers = new List<int>();

	/// <summary>
	/// Slot item views in slot order, parallel to candidateBattleCharacters; an entry can be null
	/// when the prefab lacked the component.
	/// </summary>
	private List<EntryReceptionItemView> entryReceptionItems = new List<EntryReceptionItemView>();

	private RoomStatus roomStatus;

	private UserLeftEventStockController userLeftEventStockController;

	private ConfirmDialog exitRoomConfirmDialog;

	private MatchReadyDialog matchReadyDialog;

	/// <summary>
	/// Holds the enumerator given to StartCoroutine so CloseMatchReadyDialog and
	/// CancelWaitingMatchingAction can stop that same run.
	/// </summary>
	private IEnumerator matchingTimeoutCoroutine;

	/// <summary>
	/// Cleared when the host requests a VsPlayers match and set when that battle begins, so a late
	/// cancel press only stops the timer instead of cancelling a match already made.
	/// </summary>
	private bool alreadyMatchedVsPlayersBattle;

	private CharacterDetailView characterDetailViewController;

	/// <summary>
	/// Set when the local user confirms leaving a friend room, so the destroyed-room event that
	/// follows is ignored.
	/// </summary>
	private bool isLeaveOwnRoomFriendBattle;

	private RoomFriendBattleModel roomFriendBattle;

	/// <summary>
	/// Ring player data the host keeps from OnBeginVsFriendBattle until HostStartBattleFriend
	/// passes it on.
	/// </summary>
	private SocketIoManager.PlayersInRingModel friendBattlePlayers;

	/// <summary>
	/// Cleared on entering party edit and set by OnUpdatedParty; the party edit back handler
	/// applies a party change itself only when no update event came meanwhile, so the party is not
	/// sent twice.
	/// </summary>
	private bool hasPartyUpdating;

	public RoomMembers roomMembers
	{
		get
		{
			return _roomMembers;
		}
		private set
		{
			_roomMembers = value;
			// A null assignment leaves roomSlots at its previous array; otherwise both names refer
			// to the same joined_users array.
			if (_roomMembers != null)
			{
				roomSlots = _roomMembers.joined_users;
			}
		}
	}

	/// <summary>
	/// Alias of roomMembers.joined_users; code that replaces joined_users directly
	/// (OnUpdatePartySync, SetFriendBattleRoomSlots) has to set this again by hand.
	/// </summary>
	private RoomSlotModel[] roomSlots { get; set; }

	private bool IsRoomHost()
	{
		return playerType == MultiPlayController.PlayerType.Host;
	}

	/// <summary>
	/// Must run before the view is used. The handlers are stored by plain assignment, replacing
	/// earlier ones on the singletons, and roomMembers must already hold at least one joined user
	/// because UpdateMainUI reads slot 0.
	/// </summary>
	public void Initialize(MenuSceneGUIController guiController, MultiPlayController.Mode multiModeCategory, RoomMode roomMode, int mstStageId, RoomMembers roomMembers, UserPartyModel selectedParty, HelperModel helper, string roomPassword = null, RoomFriendBattleModel roomFriendBattle = null)
	{
		this.guiController = guiController;
		this.multiModeCategory = multiModeCategory;
		this.roomMode = roomMode;
		this.mstStageId = mstStageId;
		this.roomMembers = roomMembers;
		this.selectedParty = selectedParty;
		this.helper = helper;
		this.roomFriendBattle = roomFriendBattle;
		SingletonMonoBehaviour<GameController>.Instance.onUpdatedParty = OnUpdatedParty;
		SingletonMonoBehaviour<MultiPlayController>.Instance.onLeaveRoomOwn = OnLeaveRoomOwn;
		SingletonMonoBehaviour<MultiPlayController>.Instance.onDestroyedRoom = OnDestroyedRoom;
		SingletonMonoBehaviour<MultiPlayController>.Instance.onUpdateRoomMember = OnUpdateRoomMember;
		SingletonMonoBehaviour<MultiPlayController>.Instance.onPreparedUesr = OnPreparedUser;
		SingletonMonoBehaviour<MultiPlayController>.Instance.onPreparedUsersSync = OnPreparedUsersSync;
		SingletonMonoBehaviour<MultiPlayController>.Instance.onUpdatePartySync = OnUpdatePartySync;
		SingletonMonoBehaviour<MultiPlayController>.Instance.onBeginVsCpuBattle = OnBeginVsCpuBattle;
		SingletonMonoBehaviour<MultiPlayController>.Instance.onBeginVsCpuBattleFail = OnBeginVsCPUFail;
		SingletonMonoBehaviour<MultiPlayController>.Instance.onBeginVsPlayersBattle = OnBeginVsPlayersBattle;
		SingletonMonoBehaviour<MultiPlayController>.Instance.onBeginVsFriendBattle = OnBeginVsFriendBattle;
		SingletonMonoBehaviour<MultiPlayController>.Instance.onBeginWaitingMatching = OnBeginWaitingMatching;
		SingletonMonoBehaviour<MultiPlayController>.Instance.onCanceledWaitingMatching = OnCanceledWaitingMatching;
		SetUIDelegate();
		// A null or empty password shows a placeholder text.
		if (!string.IsNullOrEmpty(roomPassword))
		{
			passwordTextLabel.text = roomPassword;
		}
		else
		{
			passwordTextLabel.text = "---";
		}
		UpdateMainUI();
		// The gateway is initialised before a fresh stock controller for this mode is created;
		// OnBeginVsCPUFail repeats the same pair to reset after a failed start.
		SingletonMonoBehaviour<BattleEventGatewayController>.Instance.Init(true);
		userLeftEventStockController = new UserLeftEventStockController(multiModeCategory);
		campaignBalloon.Hide();
		// In VsPlayers the balloon is updated for two campaign kinds; CampaignUtil decides what it
		// shows.
		if (multiModeCategory == MultiPlayController.Mode.VsPlayers)
		{
			CampaignUtil.UpdateBalloonVisualForCommon(campaignBalloon, CampaignUtil.CampaignKind.FriendPointUpMultiRingGuest, false);
			CampaignUtil.UpdateBalloonVisualForCommon(campaignBalloon, CampaignUtil.CampaignKind.FriendPointUpSoloRingHelper, false);
		}
	}

	/// <summary>
	/// Rebuilds everything from roomSlots: the host or guest role and the OK button first, then the
	/// candidate characters and slot views for the mode. Called after every membership, party or
	/// status change.
	/// </summary>
	private void UpdateMainUI()
	{
		RoomSlotModel roomSlotModel = roomSlots[0];
		// When slot 0 is someone else this player is a guest: the button toggles readiness, its
		// label follows roomStatus, and it stays enabled.
		if (roomSlotModel.user.id != SingletonMonoBehaviour<GameController>.Instance.user.id)
		{
			okButtonLabel.text = ((roomStatus == RoomStatus.PrepareInProgress) ? Localization.Format(LocalizationKey.MultiPlayStatusPrepared) : Localization.Format(LocalizationKey.MultiPlayStatusPreparedRelease));
			okButton.isEnabled = true;
			playerType = MultiPlayController.PlayerType.Guest;
		}
		else
		{
			okButtonLabel.text = ((multiModeCategory == MultiPlayController.Mode.VsCpu) ? Localization.Format(LocalizationKey.MultiPlayQuest) : Localization.Format(LocalizationKey.MultiPlayBattle));
			// A VsFriend host's disabled button stays disabled here until WaitForOKButtonEnable
			// turns it on after the opponent slot is added; the other modes follow canStartBattle.
			okButton.isEnabled = ((multiModeCategory == MultiPlayController.Mode.VsFriend && !okButton.isEnabled) ? false : canStartBattle());
			playerType = MultiPlayController.PlayerType.Host;
		}
		// A VsFriend guest who joined gets no OK button; its battle starts from
		// OnBeginVsFriendBattle.
		if (multiModeCategory == MultiPlayController.Mode.VsFriend && roomMode == RoomMode.Join)
		{
			okButton.gameObject.SetActive(false);
		}
		// Cleared before the mode initializer adds a fresh set of entries.
		candidateBattleCharacters.Clear();
		switch (multiModeCategory)
		{
		case MultiPlayController.Mode.VsCpu:
		case MultiPlayController.Mode.VsPlayers:
			MultiModeInitialize();
			break;
		case MultiPlayController.Mode.VsFriend:
			FriendModeInitialize();
			break;
		default:
			Debug.LogError("Invalid mode.");
			break;
		}
		battleStartButtonClicked = false;
	}

	/// <summary>
	/// Rebinds the own-leave handler, since OnChangeView may have swapped in
	/// OnLeaveRoomOwnByFooter, then opens the leave confirmation; the retreat button does the same.
	/// </summary>
	public void OnClickBackButton()
	{
		SingletonMonoBehaviour<MultiPlayController>.Instance.onLeaveRoomOwn = OnLeaveRoomOwn;
		LeaveRoom();
	}

	public void OnClickHelpButton()
	{
		// The callback destroys the help view's object when ShowHelpView invokes it.
		System.Action<ViewController> arg = delegate(ViewController vc)
		{
			Object.Destroy(vc.gameObject);
		};
		guiController.ShowHelpView(HelpUrlList.BondLevel, null, arg);
	}

	public void OnClickRetreatButton()
	{
		SingletonMonoBehaviour<MultiPlayController>.Instance.onLeaveRoomOwn = OnLeaveRoomOwn;
		LeaveRoom();
	}

	/// <summary>
	/// Host presses after the first are ignored until UpdateMainUI clears battleStartButtonClicked;
	/// guest presses toggle readiness each time.
	/// </summary>
	public void OnClickOKButton()
	{
		if (IsRoomHost() && battleStartButtonClicked)
		{
			return;
		}
		if (IsRoomHost())
		{
			OnClickOKButton_RoomHost();
		}
		else
		{
			OnClickOKButton_RoomGuest();
		}
		// ShowMatchReadyDialog returns at once outside VsPlayers, so here just a VsPlayers host
		// gets the waiting dialog.
		if (IsRoomHost())
		{
			ShowMatchReadyDialog();
		}
		battleStartButtonClicked = true;
		// For VsCpu with quest selection history, the navigator is handed to GameController.
		if (guiController.questSelectNavigator.hasHistory && multiModeCategory == MultiPlayController.Mode.VsCpu)
		{
			SingletonMonoBehaviour<GameController>.Instance.questSelectNavigator = guiController.questSelectNavigator;
		}
	}

	/// <summary>
	/// Returns true while the view's object is inactive; when active, the first press opens the
	/// leave dialog and every press returns false.
	/// </summary>
	protected override bool OnClickEscapeButtonAfter()
	{
		if (!base.gameObject.activeSelf)
		{
			return true;
		}
		if (escapeButtonClicked)
		{
			return false;
		}
		OnClickBackButton();
		escapeButtonClicked = true;
		return false;
	}

	/// <summary>
	/// Installed as guiController.onChangeView. It returns true to let the change go ahead when not
	/// in a room or during internal navigation, clearing the party-edit and detail flags
	/// (toOtherMenu is cleared by OnRootViewChanged). Otherwise it opens the leave dialog with the
	/// footer handler and returns false; OnLeaveRoomOwnByFooter later retries the change.
	/// </summary>
	private bool OnChangeView()
	{
		if (!SingletonMonoBehaviour<MultiPlayController>.Instance.isJoinedRoom || toPartyEdit || toCharacterDetail || toOtherMenu)
		{
			toPartyEdit = false;
			toCharacterDetail = false;
			return true;
		}
		SingletonMonoBehaviour<MultiPlayController>.Instance.onLeaveRoomOwn = OnLeaveRoomOwnByFooter;
		LeaveRoom();
		return false;
	}

	private void OnUpdatedParty()
	{
		// The singleton can still hold this delegate after the view's object was destroyed;
		// Unity's overloaded equality makes this check catch that case.
		if (this == null)
		{
			return;
		}
		hasPartyUpdating = true;
		// StartCoroutine cannot run on an inactive object, so the view is reactivated first.
		if (!base.gameObject.activeInHierarchy)
		{
			base.gameObject.SetActive(true);
		}
		selectedParty = GetCurrentSelectedParty();
		// Only a full party is sent to the server.
		if (selectedParty != null && selectedParty.isFull)
		{
			StartCoroutine(UpdateSelectedParty(selectedParty.id));
		}
	}

	/// <summary>
	/// Fills four candidates from the joined slots: one player gives the leader plus the two
	/// highest-move remaining members; two give both leaders plus each party's first non-leader;
	/// three give three leaders plus the host's first non-leader; four give four leaders. Then the
	/// helper's leader fills a free place, and nulls pad the rest.
	/// </summary>
	private void MultiModeInitialize()
	{
		multiModeSlotsContainer.SetActive(true);
		friendModeSlotsContainer.SetActive(false);
		// Example: party [A, B, C] with leader_number 2 adds B; the rest [A, C] with moves 3 and 5
		// sort to [C, A], giving [B, C, A].
		if (roomSlots.Length == 1)
		{
			RoomSlotModel roomSlotModel = roomSlots[0];
			if (isValidSlotCharacter(roomSlotModel))
			{
				List<UserCharacterModel> list = new List<UserCharacterModel>(roomSlotModel.party_characters);
				candidateBattleCharacters.Add(list[roomSlotModel.leader_number - 1]);
				list.RemoveAt(roomSlotModel.leader_number - 1);
				// member2 is compared to member1, so the order is by move descending.
				list.Sort((UserCharacterModel member1, UserCharacterModel member2) => member2.move.CompareTo(member1.move));
				candidateBattleCharacters.Add(list[0]);
				candidateBattleCharacters.Add(list[1]);
			}
		}
		else if (roomSlots.Length == 2)
		{
			RoomSlotModel firstSlot = roomSlots[0];
			RoomSlotModel secondSlot = roomSlots[1];
			// If any slot fails isValidSlotCharacter this branch adds nothing, and the list ends
			// up as the helper leader plus nulls.
			if (isValidSlotCharacter(firstSlot) && isValidSlotCharacter(secondSlot))
			{
				List<UserCharacterModel> firstParty = new List<UserCharacterModel>(firstSlot.party_characters);
				candidateBattleCharacters.Add(firstParty[firstSlot.leader_number - 1]);
				List<UserCharacterModel> secondParty = new List<UserCharacterModel>(secondSlot.party_characters);
				candidateBattleCharacters.Add(secondParty[secondSlot.leader_number - 1]);
				firstParty.RemoveAt(firstSlot.leader_number - 1);
				// After removing the leader, index 0 is the first non-leader: leader_number 1 over
				// [A, B, C] leaves [B, C] and adds B.
				candidateBattleCharacters.Add(firstParty[0]);
				secondParty.RemoveAt(secondSlot.leader_number - 1);
				candidateBattleCharacters.Add(secondParty[0]);
			}
		}
		else if (roomSlots.Length == 3)
		{
			RoomSlotModel firstSlot = roomSlots[0];
			RoomSlotModel secondSlot = roomSlots[1];
			RoomSlotModel thirdSlot = roomSlots[2];
			if (isValidSlotCharacter(firstSlot) && isValidSlotCharacter(secondSlot) && isValidSlotCharacter(thirdSlot))
			{
				List<UserCharacterModel> firstParty = new List<UserCharacterModel>(firstSlot.party_characters);
				candidateBattleCharacters.Add(firstParty[firstSlot.leader_number - 1]);
				// These slots lose no member, so their arrays are indexed directly without a copy.
				candidateBattleCharacters.Add(secondSlot.party_characters[secondSlot.leader_number - 1]);
				candidateBattleCharacters.Add(thirdSlot.party_characters[thirdSlot.leader_number - 1]);
				firstParty.RemoveAt(firstSlot.leader_number - 1);
				candidateBattleCharacters.Add(firstParty[0]);
			}
		}
		else if (roomSlots.Length == 4)
		{
			RoomSlotModel firstSlot = roomSlots[0];
			RoomSlotModel secondSlot = roomSlots[1];
			RoomSlotModel thirdSlot = roomSlots[2];
			RoomSlotModel fourthSlot = roomSlots[3];
			if (isValidSlotCharacter(firstSlot) && isValidSlotCharacter(secondSlot) && isValidSlotCharacter(thirdSlot) && isValidSlotCharacter(fourthSlot))
			{
				candidateBattleCharacters.Add(firstSlot.party_characters[firstSlot.leader_number - 1]);
				candidateBattleCharacters.Add(secondSlot.party_characters[secondSlot.leader_number - 1]);
				candidateBattleCharacters.Add(thirdSlot.party_characters[thirdSlot.leader_number - 1]);
				candidateBattleCharacters.Add(fourthSlot.party_characters[fourthSlot.leader_number - 1]);
			}
		}
		// With one valid player this becomes the fourth entry; two or more valid players already
		// fill all four.
		if (candidateBattleCharacters.Count < 4 && helper != null && helper.leader_character != null)
		{
			candidateBattleCharacters.Add(helper.leader_character);
		}
		// Pads to four so the count matches fourPlayerSlots in InstantiateEntryReceptionViews.
		while (candidateBattleCharacters.Count < 4)
		{
			candidateBattleCharacters.Add(null);
		}
		InstantiateEntryReceptionViews(fourPlayerSlots);
	}

	/// <summary>
	/// Takes one leader per slot for up to two slots; an invalid first slot is skipped, so the
	/// second leader moves to index 0.
	/// </summary>
	private void FriendModeInitialize()
	{
		multiModeSlotsContainer.SetActive(false);
		friendModeSlotsContainer.SetActive(true);
		if (roomSlots.Length > 0)
		{
			RoomSlotModel roomSlotModel = roomSlots[0];
			if (isValidSlotCharacter(roomSlotModel))
			{
				candidateBattleCharacters.Add(roomSlotModel.party_characters[roomSlotModel.leader_number - 1]);
			}
			if (roomSlots.Length > 1)
			{
				RoomSlotModel secondSlot = roomSlots[1];
				if (isValidSlotCharacter(secondSlot))
				{
					candidateBattleCharacters.Add(secondSlot.party_characters[secondSlot.leader_number - 1]);
				}
			}
		}
		// Pads to two so the count matches twoPlayerSlots.
		while (candidateBattleCharacters.Count < 2)
		{
			candidateBattleCharacters.Add(null);
		}
		InstantiateEntryReceptionViews(twoPlayerSlots);
	}

	/// <summary>
	/// Replaces each container's item with a fresh prefab instance showing
	/// candidateBattleCharacters[i] and, where a member exists, roomSlots[i]. When the counts
	/// differ it returns early and keeps the old items and list.
	/// </summary>
	private void InstantiateEntryReceptionViews(GameObject[] slotContainers)
	{
		if (slotContainers == null || slotContainers.Length <= 0 || slotContainers.Length != candidateBattleCharacters.Count)
		{
			return;
		}
		entryReceptionItems.Clear();
		for (int i = 0; i < slotContainers.Length; i++)
		{
			GameObject gameObject = slotContainers[i];
			EntryReceptionItemView[] componentsInChildren = gameObject.GetComponentsInChildren<EntryReceptionItemView>();
			foreach (EntryReceptionItemView entryReceptionItemView in componentsInChildren)
			{
				// Object.Destroy takes effect at the end of the frame, so the new item is read
				// from itemObject rather than searched in the container.
				Object.Destroy(entryReceptionItemView.gameObject);
			}
			GameObject itemObject = NGUITools.AddChild(gameObject, entryReceptionItemPrefab.gameObject);
			EntryReceptionItemView componentInChildren = itemObject.GetComponentInChildren<EntryReceptionItemView>();
			// Null components are added as well, keeping indices aligned with the slots;
			// UpdateRoomMemberPreparedStatus skips them.
			entryReceptionItems.Add(componentInChildren);
			if (componentInChildren != null)
			{
				componentInChildren.onLongPressCharacterIconSlot = OnLongPressCharacterIcon;
				UserCharacterModel displayCharacter = candidateBattleCharacters[i];
				// Slots past the joined members get no player slot and show only their padded
				// character.
				if (i < roomSlots.Length)
				{
					SetUserSlot(componentInChildren, roomSlots[i], displayCharacter, i + 1, roomSlots[i].user.id == SingletonMonoBehaviour<GameController>.Instance.user.id);
				}
				else
				{
					SetUserSlot(componentInChildren, null, displayCharacter, i + 1);
				}
			}
		}
	}

	private void SetUserSlot(EntryReceptionItemView itemView, RoomSlotModel userSlot, UserCharacterModel displayCharacter, int playerNumber, bool isMyself = false)
	{
		itemView.playerNumber = playerNumber;
		itemView.displayCharacter = displayCharacter;
		itemView.isMyself = isMyself;
		itemView.playerSlot = userSlot;
		// Marks the change as internal, scrolls party edit to the current party, and on back
		// restores the UI delegates and sends a changed full party unless OnUpdatedParty already
		// did.
		itemView.onClickPartyEditButton = delegate
		{
			toPartyEdit = true;
			hasPartyUpdating = false;
			System.Action<ViewController> arg = delegate(ViewController vc)
			{
				PartyEditView partyEditView = vc as PartyEditView;
				// party_number is 1-based while the scroll index is 0-based.
				partyEditView.ScrollToSpecifiedParty(selectedParty.party_number - 1, true);
			};
			System.Action<ViewController> updated = delegate(ViewController vc)
			{
				if (((PartyEditView)vc).IsBackButtonClick())
				{
					SetUIDelegate();
					if (!hasPartyUpdating)
					{
						UserPartyModel currentSelectedParty = GetCurrentSelectedParty();
						// Comparing party_number means reselecting the same party sends nothing.
						if (currentSelectedParty != null && currentSelectedParty.isFull && currentSelectedParty.party_number != selectedParty.party_number)
						{
							selectedParty = currentSelectedParty;
							StartCoroutine(UpdateSelectedParty(selectedParty.id));
						}
					}
				}
				Object.Destroy(vc.gameObject);
			};
			// onTransitionView must be set before ChangeView.
			guiController.onTransitionView = guiController.ShowPartyEditView;
			guiController.ChangeView(arg, updated, false);
		};
		itemView.Initialize(multiModeCategory, mstStageId);
	}

	/// <summary>
	/// Accepts a slot with at least three party characters and leader_number 1 to 3, so
	/// leader_number - 1 is a valid index; 0 or 4 are rejected.
	/// </summary>
	private bool isValidSlotCharacter(RoomSlotModel slot)
	{
		if (slot == null)
		{
			return false;
		}
		if (slot.party_characters == null)
		{
			return false;
		}
		if (slot.party_characters.Length < 3)
		{
			return false;
		}
		if (slot.leader_number <= 0 || slot.leader_number > 3)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Sends the chosen party to the server and polls until either callback runs. A failure leaves
	/// updatedRoomMembers null, so nothing changes.
	/// </summary>
	private IEnumerator UpdateSelectedParty(int updatedPartyId)
	{
		RoomMembers updatedRoomMembers = null;
		bool isFinished = false;
		RoomModel.UpdateParty(roomMembers.id, updatedPartyId, delegate(RoomMembers members)
		{
			updatedRoomMembers = members;
			isFinished = true;
		}, delegate
		{
			isFinished = true;
		});
		while (!isFinished)
		{
			yield return 0;
		}
		// Skipped when the room was left while waiting.
		if (SingletonMonoBehaviour<MultiPlayController>.Instance.isJoinedRoom && updatedRoomMembers != null)
		{
			if (multiModeCategory == MultiPlayController.Mode.VsFriend)
			{
				// The reply's entries come first and every current entry that is not the local
				// user is appended after them, which carries the opponent over.
				List<RoomSlotModel> currentJoinedUser = new List<RoomSlotModel>(roomMembers.joined_users);
				List<RoomSlotModel> updatedJoinedUser = new List<RoomSlotModel>(updatedRoomMembers.joined_users);
				foreach (RoomSlotModel originalJoinedUser in currentJoinedUser)
				{
					if (originalJoinedUser != null && originalJoinedUser.user.id != SingletonMonoBehaviour<GameController>.Instance.user.id)
					{
						updatedJoinedUser.Add(originalJoinedUser);
					}
				}
				updatedRoomMembers.joined_users = updatedJoinedUser.ToArray();
				roomMembers = updatedRoomMembers;
				// Runs only with friend battle data and an opponent present.
				if (roomFriendBattle != null && roomMembers.joined_users.Length > 1)
				{
					UserPartyModel updatedParty = System.Array.Find(SingletonMonoBehaviour<GameController>.Instance.user.parties, delegate(UserPartyModel t)
					{
						return t.id == updatedPartyId;
					});
					if (updatedParty != null && updatedParty.isFull)
					{
						// Own characters are located in room_characters by user id; when their
						// count matches the party, the members replace them in order, for example
						// positions 3, 4 and 5 take members 0, 1 and 2.
						List<int> ownCharacterIndexs = new List<int>();
						List<UserCharacterModel> roomCharacters = new List<UserCharacterModel>(roomFriendBattle.room_characters);
						for (int j = 0; j < roomCharacters.Count; j++)
						{
							UserCharacterModel userCharacter = roomFriendBattle.room_characters[j];
							if (userCharacter != null && userCharacter.user_id == SingletonMonoBehaviour<GameController>.Instance.user.id)
							{
								ownCharacterIndexs.Add(j);
							}
						}
						if (ownCharacterIndexs.Count == updatedParty.partyMembers.Length)
						{
							for (int i = 0; i < updatedParty.partyMembers.Length; i++)
							{
								UserCharacterModel currentCharacter = updatedParty.partyMembers[i];
								if (currentCharacter != null)
								{
									// RemoveAt followed by Insert at the same index replaces one
									// entry; null members keep the old character.
									roomCharacters.RemoveAt(ownCharacterIndexs[i]);
									roomCharacters.Insert(ownCharacterIndexs[i], currentCharacter);
								}
							}
						}
						roomFriendBattle.room_characters = roomCharacters.ToArray();
						// A host writes its own party into room2 and a guest into room1;
						// OnUpdatePartySync copies the other side the matching way, room1 on a
						// host and room2 on a guest.
						if (roomMode == RoomMode.Host)
						{
							UpdateRoomPartyDataFromParty(roomFriendBattle.party.room2, updatedParty);
						}
						else
						{
							UpdateRoomPartyDataFromParty(roomFriendBattle.party.room1, updatedParty);
						}
					}
					// The ring broadcast reaches the opponent's OnUpdatePartySync.
					SingletonMonoBehaviour<MultiPlayController>.Instance.UpdatePartySyncBroadcastInRing(JsonConvert.SerializeObject(roomMembers), roomFriendBattle, SingletonMonoBehaviour<GameController>.Instance.user.id);
				}
			}
			else
			{
				roomMembers = updatedRoomMembers;
				// Other modes replace the whole member list and broadcast it in the room.
				SingletonMonoBehaviour<MultiPlayController>.Instance.UpdatePartySyncBroadcastInRoom(JsonConvert.SerializeObject(roomMembers), SingletonMonoBehaviour<GameController>.Instance.user.id);
			}
			UpdateMainUI();
		}
	}

	private void LeaveRoom()
	{
		// Yes locks input, leaves and starts the five-second fallback; No restores the UI
		// delegates.
		exitRoomConfirmDialog = ConfirmDialog.Generate(navigationController, Localization.Get(LocalizationKey.MultiPlayRoomExitConfirm), ConfirmDialog.ButtonStyle.YesNo, true);
		exitRoomConfirmDialog.onYes = delegate
		{
			// The lock is released in OnLeaveRoomOwn or OnLeaveRoomOwnByFooter.
			SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(base.gameObject);
			if (multiModeCategory == MultiPlayController.Mode.VsFriend)
			{
				isLeaveOwnRoomFriendBattle = true;
			}
			SingletonMonoBehaviour<MultiPlayController>.Instance.LeaveRoom();
			exitRoomConfirmDialog = null;
			// Closes a match-ready dialog and stops its timer if one is open.
			CloseMatchReadyDialog();
			StartCoroutine(WaitForLeaveRoomTimeout());
		};
		exitRoomConfirmDialog.onNo = delegate
		{
			// Drops any add-diamond handler and reinstalls the delegates.
			guiController.OnDispAddDiamondView = null;
			SetUIDelegate();
			exitRoomConfirmDialog = null;
		};
	}

	/// <summary>
	/// Final cleanup: unlock, notify, clear delegates, remove the view and dispose the stock
	/// controller. Reached from the own-leave callback or from WaitForLeaveRoomTimeout.
	/// </summary>
	private void OnLeaveRoomOwn()
	{
		if (this == null)
		{
			return;
		}
		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(base.gameObject);
		if (onLeaveRoom != null)
		{
			onLeaveRoom();
		}
		ClearUIDelegate();
		Remove();
		userLeftEventStockController.Dispose();
	}

	/// <summary>
	/// Keeps the view: unlocks, notifies, restores the default leave handler and retries the view
	/// change that OnChangeView held back, then clears onChangeView.
	/// </summary>
	private void OnLeaveRoomOwnByFooter()
	{
		if (this == null)
		{
			return;
		}
		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(base.gameObject);
		if (onLeaveRoom != null)
		{
			onLeaveRoom();
		}
		SingletonMonoBehaviour<MultiPlayController>.Instance.onLeaveRoomOwn = OnLeaveRoomOwn;
		guiController.RetryChangeView();
		guiController.onChangeView = null;
		userLeftEventStockController.Dispose();
	}

	/// <summary>
	/// Ignored for a host outside VsFriend, after the local user left a friend room, or while
	/// character detail covers the inactive view, whose back handler checks IsAlreadyDestroyedRoom
	/// instead.
	/// </summary>
	private void OnDestroyedRoom()
	{
		if (this == null)
		{
			return;
		}
		if (multiModeCategory != MultiPlayController.Mode.VsFriend && IsRoomHost())
		{
			return;
		}
		if (isLeaveOwnRoomFriendBattle)
		{
			return;
		}
		if (characterDetailViewController != null && !base.gameObject.activeSelf)
		{
			return;
		}
		if (onLeaveRoom != null)
		{
			onLeaveRoom();
		}
		CloseMatchReadyDialog();
		if (exitRoomConfirmDialog != null)
		{
			guiController.OnDispAddDiamondView = null;
			exitRoomConfirmDialog.Remove();
			exitRoomConfirmDialog = null;
		}
		// VsFriend calls the leave API before its message; other modes show the owner-destroyed
		// message at once.
		if (multiModeCategory == MultiPlayController.Mode.VsFriend)
		{
			StartCoroutine(CallLeaveRoomAPI());
		}
		else
		{
			ShowDestroyedRoomConfirmDialog(Localization.Format(LocalizationKey.MultiPlayMessageOwnerDestroyedRoom));
		}
	}

	/// <summary>
	/// Success and failure both end the wait, so the message appears either way.
	/// </summary>
	private IEnumerator CallLeaveRoomAPI()
	{
		bool isFinished = false;
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(base.gameObject);
		RoomModel.LeaveRoom(roomMembers.id, delegate
		{
			isFinished = true;
		}, delegate
		{
			isFinished = true;
		});
		while (!isFinished)
		{
			yield return 0;
		}
		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(base.gameObject);
		ShowDestroyedRoomConfirmDialog(Localization.Format(LocalizationKey.BattleDisconnectAntiHostConnectVs));
	}

	private void ShowDestroyedRoomConfirmDialog(string message)
	{
		// OK clears the delegates and removes the view.
		ConfirmDialog confirmDialog = ConfirmDialog.Generate(navigationController, string.Empty, message, ConfirmDialog.ButtonStyle.Ok, true);
		confirmDialog.onOk = delegate
		{
			ClearUIDelegate();
			Remove();
		};
	}

	private void OnUpdateRoomMember(MemberChangeSync.Data data)
	{
		// Ignored while paused, because OnApplicationPause refetches the members on resume.
		if (this == null || SingletonMonoBehaviour<MultiPlayController>.Instance.IsApplicationPause)
		{
			return;
		}
		if (!base.gameObject.activeInHierarchy)
		{
			base.gameObject.SetActive(true);
		}
		// VsFriend rooms do not refetch members here.
		if (multiModeCategory != MultiPlayController.Mode.VsFriend)
		{
			StartCoroutine(GetJoinUsers());
		}
	}

	/// <summary>
	/// Refetches members, clears the pause flag in both callbacks, drops ready ids of departed
	/// members, rebuilds the UI, and lets the host rebroadcast the ready list.
	/// </summary>
	private IEnumerator GetJoinUsers()
	{
		RoomMembers joinedRoomMembers = null;
		bool isFinished = false;
		RoomModel.GetJoinedUsers(roomMembers.id, delegate(RoomMembers updatedRoomMembers)
		{
			joinedRoomMembers = updatedRoomMembers;
			isFinished = true;
			if (SingletonMonoBehaviour<MultiPlayController>.Instance.IsApplicationPause)
			{
				SingletonMonoBehaviour<MultiPlayController>.Instance.IsApplicationPause = false;
			}
		}, delegate
		{
			isFinished = true;
			if (SingletonMonoBehaviour<MultiPlayController>.Instance.IsApplicationPause)
			{
				SingletonMonoBehaviour<MultiPlayController>.Instance.IsApplicationPause = false;
			}
		});
		while (!isFinished)
		{
			yield return 0;
		}
		// On failure the previous roomMembers stays.
		if (joinedRoomMembers != null)
		{
			roomMembers = joinedRoomMembers;
		}
		// Example: ready ids [5, 7] with user 7 gone become [5].
		List<int> existPreparedMember = new List<int>();
		foreach (int id in prepareFinishedMembers)
		{
			if (IsUserMember(id))
			{
				existPreparedMember.Add(id);
			}
		}
		prepareFinishedMembers = existPreparedMember;
		UpdateMainUI();
		UpdateRoomMemberPreparedStatus();
		if (SingletonMonoBehaviour<MultiPlayController>.Instance.isJoinedRoom && IsRoomHost())
		{
			// Guests replace their ready lists with this one in OnPreparedUsersSync.
			SingletonMonoBehaviour<MultiPlayController>.Instance.PreparedUserSyncBroadcastInRoom(prepareFinishedMembers.ToArray(), SingletonMonoBehaviour<GameController>.Instance.user.id);
		}
	}

	private bool IsUserMember(int userID)
	{
		for (int i = 0; i < roomMembers.joined_users.Length; i++)
		{
			if (roomMembers.joined_users[i].user.id == userID)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Example: four joined with three ready passes the count check, since the host is not counted.
	/// VsCpu and VsFriend need two or more members; VsPlayers needs a helper but may start alone;
	/// VsFriend skips the ready count.
	/// </summary>
	private bool canStartBattle()
	{
		if (roomMembers == null)
		{
			return false;
		}
		if (roomMembers.joined_users == null)
		{
			return false;
		}
		if (roomMembers.joined_users.Length <= 0)
		{
			return false;
		}
		if (multiModeCategory != MultiPlayController.Mode.VsFriend && prepareFinishedMembers.Count != roomMembers.joined_users.Length - 1)
		{
			return false;
		}
		switch (multiModeCategory)
		{
		case MultiPlayController.Mode.VsCpu:
		case MultiPlayController.Mode.VsFriend:
			if (roomMembers.joined_users.Length <= 1)
			{
				return false;
			}
			break;
		case MultiPlayController.Mode.VsPlayers:
			if (helper == null)
			{
				return false;
			}
			break;
		// Invalid fails; any other mode value falls through to true.
		case MultiPlayController.Mode.Invalid:
			return false;
		}
		return true;
	}

	private void OnClickOKButton_RoomHost()
	{
		if (!canStartBattle())
		{
			return;
		}
		if (multiModeCategory == MultiPlayController.Mode.VsCpu)
		{
			// Starts listening for and broadcasting user-left events for all joined ids before the
			// start request.
			userLeftEventStockController.StartListenAndBroadcastUserLeftEvent(CreateUserIDArray());
			// A stage whose event has ended shows an error and no battle begins.
			if (EventTimeOutCheck())
			{
				ConfirmDialog.Generate(navigationController, Localization.Format(LocalizationKey.ErrorTitle), Localization.Get(LocalizationKey.ErrorMessageEventTimeOutCommon) + Localization.Get(LocalizationKey.ErrorMessageEventTimeOutQuest), ConfirmDialog.ButtonStyle.NotCloseOk, false);
			}
			else
			{
				// Success arrives through onBeginVsCpuBattle; the failure callback broadcasts the
				// failure to guests, resets the gateway and shows an error.
				SingletonMonoBehaviour<MultiPlayController>.Instance.BeginBattle_VsCpu(mstStageId, CreateUserDataArray(), candidateBattleCharacters.ToArray(), SingletonMonoBehaviour<GameController>.Instance.user.castle_hp_max, selectedParty, delegate
				{
					SingletonMonoBehaviour<MultiPlayController>.Instance.BeginVsCpuFailBroadcastInRoom(SingletonMonoBehaviour<GameController>.Instance.user.id);
					OnBeginVsCPUFail();
					ShowBattleErrorConfimDialog();
				});
			}
		}
		else if (multiModeCategory == MultiPlayController.Mode.VsPlayers)
		{
			// The match result arrives through OnBeginVsPlayersBattle.
			alreadyMatchedVsPlayersBattle = false;
			SingletonMonoBehaviour<MultiPlayController>.Instance.BeginBattle_VsMultiPlayers(delegate
			{
				CloseMatchReadyDialog();
				ShowBattleErrorConfimDialog();
			});
		}
		else if (multiModeCategory == MultiPlayController.Mode.VsFriend)
		{
			StartCoroutine(HostStartBattleFriend());
		}
	}

	/// <summary>
	/// True only when the stage has an event id, the event exists and its stop_at lies before the
	/// local now; DateTime.Parse throws on text it cannot read.
	/// </summary>
	private bool EventTimeOutCheck()
	{
		MstStage mst = MstStage.FindByID(mstStageId);
		if (mst != null && mst.mst_stage_event_id.HasValue)
		{
			MstStageEvent mstStageEvent = MstStageEvent.FindByID(mst.mst_stage_event_id.Value);
			if (mstStageEvent != null)
			{
				System.DateTime stopAt = System.DateTime.Parse(mstStageEvent.stop_at);
				System.DateTime now = System.DateTime.Now;
				if (stopAt.CompareTo(now) == -1)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Disposes and recreates the gateway and stock controller; guests also get here through
	/// onBeginVsCpuBattleFail.
	/// </summary>
	private void OnBeginVsCPUFail()
	{
		userLeftEventStockController.Dispose();
		SingletonMonoBehaviour<BattleEventGatewayController>.Instance.Dispose();
		SingletonMonoBehaviour<BattleEventGatewayController>.Instance.Init(true);
		userLeftEventStockController = new UserLeftEventStockController(MultiPlayController.Mode.VsCpu);
	}

	/// <summary>
	/// Users in joined-slot order, as passed to BeginBattle_VsCpu.
	/// </summary>
	private RoomSlotModel.User[] CreateUserDataArray()
	{
		List<RoomSlotModel.User> list = new List<RoomSlotModel.User>();
		RoomSlotModel[] source = roomMembers.joined_users;
		foreach (RoomSlotModel roomSlotModel in source)
		{
			list.Add(roomSlotModel.user);
		}
		return list.ToArray();
	}

	private int[] CreateUserIDArray()
	{
		List<int> list = new List<int>();
		RoomSlotModel[] source = roomMembers.joined_users;
		foreach (RoomSlotModel roomSlotModel in source)
		{
			list.Add(roomSlotModel.user.id);
		}
		return list.ToArray();
	}

	/// <summary>
	/// Toggles the guest's readiness; ignored while waiting for a match or before the slot items
	/// exist.
	/// </summary>
	private void OnClickOKButton_RoomGuest()
	{
		if (roomMembers == null || roomSlots == null || roomSlots.Length <= 0 || roomStatus == RoomStatus.MatchingBattleWaiting || entryReceptionItems == null || entryReceptionItems.Count <= 0)
		{
			return;
		}
		EntryReceptionItemView entryReceptionItemView = entryReceptionItems.Find((EntryReceptionItemView item) => item.playerSlot != null && item.playerSlot.user != null && item.playerSlot.user.id == SingletonMonoBehaviour<GameController>.Instance.user.id);
		if (entryReceptionItemView == null)
		{
			return;
		}
		// The broadcast flag is true only when this press made the player ready.
		bool flag = false;
		if (roomStatus == RoomStatus.PrepareInProgress)
		{
			roomStatus = RoomStatus.PrepareFinished;
			entryReceptionItemView.isPreparingFinished = true;
			okButtonLabel.text = Localization.Format(LocalizationKey.MultiPlayStatusPreparedRelease);
			flag = true;
		}
		else if (roomStatus == RoomStatus.PrepareFinished)
		{
			roomStatus = RoomStatus.PrepareInProgress;
			entryReceptionItemView.isPreparingFinished = false;
			okButtonLabel.text = Localization.Format(LocalizationKey.MultiPlayStatusPrepared);
		}
		// VsFriend broadcasts in the ring, other modes in the room.
		if (multiModeCategory == MultiPlayController.Mode.VsFriend)
		{
			SingletonMonoBehaviour<MultiPlayController>.Instance.PreparedBroadcastInRing(SingletonMonoBehaviour<GameController>.Instance.user.id, flag);
		}
		else
		{
			SingletonMonoBehaviour<MultiPlayController>.Instance.PreparedBroadcastInRoom(SingletonMonoBehaviour<GameController>.Instance.user.id, flag);
		}
	}

	private void OnPreparedUser(int userId, bool isPrepareFinished)
	{
		// Ids of zero or below are ignored.
		if (userId <= 0)
		{
			return;
		}
		if (roomMembers == null || roomSlots == null || roomSlots.Length <= 0 || roomStatus == RoomStatus.MatchingBattleWaiting || entryReceptionItems == null || entryReceptionItems.Count <= 0)
		{
			return;
		}
		// Keeps the list free of duplicates: present ids are removed only on false, absent ones
		// added only on true.
		if (prepareFinishedMembers.Contains(userId))
		{
			if (!isPrepareFinished)
			{
				prepareFinishedMembers.Remove(userId);
			}
		}
		else if (isPrepareFinished)
		{
			prepareFinishedMembers.Add(userId);
		}
		// The host re-evaluates its start button after each readiness change.
		if (IsRoomHost())
		{
			okButton.isEnabled = canStartBattle();
		}
		EntryReceptionItemView entryReceptionItemView = entryReceptionItems.Find((EntryReceptionItemView item) => item.playerSlot != null && item.playerSlot.user != null && item.playerSlot.user.id == userId);
		if (!(entryReceptionItemView == null))
		{
			entryReceptionItemView.isPreparingFinished = isPrepareFinished;
		}
	}

	/// <summary>
	/// Replaces the list with the positive ids the host sent (up to four), then reconciles the
	/// local player's entry with roomStatus and rebroadcasts when they differ. Example: local
	/// PrepareFinished but own id missing adds it and broadcasts true.
	/// </summary>
	private void OnPreparedUsersSync(RoomPreparedUserSync.Data data)
	{
		if (roomMembers == null || roomSlots == null || roomSlots.Length <= 0 || roomStatus == RoomStatus.MatchingBattleWaiting)
		{
			return;
		}
		prepareFinishedMembers.Clear();
		if (data.preparedUser1 > 0)
		{
			prepareFinishedMembers.Add(data.preparedUser1);
		}
		if (data.preparedUser2 > 0)
		{
			prepareFinishedMembers.Add(data.preparedUser2);
		}
		if (data.preparedUser3 > 0)
		{
			prepareFinishedMembers.Add(data.preparedUser3);
		}
		if (data.preparedUser4 > 0)
		{
			prepareFinishedMembers.Add(data.preparedUser4);
		}
		if (roomStatus == RoomStatus.PrepareFinished && !prepareFinishedMembers.Contains(SingletonMonoBehaviour<GameController>.Instance.user.id))
		{
			prepareFinishedMembers.Add(SingletonMonoBehaviour<GameController>.Instance.user.id);
			if (SingletonMonoBehaviour<MultiPlayController>.Instance.isJoinedRoom)
			{
				SingletonMonoBehaviour<MultiPlayController>.Instance.PreparedBroadcastInRoom(SingletonMonoBehaviour<GameController>.Instance.user.id, true);
			}
		}
		else if (roomStatus == RoomStatus.PrepareInProgress && prepareFinishedMembers.Contains(SingletonMonoBehaviour<GameController>.Instance.user.id))
		{
			prepareFinishedMembers.Remove(SingletonMonoBehaviour<GameController>.Instance.user.id);
			if (SingletonMonoBehaviour<MultiPlayController>.Instance.isJoinedRoom)
			{
				SingletonMonoBehaviour<MultiPlayController>.Instance.PreparedBroadcastInRoom(SingletonMonoBehaviour<GameController>.Instance.user.id, false);
			}
		}
		UpdateRoomMemberPreparedStatus();
	}

	/// <summary>
	/// Marks each item ready when its user id is in prepareFinishedMembers and not ready otherwise,
	/// empty slots included.
	/// </summary>
	private void UpdateRoomMemberPreparedStatus()
	{
		foreach (EntryReceptionItemView entryReceptionItem in entryReceptionItems)
		{
			if (!(entryReceptionItem == null))
			{
				if (entryReceptionItem.playerSlot != null && prepareFinishedMembers.Contains(entryReceptionItem.playerSlot.user.id))
				{
					entryReceptionItem.isPreparingFinished = true;
				}
				else
				{
					entryReceptionItem.isPreparingFinished = false;
				}
			}
		}
	}

	private void OnUpdatePartySync(string serializedParty, RoomFriendBattleModel updatedRoomFriendBattleModel)
	{
		RoomMembers newParty = JsonConvert.DeserializeObject<RoomMembers>(serializedParty);
		// VsFriend swaps in only the sender's entry, the first received one, at its existing
		// index; an unknown sender is ignored. Other modes replace the whole list.
		if (multiModeCategory == MultiPlayController.Mode.VsFriend)
		{
			List<RoomSlotModel> list = new List<RoomSlotModel>(roomMembers.joined_users);
			int num = list.FindIndex((RoomSlotModel t) => t.user.id == newParty.joined_users[0].user.id);
			if (num >= 0)
			{
				list.RemoveAt(num);
				list.Insert(num, newParty.joined_users[0]);
				roomMembers.joined_users = list.ToArray();
				roomSlots = roomMembers.joined_users;
			}
		}
		else
		{
			roomMembers = newParty;
		}
		// A host takes the opponent's room1 and a guest room2, matching UpdateSelectedParty.
		if (multiModeCategory == MultiPlayController.Mode.VsFriend && updatedRoomFriendBattleModel != null && roomFriendBattle != null)
		{
			roomFriendBattle.room_characters = updatedRoomFriendBattleModel.room_characters;
			if (roomMode == RoomMode.Host)
			{
				roomFriendBattle.party.room1 = updatedRoomFriendBattleModel.party.room1;
			}
			else
			{
				roomFriendBattle.party.room2 = updatedRoomFriendBattleModel.party.room2;
			}
		}
		if (!base.gameObject.activeInHierarchy)
		{
			base.gameObject.SetActive(true);
		}
		UpdateMainUI();
	}

	/// <summary>
	/// The setting is serialized into SerializeManager and saved, and the battle starts from the
	/// copy rebuilt from that response, with the live stock controller set on it again.
	/// </summary>
	private void OnBeginVsCpuBattle(RoomStageBattleModel roomStageBattle)
	{
		ClearUIDelegate();
		BattleSetting battleSetting = new BattleSetting(roomStageBattle, playerType, userLeftEventStockController);
		SerializeManager.responseData.response = BattleSetting.CreateSerializableData(battleSetting);
		SerializeManager.Serialize();
		BattleSetting deserializedSetting = BattleSetting.CreateBattleSetting(SerializeManager.responseData.response);
		deserializedSetting.userLeftEventStock = userLeftEventStockController;
		SingletonMonoBehaviour<GameController>.Instance.BeginBattle(deserializedSetting);
	}

	/// <summary>
	/// The game master gets a new stock controller listening for joins from the origin player list
	/// plus the online and left ids; others get a new controller that is not started. Both
	/// resubscribe to self-disconnection.
	/// </summary>
	private void OnBeginVsPlayersBattle(RoomRingBattleModel roomRingBattle, SocketIoManager.PlayersInRingModel players)
	{
		alreadyMatchedVsPlayersBattle = true;
		ClearUIDelegate();
		BattleSetting battleSetting = new BattleSetting(roomRingBattle, playerType, helper);
		if (battleSetting.roomRingBattle.IsGameMaster(SingletonMonoBehaviour<GameController>.Instance.user.id))
		{
			userLeftEventStockController.Dispose();
			userLeftEventStockController = new UserLeftEventStockController(MultiPlayController.Mode.VsPlayers);
			SingletonMonoBehaviour<BattleEventGatewayController>.Instance.Gateway.ResubscribeSelfDisconnectionEvent();
			List<int> list = new List<int>(players.online);
			list.AddRange(players.left);
			userLeftEventStockController.StartListenUserJoinEvent(players.origin, list.ToArray());
			battleSetting.userLeftEventStock = userLeftEventStockController;
		}
		else
		{
			userLeftEventStockController.Dispose();
			battleSetting.userLeftEventStock = new UserLeftEventStockController(MultiPlayController.Mode.VsPlayers);
			SingletonMonoBehaviour<BattleEventGatewayController>.Instance.Gateway.ResubscribeSelfDisconnectionEvent();
		}
		SingletonMonoBehaviour<GameController>.Instance.BeginBattle(battleSetting);
	}

	/// <summary>
	/// A host adds the opponent slot, rebuilds the UI and enables OK after a second; a guest starts
	/// the battle at once.
	/// </summary>
	private void OnBeginVsFriendBattle(RoomFriendBattleModel roomFriendBattle, SocketIoManager.PlayersInRingModel players)
	{
		if (roomMode == RoomMode.Host)
		{
			if (!base.gameObject.activeInHierarchy)
			{
				base.gameObject.SetActive(true);
			}
			this.roomFriendBattle = roomFriendBattle;
			friendBattlePlayers = players;
			SetFriendBattleRoomSlots(roomFriendBattle);
			UpdateMainUI();
			StartCoroutine(WaitForOKButtonEnable());
		}
		else
		{
			StartFriendBattle(roomFriendBattle, players);
		}
	}

	/// <summary>
	/// Same game-master split as OnBeginVsPlayersBattle, in VsFriend mode.
	/// </summary>
	private void StartFriendBattle(RoomFriendBattleModel roomFriendBattle, SocketIoManager.PlayersInRingModel players)
	{
		ClearUIDelegate();
		BattleSetting battleSetting = new BattleSetting(roomFriendBattle, helper);
		if (battleSetting.roomFriendBattle.IsGameMaster(SingletonMonoBehaviour<GameController>.Instance.user.id))
		{
			userLeftEventStockController.Dispose();
			userLeftEventStockController = new UserLeftEventStockController(MultiPlayController.Mode.VsFriend);
			SingletonMonoBehaviour<BattleEventGatewayController>.Instance.Gateway.ResubscribeSelfDisconnectionEvent();
			List<int> list = new List<int>(players.online);
			list.AddRange(players.left);
			userLeftEventStockController.StartListenUserJoinEvent(players.origin, list.ToArray());
			battleSetting.userLeftEventStock = userLeftEventStockController;
		}
		else
		{
			userLeftEventStockController.Dispose();
			battleSetting.userLeftEventStock = new UserLeftEventStockController(MultiPlayController.Mode.VsFriend);
			SingletonMonoBehaviour<BattleEventGatewayController>.Instance.Gateway.ResubscribeSelfDisconnectionEvent();
		}
		SingletonMonoBehaviour<GameController>.Instance.BeginBattle(battleSetting);
	}

	private void OnBeginWaitingMatching()
	{
		// Skipped while character detail covers the inactive view; its return handler shows the
		// dialog through IsBeginWaitingMatching.
		if (characterDetailViewController != null && !base.gameObject.activeSelf)
		{
			return;
		}
		if (!IsRoomHost())
		{
			ShowMatchReadyDialog();
		}
	}

	/// <summary>
	/// Guests only. A plain cancel closes the dialog, while a timeout switches it to timeout mode
	/// and leaves it for the user to confirm. Both reset to the host's member list with nobody
	/// ready.
	/// </summary>
	private void OnCanceledWaitingMatching(string serializedParty, bool isTimeout)
	{
		if (IsRoomHost())
		{
			return;
		}
		if (!isTimeout)
		{
			CloseMatchReadyDialog();
		}
		else if (matchReadyDialog != null && matchReadyDialog.CurrentViewMode != MatchReadyDialog.ViewMode.Timeout)
		{
			matchReadyDialog.CurrentViewMode = MatchReadyDialog.ViewMode.Timeout;
		}
		RoomMembers roomMembers = JsonConvert.DeserializeObject<RoomMembers>(serializedParty);
		this.roomMembers = roomMembers;
		roomStatus = RoomStatus.PrepareInProgress;
		prepareFinishedMembers.Clear();
		UpdateMainUI();
	}

	private void ShowBattleErrorConfimDialog()
	{
		ConfirmDialog.Generate(navigationController, string.Empty, Localization.Format(LocalizationKey.MultiPlayErrorStartBattle), ConfirmDialog.ButtonStyle.NotCloseOk, false);
	}

	/// <summary>
	/// Marks a footer move to the other menu as internal so OnChangeView lets it pass;
	/// OnRootViewChanged clears the flag afterwards.
	/// </summary>
	private void OnFooterButtonClicked(RootMenuState state)
	{
		toOtherMenu = state == RootMenuState.OtherMenu;
		if (toOtherMenu)
		{
			guiController.onRootViewChanged = OnRootViewChanged;
		}
	}

	private void OnRootViewChanged(RootMenuState state)
	{
		toOtherMenu = false;
		if (state == RootMenuState.OtherMenu)
		{
			SetUIDelegate();
		}
	}

	/// <summary>
	/// Installs OnDispAddDiamondView, which returns false; the leave dialog's No and the
	/// destroyed-room path clear it again.
	/// </summary>
	private void OnClickAddDiamondButton()
	{
		guiController.OnDispAddDiamondView = OnDispAddDiamondView;
	}

	private bool OnDispAddDiamondView()
	{
		return false;
	}

	/// <summary>
	/// VsPlayers only. Sets the waiting status, and once the dialog is created sets its mode, wires
	/// its buttons and starts the timeout coroutine.
	/// </summary>
	private void ShowMatchReadyDialog()
	{
		if (multiModeCategory != MultiPlayController.Mode.VsPlayers)
		{
			return;
		}
		roomStatus = RoomStatus.MatchingBattleWaiting;
		System.Action<ViewController> arg = delegate(ViewController vc)
		{
			matchReadyDialog = vc as MatchReadyDialog;
			matchReadyDialog.CurrentViewMode = (IsRoomHost() ? MatchReadyDialog.ViewMode.Host : MatchReadyDialog.ViewMode.Guest);
			matchReadyDialog.onClickCancelButton = CancelWaitingMatchingAction;
			matchReadyDialog.onClickTimeoutConfirmButton = CloseMatchReadyDialog;
			matchingTimeoutCoroutine = WaitForMatchingTimeout();
			StartCoroutine(matchingTimeoutCoroutine);
		};
		guiController.ShowMatchReadyDialog(arg, null);
	}

	private void CancelWaitingMatchingAction()
	{
		// After a match is made, only the timer is stopped.
		if (alreadyMatchedVsPlayersBattle)
		{
			if (matchingTimeoutCoroutine != null)
			{
				StopCoroutine(matchingTimeoutCoroutine);
			}
			return;
		}
		if (matchReadyDialog != null)
		{
			// Detaching the cancel handler stops repeated presses from sending more cancels.
			matchReadyDialog.onClickCancelButton = null;
		}
		// A host asks the server to cancel, a guest just resets locally; when state changes can't
		// be accepted, the player is offered leaving the room.
		if (SingletonMonoBehaviour<MultiPlayController>.Instance.canAcceptRoomStateChange)
		{
			if (IsRoomHost())
			{
				StartCoroutine(CancelWaitingMatchingRoomRing());
				return;
			}
			roomStatus = RoomStatus.PrepareInProgress;
			prepareFinishedMembers.Clear();
			UpdateMainUI();
		}
		else
		{
			SingletonMonoBehaviour<MultiPlayController>.Instance.onLeaveRoomOwn = OnLeaveRoomOwn;
			LeaveRoom();
		}
	}

	/// <summary>
	/// Can be called with no dialog open; both steps check for null first.
	/// </summary>
	private void CloseMatchReadyDialog()
	{
		if (matchingTimeoutCoroutine != null)
		{
			StopCoroutine(matchingTimeoutCoroutine);
		}
		if (matchReadyDialog != null)
		{
			matchReadyDialog.Remove();
			matchReadyDialog = null;
		}
	}

	private void SetUIDelegate()
	{
		// Delegates are installed only while in a room.
		if (SingletonMonoBehaviour<MultiPlayController>.Instance.isJoinedRoom)
		{
			guiController.onChangeView = OnChangeView;
			guiController.onClickFooterButton = OnFooterButtonClicked;
			guiController.OnClickAddDiamondButton = OnClickAddDiamondButton;
		}
	}

	private void ClearUIDelegate()
	{
		guiController.onChangeView = null;
		guiController.onClickFooterButton = null;
		guiController.OnClickAddDiamondButton = null;
	}

	private void OnLongPressCharacterIcon(CharacterIconSlot characterIconSlot)
	{
		// Empty icons ignore the long press.
		if (!(characterIconSlot == null) && characterIconSlot.character != null)
		{
			toCharacterDetail = true;
			ClearUIDelegate();
			System.Action<ViewController> arg = delegate(ViewController vc)
			{
				CharacterDetailView characterDetailView = vc as CharacterDetailView;
				characterDetailViewController = characterDetailView;
				characterDetailView.Initialize(characterIconSlot.character.userCharacterModel, CharacterDetailView.ShowMode.Default);
				characterDetailView.onBackView = delegate
				{
					characterDetailView.Remove();
				};
			};
			System.Action<ViewController> updated = delegate(ViewController vc)
			{
				CharacterDetailView characterDetailView = vc as CharacterDetailView;
				// On back, a room destroyed while away leaves like OnDestroyedRoom; otherwise the
				// delegates return. If matching began meanwhile, a guest now shows the dialog.
				if (characterDetailView.IsBackButtonClick())
				{
					if (characterDetailView.IsAlreadyDestroyedRoom())
					{
						if (onLeaveRoom != null)
						{
							onLeaveRoom();
						}
						ClearUIDelegate();
						Remove();
					}
					else
					{
						SetUIDelegate();
					}
				}
				else if (characterDetailView.IsBeginWaitingMatching() && !IsRoomHost())
				{
					ShowMatchReadyDialog();
				}
				characterDetailViewController = null;
				Object.Destroy(vc.gameObject);
			};
			guiController.onTransitionView = guiController.ShowCharacterDetailView;
			guiController.ChangeView(arg, updated, false);
		}
	}

	/// <summary>
	/// Host-side cancel: locks input, waits for the server and unlocks.
	/// </summary>
	private IEnumerator CancelWaitingMatchingRoomRing()
	{
		bool isFinished = false;
		ZaldeTia.HTTP err = null;
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(base.gameObject);
		SingletonMonoBehaviour<MultiPlayController>.Instance.CancelWaitingMatchingRoom(delegate(RoomMembers updatedRoomMembers)
		{
			isFinished = true;
			roomMembers = updatedRoomMembers;
		}, delegate(ZaldeTia.HTTP error)
		{
			isFinished = true;
			err = error;
		});
		while (!isFinished)
		{
			yield return 0;
		}
		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(base.gameObject);
		if (err != null)
		{
			// A 409 status shows nothing; other errors show a generic error and leave roomStatus
			// unchanged.
			if (err.response.StatusCode != 409)
			{
				ConfirmDialog.Generate(navigationController, LocalizationKey.ErrorTitle, Localization.Format(LocalizationKey.ErrorMessageUnknown), ConfirmDialog.ButtonStyle.NotCloseOk, false);
			}
		}
		else
		{
			// In timeout mode the dialog stays for the user to confirm; the flag is also broadcast
			// so guests mirror it.
			bool isTimeout = matchReadyDialog != null && matchReadyDialog.CurrentViewMode == MatchReadyDialog.ViewMode.Timeout;
			if (!isTimeout && !alreadyMatchedVsPlayersBattle)
			{
				CloseMatchReadyDialog();
			}
			SingletonMonoBehaviour<MultiPlayController>.Instance.CancelWaitingMatchingSyncBroadcastInRoom(JsonConvert.SerializeObject(roomMembers), SingletonMonoBehaviour<GameController>.Instance.user.id, isTimeout);
			roomStatus = RoomStatus.PrepareInProgress;
			prepareFinishedMembers.Clear();
			UpdateMainUI();
		}
	}

	/// <summary>
	/// After five seconds, unless the view was destroyed, it detaches the handler, tells the
	/// controller and runs the cleanup directly.
	/// </summary>
	private IEnumerator WaitForLeaveRoomTimeout()
	{
		yield return new WaitForSeconds(LEAVE_ROOM_BROADCAST_TIME_OUT);
		if (this == null)
		{
			yield break;
		}
		SingletonMonoBehaviour<MultiPlayController>.Instance.onLeaveRoomOwn -= OnLeaveRoomOwn;
		SingletonMonoBehaviour<MultiPlayController>.Instance.LeaveRoomTimeOut();
		OnLeaveRoomOwn();
	}

	/// <summary>
	/// After thirty seconds it stops unless still waiting with the dialog open. It switches the
	/// dialog to timeout; the host also cancels on the server and guests wait for its broadcast.
	/// </summary>
	private IEnumerator WaitForMatchingTimeout()
	{
		yield return new WaitForSeconds(WAITING_MATCHING_ROOM_RING_TIME_OUT);
		if (this == null || !SingletonMonoBehaviour<MultiPlayController>.Instance.isWaitingMatching || roomStatus != RoomStatus.MatchingBattleWaiting || matchReadyDialog == null)
		{
			yield break;
		}
		if (matchReadyDialog != null && matchReadyDialog.CurrentViewMode != MatchReadyDialog.ViewMode.Timeout)
		{
			matchReadyDialog.CurrentViewMode = MatchReadyDialog.ViewMode.Timeout;
		}
		if (IsRoomHost())
		{
			CancelWaitingMatchingAction();
		}
	}

	/// <summary>
	/// While paused the flag makes OnUpdateRoomMember skip events; on resume the members are
	/// refetched.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			SingletonMonoBehaviour<MultiPlayController>.Instance.IsApplicationPause = true;
		}
		else
		{
			StartCoroutine(GetJoinUsers());
		}
	}

	/// <summary>
	/// Builds the opponent's slot from the room1 user, with slot_no 2 and characters filtered by
	/// that user's id. Example: leader_number 2 takes characterArray[1] as the shown character. The
	/// slot is appended to joined_users.
	/// </summary>
	private void SetFriendBattleRoomSlots(RoomFriendBattleModel roomFriendBattle)
	{
		RoomSlotModel roomSlotModel = RoomSlotModel.CreateDummy();
		roomSlotModel.slot_no = 2;
		roomSlotModel.leader_number = roomFriendBattle.party.room1.leader_number;
		RoomSlotModel.User user = RoomSlotModel.User.CreateDummy();
		user.id = roomFriendBattle.user.room1[0].id;
		user.level = roomFriendBattle.user.room1[0].level;
		user.name = roomFriendBattle.user.room1[0].name;
		user.mst_prefecture_id = roomFriendBattle.user.room1[0].mst_prefecture_id;
		user.ring_rank = roomFriendBattle.host.room1.ring_rank;
		UserCharacterModel[] characterArray = System.Array.FindAll(roomFriendBattle.room_characters, (UserCharacterModel t) => t.user_id == user.id);
		user.mst_character_id = characterArray[roomSlotModel.leader_number - 1].mst_character_id;
		user.character_level = characterArray[roomSlotModel.leader_number - 1].level;
		roomSlotModel.user = user;
		roomSlotModel.party_characters = characterArray;
		List<RoomSlotModel> list = new List<RoomSlotModel>(roomMembers.joined_users);
		list.Add(roomSlotModel);
		roomMembers.joined_users = list.ToArray();
		roomSlots = roomMembers.joined_users;
	}

	/// <summary>
	/// Tries GameController's selected index when in range and full, then the party with
	/// selectedParty's id when full, then parties[0], which may not be full. Example: index 5 with
	/// four parties falls to the id lookup.
	/// </summary>
	private UserPartyModel GetCurrentSelectedParty()
	{
		UserPartyModel userPartyModel = null;
		int? currentSelectPartyIndex = SingletonMonoBehaviour<GameController>.Instance.currentSelectPartyIndex;
		if (currentSelectPartyIndex.HasValue && currentSelectPartyIndex.HasValue)
		{
			int index = SingletonMonoBehaviour<GameController>.Instance.currentSelectPartyIndex.Value;
			if (0 <= index && index < SingletonMonoBehaviour<GameController>.Instance.user.parties.Length)
			{
				userPartyModel = SingletonMonoBehaviour<GameController>.Instance.user.parties[index];
				if (userPartyModel != null && userPartyModel.isFull)
				{
					return userPartyModel;
				}
			}
		}
		userPartyModel = System.Array.Find(SingletonMonoBehaviour<GameController>.Instance.user.parties, (UserPartyModel party) => party.id == selectedParty.id);
		if (userPartyModel != null && userPartyModel.isFull)
		{
			return userPartyModel;
		}
		return SingletonMonoBehaviour<GameController>.Instance.user.parties[0];
	}

	/// <summary>
	/// Copies the leader and each character's position, the helper's included.
	/// </summary>
	private void UpdateRoomPartyDataFromParty(RoomPartyData room, UserPartyModel party)
	{
		room.leader_number = party.leader_number;
		room.character1_position_x = party.character1_position_x;
		room.character1_position_y = party.character1_position_y;
		room.character2_position_x = party.character2_position_x;
		room.character2_position_y = party.character2_position_y;
		room.character3_position_x = party.character3_position_x;
		room.character3_position_y = party.character3_position_y;
		room.helper_character_position_x = party.helper_character_position_x;
		room.helper_character_position_y = party.helper_character_position_y;
	}

	/// <summary>
	/// Takes the battle id from the server reply but keeps the rosters and parties gathered in the
	/// room, and tells the guest before starting locally, since the start raises the characters' HP
	/// in place.
	/// </summary>
	private IEnumerator HostStartBattleFriend()
	{
		bool isFinished = false;
		RoomFriendBattleModel friendBattleInformation = null;
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(base.gameObject);
		SingletonMonoBehaviour<MultiPlayController>.Instance.PreStartBattle_VsFriend(delegate(RoomFriendBattleModel model)
		{
			isFinished = true;
			friendBattleInformation = model;
		}, delegate
		{
			isFinished = true;
		});
		while (!isFinished)
		{
			yield return 0;
		}
		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(base.gameObject);
		if (friendBattleInformation != null)
		{
			friendBattleInformation.room_characters = roomFriendBattle.room_characters;
			friendBattleInformation.host = roomFriendBattle.host;
			friendBattleInformation.user = roomFriendBattle.user;
			friendBattleInformation.party = roomFriendBattle.party;
			friendBattleInformation.ranking = roomFriendBattle.ranking;
			friendBattleInformation.mstRing = roomFriendBattle.mstRing;
			friendBattleInformation.mstRingGimmickIds = roomFriendBattle.mstRingGimmickIds;
			SingletonMonoBehaviour<MultiPlayController>.Instance.FriendBattleHostStart(friendBattleInformation, friendBattlePlayers, SingletonMonoBehaviour<GameController>.Instance.user.id);
			StartFriendBattle(friendBattleInformation, friendBattlePlayers);
		}
		else
		{
			// battleStartButtonClicked stays set here until the next UpdateMainUI clears it.
			ConfirmDialog.Generate(navigationController, Localization.Get(LocalizationKey.ErrorMessageCommunication), ConfirmDialog.ButtonStyle.Ok, false);
		}
	}

	/// <summary>
	/// After one second enables OK when the opponent slot is present.
	/// </summary>
	private IEnumerator WaitForOKButtonEnable()
	{
		yield return new WaitForSeconds(1f);
		if (roomSlots != null && roomSlots.Length > 1)
		{
			okButton.isEnabled = true;
		}
	}
}
