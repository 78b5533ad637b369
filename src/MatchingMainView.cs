/*
 * Main matching menu. On Start it shows the user's ring rank, progress toward the next rank and
 * prefecture emblem, and sets the campaign balloons. Button clicks go either to the two Action
 * fields set by the owning screen or to guiController view transitions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MatchingMainView : NavigationView
{
	public MenuSceneGUIController guiController;

	[SerializeField]
	private UISlider pointBar;

	[SerializeField]
	private UILabel toRankUpPointLabel;

	[SerializeField]
	private UILabel userRankLabel;

	[SerializeField]
	private UISprite userRankSprite;
	
	[SerializeField]
	private UISprite userPrefectureSprite;

    [SerializeField]
    private CampaignBalloonController campaignBalloon;

	public Action onClickMultiBattleButton;
	public Action onClickFriendBattleButton;

	private void Start()
	{
		Initialize ();
	}

	private void Initialize()
	{
		this.userRankLabel.text = SingletonMonoBehaviour<GameController>.Instance.user.ring_rank.ToString();
		UserModel user = SingletonMonoBehaviour<GameController>.Instance.user;
		float rankPt = MstRingRankUp.CurrentRankGetPoint (user);
		// Points still needed to reach the next rank. Example: rankPt 40, RankNeedPoint 100 and
		// user point 70 give nextpt 30, a bar value of 40 / 70 ≈ 0.57 and a label of 30.
		float nextpt = MstRingRankUp.RankNeedPoint(user.ring_rank+1) - user.ring_rank_point;
		this.pointBar.value = rankPt / (rankPt + nextpt);
		// The int cast truncates any fraction for display.
		this.toRankUpPointLabel.text = ((int)nextpt).ToString ();

		Dictionary<int,string> identifierDictionary = MstPrefecture.prefectureIdentifiers;
		// mst_prefecture_id is nullable. Value throws when it is null, so it is checked for a
		// value first.
		if (SingletonMonoBehaviour<GameController>.Instance.user.mst_prefecture_id.HasValue && identifierDictionary.ContainsKey (SingletonMonoBehaviour<GameController>.Instance.user.mst_prefecture_id.Value)) {
			// Free aspect lets MakePixelPerfect apply the sprite's native width and height.
			// Switching to BasedOnHeight afterwards and setting height 166 rescales the width to
			// keep that ratio.
			this.userPrefectureSprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;

			this.userPrefectureSprite.spriteName = identifierDictionary [(int)SingletonMonoBehaviour<GameController>.Instance.user.mst_prefecture_id];
			this.userPrefectureSprite.MakePixelPerfect();

			this.userPrefectureSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
			this.userPrefectureSprite.height = 166;
		}

        // ゲスト時のワロス大会ボタン表示判定
        CampaignUtil.UpdateBalloonVisualForCommon(campaignBalloon, CampaignUtil.CampaignKind.FriendPointUpMultiRingGuest, true);

        // ヘルパー時のワロス大会ボタン表示判定
        CampaignUtil.UpdateBalloonVisualForCommon(campaignBalloon, CampaignUtil.CampaignKind.FriendPointUpSoloRingHelper, false);
    }

	public void OnClickBackButton()
	{
		guiController.onTransitionView = guiController.BackPreviousView;
		guiController.ChangeView ();
	}

	public void OnClickMultiBattleButton()
	{
		// Clicks do nothing until the owning screen assigns a handler.
		if(this.onClickMultiBattleButton != null)
		{
			this.onClickMultiBattleButton();
		}
	}

	public void OnClickFriendBattleButton()
	{
		if(this.onClickFriendBattleButton != null)
		{
			this.onClickFriendBattleButton();
		}
	}

	public void OnClickRankingButton()
	{
		this.guiController.onTransitionView = this.guiController.ShowRankingListView;
		// The callback destroys the GameObject of the ViewController that ChangeView passes to it.
		this.guiController.ChangeView (null, (vc) => {
			GameObject.Destroy(vc.gameObject);
		});
	}

	public void OnClickRankRewardButton()
	{
		this.guiController.onTransitionView = this.guiController.ShowRankRewardView;
		this.guiController.ChangeView (null, (vc) => {
			GameObject.Destroy(vc.gameObject);
		});
	}

	public void OnClickHelpButton()
	{
		// Same destroy-callback pattern, handed to ShowHelpView with the battle help entry.
		Action<ViewController> destroyAction = (vc) => {
			Destroy(vc.gameObject);
		};
		
		this.guiController.ShowHelpView(HelpUrlList.Battle, null, destroyAction);
	}
}
