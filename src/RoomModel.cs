/*
 * Models a multiplayer room and wraps the room API. Instance members hold the server's room record
 * and look up the prefecture, stage and the user's party by id. The static methods create, list,
 * join, leave, mark missed, update, close and cancel matching for rooms, each forwarding the
 * parsed result to onSuccess and a failed response to onError. Room creation builds its JSON body
 * by hand, packing a helper character into HelperData first.
 */
using UnityEngine;
using HTTP = ZaldeTia.HTTP;
using Net;
using System;
using Newtonsoft.Json;
using JsonFx.Json;

[Serializable]
public class RoomModel : BaseModel {
	#region fields

	// -------- Response Data, Parameters

	public int user_id;

	/// <summary>
	/// ルームに参加した２Pユーザーのid
	/// </summary>
	public int? user2_id;

	/// <summary>
	/// ルームに参加した3Pユーザーのid
	/// </summary>
	public int? user3_id;

	/// <summary>
	/// ルームに参加した４Pユーザーのid
	/// </summary>
	public int? user4_id;

	/// <summary>
	/// ヘルパーユーザーのuser_id
	/// </summary>
	public int? helper_user_id;

	/// <summary>
	/// ヘルパーとして起用したキャラの、mst_character_id
	/// </summary>
	public int? helper_mst_character_id;

	/// <summary>
	/// [p] ルーム参加人数
	/// </summary>
	public int? join_user_count;

	/// <summary>
	/// [p] ルーキーバトルならtrue
	/// </summary>
	public bool rookie;

	/// <summary>
	/// ルームの都道府県id
	/// </summary>
	public int mst_prefecture_id;

	/// <summary>
	/// [p] ルームに入った人たちのリングランクの平均
	/// </summary>
	public int ring_rank;

	/// <summary>
	/// [p] ルームに入っている人たちの連勝数の平均
	/// </summary>
	public int latest_victory_count;

	/// <summary>
	/// [p:申請時のみ] 挑戦するステージID (対人メッセージルームの場合は送らない)
	/// </summary>
	public int? mst_stage_id;

	/// <summary>
	/// [p] レベル
	/// </summary>
	public int? level = null;
	
	/// <summary>
	/// [p] ルームカテゴリ(リング対戦/ストーリー/メッセージ)のid
	/// </summary>
	public int category_id;

	/// <summary>
	/// [p] ルーム状態のID
	/// </summary>
	public int status_id;

	/// <summary>
	/// [p:申請時のみ] パスワード (入力された値が空の場合と、公開の場合はnull)
	/// </summary>
	public string password;

	/// <summary>
	/// ユーザーのパーティid
	/// </summary>
	public int? user_party_id;

	/// <summary>
	/// ルームに参加した2Pユーザーのパーティid
	/// </summary>
	public int? user2_party_id;

	/// <summary>
	/// ルームに参加した3Pユーザーのパーティid
	/// </summary>
	public int? user3_party_id;

	/// <summary>
	/// ルームに参加した4Pユーザーのパーティid
	/// </summary>
	public int? user4_party_id;

	public string channel;

	public int lock_version;

	public string create_at;

	public string update_at;

	#endregion

	#region properties

	/// <summary>
	/// ルームの都道府県マスタ
	/// </summary>
	public MstPrefecture mstPrefecture {
		get {
			// A lookup is made on each access; no result is stored in this model.
			return MstPrefecture.FindByID (this.mst_prefecture_id);
		}
	}

	/// <summary>
	/// 対戦してるステージのデータ
	/// </summary>
	public MstStage mstStage {
		get {
			if (this.mst_stage_id.HasValue) {
				return MstStage.FindByID(this.mst_stage_id.Value);
			} else {
				return null;
			}
		}
	}

	/// <summary>
	/// user ユーザー id のパーティ
	/// </summary>
	public UserPartyModel party {
		// Looks up the user's party from user_party_id; null when that id is unset.
		get {
			if (this.user_party_id.HasValue) {
				return UserPartyModel.FindByID (this.user_party_id.Value);
			} else {
				return null;
			}
		}
	}

	#endregion

	#region HTTP

	/// <summary>
	/// ルーム作成APIのリクエスト情報
	/// </summary>
	[Serializable]
	public class RoomCreateData {
		/// <summary>カテゴリー区分ID</summary>
		public int category_id;

		/// <summary>加入してもらう協力プレイヤーに関する情報</summary>
		public HelperData helper_character;
	}

