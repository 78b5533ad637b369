/*
 * Holds the host data of both rooms in a friend battle: each room's name, ring rank and maximum
 * castle HP.
 */
using UnityEngine;
using ZaldeTia;
using Net;
using System;
using Newtonsoft.Json;
using JsonFx.Json;

[Serializable]
public class RoomHostModel : BaseModel {
	public RoomHostData room1;
	public RoomHostData room2;
}

[Serializable]
public class RoomHostData : BaseModel {
	public string name;
	public int ring_rank;
	public int castle_hp_max;
}
