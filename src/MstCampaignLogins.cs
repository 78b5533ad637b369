/*
 * Login rows give a campaign id and a day number. Rewards are linked to them by id, and FindById
 * resolves that link locally. GetCampaignLoginSheet fetches rows from the server.
 */
using UnityEngine;
using System;
using ZaldeTia;

public class MstCampaignLogins : BaseModel
{
    public int mst_campaign_id;
    public int day;

    public static MstCampaignLogins FindById(int id)
    {
        return Array.Find(Mst.Instance.mstCampaignLogins, (login) => { return login.id == id; });
    }

    protected static string ResourcePath = "/api/mst_campaign_logins";

    /// <summary>
    /// ログインの出し分けシート
    /// </summary>
    public static void GetCampaignLoginSheet(int loginID, Action<MstCampaignLogins[]> onSuccess, Action<HTTP> onError)
    {
        // Sends the login id as a form field. Both callbacks are null-checked before they are
        // invoked, and each wrapper returns true to GetAndParse.
        WWWForm form = new WWWForm();
        form.AddField("mst_campaign_login_id", loginID);
        
        Func<HTTP, bool> onErrorCallback = (http) => { if(onError != null) onError(http); return true;};
        Net.HTTP.GetAndParse<MstCampaignLogins[]>(ResourcePath, form, (model) =>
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
