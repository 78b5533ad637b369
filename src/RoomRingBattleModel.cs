/*
 * Models a two-room ring battle as returned by the server and wraps its REST calls. The parity of
 * the battle id decides which room is the Former side. CheckRoomSide holds that rule, and each
 * Former/Latter accessor either calls it or repeats the same parity test, so host, user, party,
 * ranking and character data all follow one mapping. The static calls register, start, end,
 * irregularly end and claim rewards for a battle, and check play limits. Most of them pass the
 * parsed response or the failing HTTP object to optional callbacks.
 */
using System;
using System.Text;
using rallaren;
using Newtonsoft.Json;
using ZaldeTia;
using UnityEngine;

/// <summary>
/// 協力レイドモデル.
/// </summary>
[Serializable]
public class RoomRingBattleModel : BaseModel
{
    private const string ResourcePath = "/api/room_ring_battles";
    private const string BattleStartResourcePath = "/api/room_ring_battles/{0}/start";
    private const string BattleEndResourcePath = "/api/room_ring_battles/{0}/end";
    private const string BattleReceiveResourcePath = "/api/room_ring_battles/{0}/receive";
    private const string BattleCheckLimitResourcePath = "/api/mst_ring_limits/ring";

    /// <summary>
    /// Result type that IrregularEnd sends in place of the battle's own result_type_id.
    /// </summary>
    private const int irregularResultId = 3;

    public int room1_id;

    public int room2_id;

    public bool room1_user1_received;

    public bool room1_user2_received;

    public bool room1_user3_received;

    public bool room1_user4_received;

    public bool room2_user1_received;

    public bool room2_user2_received;

    public bool room2_user3_received;

    public bool room2_user4_received;

    public bool cleared;

    public int? room1_user1_friend_point;

    public int? room1_user2_friend_point;

    public int? room1_user3_friend_point;

    public int? room1_user4_friend_point;

    public int? room2_user1_friend_point;

    public int? room2_user2_friend_point;

    public int? room2_user3_friend_point;

    public int? room2_user4_friend_point;

    /// <summary>
    /// Must be set before End is called, because End reads it with .Value, which throws when it is
    /// null.
    /// </summary>
    public int? result_type_id;

    public string node_ring_id;

    public string channel;

    public int room1_mst_character1_id;

    public int room1_mst_character2_id;

    public int room1_mst_character3_id;

    public int room1_mst_character4_id;

    public int room2_mst_character1_id;

    public int room2_mst_character2_id;

    public int room2_mst_character3_id;

    public int room2_mst_character4_id;

    public RoomHostModel host;

    public RoomUserModel user;

    public RoomPartyModel party;

    public RoomRankingModel ranking;

    /// <summary>
    /// Expected to hold eight entries: indices 0 to 3 belong to room 1 and indices 4 to 7 to room
    /// 2, as read by GetRoom1Characters and GetRoom2Characters.
    /// </summary>
    public UserCharacterModel[] room_characters;

    public MstRing mstRing;

    public int[] mstRingGimmickIds;

    /// <summary>
    /// This value and chara1 to chara4 are copied unchanged into the report that End sends.
    /// </summary>
    public int clearTurn;

    //battle_up
    public MultiBattleUnitLog chara1;

    public MultiBattleUnitLog chara2;

    public MultiBattleUnitLog chara3;

    public MultiBattleUnitLog chara4;

    public string create_at;

    public string update_at;

    /// <summary>
    /// Maps a room to its side by the parity of the inherited id. With an odd id, Room1 is Former
    /// and Room2 is Latter; with an even id the two swap. For example, id 7 puts Room1 on Former
    /// and id 8 puts it on Latter.
    /// </summary>
    public Battle.Side CheckRoomSide(MultiBattleRoom room)
    {
        Battle.Side result;
        if (id % 2 == 1) {
            if (room == MultiBattleRoom.Room1) {
                result = Battle.Side.Former;
            }
            else {
                result = Battle.Side.Latter;
            }
        }
        else if (room == MultiBattleRoom.Room1) {
            result = Battle.Side.Latter;
        }
        else {
            result = Battle.Side.Former;
        }
        return result;
    }

