/*
 * Fills a stage-list button from a MstStage record and the player's progress on it, and routes its
 * click through an action-point check. Initialize must run first. It looks up the user's stage
 * record in the event or normal table and works out the shown cost, including any campaign
 * discount. It then sets campaign balloons, up to three character-event icons and the new or
 * cleared marks. It also greys the button when the cost exceeds the user's maximum and shows the
 * key-item requirement for event stages. OnClickStageButton later uses the stored cost and stage
 * id.
 */
using UnityEngine;

public class StageButton : ViewController
{

	[SerializeField] UILabel stageNameLabel;
	[SerializeField] UILabel eventClearLabel;
	[SerializeField] UILabel ActingPowerLabel;
	[SerializeField] UILabel stepLabel;
	/// <summary>
	/// Three entries are expected: Initialize gives index 0 the helper event and indexes 1 and 2
	/// the guest events.
	/// </summary>
	[SerializeField] IconSprite[] iconSprites;
	[SerializeField] UIWidget newStageMark;
	[SerializeField] UIWidget cleardStageMark;
	[SerializeField] CampaignBalloonController campaignBalloon;
	[SerializeField] UIWidget eventKeyWidget;
	[SerializeField] UILabel keyItemNameLabel;
	[SerializeField] UILabel keyItemUseCountLabel;
	[SerializeField] UILabel keyItemHaveCountLabel;

	[HideInInspector]
	public MenuSceneGUIController guiController;

	/// <summary>
	/// Receives the stage id once a click passes the action-point check.
	/// </summary>
	public System.Action<int> onClickButton;
	
	private MstStage mstStage;
	/// <summary>
	/// Cost shown on the label and checked on click. It starts as the master value and is replaced
	/// by the campaign value when the user record has one.
	/// </summary>
	private int actionPoint;

	private UINavigationController navigationController;

	[System.Serializable]
	private class IconSprite
	{
		public UI2DSprite unit;
		public UISprite shade;
		public UISprite frame;
	}

	public void Initialize(MenuSceneGUIController guiController, MstStage mstStage, QuestMode questMode,
		                   UINavigationController naviController) {
		this.guiController = guiController;
		this.mstStage = mstStage;
		navigationController = naviController;

		stageNameLabel.text = mstStage.name;

		UserStagesModel stagesModel = null;
		// Event stages keep their progress in a separate lookup. Either call may return null, and
		// every later use of stagesModel checks for that.
		if (mstStage.mst_stage_event_id != null) {
			stagesModel = UserStagesModel.FindByMstStageID_Event(mstStage.id);
		} else {
			stagesModel = UserStagesModel.FindByMstStageID(mstStage.id);
		}

		actionPoint = mstStage.action_point;

		// Starts hidden; the two checks below show it and enqueue a kind only when their campaign
		// applies.
		campaignBalloon.Hide();

		if (stagesModel != null) {
			if (stagesModel.campaign_action_point != null && stagesModel.campaign_action_point.HasValue) {
				if (CampaignUtil.IsCampaignHaveText(CampaignUtil.CampaignKind.ActionPointDown)) {
					campaignBalloon.Show();
					campaignBalloon.Enqueue(CampaignUtil.CampaignKind.ActionPointDown);
					campaignBalloon.UpdateLabel();
				}
				// The discounted cost applies even when the campaign has no text and no balloon is
				// shown. Example: master cost 10 with campaign value 5 gives a shown and checked
				// cost of 5.
				actionPoint = stagesModel.campaign_action_point.Value;
			}
		}

		if (stagesModel != null && stagesModel.special_skill_campaign &&
		    CampaignUtil.IsCampaignHaveText(CampaignUtil.CampaignKind.SpecialSkillLevelRateUp)) {
			campaignBalloon.Show();
			campaignBalloon.Enqueue(CampaignUtil.CampaignKind.SpecialSkillLevelRateUp);
			campaignBalloon.UpdateLabel();
		}

		CampaignUtil.CampaignKind kind;
		// The friend-point campaign kind depends on quest mode: the solo helper kind for solo, the
		// multi guest kind otherwise.
		if (questMode == QuestMode.Solo) {
			kind = CampaignUtil.CampaignKind.FriendPointUpSoloStageHelper;
		} else {
			kind = CampaignUtil.CampaignKind.FriendPointUpMultiStageGuest;
		}

		CampaignUtil.UpdateBalloonVisualForCommon(campaignBalloon, kind, false);

		ActingPowerLabel.text = actionPoint.ToString();
		stepLabel.text = mstStage.mstStageSteps.Length.ToString();

		int? helperEventID;
		int? guestEventID1;
		int? guestEventID2;

		// Icons start shaded, and in solo mode each is unshaded once its event is cleared. Outside
		// solo all three event ids are null, so UpdateCharaIcon hides every icon.
		bool shaded1 = true;
		bool shaded2 = true;
		bool shaded3 = true;
		if (questMode == QuestMode.Solo) {
			helperEventID = this.mstStage.mst_stage_character_event1_id;
			guestEventID1 = this.mstStage.mst_stage_character_event2_id;
			guestEventID2 = this.mstStage.mst_stage_character_event3_id;

			if (stagesModel != null) {
				shaded1 = !stagesModel.character_event1_cleared;
				shaded2 = !stagesModel.character_event2_cleared;
				shaded3 = !stagesModel.character_event3_cleared;
			}
		} else {
			helperEventID = null;
			guestEventID1 = null;
			guestEventID2 = null;
		}

		UpdateCharaIcon(iconSprites[0], helperEventID, shaded1);
		UpdateCharaIcon(iconSprites[1], guestEventID1, shaded2);
		UpdateCharaIcon(iconSprites[2], guestEventID2, shaded3);

		// Cleared takes priority over new; with no user record both marks keep their prefab state.
		if (stagesModel != null) {
			if (stagesModel.cleared) {
				newStageMark.gameObject.SetActive(false);
				cleardStageMark.gameObject.SetActive(true);
			} else {
				if (stagesModel.@new) {
					newStageMark.gameObject.SetActive(true);
					cleardStageMark.gameObject.SetActive(false);
				} else {
					newStageMark.gameObject.SetActive(false);
					cleardStageMark.gameObject.SetActive(false);
				}
			}
		}

		// Compared with the user's maximum, not current, action points. Zero duration and grey in
		// every state make the button look inactive, but it stays enabled.
		if (actionPoint > SingletonMonoBehaviour<GameController>.Instance.user.action_point_max) {
			var btn = GetComponent<UIButton>();
			btn.duration = 0f;
			btn.hover = Color.gray;
			btn.pressed = Color.gray;
			btn.defaultColor = Color.gray;
		}

		if (mstStage.mst_stage_event_id != null) {
			var mstStageEvent = MstStageEvent.FindByID(mstStage.mst_stage_event_id.Value);
			// Only events that use up a key item show the widget. Example: needing 3 with 5 owned
			// shows the item name followed by ×, then 3 and /5.
			if (mstStageEvent.item_count != null && mstStageEvent.item_count.Value > 0) {
				eventKeyWidget.gameObject.SetActive(true);
				UserItemModel userItem = UserItemModel.FindByItemID(mstStageEvent.mst_item_id.Value);
				keyItemNameLabel.text = MstItem.FindByID(userItem.mst_item_id).name + "×";
				keyItemUseCountLabel.text = mstStageEvent.item_count.Value.ToString();
				keyItemHaveCountLabel.text = "/" + userItem.item_count;
				// Owning fewer than the required count turns the cost red and disables the button.
				if (userItem.item_count < mstStageEvent.item_count.Value) {
					keyItemUseCountLabel.color = Color.red;
					GetComponent<UIButton>().isEnabled = false;
				}

			}
		}
	}

