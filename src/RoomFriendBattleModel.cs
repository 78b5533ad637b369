/*
 * Models a friend battle between two rooms and calls its server API. The battle id's parity
 * decides which room plays first: the Former/Latter getters for host, user, party, ranking and
 * character data all follow that rule, and room_characters holds room1's four characters followed
 * by room2's four. The static methods create the battle, run pre-start and start, report a normal
 * or irregular end as a JSON body with an X-Battle-Key header, and query the friend ring limit.
 */
using UnityEngine;
using HTTP = ZaldeTia.HTTP;
using System;
using Net;
using Newtonsoft.Json;
using JsonFx.Json;

[Serializable]
public class RoomFriendBattleModel : BaseModel {
	private const string ResourcePath = "/api/room_friend_battles";
	private const string BattlePreStartResourcePath = "/api/room_friend_battles/{0}/pre_start";
	private const string BattleStartResourcePath = "/api/room_friend_battles/{0}/start";
	private const string BattleEndResourcePath = "/api/room_friend_battles/{0}/end";
	private const string BattleCheckLimitResourcePath = "/api/mst_ring_limits/friend";

	/// <summary>
	/// Result type id sent by IrregularEnd in place of a played result.
	/// </summary>
	private const int irregularResultId = 3;

	#region プロパティ

	public int room1_id;   // 出撃した自分のルームID 入室側
	public int room2_id;   // 出撃した相手のルームID 主催側
	public bool cleared;	//	クリアしたか
	public int? result_type_id;   // バトル終了後に入力する項目 実際はMstBattleResultType.cachedのIDが入る		
	public string node_ring_id;
	public string channel;
	public int room1_mst_character1_id;	// 自分のキャラ
	public int room1_mst_character2_id;
	public int room1_mst_character3_id;
	public int room1_mst_character4_id;
	public int room2_mst_character1_id;	// 対戦相手のキャラ
	public int room2_mst_character2_id;
	public int room2_mst_character3_id;
	public int room2_mst_character4_id;
	/// <summary>
	/// Indices 0 to 3 are read as room1's characters and 4 to 7 as room2's, so eight entries are
	/// needed for both sides.
	/// </summary>
	public UserCharacterModel[] room_characters;
	public RoomHostModel host;
	public RoomUserModel user;
	public RoomPartyModel party;
	public RoomRankingModel ranking;

	public MstRing mstRing;
	public int[] mstRingGimmickIds;
	/// <summary>
	/// Turn count copied into the End report as clear_turn.
	/// </summary>
	public int clearTurn;

	/// <summary>
	/// Per-character logs copied into the End report.
	/// </summary>
	public MultiBattleUnitLog chara1;
	public MultiBattleUnitLog chara2;
	public MultiBattleUnitLog chara3;
	public MultiBattleUnitLog chara4;

	public string created_at;
	public string updated_at;
	#endregion

	#region メソッド

	/// <summary>
	/// Odd battle ids put Room1 on the Former side and Room2 on Latter; even ids swap them, e.g. id
	/// 7 with Room1 gives Former and id 8 with Room1 gives Latter.
	/// </summary>
	public Battle.Side CheckRoomSide (MultiBattleRoom room) {
		if (this.id % 2 == 1) {
			if (room == MultiBattleRoom.Room1) {
				return Battle.Side.Former;
			} else {
				return Battle.Side.Latter;
			}
		} else {
			if (room == MultiBattleRoom.Room1) {
				return Battle.Side.Latter;
			} else {
				return Battle.Side.Former;
			}
		}
	}

	/// <summary>
	/// Each Former/Latter getter asks which side Room1 is on and returns the room1 or room2 half of
	/// the matching container; host, user, party and ranking must be set or these throw
	/// NullReferenceException.
	/// </summary>
	public RoomHostData GetFormerHostData() {
		if (CheckRoomSide (MultiBattleRoom.Room1) == Battle.Side.Former) {
			return this.host.room1;
		} else {
			return this.host.room2;
		}
	}

	public RoomHostData GetLatterHostData() {
		if (CheckRoomSide (MultiBattleRoom.Room1) == Battle.Side.Former) {
			return this.host.room2;
		} else {
			return this.host.room1;
		}
	}

	public RoomUserData[] GetFormerUserData() {
		if (CheckRoomSide (MultiBattleRoom.Room1) == Battle.Side.Former) {
			return this.user.room1;
		} else {
			return this.user.room2;
		}
	}

	public RoomUserData[] GetLatterUserData() {
		if (CheckRoomSide (MultiBattleRoom.Room1) == Battle.Side.Former) {
			return this.user.room2;
		} else {
			return this.user.room1;
		}
	}

	public RoomPartyData GetFormerPartyData() {
		if (CheckRoomSide (MultiBattleRoom.Room1) == Battle.Side.Former) {
			return this.party.room1;
		} else {
			return this.party.room2;
		}
	}

