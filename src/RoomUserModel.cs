/*
 * Holds each room's user list, with id, name, level and prefecture id, split into room1 and room2.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

[Serializable]
public class RoomUserModel : BaseModel
{
    public RoomUserData[] room1;
    public RoomUserData[] room2;
}

[Serializable]
public class RoomUserData
{
    public int id;
    public string name;
    public int level;
    public int mst_prefecture_id;
}
