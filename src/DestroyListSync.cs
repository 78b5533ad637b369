/*
 * Sync record carrying the shared castle-destruction data; Create stamps the sender's user id and
 * copies the destroyData reference from the readable's shared data.
 */
using System;
using UnityEngine;

/// <summary>
/// 城の破壊したリスト
/// </summary>
[System.Serializable]
public class DestroyListSync : BattleSync.Data
{
    public BattleDestroyData data;

    public DestroyListSync() : base()
    {
    }

    public void CreateSyncData(BattleDataReadable readable)
    {
        this.data = readable.GetSharedData().destroyData;
    }

    public static DestroyListSync Create(UserModel user, BattleDataReadable data)
    {
        var _this = new DestroyListSync();

        _this.ownerId = user.id;
        _this.CreateSyncData(data);

        return _this;
    }

    public override string ToString()
    {
        // Reports only the owner and the inherited step/turn/continue value, not the destroy data.
        return string.Format("[DestroyListSync] ownerId={0} stepAndTurnAndContinue={1}",
                             ownerId, stepTurnContinue);
    }
}
