/*
 * Models a co-op stage battle as sent by the server and wraps its REST calls. Instance members
 * resolve the stage record, read the step positions and find a player's index in characters, where
 * slot 0 is treated as the game master. The static calls register a battle with a POST, fetch it
 * with a GET, and continue, end or retire it with a PUT. Each passes the parsed response or the
 * failing HTTP object to optional callbacks. End and Retire send a JSON report body through a
 * request-editing hook, and only End adds the X-Battle-Key header.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;
using System.Text;
using ZaldeTia;

/// <summary>
/// 協力クエストステージバトルモデル.
/// </summary>
[Serializable]
public class RoomStageBattleModel : BaseModel
{
    private const string ResourcePath = "/api/room_stage_battles";
    private const string BattleContinueResourcePath = "/api/room_stage_battles/{0}/continue";
    private const string BattleEndResourcePath = "/api/room_stage_battles/{0}/end";
    private const string BattleRetireResourcePath = "/api/room_stage_battles/{0}/retire";

    /// <summary>
    /// The userStage property resolves this id to a stage record.
    /// </summary>
    public int user_stage_id;

    public int room_id;

    public bool user1_received;

    public bool user2_received;

    public bool user3_received;

    public bool user4_received;

    public StepsModel steps;

    public int continue_count;

    public bool cleared;

    public int? user1_friend_point;

    public int? user2_friend_point;

    public int? user3_friend_point;

    public int? user4_friend_point;

    public int mst_character1_id;

    public int mst_character2_id;

    public int mst_character3_id;

    public int mst_character4_id;

    public int[][] bond_levels;

    public string create_at;

    public string update_at;

    /// <summary>
    /// users and characters come from the response. GetUserIndex and IsGameMaster read characters,
    /// which must be non-null, and IsGameMaster also needs it to be non-empty.
    /// </summary>
    public RoomSlotModel.User[] users;

    public UserCharacterModel[] characters;

    public int mstStageID;

    public int castleHP;

    public float spownPos1X;
    public float spownPos1Y;
    public float spownPos2X;
    public float spownPos2Y;
    public float spownPos3X;
    public float spownPos3Y;
    public float spownPos4X;
    public float spownPos4Y;


    [JsonIgnore]
    public UserStagesModel userStage
    {
        get { return UserStagesModel.FindByID(user_stage_id); }
    }

    /// <summary>
    /// Reads through steps, so it throws a NullReferenceException when steps is null. GetStep does
    /// the same and also throws for an out-of-range index.
    /// </summary>
    [JsonIgnore]
    public StepPositionsModel[] stepArray
    {
        get { return steps.stepPositionArray; }
    }

    public StepPositionsModel GetStep(int index)
    {
        return steps.stepPositionArray[index];
    }

    /// <summary>
    /// Scans characters in order and returns the position of the first one owned by the user. When
    /// none matches it returns 0, the same value as a match in the first slot.
    /// </summary>
    public int GetUserIndex(int userId)
    {
        for(var i = 0; i < characters.Length; i++)
        {
            if (characters[i].user_id == userId)
            {
                return i;
            }
        }
        return 0;
    }
    
    /// <summary>
    /// The owner of characters[0] counts as the game master.
    /// </summary>
    public bool IsGameMaster(int id)
    {
        return characters[0].user_id == id;
    }

    public override string ToString()
    {
        // steps is the only member checked for null before use.
        var stepsStr = steps != null ? steps.ToString() : "null";
        return string.Format("[RoomStageBattleModel: user_stage_id={0} room_id={1} user1_received={2} user2_received={3} user3_received={4} user4_received={5} steps={6} continue_count={7} cleared={8} "
            + "mst_character1_id={9}, mst_character_id2={10}, mst_character_id3={11}, mst_character_id4={12}]",
            user_stage_id,
            room_id,
            user1_received.ToString(),
            user2_received.ToString(),
            user3_received.ToString(),
            user4_received.ToString(),
            stepsStr,
            continue_count,
            cleared.ToString(),
            mst_character1_id,
            mst_character2_id,
            mst_character3_id,
            mst_character4_id
        );
    }

    /**
     * バトル開始登録
     * @params int roomId
     * @params int mstStageId
     * @params System.Action<RoomStageBattleModel> onSuccess
     * @params System.Action<HTTP> onError
     **/
    public static void Begin(int roomId, int mstStageId, Action<RoomStageBattleModel> onSuccess, Action<HTTP> onError)
    {
        // Sends the room and stage ids as form fields in a POST. The parsed battle goes to
        // onSuccess and any failure to onError, each only when that callback is supplied.
        var postParams = new WWWForm();
        postParams.AddField("room_id", roomId.ToString());
        postParams.AddField("mst_stage_id", mstStageId.ToString());

        // Forwards the response and returns true to Net.HTTP; each call below follows the same
        // pattern.
        Func<HTTP, bool> onHttpError = response =>
        {
            if (onError != null)
            {
                onError(response);
            }
            return true;
        };

        Net.HTTP.PostAndParse<RoomStageBattleModel>(ResourcePath, postParams,
            (RoomStageBattleModel roomStageBattle) =>
        {
            if (onSuccess != null) {
                onSuccess(roomStageBattle);
            }
            return true;
        }, null,
           onHttpError
        );
    }

    /**
     * バトル情報の取得
     * @params int roomStageBattleId
     * @params System.Action<RoomStageBattleModel> onSuccess
     * @params System.Action<HTTP> onError
     **/
    public static void Show(int roomStageBattleId, Action<RoomStageBattleModel> onSuccess, Action<HTTP> onError)
    {
        // Builds the path by concatenation and sends a GET for the current battle state.
        var resource = "/api/room_stage_battles/" + roomStageBattleId;
        Func<RoomStageBattleModel, bool> onCommonResponce = (RoomStageBattleModel roomStageBattle) =>
        {
            if (onSuccess != null){
                onSuccess(roomStageBattle);
            }
            return true;
        };

        Net.HTTP.GetAndParse<RoomStageBattleModel>(resource, null, onCommonResponce,
            null, ((HTTP response) => { if (onError != null){ onError(response); } return true; }));
    }

    /**
     * バトル継続登録
     * @params int roomStageBattleId
     * @params System.Action<RoomStageBattleModel> onSuccess
     * @params System.Action<HTTP> onError
     **/
    public static void Continue(int roomStageBattleId, Action<RoomStageBattleModel> onSuccess, Action<HTTP> onError)
    {
        // Sends a PUT with no body; the updated battle model from the server, which includes
        // continue_count, goes to onSuccess.
        var resource = string.Format(BattleContinueResourcePath, roomStageBattleId);
        Func<RoomStageBattleModel, bool> onCommonResponce = (RoomStageBattleModel roomStageBattle) =>
        {
            if (onSuccess != null) {
                onSuccess(roomStageBattle);
            }
            return true;
        };
        Func<HTTP, bool> onHttpError = response => {
            if (onError != null) {
                onError(response);
            }
            return true;
        };
        Net.HTTP.PutAndParse<RoomStageBattleModel>(resource, null, onCommonResponce, null,
            onHttpError);
    }

    /**
     * バトル終了登録
     * @params int roomStageBattleId
     * @params BattleReport body
     * @params System.Action<UserStageResultModel> onSuccess
     * @params System.Action<HTTP> onError
     **/
    public static void End(int roomStageBattleId, BattleReport body, Action<UserStageResultModel> onSuccess, Action<HTTP> onError)
    {
        // Serializes the report before the request, so the same string is logged, measured for
        // Content-Length and sent as ASCII bytes.
        var jsonString = JsonConvert.SerializeObject(body);
        Debug.Log("BattleEnd json " + jsonString);

        var resource = string.Format(BattleEndResourcePath, roomStageBattleId);

        Func<HTTP, bool> changeRequestHeader = (HTTP http) =>
        {
            http.request.AddHeader("Content-type", "application/json");
            // The key is the SHA-256 of the shared secret, the literal "multi" and the battle id;
            // the ring battle model uses "ring" in the same place.
            http.request.AddHeader("X-Battle-Key", Util.ToSha256(ServerConfig.sharedSecret + "multi" + roomStageBattleId.ToString()));
            http.request.SetHeader("Content-Length", jsonString.Length.ToString());
            http.request.RawData = Encoding.ASCII.GetBytes(jsonString);
            return false;
        };
        Func<UserStageResultModel, bool> onCommonResponce = (UserStageResultModel resultModel) =>
        {
            if (onSuccess != null) {
                onSuccess(resultModel);
            }
            return true;
        };
        Func<HTTP, bool> onHttpError = response => {
            if (onError != null) {
                onError(response);
            }
            return true;
        };
        // The response is parsed as a UserStageResultModel rather than as a battle model.
        Net.HTTP.PutAndParse<UserStageResultModel>(resource, null, onCommonResponce,
            null, onHttpError,
            changeRequestHeader);
    }


    /**
     * バトルリタイア登録
     * @params int roomStageBattleId
     * @params BattleReport body
     * @params System.Action<RoomStageBattleModel> onSuccess
     * @params System.Action<HTTP> onError
     **/
    public static void Retire(int roomStageBattleId, BattleReport body, Action<RoomStageBattleModel> onSuccess, Action<HTTP> onError)
    {
        // Sends the report with the same body handling as End but adds no X-Battle-Key, and parses
        // the reply as a battle model.
        var resource = string.Format(BattleRetireResourcePath, roomStageBattleId);
        var jsonString = JsonConvert.SerializeObject(body);
        Func<HTTP, bool> changeRequestHeader = (HTTP http) =>
        {
            http.request.AddHeader("Content-type", "application/json");
            http.request.SetHeader("Content-Length", jsonString.Length.ToString());
            http.request.RawData = Encoding.ASCII.GetBytes(jsonString);
            return false;
        };
        Func<RoomStageBattleModel, bool> onCommonResponce = (RoomStageBattleModel roomStageBattle) =>
        {
            if (onSuccess != null) {
                onSuccess(roomStageBattle);
            }
            return true;
        };
        Func<HTTP, bool> onHttpError = response => {
            if (onError != null) {
                onError(response);
            }
            return true;
        };
        Net.HTTP.PutAndParse<RoomStageBattleModel>(resource, null, onCommonResponce, null,
            onHttpError, changeRequestHeader);
    }
}