	public RoomPartyData GetLatterPartyData() {
		if (CheckRoomSide (MultiBattleRoom.Room1) == Battle.Side.Former) {
			return this.party.room2;
		} else {
			return this.party.room1;
		}
	}

	public RankingPrefectureModel GetFormerRankingData() {
		if (CheckRoomSide (MultiBattleRoom.Room1) == Battle.Side.Former) {
			return this.ranking.room1;
		} else {
			return this.ranking.room2;
		}
	}

	public RankingPrefectureModel GetLatterRankingData() {
		if (CheckRoomSide (MultiBattleRoom.Room1) == Battle.Side.Former) {
			return this.ranking.room2;
		} else {
			return this.ranking.room1;
		}
	}

	/// <summary>
	/// Uses the same parity rule as CheckRoomSide directly: odd ids return room1's characters, even
	/// ids room2's.
	/// </summary>
	public UserCharacterModel[] GetFormerCharacters () {
		if ((this.id % 2) == 1) {
			return GetRoom1Characters ();
		} else {
			return GetRoom2Characters ();
		}
	}

	public UserCharacterModel[] GetLatterCharacters () {
		if ((this.id % 2) == 0) {
			return GetRoom1Characters ();
		} else {
			return GetRoom2Characters ();
		}
	}

	/// <summary>
	/// Copies four entries into a new array; a shorter room_characters throws
	/// IndexOutOfRangeException.
	/// </summary>
	private UserCharacterModel[] GetRoom1Characters () {
		var characters = new UserCharacterModel[4];
		characters[0] = this.room_characters[0];
		characters[1] = this.room_characters[1];
		characters[2] = this.room_characters[2];
		characters[3] = this.room_characters[3];
		return characters;
	}

	private UserCharacterModel[] GetRoom2Characters () {
		var characters = new UserCharacterModel[4];
		characters[0] = this.room_characters[4];
		characters[1] = this.room_characters[5];
		characters[2] = this.room_characters[6];
		characters[3] = this.room_characters[7];
		return characters;
	}

	// 自身のサイドを取得する
	public Battle.Side GetOwnside(){
		// The owner of the first Former character decides the side: if it is the logged-in user,
		// the user plays Former, otherwise Latter.
		var characters = GetFormerCharacters();
		if (characters [0].user_id == GameController.Instance.user.id) {
			return Battle.Side.Former;
		} else {
			return Battle.Side.Latter;
		}
	}

	/// <summary>
	/// True when the given id owns the first character on the Former side.
	/// </summary>
	public bool IsGameMaster(int id){
		return GetFormerCharacters () [0].user_id == id;
	}
	
	public override string ToString () {
		return string.Format("[RoomFriendBattleModel] room1_id={0} room2_id={1} cleared={2} node_ring_id={3}",
			this.room1_id,
			this.room2_id,
			this.cleared.ToString(),
			this.node_ring_id
		);
	}
	#endregion

	#region Static HTTP Method

	/// <summary>
	/// ゲーム開始APIを呼びます
	/// Postメソッドです
	/// </summary>
	public static void Begin(int room1Id, int room2Id, Action<RoomFriendBattleModel> onSuccess = null, Action<HTTP> onError = null) {
		// Sends both room ids as form fields in a POST and hands the parsed battle to onSuccess.
		var form = new WWWForm ();
		form.AddField ("room1_id", room1Id);
		form.AddField ("room2_id", room2Id);
		// When onError is given it receives the response and the clause returns false; without one
		// the clause returns true.
		Func<HTTP, bool> onClause = (http) => {
			if (onError != null) {
				onError(http);
				return false;
			} else {
				return true;
			}
		};
		Net.HTTP.PostAndParse<RoomFriendBattleModel>(ResourcePath,
			form,
			(battle) => {
				if (onSuccess != null) {
					onSuccess(battle);
				}
				return true;
			},
			null,
			onClause
		);
	}

	public static void PreStart( int roomFriendBattleId, Action<RoomFriendBattleModel> onSuccess = null, Action<HTTP> onError = null ) {
		// Sends a PUT with no body to this battle's pre-start path, e.g. id 12 gives
		// /api/room_friend_battles/12/pre_start.
		var resource = string.Format (BattlePreStartResourcePath, roomFriendBattleId);
		Func<HTTP, bool> onClause = (http) => {
			if (onError != null) {
				onError(http);
				return false;
			} else {
				return true;
			}
		};
		Net.HTTP.PutAndParse<RoomFriendBattleModel>(resource, null, (battle) => {
			if (onSuccess != null) {
				onSuccess(battle);
			}
			return true;
		}, null, onClause, null);
	}

