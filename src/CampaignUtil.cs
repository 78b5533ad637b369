using System;

/// <summary>
/// Reads the running campaigns (Mst.mstCampaigns, fetched from /api/mst_campaigns/active) by
/// kind and shows them on campaign balloons.
/// </summary>
public static class CampaignUtil
{
	public enum CampaignKind
	{
		ActionPointDown,
		SpecialSkillLevelRateUp,
		CompositionGreatSuccess,
		DailyEventOpen,
		DiamondAppend,
		FriendPointUpMultiRingGuest,
		FriendPointUpMultiStageGuest,
		FriendPointUpSoloRingHelper,
		FriendPointUpSoloStageHelper,
		SpecialLoginBonus,
	}

	/// <summary>
	/// The first running campaign of that kind, or null.
	/// </summary>
	public static MstCampaigns GetCampaignByKind(CampaignKind kind)
	{
		if (Mst.Instance == null || Mst.Instance.mstCampaigns == null) return null;
		return Array.Find(Mst.Instance.mstCampaigns, campaign => IsKind(campaign, kind));
	}

	private static bool IsKind(MstCampaigns campaign, CampaignKind kind)
	{
		switch (kind)
		{
		case CampaignKind.ActionPointDown: return campaign.stage_action_point_half_part_campaign.HasValue;
		case CampaignKind.SpecialSkillLevelRateUp: return campaign.special_skill_level_campaign == true;
		case CampaignKind.CompositionGreatSuccess: return campaign.strengthing_great_success_rate.HasValue;
		case CampaignKind.DailyEventOpen: return campaign.day_of_week_campaign == true;
		case CampaignKind.DiamondAppend: return campaign.diamond_special_sale_campaign == true;
		case CampaignKind.FriendPointUpMultiRingGuest: return campaign.multi_ring_guest_coefficient.HasValue;
		case CampaignKind.FriendPointUpMultiStageGuest: return campaign.multi_stage_guest_coefficient.HasValue;
		case CampaignKind.FriendPointUpSoloRingHelper: return campaign.solo_ring_helper_coefficient.HasValue;
		case CampaignKind.FriendPointUpSoloStageHelper: return campaign.solo_stage_helper_coefficient.HasValue;
		case CampaignKind.SpecialLoginBonus: return campaign.login_campaign == true;
		default: return false;
		}
	}

	/// <summary>
	/// A campaign of that kind is running and has a message to show.
	/// </summary>
	public static bool IsCampaignHaveText(CampaignKind kind)
	{
		var campaign = GetCampaignByKind(kind);
		return campaign != null && !string.IsNullOrEmpty(campaign.campaign_message);
	}

	/// <summary>
	/// Queues the kind on the balloon and shows it when such a campaign runs. With
	/// setBaloonActive the balloon is hidden otherwise; without it, what other kinds showed stays.
	/// </summary>
	public static void UpdateBalloonVisualForCommon(CampaignBalloonController balloon, CampaignKind kind, bool setBaloonActive = true)
	{
		if (balloon == null) return;
		if (GetCampaignByKind(kind) != null)
		{
			balloon.Show();
			balloon.Enqueue(kind);
			balloon.UpdateLabel();
		}
		else if (setBaloonActive)
		{
			balloon.Hide();
		}
	}

	/// <summary>
	/// Friend point factor for a helper: solo quests and ring battles have their own campaigns;
	/// 0 means none.
	/// </summary>
	public static float GetCampaignHelperCoefficient(QuestMode questMode, MultiPlayController.Mode multiMode)
	{
		CampaignKind kind;
		if (questMode == QuestMode.Solo)
		{
			kind = CampaignKind.FriendPointUpSoloStageHelper;
		}
		else if (multiMode == MultiPlayController.Mode.VsPlayers || multiMode == MultiPlayController.Mode.VsFriend)
		{
			kind = CampaignKind.FriendPointUpSoloRingHelper;
		}
		else
		{
			return 0f;
		}
		var campaign = GetCampaignByKind(kind);
		if (campaign == null) return 0f;
		return (kind == CampaignKind.FriendPointUpSoloStageHelper ? campaign.solo_stage_helper_coefficient : campaign.solo_ring_helper_coefficient).Value;
	}
}
