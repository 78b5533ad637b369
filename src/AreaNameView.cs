/*
 * Sets up one area button for a map: it picks the playable stages of the area, greys the button
 * and label out when there are none, and fills the campaign balloon for the campaign kinds that
 * apply to those stages. The area is stored only after that, and then its name is shown. A click
 * hands the view itself to onClickDelegate, so the owner can read stageArea from it.
 */
using UnityEngine;

public class AreaNameView : ViewController
{
	/// <summary>
	/// Set by AreaSelectView to its area click handler. The view passes itself so the handler can
	/// read the chosen area.
	/// </summary>
	public System.Action<AreaNameView> onClickDelegate;

	[SerializeField] private UILabel areaNameLabel;
	[SerializeField] private UIButton selectButton;
	[SerializeField] private UISprite buttonBackground;
	[SerializeField] private CampaignBalloonController campaignBalloon;
	
	public MstStageArea stageArea { get; private set; }

	public void Initialize(MstStageArea area, Color disableColor, QuestMode questMode)
	{
		MstStage[] stages = MstStage.FindStages(area.id);
		// Only playable stages count. An area with no stages, or with no playable ones, gets the
		// disabled look below.
		MstStage[] choiceStages = UserStagesModel.ChoosePlayableStage(stages);
		
		// Both branches set every color because AreaSelectView re-initializes the same views when
		// the map changes, and an earlier disabled tint would otherwise stay.
		if (choiceStages.Length < 1)
		{
			selectButton.disabledColor = disableColor;
			selectButton.enabled = false;
			buttonBackground.color = disableColor;
			areaNameLabel.color = disableColor;
		}
		else
		{
			selectButton.disabledColor = Color.white;
			selectButton.enabled = true;
			buttonBackground.color = Color.white;
			areaNameLabel.color = Color.white;
		}

		// 基本的にバルーンは非表示
		campaignBalloon.Hide();

		// キャンペーン：AP消費
		if (IsExistCampaignStage(choiceStages) && CampaignUtil.IsCampaignHaveText(CampaignUtil.CampaignKind.ActionPointDown))
		{
			// Both campaign blocks can run for one area, and each adds its own kind to the same
			// balloon.
			campaignBalloon.Show();
			campaignBalloon.Enqueue(CampaignUtil.CampaignKind.ActionPointDown);
			campaignBalloon.UpdateLabel();
		}

		// キャンペーン：必殺技能力強化
		if (IsExistCampaignStage_SpecialSKillLevelUp(choiceStages) && CampaignUtil.IsCampaignHaveText(CampaignUtil.CampaignKind.SpecialSkillLevelRateUp))
		{
			campaignBalloon.Show();
			campaignBalloon.Enqueue(CampaignUtil.CampaignKind.SpecialSkillLevelRateUp);
			campaignBalloon.UpdateLabel();
		}

		// The friend-point balloons are skipped when nothing is playable. Solo and Multi exclude
		// each other, so at most one of these two calls runs.
		if (choiceStages.Length > 0 && questMode == QuestMode.Solo)
		{
			// キャンペーン：ソロプレイ時：助っ人
			CampaignUtil.UpdateBalloonVisualForCommon(campaignBalloon, CampaignUtil.CampaignKind.FriendPointUpSoloStageHelper, false);
		}

		if (choiceStages.Length > 0 && questMode == QuestMode.Multi)
		{
			// キャンペーン：マルチプレイ時：ゲスト
			CampaignUtil.UpdateBalloonVisualForCommon(campaignBalloon, CampaignUtil.CampaignKind.FriendPointUpMultiStageGuest, false);
		}

		// UpdateVisual reads stageArea, so the field has to be set before the call.
		stageArea = area;
		UpdateVisual();
	}

	private void UpdateVisual()
	{
		// Before Initialize has run there is no area, so the label is left alone.
		if (stageArea == null)
			return;

		this.areaNameLabel.text = stageArea.name;
	}

	/// <summary>
	/// AP消費キャンペーンが適用されるステージが1つ以上存在するかどうかを取得する
	/// </summary>
	/// <returns>The exist campaign stage.</returns>
	/// <param name="stages">Stages.</param>
	private bool IsExistCampaignStage(MstStage[] stages)
	{
		foreach (MstStage stage in stages)
		{
			// Each stage is looked up in the user stage data. The first one with a non-null
			// campaign_action_point ends the scan, and an empty array gives false.
			var mstStage = UserStagesModel.FindByMstStageID(stage.id);
			if (mstStage.campaign_action_point != null)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 必殺技上昇キャンペーンが適用されるステージが1つ以上存在するかどうかを取得する
	/// </summary>
	/// <returns><c>true</c>, if exist campaign stage_ S pecial S kill level up was ised, <c>false</c> otherwise.</returns>
	/// <param name="stages">Stages.</param>
	private bool IsExistCampaignStage_SpecialSKillLevelUp(MstStage[] stages)
	{
		foreach (MstStage stage in stages)
		{
			// Same scan as above, but it checks the special_skill_campaign flag instead.
			if (UserStagesModel.FindByMstStageID(stage.id).special_skill_campaign)
			{
				return true;
			}
		}
		return false;
	}

	#region delegates
	public void OnClickButton()
	{
		// Without a handler the click does nothing.
		if (onClickDelegate != null)
			onClickDelegate(this);
	}
	#endregion
}