    /// <summary>
    /// Each Former/Latter accessor below asks which side Room1 is on and returns the room1 or room2
    /// member to match, so each Former/Latter pair returns opposite rooms. host, user, party and
    /// ranking must be non-null when these are called.
    /// </summary>
    public RoomHostData GetFormerHostData()
    {
        if (CheckRoomSide(MultiBattleRoom.Room1) == Battle.Side.Former) {
            return host.room1;
        }
        return host.room2;
    }

    public RoomHostData GetLatterHostData()
    {
        if (CheckRoomSide(MultiBattleRoom.Room1) == Battle.Side.Former) {
            return host.room2;
        }
        return host.room1;
    }

    public RoomUserData[] GetFormerUserData()
    {
        if (CheckRoomSide(MultiBattleRoom.Room1) == Battle.Side.Former) {
            return user.room1;
        }
        return user.room2;
    }

    public RoomUserData[] GetLatterUserData()
    {
        if (CheckRoomSide(MultiBattleRoom.Room1) == Battle.Side.Former) {
            return user.room2;
        }
        return user.room1;
    }

    public RoomPartyData GetFormerPartyData()
    {
        if (CheckRoomSide(MultiBattleRoom.Room1) == Battle.Side.Former) {
            return party.room1;
        }
        return party.room2;
    }

    public RoomPartyData GetLatterPartyData()
    {
        if (CheckRoomSide(MultiBattleRoom.Room1) == Battle.Side.Former) {
            return party.room2;
        }
        return party.room1;
    }

    public RankingPrefectureModel GetFormerRankingData()
    {
        if (CheckRoomSide(MultiBattleRoom.Room1) == Battle.Side.Former) {
            return ranking.room1;
        }
        return ranking.room2;
    }

    public RankingPrefectureModel GetLatterRankingData()
    {
        if (CheckRoomSide(MultiBattleRoom.Room1) == Battle.Side.Former) {
            return ranking.room2;
        }
        return ranking.room1;
    }

    /// <summary>
    /// Applies the CheckRoomSide parity rule directly: an odd id gives room 1's characters to
    /// Former and an even id gives room 2's. GetLatterCharacters returns the other group.
    /// </summary>
    public UserCharacterModel[] GetFormerCharacters()
    {
        if (id % 2 == 1) {
            return GetRoom1Characters();
        }
        return GetRoom2Characters();
    }

    public UserCharacterModel[] GetLatterCharacters()
    {
        if (id % 2 == 0) {
            return GetRoom1Characters();
        }
        return GetRoom2Characters();
    }

    /// <summary>
    /// Copies a four-entry slice into a new array, so callers can change the result without
    /// touching room_characters. If room_characters has fewer than eight entries, this throws an
    /// IndexOutOfRangeException.
    /// </summary>
    private UserCharacterModel[] GetRoom1Characters()
    {
        var array = new UserCharacterModel[4];
        array[0] = room_characters[0];
        array[1] = room_characters[1];
        array[2] = room_characters[2];
        array[3] = room_characters[3];
        return array;
    }

    private UserCharacterModel[] GetRoom2Characters()
    {
        var array = new UserCharacterModel[4];
        array[0] = room_characters[4];
        array[1] = room_characters[5];
        array[2] = room_characters[6];
        array[3] = room_characters[7];
        return array;
    }

