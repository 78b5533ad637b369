/*
 * Fetches the second page of my-page data with one GET to ResourcePath and parses it into arrays
 * of rows; ranking_prefectures alone is a flat array.
 */
using UnityEngine;

public class MyPage2Model : BaseModel {

    public object[][] user_announcements_mypage;
    public object[] ranking_prefectures;
    public object[][] user_mission_dailies;
    public object[][] user_missions;
    public object[][] user_gachas_active;
    public object[][] users_banners;

    private static readonly string ResourcePath = "/api/users/own/mypage2";

    public static void GetMyPage2(System.Action<MyPage2Model> onSuccess, System.Func<ZaldeTia.HTTP, bool> onError) {
        var onSuccessAction = new System.Func<MyPage2Model, bool>(model => {
            // Both callbacks are called without a null check.
            onSuccess(model);
            return true;
        });
        Net.HTTP.GetAndParse<MyPage2Model>(ResourcePath, null, onSuccessAction, null, http => onError(http));
    }
}
