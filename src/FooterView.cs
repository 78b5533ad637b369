/*
 * Drives the footer tab bar. Initialize subscribes to user, gacha and friend-request update events
 * on the GameController and MenuController singletons, then sets both badges and the campaign
 * balloons. Each later event re-runs only the badge that depends on it. The gacha badge shows how
 * many friend-point draws the user can afford, and the other badge shows the pending
 * friend-request count. Every tab button goes through CallOnClickFooterButton, which ignores taps
 * until the frame ends and then reports the chosen RootMenuState to onClickFooterButton.
 */
using UnityEngine;
using System.Collections;

public class FooterView : NavigationView {

	[SerializeField]
	NotiyController gachaNotiy;
	[SerializeField]
	NotiyController otherNotiy;

	[SerializeField]
	CampaignBalloonController questBalloon;
	[SerializeField]
	CampaignBalloonController charaBalloon;
	[SerializeField]
	CampaignBalloonController menuBalloon;

	/// <summary>
	/// Set by a tap and cleared by the EndOfFrame coroutine, so a second tap in the same frame is
	/// dropped.
	/// </summary>
	bool inTap = false;
	public System.Action<RootMenuState> onClickFooterButton;

	public void Initialize()
	{
		// Each call adds these handlers again with +=, so Initialize should run once per footer.
		SingletonMonoBehaviour<GameController>.Instance.onUpdatedUser += OnUpdatedUserData;
		SingletonMonoBehaviour<MenuController>.Instance.onUpdatedUserGachas += OnUpdateGachadata;
		SingletonMonoBehaviour<GameController>.Instance.onUpdatedReceivingRequestFriends += OnUpdateReceivingRequestFriends;
		UpdateGachaNotiy();
		UpdateOtherNotiy();
		UpdateBalloon();
	}

	private void UpdateGachaNotiy()
	{
		// ガチャのフレンド0ptチケット枚数がユーザー情報と一致しなかったので
		// マスタデータ、ユーザーデータから計算して再設定

		gachaNotiy.Hide();
		// The badge stays hidden until both the user and the gacha list are loaded.
		if (SingletonMonoBehaviour<GameController>.Instance.user == null
			|| SingletonMonoBehaviour<MenuController>.Instance.userGachas == null)
			{
				return;
			}

		// フレンドpt0のガチャの情報を検索
		var _gachas = SingletonMonoBehaviour<MenuController>.Instance.userGachas;
		UserGachaModel _mst = null;
		// Only the first gacha with category_id 3 and seq_count 1 is used; if none matches, the
		// badge stays hidden.
		foreach(var gacha in _gachas)
		{
			if(gacha.category_id == 3 && gacha.seq_count == 1)
			{
				_mst = gacha;
				break;
			}
		}
		if (_mst == null || _mst.friend_point == null)
		{
			return;
		}

		// 必要フレンドポイントを消費した個数を導出
		int _count = SingletonMonoBehaviour<GameController>.Instance.user.friend_point / (int)_mst.friend_point; 
		if(_count > 0)
		{
			gachaNotiy.Show();
			gachaNotiy.UpdateNum(_count);
		}

	}

	private void UpdateOtherNotiy() {
		otherNotiy.Hide();

		if (SingletonMonoBehaviour<GameController>.Instance.userFriendsReceivingRequest == null) return;

		// The badge number is the count of pending requests and is shown only when the count is
		// above zero.
		if (SingletonMonoBehaviour<GameController>.Instance.userFriendsReceivingRequest.Count > 0) {
			otherNotiy.Show();
			otherNotiy.UpdateNum(SingletonMonoBehaviour<GameController>.Instance.userFriendsReceivingRequest.Count);
		}
	}