    /// <summary>
    /// Decides the local player's side by looking only at the Former group. When its first two
    /// characters share a user id, only the first is compared with the logged-in user; otherwise
    /// all four are scanned. Any match gives Former, and every other case, including no match,
    /// gives Latter.
    /// </summary>
    public Battle.Side GetOwnside()
    {
        var array = GetFormerCharacters();
        if (array[0].user_id == array[1].user_id)
        {
            if (array[0].user_id == GameController.Instance.user.id)
                return Battle.Side.Former;
        }
        else
        {
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i].user_id == GameController.Instance.user.id)
                    return Battle.Side.Former;
            }
        }

        return Battle.Side.Latter;
    }

    /// <summary>
    /// True when the given user owns the first character on the Former side.
    /// </summary>
    public bool IsGameMaster(int id)
    {
        return GetFormerCharacters()[0].user_id == id;
    }

	// リング対戦開始登録.
    // <param name="onConflict">Error 409.</param>
    // <param name="onError">Unknown error.</param>
    public static void Begin(int roomId, Action<RoomRingBattleModel> onSuccess = null, Action<string> onConflict = null, Action<HTTP> onError = null)
    {
        // Sends the room id as a form field in a POST. The parsed battle goes to onSuccess, the
        // conflict response text to onConflict and other failures to onError, each only when that
        // callback is supplied.
        var postParams = new WWWForm();
        postParams.AddField("room_id", roomId.ToString());
        Action<string> conflictError = ((string text) =>
            {
                if (onConflict != null) {
                    onConflict(text);
                }
            });
        Net.HTTP.PostAndParse<RoomRingBattleModel>(ResourcePath, postParams, (RoomRingBattleModel room) =>
            {
                if (onSuccess != null) {
                    onSuccess(room);
                }
                return true;
            }, conflictError,
            (HTTP http) =>
            {
                if (onError != null) {
                    onError(http);
                }
                return true;
            });
    }

	// リング対戦開始処理開始.
    public static void Start(int roomRingBattleId, Action<SocketIoManager.PlayersInRingModel> onSuccess, Action<HTTP> onError = null)
    {
        var resource = string.Format(BattleStartResourcePath, roomRingBattleId);
        // Only the players list from the parsed start response reaches onSuccess; the request is a
        // PUT with no form body.
        Func<SocketIoManager.StartRingRes, bool> onCommonResponce = (SocketIoManager.StartRingRes model) =>
        {
            if (onSuccess != null) {
                onSuccess(model.players);
            }
            return true;
        };
        Net.HTTP.PutAndParse<SocketIoManager.StartRingRes>(resource, null, onCommonResponce,
            null, (HTTP response) =>
            {
                if (onError != null) {
                    onError(response);
                }
                return true;
            });
    }

    /**
     * バトル終了登録
     * @params RoomRingBattleModel battleModel
     * @params ReasonTypeId? reason
     * @params System.Action<RoomRingResultModel> onSuccess
     * @params System.Action<HTTP> onError
     **/
    public static void End(RoomRingBattleModel battleModel, ReasonTypeId? reason, Action<RoomRingResultModel> onSuccess, Action<HTTP> onError)
    {
        // Builds the report from the battle results stored on the model. reason_type_id is set
        // only when a reason is given; otherwise it keeps its default.
        var battleReport = new MultiBattleReport();

        battleReport.clear_turn = battleModel.clearTurn;
        battleReport.result_type_id = battleModel.result_type_id.Value;
        if (reason != null)
        {
            battleReport.reason_type_id = (int)reason;
        }
        battleReport.chara1 = battleModel.chara1;
        battleReport.chara2 = battleModel.chara2;
        battleReport.chara3 = battleModel.chara3;
        battleReport.chara4 = battleModel.chara4;

        var jsonString = JsonConvert.SerializeObject(battleReport);
        Debug.Log("BattleEnd json " + jsonString);

        // Edits the outgoing request: it sends the JSON as the raw body with a JSON content type,
        // and adds X-Battle-Key, the SHA-256 of the shared secret, the literal "ring" and the
        // battle id. Content-Length is the character count of the string, which matches the ASCII
        // byte count because that encoding gives one byte per character.
        Func<HTTP, bool> changeRequestHeader = (HTTP http) =>
        {
            http.request.AddHeader("Content-type", "application/json");
            http.request.AddHeader("X-Battle-Key", Util.ToSha256(ServerConfig.sharedSecret + "ring" + battleModel.id.ToString()));
            http.request.SetHeader("Content-Length", jsonString.Length.ToString());
            http.request.RawData = Encoding.ASCII.GetBytes(jsonString);
            return false;
        };

        Func<HTTP, bool> error = (response) =>
        {
            if (onError != null)
            {
                onError(response);
            }
            return true;
        };
        // Sends a PUT to the battle's end path; the parsed rank result goes to onSuccess.
        Net.HTTP.PutAndParse<RoomRingResultModel>(string.Format(BattleEndResourcePath, battleModel.id), null,
            (RoomRingResultModel roomResult) =>
            {
                if (onSuccess != null)
                {
                    onSuccess(roomResult);
                }
                return true;
            }, null,
            error, changeRequestHeader);
    }

    // リング対戦報酬受け取り登録
    public static void ReceiveReward(int roomId, Action<RoomRingBattleModel> onSuccess, Action<HTTP> onError)
    {
        // The given id fills the {0} segment of the receive path, and the updated battle model
        // from the response goes to onSuccess.
        System.Func<RoomRingBattleModel, bool> callback = (room) =>
        {
            if(onSuccess != null)
            {
                onSuccess(room);
            }
            return true;
        };
        Net.HTTP.PutAndParse<RoomRingBattleModel>(string.Format(BattleReceiveResourcePath, roomId), null, callback, null,
            (HTTP response) =>
            {
                if (onError != null)
                {
                    onError(response);
                }
                return true;
            });
    }

    /// <summary>
    /// リング対戦の◯連敗によるゲームオーバー情報をサーバー側に登録する.
    /// </summary>
    /// <param name="battleModel">Room ring battle model.</param>
    /// <param name="onSuccess">On success.</param>
    /// <param name="onError">On error.</param>
    public static void IrregularEnd(RoomRingBattleModel battleModel, Action onSuccess, Action<HTTP> onError)
    {
        // Sends only a fixed result type, without the battle's logs or turn count, to the same end
        // path and with the same key header as End.
        var battleReport = new MultiBattleIrregularReport();

        battleReport.result_type_id = irregularResultId;

        var jsonString = JsonConvert.SerializeObject(battleReport);
        Debug.Log("BattleIrregularEnd json " + jsonString);

        Func<HTTP, bool> changeRequestHeader = (HTTP http) =>
        {
            http.request.AddHeader("Content-type", "application/json");
            http.request.AddHeader("X-Battle-Key", Util.ToSha256(ServerConfig.sharedSecret + "ring" + battleModel.id.ToString()));
            http.request.SetHeader("Content-Length", jsonString.Length.ToString());
            http.request.RawData = Encoding.ASCII.GetBytes(jsonString);
            return false;
        };

        Func<HTTP, bool> error = (response) =>
        {
            if (onError != null)
            {
                onError(response);
            }
            return true;
        };
        // The parsed result is dropped: onSuccess takes no arguments, so callers learn only that
        // the call succeeded.
        Net.HTTP.PutAndParse<RoomRingResultModel>(string.Format(BattleEndResourcePath, battleModel.id), null,
            (RoomRingResultModel roomResult) =>
            {
                if (onSuccess != null)
                {
                    onSuccess();
                }
                return true;
            }, null,
            error, changeRequestHeader);
    }

	/// <summary>
    /// リング対戦の◯連敗によるプレイ制限がかかっているか確認する
    /// </summary>
    /// <param name="onSuccess">On success.</param>
    /// <param name="onError">On error.</param>
    public static void CheckLimit(Action onSuccess, Func<HTTP, bool> onError)
    {
        // The success handler receives the raw HTTP object and parses nothing; onSuccess is called
        // with no arguments.
        System.Func<HTTP, bool> success = (http =>
        {
            if (onSuccess != null) {
                onSuccess();
            }
            return true;
        });

        // The return value of onError is ignored, and this error handler always hands false back
        // to Net.HTTP, while the other error handlers in this class return true.
        Net.HTTP.Get(BattleCheckLimitResourcePath, null, success, null,
            (HTTP error) =>
        {
            if (onError != null) {
                onError(error);
            }
            return false;
        });
    }
}
