/*
 * Drives one event banner button. It works out whether the player holds enough key items, colours
 * the frame by event type, shows the time left and loads the banner art asynchronously. Initialize
 * reads guiController and isDailyCampaign, so both must be set before it is called;
 * EventQuestSelectView sets them first. A click records a quest-select step and moves to the
 * score-attack or stage-select view, or shows a request dialog when the key items fall short.
 */
using System;
using UnityEngine;
using Domain;

public class EventQuestButton : ViewController
{
	private const int DAY_COUNT_SHOW_ACTIVE_BORDER = 365;
	private Texture bannarTexture = null;
	private MstCampaigns campaign = null;
	private MstStageEvent mstStageEvent;
	private UINavigationController navigationController;

	/// <summary>
	/// Initialize fixes this value, and EventQuestSelectView reads it before re-entering an event
	/// automatically.
	/// </summary>
	public bool playableEvent {
		get { return _playableEvent; }
	}
	public MenuSceneGUIController guiController;
	public int eventID;
	public bool isDailyCampaign = false;

	[SerializeField]
	private UILabel			eventTimeLabel;
	[SerializeField]
	private UILabel			eventTimeLabelNumber;
	[SerializeField]
	private UILabel			eventTimeLabelUnit;
	[SerializeField]
	private UILabel			keyItemLabel;
	[SerializeField]
	private UILabel			keyItemUseLabel;
	[SerializeField]
	private UILabel			keyItemHaveLabel;
	[SerializeField]
	private UITexture		eventButtonSprite;
	[SerializeField]
	private Color32			cantSelectColor;
	[SerializeField]
	private Color32			shortageColor;
	[SerializeField]
	private UITexture		eventLockTexture;
	[SerializeField]
	private UIWidget		timeLimitWidget;
	[SerializeField]
	private UISprite		frame;
	[SerializeField]
	private Color32[]		frameBGColor;
	[SerializeField]
	private UIWidget		keyWidget;
	[SerializeField]
	private UISprite		keyBG;
	[SerializeField]
	private Color32[]		keyInfoBGColor;
	[SerializeField]
	private CampaignBalloonController eventCampaignBalloon;

	/// <summary>
	/// Both counts stay 0 for events without a key item, so the check 0 &gt;= 0 makes such events
	/// playable.
	/// </summary>
	private int usedCount = 0;
	private int haveCount = 0;
	private bool _playableEvent;

	public void Initialize (MstStageEvent _mst, QuestMode questMode)
	{
		this.navigationController = guiController.navigationController;

		mstStageEvent = _mst;
		eventID = mstStageEvent.id;

		// The balloon is shown only for daily campaigns. Its active state then decides whether the
		// campaign's end time overrides the event's stop_at in SetEventTime.
		if (!this.isDailyCampaign) {
			eventCampaignBalloon.gameObject.SetActive (false);
		}

		// Type 1 events hide the time limit unless a daily campaign is running.
		if (mstStageEvent.type_id == 1 && !this.isDailyCampaign) {
			timeLimitWidget.gameObject.SetActive (false);
		}

		if (eventCampaignBalloon.gameObject.activeSelf) {
			campaign = MstCampaigns.GetDailyCampaign ();

			// 既にキューに格納されていてもEnqueueする
			// 表示優先順位の調整のため
			eventCampaignBalloon.Enqueue (CampaignUtil.CampaignKind.DailyEventOpen);

			eventCampaignBalloon.UpdateLabel ();
		}

		if (questMode == QuestMode.Solo) {
			CampaignUtil.UpdateBalloonVisualForCommon (
				eventCampaignBalloon,
				CampaignUtil.CampaignKind.FriendPointUpSoloStageHelper
			);
		} else if (questMode == QuestMode.Multi) {
			CampaignUtil.UpdateBalloonVisualForCommon (
				eventCampaignBalloon,
				CampaignUtil.CampaignKind.FriendPointUpMultiStageGuest
			);
		}
		
		// Assumes item_count is set whenever mst_item_id is. A missing user item counts as 0 held.
		if (mstStageEvent.mst_item_id != null) {
			usedCount = mstStageEvent.item_count.Value;
			UserItemModel userItem = UserItemModel.FindByItemID (mstStageEvent.mst_item_id.Value);
			if (userItem != null) {
				haveCount = userItem.item_count;
			} else {
				haveCount = 0;
			}
		}
		_playableEvent = (haveCount >= usedCount);
		
		// type_id is 1-based into the colour arrays: type 1 uses index 0, so each array needs at
		// least as many entries as the largest type id.
		frame.color = frameBGColor [(_mst.type_id - 1)];
		keyBG.color = keyInfoBGColor [(_mst.type_id - 1)];

		// The banner is applied whenever loading calls back, which may be after UpdateEventButton
		// has already run.
		StartCoroutine (
			BannerUtil.LoadBannerTexture (
				BannerType.Event,
				eventID,
				(Texture tex) => {
			bannarTexture = tex;
			this.UpdateEventBannar ();
		}));

		UpdateEventButton ();
	}