	/// <summary>
	/// ヘルプに選択するプレイヤーの情報
	/// </summary>
	[Serializable]
	public class HelperData {
		/// <summary>ユーザーid</summary>
		public int user_id;
		/// <summary>マスターキャラid</summary>
		public int mst_character_id;
		/// <summary>レベル</summary>
		public int level;
		/// <summary>レベルプラス</summary>
		public int level_max_plus;
		/// <summary>HP</summary>
		public int hp;
		/// <summary>HPプラス</summary>
		public int hp_plus;
		/// <summary>攻撃力</summary>
		public int attack;
		/// <summary>攻撃力プラス</summary>
		public int attack_plus;
		/// <summary>城攻撃力</summary>
		public int castle_attack;
		/// <summary>城攻撃力プラス</summary>
		public int castle_attack_plus;
		/// <summary>防御力</summary>
		public int defense;
		/// <summary>防御力プラス</summary>
		public int defense_plus;
		/// <summary>移動力</summary>
		public int move;
		/// <summary>移動力プラス</summary>
		public int move_plus;
		/// <summary>必殺技レベル</summary>
		public int special_skill_level;

		/// <summary>
		/// Copies each stat field from the given character one-to-one; a null character throws
		/// NullReferenceException.
		/// </summary>
		public HelperData(UserCharacterModel dpr){
			this.user_id = dpr.user_id;
			this.mst_character_id = dpr.mst_character_id;
			this.level = dpr.level;
			this.level_max_plus = dpr.level_max_plus;
			this.hp = dpr.hp;
			this.hp_plus = dpr.hp_plus;
			this.attack = dpr.attack;
			this.attack_plus = dpr.attack_plus;
			this.castle_attack = dpr.castle_attack;
			this.castle_attack_plus = dpr.castle_attack_plus;
			this.defense = dpr.defense;
			this.defense_plus = dpr.defense_plus;
			this.move = dpr.move;
			this.move_plus = dpr.move_plus;
			this.special_skill_level = dpr.special_skill_level;
		}
	}

	/// <summary>
	/// Paths with {0} take the room id through string.Format.
	/// </summary>
	private const string ResourcePath = "/api/rooms";
	private const string JoinRoomPath = "/api/rooms/{0}/join";
	private const string LeaveRoomPath = "/api/rooms/{0}/leave";
	private const string MissedRoomPath = "/api/rooms/{0}/missed";
	private const string UpdatePartyPath = "/api/rooms/{0}/update_party";
	private const string JoinedUsersPath = "/api/rooms/{0}/joined_users";
	private const string CloseRoomPath = "/api/rooms/{0}/close";
	private const string CancelMatchingPath = "/api/rooms/{0}/cancel_matching";

	#region Static Method

	/// <summary>
	/// ルームにいる人の情報を取得します
	/// </summary>
	/// <param name="onSuccess">Success.</param>
	/// <param name="onError">Error.</param>
	public static void GetJoinedUsers(int roomId, Action<RoomMembers> onSuccess, Action<HTTP> onError) {
		// Builds the path from the room id, e.g. room 42 gives /api/rooms/42/joined_users, and
		// GETs the member list.
		var resource = string.Format (JoinedUsersPath, roomId);
		Func<RoomMembers, bool> onClause = (members) => {
			if (onSuccess != null) {
				onSuccess(members);
			}
			return true;
		};
		Net.HTTP.GetAndParse<RoomMembers> (resource,
			null,
			onClause,
			null,
			(http) => {
				if (onError != null) {
					onError(http);
				}
				return true;
			}
		);
	}

	/// <summary>
	/// ルームを作成します
	/// Postメソッドです
	/// </summary>
	public static void Create(int categoryId, int? mstStageId, string password, UserCharacterModel helper, Action<RoomModel> onSuccess, Action<HTTP> onError) {
		// Builds the body as text: category_id always, then mst_stage_id, password and
		// helper_character only when given; e.g. category 2 with stage 5 gives
		// {"category_id":2,"mst_stage_id":5}.
		var json = new System.Text.StringBuilder();
		json.Append("{\"category_id\":" + categoryId);
		if(mstStageId.HasValue) {
			json.Append(",\"mst_stage_id\":" + mstStageId);
		}
		if(password != null) {
			json.Append(",\"password\":\"" + password + "\"");
		}
		if(helper != null) {
			// UserCharacterModel をそのままシリアライズせず、HelperData に詰め替えてシリアライズする
			json.Append (",\"helper_character\":" + JsonConvert.SerializeObject (new RoomModel.HelperData (helper)));
		}
		json.Append("}");
		// Serializing the string wraps it in quotes and escapes its inner quotes; removing every
		// backslash and trimming the outer quotes gives the text back, so {"category_id":2} comes
		// out unchanged. Any backslash inside the password or helper data is removed as well.
		var json2 = JsonConvert.SerializeObject(json.ToString());
		json2 = json2.Replace("\\",string.Empty);
		json2 = json2.Trim(new char[] { '\"' });
		// Passed as the last argument, this clause sets the JSON content type, the character
		// length and the ASCII bytes of the body on the outgoing request.
		Func<HTTP, bool> onClause = (http) => {
			http.request.AddHeader("Content-type", "application/json");
			http.request.SetHeader("Content-Length", json2.Length.ToString());
			http.request.RawData = System.Text.Encoding.ASCII.GetBytes(json2);
			return false;
		};
		Func<HTTP, bool> errorClause = (response) => {
			if(onError != null) {
				onError(response);
			}
			return true;
		};
		// The body comes only from onClause, so null is passed in place of a form.
		Net.HTTP.PostAndParse<RoomModel>(ResourcePath,
			null,
			(room) => {
				if(onSuccess != null) {
					onSuccess(room);
				}
				return true;
			},
			null,
			errorClause,
			onClause);
	}

