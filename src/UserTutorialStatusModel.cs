/*
 * Updates tutorial progress on the server with a PUT carrying the state's integer value as
 * check_point, plus extra fields at two check points, and parses the reply, which may include
 * gacha results and the extra rewards placed around them.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using ZaldeTia;

#region POST and PATH Parameter Class

[Serializable]
public class UserTutorialStatusModel : BaseModel{

    /// <summary>
    /// gacha結果１０連、神連、単一結果
    /// </summary> 
    public GachaResultModel[][] gacha_results;

    /// <summary>
    /// gachaの神連、10連、単一結果の配置用　--tutorialのみに使用
    /// </summary> 
    public UserRewardReceiveModel[] gacha_extras;

	private static readonly string ResourcePath = "/api/users/own/update_tutorial_status";
    /// <summary>
    /// トメ－リアルの更新。
    /// </summary>
    public static void Update(TutorialManager.TutorialState tutorialState, 
                              int? mstCharacterId = null, 
                              int? mstPrefectureId = null, 
                              string userName = null,
                              Action<UserTutorialStatusModel> onSuccess = null,
                              Func<HTTP, bool> onError = null){

        // The enum's underlying int is sent, so changing TutorialState's numeric values changes
        // the check_point the server receives.
        var checkPoint = (int)tutorialState;
        var body = new WWWForm();
        body.AddField("check_point", checkPoint);

        // 主人公キャラクター選択が呼ばれるcheckpoint
        if(checkPoint == 10){ 
            // At check point 10 both mstCharacterId and mstPrefectureId are required; a missing
            // one throws UnityException before any request is made.
            if(mstCharacterId == null){
                throw new UnityException("TutorialStateUpdate -- mstCharacterId is null");
            } else {
                body.AddField("mst_character_id", (int)mstCharacterId);
            }
            if(mstPrefectureId == null){
                throw new UnityException("TutorialStateUpdate -- mstPrefectureId is null");
            } else {
                body.AddField("mst_prefecture_id", (int)mstPrefectureId);
            }
        }
        // At 40 a null or empty userName throws; at other check points the optional arguments are
        // ignored.
        if(checkPoint == 40){ 
            if(string.IsNullOrEmpty(userName)){
                throw new UnityException("TutorialStateUpdate -- UserName is null");
            } else {
                body.AddField("user_name", userName);
            }
        }

		Func<HTTP, bool> defaultOnError = (http) =>
		{
			// Without onError, errors report true; otherwise the caller's result decides.
			if (onError != null) return onError(http);
			return true;
		};

		Net.HTTP.PutAndParse<UserTutorialStatusModel>(ResourcePath, body, (model) =>
        {
            if(onSuccess != null){
                onSuccess(model);
            }
            return true;
		}, onError: defaultOnError);
    }
}

#endregion