	/// <summary>
	/// Loads the icon of the first character in the event's character group through a coroutine.
	/// The sprite is assigned when the callback runs, which may be after this method returns, while
	/// shade and frame are set at once.
	/// </summary>
	private void UpdateCharaIcon(IconSprite iconSprite, int? eventID, bool shaded = true)
	{
		if (eventID == null) {
			iconSprite.unit.gameObject.SetActive(false);
			iconSprite.shade.gameObject.SetActive(false);
			iconSprite.frame.gameObject.SetActive(false);
			return;
		}

		var mstEvent = MstStageCharacterEvent.FindByID(eventID.Value);
		var characters = MstCharacter.FindByGroupID(mstEvent.mst_character_group_id.Value);
		var chara = new Character(characters[0]);

		StartCoroutine(chara.LoadIcon(this, (spr) => {
			iconSprite.unit.sprite2D = spr;
		}));

		iconSprite.shade.gameObject.SetActive(shaded);

		iconSprite.frame.spriteName = GetFrameName(chara.prefectureRegion);

	}

	/// <summary>
	/// Maps a region to its frame sprite name; a region with no branch yields an empty name.
	/// </summary>
	private string GetFrameName(PrefectureRegion region)
	{
		if (region == PrefectureRegion.Kanto) {
			return CharacterIconFrameLight.frameSpriteNameKanto;
		} else if (region == PrefectureRegion.Hokkaido_Tohoku) {
			return CharacterIconFrameLight.frameSpriteNameTohokuHokkaido;
		} else if (region == PrefectureRegion.Kinki) {
			return CharacterIconFrameLight.frameSpriteNameKinki;
		} else if (region == PrefectureRegion.Kyushu_Okinawa) {
			return CharacterIconFrameLight.frameSpriteNameKyusyuOkinawa;
		} else if (region == PrefectureRegion.Chubu) {
			return CharacterIconFrameLight.frameSpriteNameChubu;
		} else if (region == PrefectureRegion.Chugoku_Shikoku) {
			return CharacterIconFrameLight.frameSpriteNameChugokuShikoku;
		} else if (region == PrefectureRegion.Overseas) {
			return CharacterIconFrameLight.frameSpriteNameOverseas;
		} else if (region == PrefectureRegion.Independent) {
			return CharacterIconFrameLight.frameSpriteNameNone;
		}

		return string.Empty;
	}

	public void OnClickStageButton()
	{
		if (onClickButton != null) {


			// With enough current action points the callback runs at once. Otherwise the shortage
			// dialog is shown, with an action that invokes the callback for the same stage id.
			if (actionPoint <= SingletonMonoBehaviour<GameController>.Instance.user.NowActionPoint()) {
				onClickButton(mstStage.id);
			} else {
				SingletonMonoBehaviour<GameController>.Instance.ShowActionPointLessConfirmDialog(actionPoint, navigationController, guiController, () => {
					onClickButton(mstStage.id);
				});
			}

		}
	}
}
