/*
 * Result-scene screen that lists bond-level cards for the helpers who are friends. Initialize
 * stores the helpers and the stage result, then gives the friends to the FriendBondLevel cards in
 * order and hides any spare cards. When there are no friends, or when the view is tapped, it asks
 * the GUI controller to show the helper friend request and removes itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendBondLevelView : NavigationView {

	public ResultSceneGUIController	guiController;

	[SerializeField] FriendBondLevel[]	friendBondLevels;

	HelperModel battleHelper;
	UserStageResultModel userStageResult;

	// ------------------------------------------------------------------------------------
	// Members
	// ------------------------------------------------------------------------------------
	List<HelperModel> helperList	= new List<HelperModel>();



	// ------------------------------------------------------------------------------------
	// Public Methods
	// ------------------------------------------------------------------------------------

	// ポリモーフィズムから呼んでもらう
	public void Initialize( List<HelperModel> helpers, UserStageResultModel _userStageResult ) {
		helperList = helpers;
		userStageResult	= _userStageResult;

		UpdateFriendButton();
	}

	/// <summary>
	/// 預かったモデル情報を紐づけていくメソッド
	/// </summary>
	void UpdateFriendButton() {
		//フレンドリストだけ
		List<HelperModel> onlyFriendHelperList = new List<HelperModel>();

		foreach( var helperModel in helperList )
		{
			// Helpers that are not friends are dropped, and the friends keep their original order.
			if(FriendUtil.isFriend(helperModel.id))
			{
				onlyFriendHelperList.Add(helperModel);
			}
		}

		for ( int i = 0; i < friendBondLevels.Length; i++ ) {
			var btn = friendBondLevels[i];
			// helperNo もこの時に未入力アイテムも作成する
			if ( onlyFriendHelperList.Count > i ) {
				var model_ = onlyFriendHelperList[i];

				btn.Initialize(	( HelperModel ) model_ , userStageResult);
				btn.gameObject.SetActive(true);
			} else {
				btn.gameObject.SetActive(false);
			}
		}

		// With no friends, the screen moves straight on to the friend request instead of waiting
		// for a tap.
		if(onlyFriendHelperList.Count == 0)
		{
			EndView();
		}
	}

	public void OnTapView()
	{
		EndView ();
	}

	void EndView()
	{
		guiController.ShowHelperFriendRequest();
		Remove ();
	}
}
