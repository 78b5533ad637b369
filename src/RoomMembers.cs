/*
 * Carries a room id and its joined slots, and turns them into a sync payload that lists each
 * slot's user id.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;
using rallaren;

[Serializable]
public class RoomMembers
{
    public int id; // roomId
    public RoomSlotModel[] joined_users; //4人分

    public MemberChangeSync.Data GetSyncData()
    {
        var pIds = rallaren.IEnumerableExtension.ToList(joined_users.Map(u => u.user.id)).ToArray();
        return new MemberChangeSync.Data() { players = pIds };
    }
}
