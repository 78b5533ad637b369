/*
 * Supplies the user's banners, either fetched from the server, parsed from a positional row
 * format, or made up as dummies. A banner may point to a gacha, a master announcement or a user
 * announcement. bannerLink turns the numeric link_id into the BannerLink enum.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using UnityEngine;

public class UserBannerModel : BaseModel
{
    public string url;

    public int? mst_gacha_id;

    public int? link_id;
    /// <summary>
    /// A null link_id maps to INVALID, and any number is cast directly, even one with no named
    /// member.
    /// </summary>
    public BannerLink bannerLink { get { return link_id != null ? (BannerLink)(int)link_id : BannerLink.INVALID; } }

    public int display_order;
    public int switch_millisecond;
    public int? mst_announcement_id;

    public string user_announcementable_type;
    public int? user_announcement_id;
    public bool user_announcement_received;

    protected static readonly string ResourcePath = "/api/users/own/banners";

    /// <summary>
    /// Columns are 0 url, 1 gacha ID, 2 master announcement ID, 3 announceable type, 4 user
    /// announcement ID, 5 received flag, 6 link ID, 7 display order, 8 switch time in milliseconds.
    /// Columns 1, 2, 4 and 6 may be null, and the others throw on null.
    /// </summary>
    public static UserBannerModel[] ParseMyPageBannerModel(object[][] data)
    {
        List<UserBannerModel> bannerList = new List<UserBannerModel>();

        foreach (object[] array in data)
        {
            UserBannerModel banner = new UserBannerModel();

            banner.url = array[0].ToString();
            if (array[1] != null)
            {
                banner.mst_gacha_id = (int.Parse(array[1].ToString()));
            }
            else
            {
                banner.mst_gacha_id = null;
            }

            if (array[2] != null)
            {
                banner.mst_announcement_id = (int.Parse(array[2].ToString()));
            }
            else
            {
                banner.mst_announcement_id = null;
            }

            banner.user_announcementable_type = array[3].ToString();

            if (array[4] != null)
            {
                banner.user_announcement_id = (int.Parse(array[4].ToString()));
            }
            else
            {
                banner.user_announcement_id = null;
            }

            // Convert.ToBoolean accepts "True" or "False" in any case and throws FormatException
            // on other text.
            banner.user_announcement_received = Convert.ToBoolean(array[5].ToString());

            if (array[6] != null)
            {
                banner.link_id = (int.Parse(array[6].ToString()));
            }
            else
            {
                banner.link_id = null;
            }

            banner.display_order = int.Parse(array[7].ToString());
            banner.switch_millisecond = int.Parse(array[8].ToString());

            bannerList.Add(banner);
        }
        return bannerList.ToArray();
    }

    public static void GetUserBanner(Action<UserBannerModel[]> onSuccess, Func<bool> onError)
    {
        Func<UserBannerModel[], bool> onSuccessFunc = (model) =>
        {
            if (onSuccess != null)
            {
                onSuccess(model);
            }
            return true;
        };

        Net.HTTP.GetAndParse(ResourcePath, null, onSuccessFunc, null, http =>
                     {
                         // The caller's onError result becomes the handler's result; with no
                         // callback it is true.
                         if (onError != null)
                             return onError();

                         return true;
                     });
    }

    public static UserBannerModel[] CreateDummy(){
        var list = new List<UserBannerModel>();
        // Builds five banners with IDs 1 to 5 and matching gacha IDs, all with link 5, switching
        // after 1000 to 5000 ms.
        for(int i=1; i<6; ++i){
            var model = new UserBannerModel();
            model.id = i;
            model.url = "http://k.yimg.jp/images/top/sp2/cmn/logo-ns-131205.png";
            // Random.Range with int bounds excludes the upper bound, so orders fall in 0 to 99 and
            // may repeat.
            model.display_order = UnityEngine.Random.Range(0,100);
            model.switch_millisecond = 1000 * i;
            model.link_id = 5;
            model.mst_gacha_id = i;
            list.Add(model);
        }
        return list.ToArray();
    }
}
