/*
 * Shows one friend's card in the bond-level result list: the leader character icon with its level,
 * a background chosen by region, and a nested FriendBondLevelItemView for the bond gauge. Awake
 * creates the icon slot under characterIconContainer and sizes it. The parent list then calls
 * Initialize with a HelperModel and the stage result. Initialize shows the helper background and
 * hands the stage result to the item view before the helper, because setting the helper starts the
 * gauge coroutine, which reads the stage result at once. It then picks the background from the
 * helper's prefecture region and sets the leader icon.
 */
using System;
using UnityEngine;

public class FriendBondLevel : ViewController {



	// ------------------------------------------------------------------------------------
	// Constants
	// ------------------------------------------------------------------------------------

	const int				CHARACTER_ICON_WIDTH		= 155;	// 未加工アイコンの幅
	/// <summary>
	/// Together with the width, this is the size Awake gives the created icon slot's widget.
	/// </summary>
	const int				CHARACTER_ICON_HEIGHT		= 132;	// 未加工アイコンの高さ



	// ------------------------------------------------------------------------------------
	// SerializeField
	// ------------------------------------------------------------------------------------
	[SerializeField] GameObject					characterIconContainer;
	/// <summary>
	/// Instantiated once in Awake; SetLeaderCharacter reuses that one slot.
	/// </summary>
	[SerializeField] Prefab						characterIconSlotPrefab;		// リーダーキャラ アイコンスロット
	[SerializeField] UILabel					userCharacterLevelLabel;		// キャラはLv制なので
	[SerializeField] GameObject					commonItemBackground;			// ほかのフレンドさん一覧のときの背景
	[SerializeField] UIWidget[]					commonItemBackgroundWidgets;
	[SerializeField] GameObject					helperItemBackground;			// ほかのフレンドさん一覧のときの背景
	[SerializeField] UIWidget[]					helperItemBackgroundWidgets;

	[SerializeField] FriendBondLevelItemView	helperFriendRequestView;		// フレンド一覧用のコントローラー



	// ------------------------------------------------------------------------------------
	// Members
	// ------------------------------------------------------------------------------------
	public Action<BaseModel>			onClickItem;							// モデルタップイベント ( フレンド完了ボタンなどを含む )
	public Action<CharacterIconSlot>	onLongPressCharacterIcon;				// キャラアイコン長押しイベント
	HelperModel							friendData;								// 自分に紐づけられたモデル
	CharacterIconSlot					characterIconSlot;						// キャラ情報入れるやつ
	/// <summary>
	/// region.id is treated as 1-based when picking a background widget.
	/// </summary>
	MstPrefectureRegion					region;									// 県の地方名から背景を更新するのに使う
	UserStageResultModel				userStageResult;						// 絆ダイアログに必要







	// ------------------------------------------------------------------------------------
	// MonoBehaviour
	// ------------------------------------------------------------------------------------
	/// <summary>
	/// とりあえずアイコンのインスタンス生わい
	/// </summary>
	void Awake() {
		// スロットは自分で生成する
		var obj = NGUITools.AddChild( characterIconContainer, characterIconSlotPrefab.gameObject );
		characterIconSlot = obj.GetComponent<CharacterIconSlot>();

		var widget = obj.GetComponent<UIWidget>();
		// The size is set only when the prefab root carries a UIWidget.
		if ( widget != null ) {
			widget.width = CHARACTER_ICON_WIDTH;
			widget.height = CHARACTER_ICON_HEIGHT;
		}

	}



	// ------------------------------------------------------------------------------------
	// Public Methods
	// ------------------------------------------------------------------------------------

	/// <summary>
	/// 親から
	/// </summary>
	/// <param name="_modelData">Model data.</param>
	public void Initialize( HelperModel _modelData, UserStageResultModel _userStageResult ) {
		// A null model returns at once and leaves the card as it was.
		if ( _modelData == null ) return;

		friendData = _modelData;
		userStageResult = _userStageResult;

		commonItemBackground.SetActive(true);
		helperItemBackground.SetActive(false);

		helperFriendRequestView.gameObject.SetActive(false);

		// After these lines the common background is hidden, and the helper background and item
		// view are shown.
		commonItemBackground.SetActive(false);
		helperItemBackground.SetActive(true);
		helperFriendRequestView.gameObject.SetActive(true);

		HelperModel helpHelperModel = ( HelperModel ) _modelData;
		// This must come before the helper assignment, because the helper setter starts a
		// coroutine that reads userStageResult before its first yield.
		helperFriendRequestView.userStageResult	= userStageResult;
		helperFriendRequestView.helper			= helpHelperModel;

		// The helper's prefecture id is mapped to its region, which selects the background.
		region = MstPrefectureRegion.FindRegion( MstPrefecture.FindByID( helpHelperModel.mst_prefecture_id ) );
		ShowFriendButtonBackground_Helper(region);

		SetLeaderCharacter( helpHelperModel.leader_character );
	}



	// ------------------------------------------------------------------------------------
	// Private Methods
	// ------------------------------------------------------------------------------------

	// 背景とか
	void ShowFriendButtonBackground_Helper( MstPrefectureRegion region )
	{
		for ( int i = 0; i < helperItemBackgroundWidgets.Length; i++ ) {
			// Exactly one widget stays active: region id 3 enables index 2 and disables the rest,
			// and an id outside the array hides them all.
			if ( i == region.id - 1 ) {
				helperItemBackgroundWidgets[i].gameObject.SetActive(true);
				continue;
			}
			helperItemBackgroundWidgets[i].gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// リーダーキャラ設置
	/// </summary>
	/// <param name="leaderCharacter">Leader character.</param>
	void SetLeaderCharacter( UserCharacterModel leaderCharacter) {
		// A null leader leaves the previous icon and level label in place.
		if ( leaderCharacter == null ) return;

		characterIconSlot.character = new Character( leaderCharacter );

		// Newラベルは非表示
		characterIconSlot.isShowNewLabel = false;

		// レベル設置
		userCharacterLevelLabel.text = leaderCharacter.level.ToString();
	}
}
