/*
 * Models one stage battle and wraps its server calls. BattleStart posts the stage, party and
 * helper as a form, stamps the requested stage id onto the parsed response and turns it into a
 * BattleSetting; BattleEnd and BattleRetire PUT a JSON BattleReport attached in the onBeforeSend
 * hook, and BattleContinue PUTs an empty form. End and retire clear the data SerializeManager
 * stored at start.
 */
using System;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;
using ZaldeTia;

#region POST and PATH Parameter Class

[Serializable]
public class UserStageBattlesModel : BaseModel{

	public int user_stage_id;
	public StepsModel steps;
	public bool cleared;
	public int? friend_point;
    public int? mst_stage_character_event1_id;
    public int? mst_stage_character_event2_id;
    public int? mst_stage_character_event3_id;

	public string created_at;
	public string updated_at;

	public int mst_stage_id;
	public UserStageBattlesModel() { }

	[JsonIgnore]
	public virtual MstStage mstStage{
		get{
			// Resolved on each access from mst_stage_id, which _BattleStart overwrites with the
			// requested id.
			return MstStage.FindByID(mst_stage_id);
		}
	}

	[JsonIgnore]
	public virtual MstStageStep[] mstStageSteps
	{
		get
		{
			// Goes through mstStage, so the stage lookup must find a stage for this to return.
			return mstStage.mstStageSteps;
		}
	}

	[JsonIgnore]
	public StepPositionsModel[] stepArray
	{
		get
		{
			return steps.stepPositionArray;
		}
	}

	public StepPositionsModel GetStep(int index){
		// No bounds check: index must lie within steps.stepPositionArray or the array access
		// throws.
		return steps.stepPositionArray[index];
	}

	private static readonly string ResourcePath = "/api/user_stage_battles";
	public static void BattleStart(
		int mstStageId, UserModel user, UserPartyModel party, HelperModel helper,
		Action<BattleSetting> onSuccess, Action<HTTP> onError = null)
	{
		Action<UserStageBattlesModel> onSuccessWrap = (userStageBattle) =>
		{
			// helper is dereferenced in this branch, so callers passing onSuccess must also pass a
			// non-null helper.
			if (onSuccess != null)
			{
				var isFriend = FriendUtil.isFriend(helper.id);
				var battleSetting = new BattleSetting(userStageBattle, user, party, helper,isFriend);
				
				// APIテスト用データ取得
				{
					var data = BattleSetting.CreateSerializableData(battleSetting);
					SerializeManager.responseData.response = data;
					SerializeManager.Serialize();
				}
				
				// テストの場合ファイルに保存されたデータから読み込む
				var _data = SerializeManager.responseData.response;
				// The setting handed to onSuccess is rebuilt from
				// SerializeManager.responseData.response, which the block above has just filled,
				// not taken from battleSetting directly.
				var _battleSetting = BattleSetting.CreateBattleSetting(_data);

				if(onSuccess != null){
					onSuccess(_battleSetting);
				}
				// APIテスト用ここまで
			}
		};
		
		// user is used only to build the BattleSetting and is never sent in the request.
		_BattleStart(mstStageId, party, helper, onSuccessWrap, onError);
	}

	private static void _BattleStart(
		int mstStageId, 
		UserPartyModel battleParty,
		HelperModel helper,
		Action<UserStageBattlesModel> onSuccess,
		Action<HTTP> onError = null)
	{   
		WWWForm body = new WWWForm();
		body.AddField("mst_stage_id", mstStageId);
		// Party and helper fields are optional: each is added only when its model is non-null, and
		// a helper also needs a non-null leader_character.
		if(battleParty != null){
			body.AddField("user_party_id", battleParty.id);
		}
		if(helper != null){ 
			body.AddField("helper_user_id", helper.id);
			body.AddField("helper_mst_character_id",helper.leader_character.mst_character_id);
		}
		Func<HTTP, bool> defaultOnError = (http) =>
		{
			if (onError != null) onError(http);
			// onError is notified first; the returned flag is false only for status 409, so a 500
			// yields true and a 409 yields false.
			var success = http.response.StatusCode != 409;
			return success;
		};

		Net.HTTP.PostAndParse<UserStageBattlesModel>(
			ResourcePath + "/own", 
			body, 
			(battleModel) =>
			{
				// The requested stage id overwrites whatever the response held, so mstStage
				// resolves to the stage that was asked for.
				battleModel.mst_stage_id = mstStageId;
				if(onSuccess != null){
					onSuccess(battleModel);
				}

				return true;
			},
			onError: defaultOnError);
	}