	/// <summary>
	/// Builds a room with fixed member ids, placing the logged-in user as player 2 and leaving
	/// player 4 empty; nothing is sent to the server.
	/// </summary>
	public static RoomModel CreateDummy() {
		var instance = new RoomModel ();
		instance.user_id = 1;
		instance.user2_id = GameController.Instance.user.id;
		instance.user3_id = 6;
		instance.user4_id = null;
		return instance;
	}

	/// <summary>
	/// 見つかるルームを表示します
	/// </summary>
	/// <param name="mode">Mode.</param>
	///     VsCpu,  
	///     VsPlayers,  
    ///     VsMessage,  
    ///     VsFriend
	public static void ShowRooms(MultiPlayController.Mode mode, string password, Action<RoomItemModel[]> onSuccess, Action<HTTP> onError) {
		// VsCpu, and any mode without a case such as VsMessage, uses the stage path; VsPlayers and
		// VsFriend use the ring and friend paths.
		string path = "/api/rooms/stage";	// VsCpu
		// モードによって切り替え
		switch(mode) {
		case MultiPlayController.Mode.VsCpu:
			path = "/api/rooms/stage";
			break;
		case MultiPlayController.Mode.VsPlayers:
			path = "/api/rooms/ring";
			break;
		case MultiPlayController.Mode.VsFriend:
			path = "/api/rooms/friend";
			break;
		}
		WWWForm form = new WWWForm();
		// A password field is added only for a non-empty password, so the form stays empty
		// otherwise.
		if(!string.IsNullOrEmpty(password)) {
			form.AddField("password", password);
		}
		Func<HTTP, bool> errorClause = (response) => {
			if(onError != null) {
				onError(response);
			}
			return true;
		};
		Net.HTTP.GetAndParse<RoomItemModel[]>(path,
			form,
			(rooms) => {
				if(onSuccess != null){
					onSuccess(rooms);
				}
				return true;
			},
			null,
			errorClause);
	}

	/// <summary>
	/// HTTP.Putメソッドとして、JoinRoomApi呼び出しを行います
	/// </summary>
	/// <param name="roomId">部屋ID</param>
	/// <param name="userPartyId">パーティID</param>
	/// <param name="onSuccess">Success.</param>
	/// <param name="onError">Error.</param>
	public static void JoinRoom(int roomId, int userPartyId, Action<RoomMembers> onSuccess = null, Action<HTTP> onError = null) {
		// PUTs the chosen party id as a form field to the room's join path; e.g. room 42 gives
		// /api/rooms/42/join.
		string resource = string.Format(JoinRoomPath, roomId);
		var form = new WWWForm();
		// The party id is added as its string form here, while UpdateParty adds the int directly.
		form.AddField("user_party_id", userPartyId.ToString ());

		// With onError given the response goes there and the clause returns false; without it the
		// clause returns true.
		Func<HTTP, bool> onClause = (response) => {
			if (onError != null) {
				onError(response);
				return false;
			} else {
				return true;
			}
		};

		Net.HTTP.PutAndParse<RoomMembers> (resource, form, (members) => {
			if (onSuccess != null) {
				onSuccess(members);
			}
			return true;
		}, null, onClause);
	}

	/// <summary>
	/// ルームから退出する
	/// </summary>
	/// <param name="roomId">Room identifier.</param>
	public static void LeaveRoom(int roomId, Action<RoomMembers> onSuccess = null, Action<HTTP> onError = null) {
		// Sends a PUT with no body and passes the parsed RoomMembers to onSuccess.
		string resource = string.Format (LeaveRoomPath, roomId);

		Func<RoomMembers, bool> onClause = (members) => {
			if (onSuccess != null) {
				onSuccess (members);
			}
			return true;
		};
		Net.HTTP.PutAndParse<RoomMembers>(resource, null, onClause, null, (response) => {
			if (onError != null) {
				onError (response);
			}
			return true;
		});
	}


