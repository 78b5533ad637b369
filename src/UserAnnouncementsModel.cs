/*
 * Fetches the user's announcements from several endpoints, marks gifts received, and parses a
 * positional row format into models. GetUserAnnouncements is the shared request behind the top and
 * received lists. The mypage variant also caches its result on MenuController before calling back,
 * and PutReceiveGift sends a list of IDs. Error callbacks get no details, and every error handler
 * returns true.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using UnityEngine;
using ZaldeTia;

public class UserAnnouncementsModel : BaseModel
{
	/// <summary>
	/// Values start at 1, so a default 0 has no named member.
	/// </summary>
	public enum AnnoucementType
	{
		IMPORTANT   = 1,
		EVENT       = 2,
		NOTICE      = 3,
		APOLOGY     = 4,
		GIFT        = 5,
		GACHA       = 6,
		CAMPAIGN    = 7,
	}
	

    private static readonly string ResourcePath = "/api/user_announcements";


	public int? user_announcement_id;
	public string user_announcementable_type;
	public int user_announcementable_id;
	public int type_id;
	public string title;
    public DateTime? start_at; //"nullable" : true
	public DateTime? stop_at; //"nullable" : true

    /// <summary>
    /// typePath is appended as is, so it must begin with a slash, as in "/own/top".
    /// </summary>
    public static void GetUserAnnouncements(string typePath, Action<UserAnnouncementsModel[]> onSuccess, Action onError)
    {
        Func<UserAnnouncementsModel[], bool> onSuccessFunc = (model) =>
        {
            if (onSuccess != null)
            {
                onSuccess(model);
            }
            return true;
        };

        Net.HTTP.GetAndParse(ResourcePath + typePath, null, onSuccessFunc, null, http =>
                     {
                         if (onError != null)
                             onError();

                         return true;
                     });
    }

    public static void GetUserAnnouncementsForMypage(Action<UserAnnouncementsModel[]> onSuccess, Action onError)
    {
        Func<UserAnnouncementsModel[], bool> onSuccessFunc = (model) =>
        {
            // Stored before onSuccess runs, so the callback already sees the cached array.
            MenuController.Instance.userAnnouncementsMypage = model;
            if (onSuccess != null)
            {
                onSuccess(model);
            }
            return true;
        };

        Net.HTTP.GetAndParse(ResourcePath + "/own/mypage", null, onSuccessFunc, null, http =>
                     {
                         if (onError != null)
                             onError();

                         return true;
                     });
    }

    public static void GetUserAnnouncementsForTop(Action<UserAnnouncementsModel[]> onSuccess, Action onError)
    {
        GetUserAnnouncements("/own/top", onSuccess, onError);
    }

    public static void GetUserAnnouncementsForReceivedGift(Action<UserAnnouncementsModel[]> onSuccess, Action onError)
    {
        GetUserAnnouncements("/own/received", onSuccess, onError);
    }

    /// <summary>
    /// Each row is positional: 0 announcement ID, 1 announceable type, 2 announceable ID, 3 type
    /// ID, 4 title, 5 start, 6 stop. Only columns 0, 5 and 6 may be null; a null elsewhere throws
    /// NullReferenceException, and a short row throws IndexOutOfRangeException.
    /// </summary>
    public static UserAnnouncementsModel[] ParseMyPageAnnouncementModel(object[][] data)
    {
        List<UserAnnouncementsModel> announcementList = new List<UserAnnouncementsModel>();

        foreach (object[] array in data)
        {
            UserAnnouncementsModel announcement = new UserAnnouncementsModel();

            if (array[0] != null)
            {
                announcement.user_announcement_id = (int.Parse(array[0].ToString()));
            }
            else
            {
                announcement.user_announcement_id = null;
            }
            announcement.user_announcementable_type = array[1].ToString();
            announcement.user_announcementable_id = int.Parse(array[2].ToString());
            announcement.type_id = int.Parse(array[3].ToString());
            announcement.title = array[4].ToString();

            if (array[5] != null)
            {
                // DateTime.Parse uses the current culture, so the date text must be in a form that
                // culture accepts.
                announcement.start_at = (DateTime.Parse(array[5].ToString()));
            }
            else
            {
                announcement.start_at = null;
            }

            if (array[6] != null)
            {
                announcement.stop_at = (DateTime.Parse(array[6].ToString()));
            }
            else
            {
                announcement.stop_at = null;
            }

            announcementList.Add(announcement);
        }

        return announcementList.ToArray();
    }

    public static void PutReceiveGift(int[] ids, Action<UserRewardReceiveModel[][]> onSuccess, Action onError)
    {
        WWWForm form = new WWWForm();
        foreach(int id in ids){
            // Each ID is added under the same "ids[]" key, giving one repeated field per ID, and
            // an empty array sends a form with no fields.
            form.AddField( "ids[]" , id.ToString());
        }

        Func<HTTP, bool> onErrorFunc = http =>
        {
            if (onError != null)
                onError();
            return true;
        };
        Func<UserRewardReceiveModel[][], bool> onSuccessFunc = (model) =>
        {
            if (onSuccess != null)
            {
                onSuccess(model);
            }
            return true;
        };
        // The response is parsed as an array of reward arrays and passed on unchanged.
        Net.HTTP.PutAndParse(ResourcePath + "/own/receive", form, onSuccessFunc, null, onErrorFunc);
    }
}
