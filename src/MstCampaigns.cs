/*
 * Campaign rows hold a start time, an optional stop time, optional flags and coefficients, and a
 * message. The static helpers read the shared Mst.Instance.mstCampaigns array. A flag counts only
 * when it has a value and that value is true, so null and false act the same.
 */
using System;

[Serializable]
public class MstCampaigns
{
    public int id;
    public DateTime start_at;
    public DateTime? stop_at;

    public bool? diamond_special_sale_campaign;
    public float? strengthing_great_success_rate;
    public int? stage_action_point_half_part_campaign;
    public bool? special_skill_level_campaign;
    public bool? day_of_week_campaign;
    public bool? login_campaign;
    public float? solo_stage_helper_coefficient;
    public float? solo_ring_helper_coefficient;
    public float? multi_stage_guest_coefficient;
    public float? multi_ring_guest_coefficient;

    public string campaign_message;

    //イベントのモデルは簡易的な内容しか所持してない。

    public static MstCampaigns[] GetAll()
    {
        return Mst.Instance.mstCampaigns;
    }

    public static MstCampaigns GetDailyCampaign()
    {
        // Returns the first campaign whose day_of_week_campaign is true, or null if none is.
        return Array.Find(Mst.Instance.mstCampaigns, campaign => { bool isDailyCampaign = true; return campaign.day_of_week_campaign.HasValue && campaign.day_of_week_campaign.Value == isDailyCampaign; });
    }

    /// <summary>
    /// ログキャンペーンが実行中かどうか
    /// </summary>
    public static bool IsOpenLoginCampaign()
    {
        // True when at least one campaign has login_campaign set to true. Only the flag is read,
        // so start_at and stop_at play no part in the result.
        return Array.Find(Mst.Instance.mstCampaigns, campaign => { bool isCampaignLogin = true; return campaign.login_campaign.HasValue && campaign.login_campaign.Value == isCampaignLogin; }) != null;
    }
}