	private void UpdateEventButton ()
	{
		DateTime timeNow = DateTime.Now;
		SetEventTime (timeNow);

		if (mstStageEvent.mst_item_id != null) {
			// The label ends with a multiply sign so that the used count reads as "item name ×
			// count".
			this.keyItemLabel.text = MstItem.FindByID (mstStageEvent.mst_item_id.Value).name + "×";
			if (!_playableEvent) {
				this.keyItemUseLabel.color = shortageColor;
				this.eventButtonSprite.color = cantSelectColor;
				this.eventLockTexture.gameObject.SetActive (true);
			}
			this.keyItemUseLabel.text = usedCount.ToString ();
			this.keyItemHaveLabel.text = "/" + haveCount;
		} else {
			// キー不要なイベントの場合
			keyWidget.gameObject.SetActive (false);
		}
	}

	private void UpdateEventBannar ()
	{
		this.eventButtonSprite.mainTexture = bannarTexture;
	}

	private void SetEventTime (DateTime dtNow)
	{
		DateTime dtTargetEvent;
		// A daily campaign's end time, when present, takes priority over the event's own stop_at.
		if (campaign != null && campaign.stop_at != null) {
			dtTargetEvent = DateTime.Parse (campaign.stop_at.ToString ());
		} else {
			dtTargetEvent = DateTime.Parse (this.mstStageEvent.stop_at);
		}

		TimeSpan timeRest = dtTargetEvent - dtNow;
		// The extra minute rounds partial minutes up: with 30 seconds left the span becomes 1m30s,
		// which shows 1 minute.
		timeRest += TimeSpan.FromMinutes (1);

		// At 365 days or more the time limit is hidden. From 1 to 365 days whole days are shown,
		// so 2.7 days shows 2. Under a day hours are shown, then minutes. A negative remainder
		// matches no branch and leaves the labels unchanged.
		if (365 <= timeRest.TotalDays) {
			timeLimitWidget.gameObject.SetActive (false);
		} else if (1 <= timeRest.TotalDays) {
			eventTimeLabel.text = "あと";
			eventTimeLabelNumber.text = ((int)timeRest.TotalDays).ToString ();
			eventTimeLabelUnit.text = "日";
		} else if (1 <= timeRest.TotalHours) {
			eventTimeLabel.text = "あと";
			eventTimeLabelNumber.text = ((int)timeRest.TotalHours).ToString ();
			eventTimeLabelUnit.text = "時間";
		} else if (0 <= timeRest.TotalMinutes) {
			eventTimeLabel.text = "あと";
			eventTimeLabelNumber.text = ((int)timeRest.TotalMinutes).ToString ();
			eventTimeLabelUnit.text = "分";
		}
	}

	public void OnClickEventButton ()
	{
		// A false result from VerifyCanGetCharacter stops the click before any navigation.
		if (!this.guiController.VerifyCanGetCharacter ()) {
			return;
		}

		Action<ViewController> prepareViewCallback = delegate(ViewController vc) {
			MstStage[] stages = MstStage.FindByEventID (eventID);

			if (mstStageEvent.type_id == (int)MstStageEventTypeId.ScoreAttack) { // スコア特務
				ScoreAttackEventMainView nextView = vc as ScoreAttackEventMainView;
				if (stages != null) {
					nextView.stages = stages;
				}
			} else {
				StageSelectView nextView = vc as StageSelectView;
				if (stages != null) {
					nextView.stages = stages;
				}
			}
		};
		if (_playableEvent) {
			guiController.questSelectNavigator.Add (new QuestSelectStep (eventID, SingletonMonoBehaviour<GameController>.Instance.viewMapCycle));
			if (mstStageEvent.type_id == (int)MstStageEventTypeId.ScoreAttack) { // スコア特務
				guiController.onTransitionView = guiController.ShowScoreAttackEventMainView;
			} else {
				guiController.onTransitionView = guiController.ShowStageSelectView;//ステージ一覧表示
			}
			guiController.ChangeView (prepareViewCallback, (vc) => {
				GameObject.Destroy (vc.gameObject);
			});
		} else {
			ConfirmDialog.Generate (navigationController, Localization.Format (LocalizationKey.EventStageRequestTitle),
				Localization.Format (LocalizationKey.EventStageRequest), ConfirmDialog.ButtonStyle.Ok);
		}
	}
}