    public static void BattleEnd(
        int stageId, 
        BattleReport body,
        Action<UserStageResultModel> onSuccess, 
        Action<HTTP> onError)
    {
        // ボードの終点にいるのでバトルに勝利したことをサーバに送る
        string json = Newtonsoft.Json.JsonConvert.SerializeObject(body);
        Debug.Log("BattleEnd json " + json);

        // Replaces the null form body with the JSON as raw ASCII bytes; Content-Length uses
        // json.Length, which matches the byte count because ASCII writes one byte per character.
        Func<HTTP, bool> modifyHttp = (http) => {
			http.request.AddHeader("Content-type", "application/json");
			// The key is a SHA-256 of the shared secret, "solo" and the stage id concatenated, so
			// stage 12 hashes the secret followed by "solo12".
			http.request.AddHeader("X-Battle-Key", Util.ToSha256(ServerConfig.sharedSecret + "solo" + stageId.ToString()));
			http.request.SetHeader("Content-Length", json.Length.ToString());
			http.request.RawData = System.Text.Encoding.ASCII.GetBytes(json);
            return false;
        };

        Func<HTTP, bool> defaultOnError = (HTTP response) =>
        {
            if (onError != null)
            {
                onError(response);
            }

            return true;
        };

        Net.HTTP.PutAndParse<UserStageResultModel>(
            ResourcePath + "/own/" + stageId + "/end", 
            null, 
            (result) =>
            {
                SerializeManager.Clear(); // APIテスト用、ファイルに保存されているデータクリア

                if(onSuccess != null){ 
			onSuccess(result);
		}

                return true;
            }, 
            onError: defaultOnError, 
            onBeforeSend: modifyHttp);
    }
	// コンティニュー処理
	public static void BattleContinue(int stageId, Action<UserStageBattlesModel> onSuccess)
	{
		// The body is an empty form; onSuccess is invoked without a null check, so it is required,
		// and no error callback is passed.
		var body = new WWWForm();
		
		Net.HTTP.PutAndParse<UserStageBattlesModel>(
			ResourcePath + "/own/" + stageId + "/continue", 
			body, 
			(result) =>
			{
				onSuccess(result);
				return true;
			});
		
	}
	
	// リタイア処理 
	public static void BattleRetire(int stageId, BattleReport body, Action<UserStageBattleRetireModel> onSuccess)
	{
		// Sends the report as BattleEnd does but without the X-Battle-Key header and with no error
		// callback.
		string json = Newtonsoft.Json.JsonConvert.SerializeObject(body);
		Debug.Log("BattleEnd json " + json);
		
		Func<HTTP, bool> requestSetting = (http) => {
			http.request.AddHeader("Content-type", "application/json");
			http.request.SetHeader("Content-Length", json.Length.ToString());
			http.request.RawData = System.Text.Encoding.ASCII.GetBytes(json);
			return false;
		};
		
		Net.HTTP.PutAndParse<UserStageBattleRetireModel>(
			ResourcePath + "/own/" + stageId + "/retire", 
			null, 
			(result) =>
			{
				SerializeManager.Clear(); // APIテスト用、ファイルに保存されているデータクリア
				
				if(onSuccess != null){ 
					onSuccess(result);
				}
				
				return true;
			}, 
			onError: null, 
			onBeforeSend: requestSetting);
		
	}
}

#endregion

[Serializable]
public class UserStageBattleRetireModel : BaseModel {
	public int? contribution;

	public UserStageBattleRetireModel()
	{
	}
}
