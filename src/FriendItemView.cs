/*
 * Fills a row's labels from one of three models: a friend, a room or a helper. Assigning a model
 * through its property stores it and, when the model is non-null, runs the matching Initialize
 * overload. Optional labels are checked for null, so one view class can back the several item
 * views that FriendButton holds.
 */
using UnityEngine;

public class FriendItemView : ViewController
{
	/// <summary>
	/// Helper comments longer than this are cut to one character less, plus an ellipsis. For
	/// example, a 50-character comment becomes its first 39 characters followed by "...", 42
	/// characters in all.
	/// </summary>
	private const int USER_MESSAGE_MAX_VIEWABLE_LENGTH = 40;
	/// <summary>
	/// Year/month/day separated by slashes, used for the friend's creation date.
	/// </summary>
	private const string REQUEST_TIMING_FORMAT = "yyyy/MM/dd";
	
	// ============================================================
	// Serialize property
	// ============================================================
	[SerializeField] UILabel 	userLevelLabel;
	[SerializeField] UILabel	userNameLabel;
	[SerializeField] UILabel	userPrefectureLabel;
	[SerializeField] UILabel	userRankLabel;
	[SerializeField] UILabel	userLastLoginLabel;
	[SerializeField] UILabel	requestTimingLabel;
	[SerializeField] UILabel 	leaderSkillNameLabel;
	[SerializeField] UILabel 	leaderSkillDescriptionLabel;
	[SerializeField] UIWidget 	friendInfomationWidget;
	[SerializeField] GameObject friendShipView;
	[SerializeField] GameObject friendReceivingPointParent;
	[SerializeField] UILabel 	friendReceivingPointLabel;
	[SerializeField] UIButton 	friendRequestButton;
	[SerializeField] UILabel 	friendOverLabel;
	[SerializeField] UILabel    stageNameLabel;
	[SerializeField] UILabel	userMessageLabel;
	
	[SerializeField] UILabel	bondLevelTitleLabel;
	[SerializeField] UILabel	bondLevelLabel;
	
	[SerializeField] UISprite firendIconSprite;
	
	
	
	// ============================================================
	// Property
	// ============================================================
	
	private UserFriendModel _friend;
	public UserFriendModel friend {
		
		get {
			return _friend;
		}
		// Assigning null clears the field but leaves the labels showing the previous data; the
		// other two setters behave the same way.
		set {			
			_friend = value;
			if (_friend != null) {
				Initialize(_friend);
			}
		}
	}
	
	private RoomItemModel _room;
	public RoomItemModel room {
		
		get {
			return _room;
		}
		set {			
			_room = value;
			if (_room != null) {
				Initialize(_room);
			}
		}
	}
	
	
	private HelperModel _helper;
	public HelperModel helper {
		
		get {
			return _helper;
		}
		set {			
			_helper = value;
			if (_helper != null) {
				Initialize(_helper);
			}
		}		
	}
		
	// ============================================================
	// Method
	// ============================================================
	
	private void Initialize (UserFriendModel friendData)
	{
		userLevelLabel.text = friendData.level.ToString();
		userNameLabel.text = friendData.name;
		userPrefectureLabel.text = friendData.mstPrefecture.name;
		userRankLabel.text = friendData.ring_rank.ToString();
		
		
		userLastLoginLabel.text = friendData.LastLoginAt;
		if (requestTimingLabel != null) {			
			requestTimingLabel.text = friendData.createdAt.ToString(REQUEST_TIMING_FORMAT);
		}
		
		if( bondLevelLabel != null )
		{
			bondLevelLabel.text = friendData.bond_level.ToString();
		}
	}
	
	private void Initialize (RoomItemModel roomItemData)
	{
		userLevelLabel.text = roomItemData.user_level.ToString();
		userNameLabel.text = roomItemData.name;
		userPrefectureLabel.text = roomItemData.mstPrefecture.name;
		
		if (userRankLabel != null) {
			userRankLabel.text = roomItemData.ring_rank.ToString();
		}
		
		if (stageNameLabel != null) {
			stageNameLabel.text = MstStage.FindByID((int)roomItemData.mst_stage_id).name;
		}
		
		if( bondLevelLabel != null )
		{
			// A room's bond level is nullable; without one, the bond value and its title are
			// hidden instead of being filled.
			if( roomItemData.bond_level != null && roomItemData.bond_level.HasValue )
			{
				bondLevelLabel.text = roomItemData.bond_level.Value.ToString();
			}
			else
			{
				bondLevelLabel.gameObject.SetActive(false);
				
				if( bondLevelTitleLabel != null )
				{
					bondLevelTitleLabel.gameObject.SetActive (false);
				}
			}
		}
		
		// The friend icon is shown only when the room has a bond level, matching the bond labels
		// above.
		if( firendIconSprite != null )
		{
			if( roomItemData.bond_level != null && roomItemData.bond_level.HasValue )
			{
				firendIconSprite.gameObject.SetActive(true);
			}
			else
			{
				firendIconSprite.gameObject.SetActive(false);
			}
		}
	}
	
	private void Initialize (HelperModel helperData)
	{
		userLevelLabel.text = helperData.level.ToString();
		userNameLabel.text = helperData.name;
		userPrefectureLabel.text = helperData.mstPrefecture.name;
		
		if (userMessageLabel != null) {
			string userMessage = helperData.comment;
			if (!string.IsNullOrEmpty(userMessage) && userMessage.Length > USER_MESSAGE_MAX_VIEWABLE_LENGTH) {
				userMessage = userMessage.Substring(0, USER_MESSAGE_MAX_VIEWABLE_LENGTH - 1) + "...";
			}
			
			userMessageLabel.text = userMessage;
		}
		
		// The skill labels are filled only when the helper leader's master character has a leader
		// skill; otherwise they keep their previous text.
		if (helperData.leader_character.mstCharacter.mstCharacterLeaderSkill != null) {
		
			if (leaderSkillNameLabel != null) {
				leaderSkillNameLabel.text = helperData.leader_character.mstCharacter.mstCharacterLeaderSkill.name;
			}
			
			if (leaderSkillDescriptionLabel != null) {
				leaderSkillDescriptionLabel.text = helperData.leader_character.mstCharacter.mstCharacterLeaderSkill.description;
			}
		}
		
		if (friendShipView != null) {
			friendShipView.SetActive(helperData.friend);
		}
		
		// At the friend limit, the request button is replaced by the over-limit label; both must
		// be present for either one to change.
		if (friendRequestButton != null && friendOverLabel != null) {
			bool isMaxFreind = FriendUtil.IsMaxFriend();
			friendRequestButton.gameObject.SetActive(!isMaxFreind);
			friendOverLabel.gameObject.SetActive(isMaxFreind);
		}
		
		if (friendReceivingPointLabel != null) {
			friendReceivingPointLabel.text = helperData.friendPoint.ToString();
			// The point value is written whenever the label exists, but its parent is shown only
			// when the helper flags it for display.
			friendReceivingPointParent.SetActive(helperData.friend_point_display);
		}
	}	
}