	/// <summary>
	/// break on exceptional user action.
	/// </summary>
	/// <param name="roomId">Room identifier.</param>
	/// <param name="userId">User identifier.</param>
	public static void MissedRoom(int roomId, int userId, Action<RoomMembers> onSuccess = null, Action onConflict = null, Action<HTTP> onError = null) {
		// Sends the id of the user to mark as missed; the fourth argument is a separate handler
		// that calls onConflict and ignores its text argument.
		string resource = string.Format(MissedRoomPath, roomId);
		var form = new WWWForm();
		form.AddField("user_id", userId);

		Net.HTTP.PutAndParse<RoomMembers>(resource, form, (members) => {
			if (onSuccess != null) {
				onSuccess(members);
			}
			return true;
		}, (text) => {
			if (onConflict != null) {
				onConflict ();
			}
		}, (response) => {
			if (onError != null) {
				onError (response);
			}
			return true;
		});
	}

	/// <summary>
	/// ルーム内のパーティを変更する
	/// </summary>
	/// <param name="roomId">Room identifier.</param>
	/// <param name="userPartyId">User party identifier.</param>
	/// <param name="onSuccess">On success.</param>
	/// <param name="onError">On error.</param>
	public static void UpdateParty(int roomId, int userPartyId, Action<RoomMembers> onSuccess, Action<HTTP> onError) {
		var resource = string.Format (UpdatePartyPath, roomId);
		var form = new WWWForm ();
		// The new party id is sent as a form field with a PUT to the room's update_party path.
		form.AddField ("user_party_id", userPartyId);

		Func<HTTP, bool> errorClause = (response) => {
			if (onError != null) {
				onError (response);
			}
			return true;
		};

		Net.HTTP.PutAndParse<RoomMembers> (resource,
			form,
			(roomMembers) => {
				if (onSuccess != null) {
					onSuccess (roomMembers);
				}
				return true;
			},
			null,
			errorClause
		);
	}

	/// <summary>
	/// ルームを閉じる
	/// </summary>
	/// <param name="roomID">Room I.</param>
	/// <param name="onSuccess">On success.</param>
	/// <param name="onError">On error.</param>
	public static void CloseRoom(int roomID, Action onSuccess, Action<HTTP> onError) {
		// Uses Net.HTTP.Put instead of PutAndParse; onClause, passed last, calls onSuccess with no
		// data, and errorClause returns false only when onError took the response.
		var resource = string.Format (CloseRoomPath, roomID);
		Func<HTTP, bool> onClause = (response) => {
			if (onSuccess != null) {
				onSuccess ();
			}
			return true;
		};
		Func<HTTP, bool> errorClause = (response) => {
			if (onError != null) {
				onError (response);
				return false;
			} else {
				return true;
			}
		};
		Net.HTTP.Put (resource, null, null, null, errorClause, null, onClause);
	}

	/// <summary>
	/// ルーム待機中のマッチング取り消し
	/// </summary>
	/// <param name="roomID">Room I.</param>
	/// <param name="onSuccess">On success.</param>
	/// <param name="onError">On error.</param>
	public static void CancelWaitingMatchingRoom(int roomID, Action<RoomMembers> onSuccess, Action<HTTP> onError) {
		var resource = string.Format (CancelMatchingPath, roomID);
		// Passes the parsed RoomMembers to onSuccess; the error handler returns false when onError
		// is given and true otherwise.
		Func<RoomMembers, bool> onClause = (roomMembers) => {
			if(onSuccess != null) {
				onSuccess(roomMembers);
			}
			return true;
		};
		Net.HTTP.PutAndParse<RoomMembers>(resource, null, onClause, null, (HTTP response) => {
			if(onError != null) {
				onError(response);
				return false;
			}
			return true;
		});
	}
	#endregion
	#endregion

	#region Public Methods

	public override string ToString() {
		// A null join_user_count prints as 0 while a null mst_stage_id prints empty; the format
		// indexes put id first, e.g. roomID=42 user_id=1.
		var join_user_count = this.join_user_count.HasValue ? this.join_user_count.Value : 0;
		return string.Format("[RoomModel: roomID={3} user_id={0}, mst_stage_id={1} join_user_count={2} ]",
			user_id,
			mst_stage_id,
			join_user_count,
			id
		);
	}

	#endregion
}
