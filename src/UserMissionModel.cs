/*
 * Models daily and regular missions together with their rewards. GetUserMission picks the endpoint
 * from the mission type and, on success, stores the array in the matching MenuController field
 * before calling onSuccess. PutReceiveReward claims a mission's reward under the same base path.
 * ParseMyPageMissionModel fills either the daily or the regular ID pair from positional rows, then
 * hands the reward column to MissionReward, which parses each reward as its own positional array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class UserMissionModel : BaseModel {
        /// <summary>
        /// デイリーか定常かの指定
        /// </summary>
        public enum UserMissionType
        {
                // デイリー
                Daily,
                // 定常
                Stationary,
        }

	/// <summary>
	/// The parser fills only the pair that matches the mission type; the other pair stays null and
	/// 0.
	/// </summary>
	public int? user_mission_id;
	public int? user_mission_daily_id;
	public int mst_mission_id;
	public int mst_mission_daily_id;
	public string body;
	public bool cleared;
        public MissionReward[] rewards;

	private static readonly string dailyResourcePath = "/api/user_mission_dailies/own";
	private static readonly string stationaryResourcePath = "/api/user_missions/own";

	/// <summary>
	/// GETユーザミッションデータをDailyもしくはStationaryどちらか呼ぶ
	/// </summary>
	public static void GetUserMission(UserMissionType type, Action<UserMissionModel[]> onSuccess, Func<bool> onError) {
		// URI
		var resourcePath = (type == UserMissionType.Daily) ? dailyResourcePath : stationaryResourcePath;

		// APIリクエスト
		Func<UserMissionModel[], bool> success = (model) => {
			if (type == UserMissionType.Daily) {
				SingletonMonoBehaviour<MenuController>.Instance.dailyMissionModels = model;
			} else {
				SingletonMonoBehaviour<MenuController>.Instance.stationaryMissionModels = model;
			}
			// MenuController's copy is written before onSuccess runs, so the callback already sees
			// the new list. onSuccess itself is not null-checked.
			onSuccess(model);
			return true;
		};

		// The caller's onError takes no arguments; its bool becomes this handler's result, and
		// true is used when it is null.
		Func<ZaldeTia.HTTP, bool> err = (http) => {
			if (onError != null) return onError();
			return true;
		};

                Net.HTTP.GetAndParse<UserMissionModel[]>( resourcePath, null, success, null, err );
	}

	/// <summary>
	/// PUT受取報酬受領を呼ぶ
	/// </summary>
	public static void PutReceiveReward(int id, UserMissionType type, Action<UserRewardReceiveModel[]> onSuccess, Func<bool> onError) {
		// URI
		var resourcePath = (type == UserMissionType.Daily) ? dailyResourcePath : stationaryResourcePath;

		// APIリクエスト
		Func<UserRewardReceiveModel[], bool> success = (model) => {
			if (onSuccess != null) onSuccess(model);
			return true;
		};

		Func<ZaldeTia.HTTP, bool> err = (http) => {
			if (onError != null) return onError();
			return true;
		};

                // For id 42 and Daily this becomes a PUT to
                // "/api/user_mission_dailies/own/42/receive", with no body.
                Net.HTTP.PutAndParse<UserRewardReceiveModel[]>( resourcePath + "/" + id.ToString() + "/receive", null, success, null, err );
	}

	public bool IsIncludeCharacterReward() {
		// rewards must not be null; an empty array returns false.
		foreach (MissionReward reward in rewards)
		{
			if (reward.mst_character_id.HasValue) return true;
		}
		return false;
	}

	public static UserMissionModel[] ParseMyPageMissionModel(UserMissionType type, object[][] data)  {
		List<UserMissionModel> parseData = new List<UserMissionModel>();
		foreach (object[] obj in data) {
			UserMissionModel item = new UserMissionModel();
			// Serializing the reward cell back to JSON and reading it as object[] turns whatever
			// object the deserializer produced into a plain array of reward rows.
			string jsonString = JsonConvert.SerializeObject(obj[4]);
			object[] deserializeObj = JsonConvert.DeserializeObject<object[]>(jsonString);
			if (type == UserMissionType.Daily) {
				if (obj[0] != null) {
					item.user_mission_daily_id = int.Parse(obj[0].ToString());
				} else {
					item.user_mission_daily_id = null;
				}
				item.mst_mission_daily_id = int.Parse(obj[1].ToString());
			} else {
				if (obj[0] != null) {
					item.user_mission_id = int.Parse(obj[0].ToString());
				} else {
					item.user_mission_id = null;
				}
				item.mst_mission_id = int.Parse(obj[1].ToString());
			}
			item.body = obj[2].ToString();
			// Only "True" or "False" in any case is accepted here; any other text throws
			// FormatException.
			item.cleared = Convert.ToBoolean(obj[3].ToString());
			item.rewards = MissionReward.ParseMyPageMissionRewardModel(deserializeObj);
			parseData.Add(item);
		}
		return parseData.ToArray();
	}

}

[System.Serializable]
public class MissionReward {
	public int? mst_character_id;
	public int? mst_item_id;
	public int? character_level;
	public int? count;
	public int? zeni;
	public int? diamond;
	public int? friend_point;

	public MissionReward() {
	}

	/// <summary>
	/// Each reward row: 0 character ID, 1 item ID, 2 character level, 3 count, 4 zeni, 5 diamond, 6
	/// friend point. Each is null when its cell is null, and a row shorter than seven cells throws.
	/// </summary>
	public static MissionReward[] ParseMyPageMissionRewardModel(object[] data) {
		List<MissionReward> parseData = new List<MissionReward>();
		foreach (object obj in data) {
			MissionReward item = new MissionReward();
			// The same JSON round trip as in ParseMyPageMissionModel, turning one reward cell into
			// an object[].
			string jsonString = JsonConvert.SerializeObject(obj);
			object[] deserializeObj = JsonConvert.DeserializeObject<object[]>(jsonString);
			if (deserializeObj[0] != null) {
				item.mst_character_id = int.Parse(deserializeObj[0].ToString());
			} else {
				item.mst_character_id = null;
			}
			if (deserializeObj[1] != null) {
				item.mst_item_id = int.Parse(deserializeObj[1].ToString());
			} else {
				item.mst_item_id = null;
			}
			if (deserializeObj[2] != null) {
				item.character_level = int.Parse(deserializeObj[2].ToString());
			} else {
				item.character_level = null;
			}
			if (deserializeObj[3] != null) {
				item.count = int.Parse(deserializeObj[3].ToString());
			} else {
				item.count = null;
			}
			if (deserializeObj[4] != null) {
				item.zeni = int.Parse(deserializeObj[4].ToString());
			} else {
				item.zeni = null;
			}
			if (deserializeObj[5] != null) {
				item.diamond = int.Parse(deserializeObj[5].ToString());
			} else {
				item.diamond = null;
			}
			if (deserializeObj[6] != null) {
				item.friend_point = int.Parse(deserializeObj[6].ToString());
			} else {
				item.friend_point = null;
			}
			parseData.Add(item);
		}
		return parseData.ToArray();
	}
}