	/// <summary>
	/// バトル開始API
	/// </summary>
	public static void Start (int roomFriendBattleId, Action<SocketIoManager.PlayersInRingModel> onSuccess, Action<HTTP> onError = null) {
		var resource = string.Format (BattleStartResourcePath, roomFriendBattleId);

		// The start response is parsed as StartRingRes and only its players reach onSuccess.
		Func<SocketIoManager.StartRingRes, bool> onClause = (model) => {
			if (onSuccess != null) {
				onSuccess(model.players);
			}
			return true;
		};

		Net.HTTP.PutAndParse<SocketIoManager.StartRingRes> (resource,
			null,
			onClause,
			null,
			(HTTP response) => {
				if (onError != null) {
					onError(response);
				}
				return true;
			}
		);
	}

	/// <summary>
	/// 対人戦でバトルを終了させます
	/// </summary>
	public static void End(RoomFriendBattleModel battleModel, ReasonTypeId? reason, Action<string> onSuccess, Action<HTTP> onError) {
		var reportObj = new MultiBattleReport ();
		// result_type_id must be set before calling, since .Value on a null value throws
		// InvalidOperationException; reason_type_id is filled only when a reason is given.
		reportObj.result_type_id = battleModel.result_type_id.Value;
		if (reason.HasValue) {
			reportObj.reason_type_id = (int)reason.Value;
		}
		reportObj.clear_turn = battleModel.clearTurn;  // ターン数
		reportObj.chara1 = battleModel.chara1;
		reportObj.chara2 = battleModel.chara2;
		reportObj.chara3 = battleModel.chara3;
		reportObj.chara4 = battleModel.chara4;
		// The report is serialized with Json.NET and written as the raw request body instead of
		// form fields.
		var json = JsonConvert.SerializeObject (reportObj);
		UnityEngine.Debug.Log ("BattleEnd json " + json);
		// This clause, passed as the last argument, fills in the outgoing request: JSON content
		// type, an X-Battle-Key from Util.ToSha256 over ServerConfig.sharedSecret, the text friend
		// and the battle id, then the length and ASCII bytes of the JSON.
		Func<HTTP, bool> onClause = (http) => {
			http.request.AddHeader("Content-type", "application/json");
			http.request.AddHeader("X-Battle-Key", Util.ToSha256(ServerConfig.sharedSecret + "friend" + battleModel.id.ToString()));
			// json.Length counts characters, which matches the byte count for ASCII text at one
			// byte per character.
			http.request.SetHeader("Content-Length", json.Length.ToString());
			http.request.RawData = System.Text.Encoding.ASCII.GetBytes(json);
			return false;
		};
		Func<HTTP, bool> errorClause = (response) => {
			if (onError != null) {
				onError(response);
			}
			return true;
		};
		var resource = string.Format(BattleEndResourcePath, battleModel.id);
		Net.HTTP.PutAndParse<string>(resource,
			null,
			(text) => {
				if (onSuccess != null) {
					onSuccess(text);
				}
				return true;
			},
			null,
			errorClause,
			onClause
		);
	}

	/// <summary>
	/// 異常終了の際のバトル終了を行います
	/// </summary>
	public static void IrregularEnd(RoomFriendBattleModel battleModel, Action onSuccess, Action<HTTP> onError) {
		// Reports only the fixed irregular result type, without reason, turn count or character
		// logs; the request is built with the same headers and body handling as End.
		var reportObj = new MultiBattleIrregularReport ();
		reportObj.result_type_id = irregularResultId;
		var json = JsonConvert.SerializeObject (reportObj);
		UnityEngine.Debug.Log ("BattleIrregularEnd json " + json);
		Func<HTTP, bool> onClause = (http) => {
			http.request.AddHeader("Content-type", "application/json");
			http.request.AddHeader("X-Battle-Key", Util.ToSha256(ServerConfig.sharedSecret + "friend" + battleModel.id.ToString()));
			http.request.SetHeader("Content-Length", json.Length.ToString());
			http.request.RawData = System.Text.Encoding.ASCII.GetBytes(json);
			return false;
		};
		Func<HTTP, bool> errorClause = (response) => {
			if (onError != null) {
				onError(response);
			}
			return true;
		};
		var resource = string.Format(BattleEndResourcePath, battleModel.id);
		Net.HTTP.PutAndParse<string>(resource,
			null,
			(text) => {
				// The response text is dropped and onSuccess is called with no arguments.
				if (onSuccess != null) {
					onSuccess();
				}
				return true;
			},
			null,
			errorClause,
			onClause
		);
	}

	/// <summary>
	/// リング制限チェックAPI
	/// </summary>
	/// <param name="onSuccess">Success.</param>
	/// <param name="onError">Error.</param>
	public static void CheckLimit(Action onSuccess, Func<HTTP, bool> onError) {
		// Issues a GET to the friend ring limit path; onSuccess runs with no data, and the error
		// wrapper returns false whatever onError returns.
		Func<HTTP, bool> success = (HTTP http) => {
			if(onSuccess != null) {
				onSuccess();
			}
			return true;
		};
		Net.HTTP.Get(BattleCheckLimitResourcePath, null, success, null, (HTTP http) => {
			if(onError != null) {
				onError(http);
			}
			return false;
		});
	}
	#endregion
}
