/*
 * Fetches the player's first page of my-page data with one GET and parses it into jagged object
 * arrays, one per data set.
 */
using UnityEngine;
// ユーザ　キャラ　編成　アイテム　フレンド関係
public class MyPage1Model : BaseModel {
    public object[][] user_characters;
    public object[][] user_parties;
    public object[][] user_items;
    public object[][] user_friends;
    public object[][] user_friend_requests_request;
    public object[][] user_friend_requests_receive;
    public object[][] user_stages_story;

    private static readonly string ResourcePath = "/api/users/own/mypage1";

    public static void GetMyPage1(System.Action<MyPage1Model> onSuccess, System.Func<ZaldeTia.HTTP, bool> onError) {
        var onSuccessAction = new System.Func<MyPage1Model, bool>(model => {
            // onSuccess is invoked without a null check, and onError is wrapped the same way, so
            // both callbacks must be non-null.
            onSuccess(model);
            return true;
        });
        Net.HTTP.GetAndParse<MyPage1Model>(ResourcePath, null, onSuccessAction, null, http => onError(http));
    }
}
