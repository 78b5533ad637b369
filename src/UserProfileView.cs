/*
 * Displays a player's profile: level, name, code, prefecture icon and region background, ring rank
 * and victories, comment, and the leader character's stats and leader skill. It also shows the
 * friend action that fits the current viewMode. user, leaderCharacter and isBackable must be set
 * before Start, since Initialize reads them once there. Setting viewMode re-runs
 * ShowCommandButton, so each friend flow updates its buttons just by assigning it. Friend actions
 * run GameController coroutines and, on success, replace GameController's userFriends or
 * userFriendsRequesting with new list copies.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ZaldeTia;

/// <summary>
/// ユーザープロフ
/// </summary>
public class UserProfileView : NavigationView
{
	/// <summary>
	/// User is the player's own profile with comment editing and ID copy. FriendRequest,
	/// FriendRequesting and FriendRemove each show the friend button with their own label.
	/// FriendRequestReceiving and Default fall to the default case and show none of these buttons.
	/// </summary>
	public enum ViewMode{
		User,
		FriendRequest,
		FriendRequesting,
		FriendRemove,
		FriendRequestReceiving,
		Default,
	}

	[SerializeField]
	private UILabel userLvLabel;
	[SerializeField]
	private UILabel userNameLabel;
	[SerializeField]
	private UILabel userIdLabel;
	[SerializeField]
	private UILabel userPrefectureLabel;
	[SerializeField]
	private UILabel userBattleRankLabel;
	[SerializeField]
	private UILabel userBattleVictoryCountLabel;
	[SerializeField]
	private UIInput userCommentLabel;
	[SerializeField]
	private UIWidget leaderCharacterPosition;
	[SerializeField]
	private UILabel leaderNameLabel;
	[SerializeField]
	private UILabel leaderLvLabel;
	[SerializeField]
	private UILabel leaderHPLabel;
	[SerializeField]
	private UILabel leaderPowerLabel;
	[SerializeField]
	private UILabel leaderPowToCasLabel;
	[SerializeField]
	private UILabel leaderDefenseLabel;
	[SerializeField]
	private UILabel leaderMoveLabel;
	[SerializeField]
	private UILabel leaderSkillNameLabel;
	[SerializeField]
	private UILabel leaderSkillDescriptionLabel;
	[SerializeField]
	private TypeIcon typeIcon;
	[SerializeField]
	private UIButton leaderSkillDetailButton;
	[SerializeField]
	private UIButton commentEditButton;
	[SerializeField]
	private UIButton commentSaveButton;
	[SerializeField]
	private UIButton friendCommandButton;
	[SerializeField]
	private UILabel friendCommandButtonLabel;
	[SerializeField]
	private UIWidget idWidget;
	[SerializeField]
	private GameObject copyIDButton;
	[SerializeField]
	private UIWidget[] prefectureBG;
	[SerializeField]
	private UISprite[] prefectureIcon;
	[SerializeField]
	private PageTitleWidget pageTitleWidget;
	[SerializeField]
	private Prefab characterIconSlotPrefab;
	[SerializeField]
	private Prefab leaderSkillDetailPrefab;

	private CharacterIconSlot leaderCharacterIconSlot;
	/// <summary>
	/// Descriptions of this length or longer are cut to 20 characters plus "..."; e.g. a
	/// 25-character description shows 23 characters.
	/// </summary>
	private readonly int LEADER_SKILL_DESCRIPTION_MAX_VIEWABLE_LENGTH = 21;

	public UserModel user { get; set; }
	public UserCharacterModel leaderCharacter { get; set; }

	private ViewMode _viewMode;
	/// <summary>
	/// Assigning, even the same value, refreshes the buttons at once; this also works before Start,
	/// since ShowCommandButton only touches serialized widgets.
	/// </summary>
	public ViewMode viewMode { 
		get{
			return _viewMode;
		}
		set{
			_viewMode = value;
			ShowCommandButton();
		}
	}

	private bool _isBackable;
	/// <summary>
	/// Passed to the page title in Initialize; OnClickBackButton does nothing while it is false.
	/// </summary>
	public bool isBackable {
		get{ return _isBackable;}
		set{ _isBackable = value;}
	}
	public MenuSceneGUIController guiController;
	/// <summary>
	/// Invoked after a removal, once the friend list has been fetched again.
	/// </summary>
	public Action onRemovedFriend;

	void Start ()
	{
		Initialize ();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Initialize()
	{
		userCommentLabel.onValidate = InputValidationUtil.Validate;

		// The leader icon is created under leaderCharacterPosition, anchored with zero offsets to
		// fill it, and given that widget's depth as its base.
		leaderCharacterIconSlot = InstantiateView (leaderCharacterPosition.gameObject,characterIconSlotPrefab.gameObject) as CharacterIconSlot;
		ViewController.SetAnchorsToWidget (leaderCharacterIconSlot.GetComponent<UIWidget>(),leaderCharacterPosition.gameObject,0,0,0,0);
		leaderCharacterIconSlot.AdjustWidgetsDepth (leaderCharacterPosition.depth);
		leaderCharacterIconSlot.onLongPress = OnLongPressCharacter;


		pageTitleWidget.Initialize (Localization.Get(LocalizationKey.UserProfileView), isBackable);

		// Without a user the profile labels keep their existing text, and button state depends
		// only on viewMode assignments.
		if (user != null) {
			ShowUserProfile ();
			ShowCommandButton();
			ShowLeaderSkillView();
		}

	}

	/// <summary>
	/// ユーザープロフィール表示
	/// </summary>
	void ShowUserProfile()
	{
		userLvLabel.text = user.level.ToString();
		userNameLabel.text = user.name;
		if (user.mstPrefecture != null) {
			userPrefectureLabel.text = user.mstPrefecture.name;
		}
		// OnClickIDCopyButton copies this label's text, so it must hold user.code.
		userIdLabel.text = user.code.ToString ();

		userBattleRankLabel.text = user.ring_rank.ToString();
		userBattleVictoryCountLabel.text = user.ring_victory_count.ToString();

		userCommentLabel.value = user.comment;
		userCommentLabel.defaultText = string.Empty;

		//都道府県アイコン
		for (int i = 0; i < prefectureIcon.Length; i++) {
			if (i == user.mst_prefecture_id - 1) {
				prefectureIcon[i].gameObject.SetActive (true);
			} else {
				prefectureIcon[i].gameObject.SetActive (false);
			}
		}

		//都道府県ID→0~2変換データ
		MstPrefectureRegion mstPlayerPrefectureRegion = MstPrefectureRegion.FindRegion (MstPrefecture.FindByID (user.mst_prefecture_id));
		//都道府県背景
		for (int i = 0; i < prefectureBG.Length; i++) {

			// The region id is likewise one-based, so region 1 shows prefectureBG[0].
			if (i == (mstPlayerPrefectureRegion.id - 1)) {
				prefectureBG[i].gameObject.SetActive (true);
			} else {
				prefectureBG[i].gameObject.SetActive (false);
			}
		}

		// Without a leader the stat labels keep their previous text.
		if (leaderCharacter != null) {
			leaderCharacterIconSlot.character = new Character(leaderCharacter);

			typeIcon.mstCharacterType = leaderCharacter.mstCharacter.mstCharacterType;
			leaderNameLabel.text = leaderCharacter.mstCharacter.name;
			// Shows the current level over the cap, level_max plus level_max_plus; e.g. level 30
			// with 50 and 10 reads "30/60". Each stat below likewise adds its _plus bonus.
			leaderLvLabel.text = leaderCharacter.level.ToString () + "/" + Convert.ToString(leaderCharacter.level_max_plus + leaderCharacter.mstCharacter.level_max);
			leaderHPLabel.text = Convert.ToString(leaderCharacter.hp +leaderCharacter.hp_plus);
			leaderPowerLabel.text = Convert.ToString(leaderCharacter.attack + leaderCharacter.attack_plus);
			leaderPowToCasLabel.text = Convert.ToString(leaderCharacter.castle_attack + leaderCharacter.castle_attack_plus);
			leaderDefenseLabel.text = Convert.ToString(leaderCharacter.defense + leaderCharacter.defense_plus);
			leaderMoveLabel.text = Convert.ToString(leaderCharacter.move + leaderCharacter.move_plus);
		}
	}

	/// <summary>
	/// viewMode によってボタン制御
	/// </summary>
	void ShowCommandButton()
	{
		// Only the User mode enables the comment input and shows the ID row and copy button.
		userCommentLabel.enabled = viewMode == ViewMode.User;
		idWidget.gameObject.SetActive(viewMode == ViewMode.User);
		copyIDButton.SetActive (viewMode == ViewMode.User);

		switch (viewMode) {
		case ViewMode.User:
			commentEditButton.gameObject.SetActive (true);
			commentSaveButton.gameObject.SetActive (true);
			friendCommandButton.gameObject.SetActive (false);
			break;

		case ViewMode.FriendRequest:
			commentEditButton.gameObject.SetActive (false);
			commentSaveButton.gameObject.SetActive (false);
			friendCommandButton.gameObject.SetActive (true);
			friendCommandButtonLabel.text = Localization.Format (LocalizationKey.FriendRequest);
			break;

		case ViewMode.FriendRequesting:
			commentEditButton.gameObject.SetActive (false);
			commentSaveButton.gameObject.SetActive (false);
			friendCommandButton.gameObject.SetActive (true);
			friendCommandButtonLabel.text = Localization.Format (LocalizationKey.FriendRequestingCancel);
			break;
			
		case ViewMode.FriendRemove:
			commentEditButton.gameObject.SetActive (false);
			commentSaveButton.gameObject.SetActive (false);
			friendCommandButton.gameObject.SetActive (true);
			friendCommandButtonLabel.text = Localization.Format (LocalizationKey.FriendRemove);
			break;

		default:
			commentEditButton.gameObject.SetActive (false);
			commentSaveButton.gameObject.SetActive (false);
			friendCommandButton.gameObject.SetActive (false);
			break;
		}
	}

	/// <summary>
	/// リーダースキル表示
	/// </summary>
	void ShowLeaderSkillView()
	{
		// With no leader or no leader skill, both skill labels are cleared and the detail button
		// hidden; otherwise the button keeps its current state.
		if (leaderCharacter == null ||
			leaderCharacter.mstCharacter.mstCharacterLeaderSkill == null) {
			leaderSkillNameLabel.text = string.Empty;
			leaderSkillDescriptionLabel.text = string.Empty;
			leaderSkillDetailButton.gameObject.SetActive (false);
			return;
		}

		var skill = leaderCharacter.mstCharacter.mstCharacterLeaderSkill;
		leaderSkillNameLabel.text = skill.name;

		var skillDescription = skill.description;
		if (skillDescription.Length >= LEADER_SKILL_DESCRIPTION_MAX_VIEWABLE_LENGTH) {
			skillDescription = skillDescription.Substring (0, LEADER_SKILL_DESCRIPTION_MAX_VIEWABLE_LENGTH - 1) + "...";
		}
		leaderSkillDescriptionLabel.text = skillDescription;
	}

	/// <summary>
	/// 戻るボタン
	/// </summary>
	public void OnClickBackButton()
	{
		// The back callback is assigned before ChangeView(null), so it is in place when ChangeView
		// runs.
		if(isBackable) {
			SeManager.instance.PlaySound(SeManager.SeType.se_ui_no);

			guiController.onTransitionView = guiController.BackPreviousView;
			guiController.ChangeView(null);
		}
	}

	/// <summary>
	/// コメントエディットボタン
	/// </summary>
	public void OnClickCommentEditButton()
	{
		if (user == null) {
			return;
		}
		// Both comment buttons do nothing until a user is set.
		userCommentLabel.isSelected = true;
	}

	/// <summary>
	/// コメント保存ボタン
	/// </summary>
	public void OnClickCommentSaveButton()
	{
		if (user == null) {
			return;
		}
		userCommentLabel.isSelected = false;
		// A request is sent only when the text differs from user.comment. Success needs no
		// callback, and a failure shows a communication error dialog.
		if (userCommentLabel.value.CompareTo (user.comment) != 0) {
			StartCoroutine (UpdateComment (null, () => {
				ShowConfirmDialog (Localization.Format (LocalizationKey.ErrorTitle),
					Localization.Format (LocalizationKey.ErrorMessageCommunication));
			}));
		}
	}

	/// <summary>
	/// ユーザーのコメント更新
	/// </summary>
	/// <returns>The comment.</returns>
	public IEnumerator UpdateComment(Action onSuccess, Action onError)
	{
		// The operation lock is held for this object while the request runs. It is released once
		// either callback sets isFinished, before onSuccess or onError is invoked. The text comes
		// from the input field and is sent through GameController's user, not this view's user.
		bool isFinished = false;
		bool isError = false;
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(this.gameObject);
		SingletonMonoBehaviour<GameController>.Instance.user.UpdateComment(userCommentLabel.value, () => {
			isFinished = true;
		}, () => {
			isFinished = true;
			isError = true;
		});

		while (!isFinished) {
			yield return 0;
		}
		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(this.gameObject);

		if (isError) {
			if (onError != null) {
				onError.Invoke ();
			}
		} else if (onSuccess != null) {
			onSuccess.Invoke();
		}
	}

	/// <summary>
	/// ビューID コピーボタン
	/// </summary>
	public void OnClickIDCopyButton()
	{
		// An empty label copies nothing and shows no dialog.
		if (!string.IsNullOrEmpty (userIdLabel.text)) {
			UniPasteBoard.SetClipBoardString (userIdLabel.text);
			ShowConfirmDialog (Localization.Format (LocalizationKey.UserIdCopyTitle), 
			                          Localization.Format (LocalizationKey.UserIdCopyConfirm));
		}
	}

	/// <summary>
	/// メインコマンドボタン
	/// </summary>
	public void OnClickFriendCommandButton()
	{
		if (viewMode == ViewMode.FriendRequest) { //申請
			// A request is refused with a dialog once the player's friend count has reached
			// friend_max.
			if (SingletonMonoBehaviour<GameController>.Instance.userFriends.Count >= SingletonMonoBehaviour<GameController>.Instance.user.friend_max) {
				ShowConfirmDialog (Localization.Format(LocalizationKey.ErrorTitle),
					Localization.Format (LocalizationKey.ErrorMessageFriendRequestAccept));
				return;
			}
			StartCoroutine (SingletonMonoBehaviour<GameController>.Instance.RequestFriend (user.id, 
				(requestingFriend) => {
					// A returned request switches the mode to FriendRequesting, which relabels the
					// button. It is appended to a copy of GameController.userFriendsRequesting,
					// and the copy replaces the shared list. A null result, the text callback and
					// HTTP errors each show an error dialog.
					if (requestingFriend != null) {
						viewMode = ViewMode.FriendRequesting;
						var userFriendsRequesting = new List<UserFriendRequestModel>(SingletonMonoBehaviour<GameController>.Instance.userFriendsRequesting);
						userFriendsRequesting.Add (requestingFriend);
						SingletonMonoBehaviour<GameController>.Instance.userFriendsRequesting = userFriendsRequesting; 
					} else {
						ShowConfirmDialog (Localization.Format(LocalizationKey.ErrorTitle),
							Localization.Format (LocalizationKey.ErrorMessageUnknown));
					}
				}
			, (string text) => {
				ShowConfirmDialog (Localization.Format(LocalizationKey.ErrorTitle),
					Localization.Format (LocalizationKey.ErrorMessageFriendRequestAccept));
			}
			, (ZaldeTia.HTTP error) => {
				ShowConfirmDialog (Localization.Format(LocalizationKey.ErrorTitle),
					Localization.Format (LocalizationKey.ErrorMessageUnknown));
			}
			, this.gameObject));

		} else if (viewMode == ViewMode.FriendRemove){ //解除
			StartCoroutine (SingletonMonoBehaviour<GameController>.Instance.RemoveFriend (user.id, 
				() => {
					OnRemoveFriendAction();
				}
			, (ZaldeTia.HTTP error) => {
				// A 409 response takes the same path as success; any other error shows a dialog.
				if (error != null && error.response.StatusCode == 409) { // 申請者からのフレンド解除
					OnRemoveFriendAction();
				} else {
					ShowConfirmDialog (Localization.Format(LocalizationKey.ErrorTitle),
						Localization.Format (LocalizationKey.ErrorMessageUnknown));
				}
			}
			, this.gameObject));
		} else if (viewMode == ViewMode.FriendRequesting) { //取り消し
			
			// The cancel needs the request's own id, found in the local requesting list by
			// user.id; if no request is found, the tap does nothing.
			UserFriendRequestModel request = UserFriendRequestModel.FindRequestingFriendByID (user.id);
			if (request != null) {
				StartCoroutine (SingletonMonoBehaviour<GameController>.Instance.CancelRequestFriend (request.id, 
					(canceledRequest) => {
					OnFriendRequestCancelAction(canceledRequest);
				}
				, (ZaldeTia.HTTP error) => {
					// A 500 response is handled as an already cancelled request, and the locally
					// stored request is removed.
					if (error != null && error.response.StatusCode == 500) {// すでにフレンド申請が解除されている
						OnFriendRequestCancelAction(request);
					} else {
						ShowConfirmDialog (Localization.Format(LocalizationKey.ErrorTitle),
							Localization.Format (LocalizationKey.ErrorMessageUnknown));
					}
				}
				, this.gameObject));
			}
			
		}
	}

	/// <summary>
	/// ヘルプボタン
	/// </summary>
	public void OnClickHelpButton() 
	{	
		// The help view is destroyed when it closes.
		Action<ViewController> onClose = (vc => Destroy(vc.gameObject));
		guiController.ShowHelpView(HelpUrlList.Comment, null, onClose);
	}

	public void OnLongPressCharacter(CharacterIconSlot characterIconSlot)
	{
		// Only a slot holding a character forwards the long press, so an empty leader slot ignores
		// it.
		if (characterIconSlot.character != null) {
			guiController.OnCharacterLongPress (characterIconSlot);
		}
	}
	/// <summary>
	/// リーダースキル詳細ボタン
	/// </summary>
	public void OnClickLeaderSkillDetailButton()
	{
		// Same guard as ShowLeaderSkillView, so the dialog never opens without a leader skill.
		if (leaderCharacter == null ||
			leaderCharacter.mstCharacter.mstCharacterLeaderSkill == null) {
			return;
		}

		var menuLeaderSkillDialog = (guiController.navigationController.InstantiateView(leaderSkillDetailPrefab) as MenuLeaderSkillDialog);
		menuLeaderSkillDialog.Initalize(leaderCharacter);
		menuLeaderSkillDialog.Show();
	}

	/// <summary>
	/// フレンド解除後の処理
	/// </summary>
	void OnRemoveFriendAction()
	{
		// Refetches friends to refresh the shared list, keeping the old list if the result is
		// null. The mode returns to FriendRequest and onRemovedFriend runs either way.
		StartCoroutine (SingletonMonoBehaviour<GameController>.Instance.GetFriends ((friends) => {
			if (friends != null) {
				SingletonMonoBehaviour<GameController>.Instance.userFriends = new List<UserFriendModel> (friends);
			}
			viewMode = ViewMode.FriendRequest;
			if(onRemovedFriend != null) {
				onRemovedFriend();
			}
		}, this.gameObject));
	}

	/// <summary>
	/// フレンドリクエスト取り消し後の処理
	/// </summary>
	/// <param name="cancelFriendRequest">Cancel friend request.</param>
	void OnFriendRequestCancelAction(UserFriendRequestModel cancelFriendRequest)
	{
		// A null request shows an error. Otherwise the mode returns to FriendRequest and the
		// request with the same id is removed from a copy of the shared list. The copy replaces
		// the original only when a match was found.
		if (cancelFriendRequest != null) {
			viewMode = ViewMode.FriendRequest;
			var userFriendsRequesting = new List<UserFriendRequestModel>(SingletonMonoBehaviour<GameController>.Instance.userFriendsRequesting);
			int removeIndex = userFriendsRequesting.FindIndex (requestObject => requestObject.id == cancelFriendRequest.id);
			if (removeIndex >= 0) {
				userFriendsRequesting.RemoveAt (removeIndex);
				SingletonMonoBehaviour<GameController>.Instance.userFriendsRequesting = userFriendsRequesting; 
			}
		} else {
			ShowConfirmDialog (Localization.Format(LocalizationKey.ErrorTitle),
				Localization.Format (LocalizationKey.ErrorMessageUnknown));
		}
	}

	/// <summary>
	/// 確認ダイアログ
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="message">Message.</param>
	private void ShowConfirmDialog(string title, string message) {
		// All dialogs on this screen, errors and notices alike, go through this one button style.
		ConfirmDialog.Generate (navigationController, title, message, ConfirmDialog.ButtonStyle.NotCloseOk);
	}
}
