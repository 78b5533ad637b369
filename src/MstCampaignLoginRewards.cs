/*
 * Reward rows for campaign login days, each tied to a login row through mst_campaign_login_id.
 * Local finders filter the shared Mst.Instance.mstCampaignLoginRewards array. The sheet and day
 * finders go through the mstCampaignLogin property to reach MstCampaignLogins, so every reward
 * they check must have a matching login row. GetCampaignLoginReward fetches rows from the server
 * instead of the local array.
 */
using UnityEngine;
using System;
using ZaldeTia;

public class MstCampaignLoginRewards : BaseModel
{
    public int mst_campaign_login_id;
    public int? mst_character_id;
    public int? mst_item_id;
    public int? character_level;
    public int? count;
    public int? zeni;
    public int? diamond;
    public int? friend_point;

    public MstCampaignLogins mstCampaignLogin
    {
        get
        {
            return MstCampaignLogins.FindById(mst_campaign_login_id);
        }
    }

	public static MstCampaignLoginRewards FindById(int id)
    {
        // Matches on mst_campaign_login_id rather than the row's own id, and returns the first
        // match or null.
        return Array.Find(Mst.Instance.mstCampaignLoginRewards, (reward) => { return reward.mst_campaign_login_id == id; });
    }

    public static MstCampaignLoginRewards[] FindAllByLoginId(int id)
    {
        return Array.FindAll(Mst.Instance.mstCampaignLoginRewards, (reward) => { return reward.mst_campaign_login_id == id; });
    }

    public static MstCampaignLoginRewards[] FindAllByLoginSheetId(int id)
    {
        // The login row is looked up again for each reward checked, so the cost grows with both
        // array sizes.
        return Array.FindAll(Mst.Instance.mstCampaignLoginRewards, (reward) => { return reward.mstCampaignLogin.mst_campaign_id == id; });
    }

    public static MstCampaignLoginRewards[] FindAllByBonusDay(int id, int day)
    {
        // Both conditions read mstCampaignLogin, which runs MstCampaignLogins.FindById twice per
        // reward.
        return Array.FindAll(Mst.Instance.mstCampaignLoginRewards, (reward) => { return reward.mstCampaignLogin.mst_campaign_id == id && reward.mstCampaignLogin.day == day; });
    }

    protected static string ResourcePath = "/api/mst_campaign_login_rewards";

    public static void GetCampaignLoginReward(int loginID, Action<MstCampaignLoginRewards[]> onSuccess, Action<HTTP> onError)
    {
        WWWForm form = new WWWForm();
        form.AddField("mst_campaign_login_id", loginID);
        
        // Wraps onError so that a null action is skipped; the wrapper returns true to GetAndParse.
        Func<HTTP, bool> onErrorCallback = (http) => { if(onError != null) onError(http); return true;};
        Net.HTTP.GetAndParse<MstCampaignLoginRewards[]>(ResourcePath, form, (model) =>
        {
            if(onSuccess != null)
            {
                onSuccess(model);
            }
            return true;
        }, null, onErrorCallback);
        return;
    }
}