	private void UpdateBalloon()
	{
		// Tries five campaign kinds in a fixed priority order and stops at the first call that
		// leaves the quest balloon active. The balloon therefore shows the highest-priority active
		// campaign.
		for(int i = 0; i < 5; i++)
		{
			if(i == 0){
				CampaignUtil.UpdateBalloonVisualForCommon( questBalloon,
															CampaignUtil.CampaignKind.ActionPointDown, 
															true );
			}
			else if(i == 1){
				CampaignUtil.UpdateBalloonVisualForCommon( questBalloon,
															CampaignUtil.CampaignKind.SpecialSkillLevelRateUp, 
															true );
			}
			else if(i == 2){
				CampaignUtil.UpdateBalloonVisualForCommon( questBalloon,
															CampaignUtil.CampaignKind.DailyEventOpen, 
															true );
			}
			else if(i == 3){
				CampaignUtil.UpdateBalloonVisualForCommon( questBalloon,
															CampaignUtil.CampaignKind.FriendPointUpSoloStageHelper, 
															true );
			}
			else{
				CampaignUtil.UpdateBalloonVisualForCommon( questBalloon,
															CampaignUtil.CampaignKind.FriendPointUpMultiStageGuest, 
															true );
			}
			
			if(questBalloon.gameObject.activeSelf)
				break;
		}

		// The character balloon depends on a single campaign kind, so it needs no loop.
		CampaignUtil.UpdateBalloonVisualForCommon( charaBalloon,
													CampaignUtil.CampaignKind.CompositionGreatSuccess, 
													true );
		
		// Same first-active-wins search as for the quest balloon, over four kinds for the menu
		// balloon.
		for(int i = 0; i < 4; i++)
		{
			if(i == 0)
			{
				CampaignUtil.UpdateBalloonVisualForCommon( menuBalloon,
															CampaignUtil.CampaignKind.DiamondAppend, 
															true );
			}
			else if(i == 1)
			{
				CampaignUtil.UpdateBalloonVisualForCommon( menuBalloon,
															CampaignUtil.CampaignKind.SpecialLoginBonus, 
															true );
			}
			else if(i == 2)
			{
				CampaignUtil.UpdateBalloonVisualForCommon( menuBalloon,
															CampaignUtil.CampaignKind.FriendPointUpMultiRingGuest, 
															true );
			}
			else
			{
				CampaignUtil.UpdateBalloonVisualForCommon( menuBalloon,
															CampaignUtil.CampaignKind.FriendPointUpSoloRingHelper, 
															true );
			}
			
			if(menuBalloon.gameObject.activeSelf)
				break;
		}
	}

	private void OnUpdatedUserData()
	{
		// The event sources are singletons that can outlive this footer; a destroyed component
		// compares equal to null in Unity, so the handler returns instead of touching destroyed
		// widgets.
		if (this == null)
			return;
		UpdateGachaNotiy ();
	}

	private void OnUpdateGachadata()
	{
		if(this == null)
			return;
		UpdateGachaNotiy();
	}

	private void OnUpdateReceivingRequestFriends() {
		if (this == null)
			return;
		UpdateOtherNotiy ();
	}


	private void CallOnClickFooterButton(RootMenuState state)
	{
		// Drops repeat taps while a tap in this frame is still pending.
		if (inTap) {
			return;
		}

		inTap = true;
		
		// The coroutine waits for the end of the current frame and then clears inTap, so the next
		// frame accepts taps again.
		StartCoroutine (EndOfFrame ());

		if (onClickFooterButton != null) {
			onClickFooterButton (state);
		}
		
		// The confirm sound plays even when no listener is attached.
		SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes);
	}

	public void onClickHomeButton()
	{
		CallOnClickFooterButton (RootMenuState.Home);
	}	
	public void onClickQuestButton()
	{
		CallOnClickFooterButton (RootMenuState.QuestSelect);
	}	
	public void onClickCharacterButton()
	{
		CallOnClickFooterButton (RootMenuState.Character);
	}
	public void onClickGachaButton()
	{
		CallOnClickFooterButton (RootMenuState.Gacha);
	}
	public void onClickOtherButton()
	{
		CallOnClickFooterButton (RootMenuState.OtherMenu);
	}
	
	private IEnumerator EndOfFrame()
	{
		yield return new WaitForEndOfFrame ();
		inTap = false;
	}
}
