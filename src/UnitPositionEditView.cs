/*
 * Lets the player drag party units to spots on a field and save them. Setting
 * UnitPositionEditView.party fills each UnitPositionEditItem with a member, icon slot and start
 * position, converted by UnitPositionEditUtil from 0..1 base coordinates into local offsets around
 * the centre of spawnerBase. Saving converts the items' current local positions back, sends a copy
 * of the party with UserPartyModel.UpdateParty and on success stores it in the user's parties.
 * While the user is in a multiplayer room the view hooks the GUI controller's change-view and
 * footer callbacks so leaving the screen first asks to leave the room.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;


/// <summary>
/// One draggable unit on the field; its sprite follows the item's transform each FixedUpdate.
/// </summary>
public class UnitPositionEditItem : MonoBehaviour
{

	[SerializeField] UI2DSprite unitSprite;
	[SerializeField] UISprite leaderSprite;
	UserCharacterModel _userCharacter;
	Vector3 _initPosition;
	bool _isLeader;
	
	public UserCharacterModel userCharacter {
		get{ return _userCharacter;}
		set{
			_userCharacter = value;
			// Assigning null stores it but keeps the previous thumbnail.
			if (_userCharacter != null) CharacterInitialize();
		}
	}
	
	public Vector3 initPosition {
		get{ return _initPosition;}
		set{
			_initPosition = value;
			// Setting a start position moves both the item and its sprite to it at once.
			PositionInitialize();
		}
	}
	public bool isLeader {
		get{ return _isLeader;}
		set{
			_isLeader = value;
			leaderSprite.cachedGameObject.SetActive (_isLeader);
		}
	}
	void CharacterInitialize ()
	{
		StartCoroutine (userCharacter.mstCharacter.LoadUnitThumbnail (sprite => {
			unitSprite.sprite2D = sprite;
		}));
	}
	
	void PositionInitialize ()
	{
		transform.localPosition = initPosition;
		unitSprite.transform.localPosition = initPosition;
	}
	
	void FixedUpdate ()
	{
		// Keeps the sprite at the item's local position, so dragging the item moves the sprite
		// with it.
		unitSprite.transform.localPosition = transform.localPosition;
	}
	
}




public class UnitPositionEditView : NavigationView
{
	
	[SerializeField] UIWidget[] characterIconWidgets;
	[SerializeField] UnitPositionEditItem[] partyCharacters;
	[SerializeField] UnitPositionEditItem helperCharacter;
	[SerializeField] UILabel partyNumberLabel;
	[SerializeField] GameObject spawnerBase;
	
	[SerializeField] Prefab characterIconSlotPrefab;
	
	/// <summary>
	/// When backButtonClick or toOtherMenu is set, OnChangeView lets a view change go ahead without
	/// the leave-room prompt.
	/// </summary>
	bool backButtonClick = false;
	bool toOtherMenu = false;
	public bool IsBackButtonClick ()
	{
		return backButtonClick;
	}
	public MenuSceneGUIController guiController;
	
	UserPartyModel _party;
	/// <summary>
	/// Setting a party rebuilds the whole screen, including new icon slots and the tutorial check;
	/// CallAPI sets it again with the server's result.
	/// </summary>
	public UserPartyModel party {
		get{ return _party;}
		set{ 
			_party = value;
			PartyInitialize ();
		}
	}
	
	float spawnerBaseWidth;
	float spawnerBaseHeight;
	
	void PartyInitialize ()
	{
		SetUIDelegate ();

		// Both position conversions depend on these sizes, so they are read before any item is
		// placed.
		spawnerBaseWidth = spawnerBase.GetComponent<UIWidget> ().localSize.x;
		spawnerBaseHeight = spawnerBase.GetComponent<UIWidget> ().localSize.y;
		
		partyNumberLabel.text = party.party_number.ToString ();
		
		// Uses the same i for partyCharacters, characterIconWidgets and partyMemberPositions, so
		// each needs at least as many entries as party.partyMembers.
		for (int i = 0; i < party.partyMembers.Length; i++) {
			UnitPositionEditItem item = partyCharacters [i];
			item.userCharacter = party.partyMembers [i];
			item.isLeader = party.IsLeader (party.partyMembers [i]);
			
			UIWidget widget = characterIconWidgets [i];
			CharacterIconSlot iconSlot = InstantiateView (widget.gameObject, characterIconSlotPrefab.gameObject) as CharacterIconSlot;
			ViewController.SetAnchorsToWidget (iconSlot.GetComponent<UIWidget>(), widget.gameObject, 0, 0, 0, 0);
			iconSlot.character = new Character (party.partyMembers [i]);
			
			Vector2 realPosition = party.partyMemberPositions [i];
			item.initPosition = UnitPositionEditUtil.ConvertToRealPosition (realPosition, spawnerBaseWidth, spawnerBaseHeight);
		}
		HelperInitialize ();
		ShowTutorialDescriptionDialog ();
	}
	
	void HelperInitialize ()
	{
		// The helper item only gets a position here; no character or leader flag is assigned.
		Vector2 realPosition = new Vector2 (party.helperCharacterPosition.x, party.helperCharacterPosition.y);
		helperCharacter.initPosition = UnitPositionEditUtil.ConvertToRealPosition (realPosition, spawnerBaseWidth, spawnerBaseHeight);
	}
	
	public void OnClickBackButton ()
	{
		BackToPartyEditView ();
	}
	
	public void OnClickSaveButton ()
	{
		// Only the success callback is passed, and the saved dialog and the return follow only a
		// successful request.
		StartCoroutine (CallAPI (success => {
			if (!success) {
				return;
			}
			ClearUIDelegate ();
			ConfirmDialog dialog = ConfirmDialog.Generate (guiController.navigationController, Localization.Get (LocalizationKey.UnitPositionEditSave), ConfirmDialog.ButtonStyle.NotCloseOk, true);
			dialog.DidDisappearDelegate = (vc) => {
				BackToPartyEditView ();
			};
		}));
	}
	
	public void OnClickHelpButton ()
	{
		// The help view passed back is destroyed through this callback.
		Action<ViewController> cb = delegate (ViewController _) {
			Destroy (_.gameObject);
		};
		guiController.ShowHelpView (HelpUrlList.FirstPosition, null, cb);
	}
	
	/// <summary>
	/// Converts each partyCharacters item's local position, in order, back to clamped 0..1 values
	/// on a copy, so _party stays unchanged until success. Either callback ends the wait, and
	/// onFinished receives whether the request succeeded.
	/// </summary>
	IEnumerator CallAPI (Action<bool> onFinished)
	{
		bool isFinished = false;
		bool isSuccess = false;
		
		UserPartyModel updatingParty = UserPartyModel.MakeCopy (_party);
		List<Vector2> updatedMemberPositions = new  List<Vector2> ();
		foreach (var item in partyCharacters) {
			updatedMemberPositions.Add (UnitPositionEditUtil.ConvertToBasePosition (item.transform.localPosition, spawnerBaseWidth, spawnerBaseHeight));
		}
		updatingParty.UpdateMemberPositions (updatedMemberPositions);
		updatingParty.UpdateHelperPosition (UnitPositionEditUtil.ConvertToBasePosition (helperCharacter.transform.localPosition, spawnerBaseWidth, spawnerBaseHeight));
		
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock (gameObject);
		UserPartyModel.UpdateParty (updatingParty, 
			party => {
				// The user's party list gets the sent copy at the 1-based index, while the view
				// itself takes the returned party.
				SingletonMonoBehaviour<GameController>.Instance.user.parties [party.party_number - 1] = updatingParty;
				this.party = party;
				if (SingletonMonoBehaviour<GameController>.Instance.onUpdatedParty != null) {
					SingletonMonoBehaviour<GameController>.Instance.onUpdatedParty ();
				}
				isSuccess = true;
				isFinished = true;
				return true;
			}, 
			http => {
				isSuccess = false;
				isFinished = true;
				return true;
			}
		);
		while (!isFinished) {
			yield return null;
		}
		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock (gameObject);
		
		if (onFinished != null) {
			onFinished (isSuccess);
		}
	}
	
	bool OnChangeView ()
	{
		// True lets the change go ahead outside a room, after the back button or while switching
		// to the other menu; otherwise it holds the change and prompts to leave the room.
		if (!SingletonMonoBehaviour<MultiPlayController>.Instance.isJoinedRoom || backButtonClick || toOtherMenu) {
			return true;
		}
		
		SingletonMonoBehaviour<MultiPlayController>.Instance.onLeaveRoomOwn = OnLeaveRoomOwnByFooter;
		LeaveRoom ();
		return false;
	}
	
	ConfirmDialog exitRoomConfirmDialog;
	void LeaveRoom ()
	{
		exitRoomConfirmDialog = ConfirmDialog.Generate (navigationController, Localization.Get (LocalizationKey.MultiPlayRoomExitConfirm), ConfirmDialog.ButtonStyle.YesNo, true);
		exitRoomConfirmDialog.onYes = viewController => {
			// Yes locks input and leaves the room; OnLeaveRoomOwnByFooter releases the lock and
			// retries the held view change. No re-registers the delegates.
			SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock (gameObject);
			SingletonMonoBehaviour<MultiPlayController>.Instance.LeaveRoom ();
			exitRoomConfirmDialog = null;
		};
		exitRoomConfirmDialog.onNo = viewController => {
			SetUIDelegate ();
			exitRoomConfirmDialog = null;
		};
	}
	
	void OnLeaveRoomOwnByFooter ()
	{
		// Returns if this view was destroyed before the leave callback arrived.
		if (this == null) {
			return;
		}
		
		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock (gameObject);
		guiController.RetryChangeView ();
		guiController.onChangeView = null;
	}
	
	void OnFooterButtonClicked (RootMenuState state)
	{
		// For OtherMenu the flag stays set until OnRootViewChanged clears it and re-registers the
		// delegates.
		toOtherMenu = state == RootMenuState.OtherMenu;
		if (toOtherMenu) {
			guiController.onRootViewChanged = this.OnRootViewChanged;
		}
	}
	
	void OnRootViewChanged (RootMenuState state)
	{
		toOtherMenu = false;
		if (state == RootMenuState.OtherMenu) {
			SetUIDelegate ();
		}
	}
	
	void OnDestroyedRoom ()
	{
		if (this == null) {
			return;
		}
		
		// A room destroyed while the leave prompt is open removes the prompt.
		if (exitRoomConfirmDialog != null) {
			guiController.OnDispAddDiamondView = null;
			exitRoomConfirmDialog.Remove ();
			exitRoomConfirmDialog = null;
		}
	}
	
	void SetUIDelegate ()
	{
		// Delegates are only registered inside a room; removing before adding keeps one
		// subscription when this runs more than once.
		if (!SingletonMonoBehaviour<MultiPlayController>.Instance.isJoinedRoom) {
			return;
		}
		
		guiController.onChangeView = this.OnChangeView;
		guiController.onClickFooterButton = OnFooterButtonClicked;
		SingletonMonoBehaviour<MultiPlayController>.Instance.onDestroyedRoom -= OnDestroyedRoom;
		SingletonMonoBehaviour<MultiPlayController>.Instance.onDestroyedRoom += OnDestroyedRoom;
	}
	
	void ClearUIDelegate ()
	{
		guiController.onChangeView = null;
		guiController.onClickFooterButton = null;
		SingletonMonoBehaviour<MultiPlayController>.Instance.onDestroyedRoom -= OnDestroyedRoom;
	}
	
	void BackToPartyEditView ()
	{
		// The flag makes OnChangeView allow this change without a prompt.
		backButtonClick = true;
		guiController.onTransitionView = guiController.BackPreviousView;
		guiController.ChangeView ();
	}
	
	void ShowTutorialDescriptionDialog ()
	{
		// The dialog shows when the status is null or false; OK reports CHECK_POINT_5 and marks
		// the status true in the completion callback.
		if (SingletonMonoBehaviour<GameController>.Instance.user.tutorial_position_status == null || !SingletonMonoBehaviour<GameController>.Instance.user.tutorial_position_status.Value) {
			Action<ViewController> onAfterShow = (_) => {
				TutorialDescriptionDialog tutorialDescriptionDialog = _ as TutorialDescriptionDialog;
				var textureList = new[] {
				TutorialTextureList.UnitPositionEditTexture
            };
				tutorialDescriptionDialog.Initialize (TutorialDescriptionDialog.StepViewMode.One, textureList);
				tutorialDescriptionDialog.onClickOKButton = () => {
					UserTutorialStatusModel.Update (TutorialManager.TutorialState.CHECK_POINT_5, null, null, null, (_1) => {
						SingletonMonoBehaviour<GameController>.Instance.user.tutorial_position_status = true;
					});
				};
			};
			guiController.ShowTutorialDescriptionDialog (onAfterShow, null);
		}
	}
	
	public override void DidDisappear ()
	{
		// Unhooks the callbacks so the GUI and room controller no longer call into this view.
		ClearUIDelegate ();
		base.DidDisappear ();
	}
	
}


public class UnitPositionEditUtil
{
	/// <summary>
	/// Base coordinates lie in 0..1 with 0.5 as the centre of spawnerBase.
	/// </summary>
	const float COORDINATE_MAX = 1f;
	const float COORDINATE_MIN = 0f;
	const float POINT_SYSTEM_CONVERSION_DELTA = 0.5f;
	
	//ベースのポジション（本家とおなじ）のを、画面サイズ依存に変換
	public static Vector3 ConvertToRealPosition (Vector3 inputPosition, float baseWidth, float baseHeight)
	{
		// Example: base (0.75, 0.25) with width 400 and height 300 gives (100, -75); z stays 0.
		Vector3 realPosition = new Vector3 {
			x = (inputPosition.x - POINT_SYSTEM_CONVERSION_DELTA) * baseWidth,
			y = (inputPosition.y - POINT_SYSTEM_CONVERSION_DELTA) * baseHeight,
		};
		return realPosition;
	}
	
	//画面サイズ依存のポジションを、ベースのポジション（本家とおなじ）に変換
	public static Vector3 ConvertToBasePosition (Vector3 inputPosition, float baseWidth, float baseHeight)
	{
		Vector3 position = new Vector3 ();
		// A zero size returns (0, 0, 0) instead of dividing by zero.
		if (baseWidth == 0 || baseHeight == 0) {
			return position;
		}
		
		// Inverse of ConvertToRealPosition: (100, -75) on 400 by 300 gives (0.75, 0.25); x 300
		// gives 1.25, which Validate clamps to 1.
		position.x = inputPosition.x / baseWidth + POINT_SYSTEM_CONVERSION_DELTA;
		position.y = inputPosition.y / baseHeight + POINT_SYSTEM_CONVERSION_DELTA;
		
		position.x = Validate (position.x);
		position.y = Validate (position.y);
		return position;
	}
	
	/// <summary>
	/// Clamps a value into COORDINATE_MIN..COORDINATE_MAX.
	/// </summary>
	static float Validate (float inputValue)
	{
		if (inputValue > COORDINATE_MAX) {
			return COORDINATE_MAX;
		} else if (inputValue < COORDINATE_MIN) {
			return COORDINATE_MIN;
		}
		
		return inputValue;
	}
}
