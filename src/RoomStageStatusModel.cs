/*
 * Holds a co-op stage battle's status and per-user reward flags, which are read by a GET on the
 * battle's path. It also converts the raw status id to a BattleState.
 */
using UnityEngine;
using System;
using ZaldeTia;

public class RoomStageStatusModel : BaseModel
{
    private static readonly string ResourcePathForMulti = "/api/room_stage_battles/";

    public enum BattleState
    {
        /// <summary>
        /// Invalid is 0, so the members after it take the values 1, 2 and 3; GetBattleState relies
        /// on status_id using those values.
        /// </summary>
        Invalid = 0,
        InBattle, // 戦闘
        Cleared, // 勝利
        Retired // リタイア・全滅
    }

    public int status_id;
    public int room_id;
    public bool user1_received;
    public bool user2_received;
    public bool user3_received;
    public bool user4_received;

    public BattleState GetBattleState()
    {
        // This is a plain cast, so an id outside 0 to 3 yields an unnamed enum value rather than
        // an error.
        return (BattleState)status_id;
    }

    /// <summary>
    /// The index is 1-based, with 1 to 4 mapping to user1 to user4; any other value throws a
    /// UnityException.
    /// </summary>
    public bool GetReceivedFlag(int index)
    {
        switch(index)
        {
            case 1:
                return user1_received;
            case 2:
                return user2_received;
            case 3:
                return user3_received;
            case 4:
                return user4_received;
        }
        throw new UnityException("RoomStageStatusModel GetReceivedFlag range 1 - 4 ");
    }

    public static void ShowBattleForMulti(int modelId, Action<RoomStageStatusModel> onSuccess, Func<HTTP, bool> onError = null)
    {
        Func<RoomStageStatusModel, bool> onCommonResponce =
            (RoomStageStatusModel model) =>
            {
                if(onSuccess != null)
                {
                    onSuccess(model);
                }
                return true;
            };

        Net.HTTP.GetAndParse<RoomStageStatusModel>(ResourcePathForMulti + "/" + modelId,
            null,
            onCommonResponce,
            null,
            (HTTP error) =>
            {
                // When onError is supplied, its result is handed back to Net.HTTP; otherwise the
                // handler returns true.
                if (onError != null)
                {
                    return onError(error);
                }
                return true;
            }
        );
    }
}
