/*
 * Describes a node sync message that announces a vs-players start, names the sending player and
 * carries a ring battle record. The record covers two rooms with four user slots each. Each slot
 * has a received flag, an optional friend point and a master character id, and the record also
 * holds a nullable result code that battleResult exposes as BattleResultEnum.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

[Serializable]
public class DummyVsPlayersSync : NodeSync
{
	[Serializable]
	public class Data : SyncPayload
	{
		public bool isVsPlayersStart;
		public int fromPlayer;
		public DummyModel ringBattleModel;
	}
	public Data data;

	public DummyVsPlayersSync ()
	{
		// Creating data here lets a new message be filled in directly without a null check.
		data = new Data ();
	}
}

public class DummyModel
{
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
    /// <summary>
    /// Nullable, so an absent friend point stays distinct from zero.
    /// </summary>
    public int? room1_user1_friend_point;
	public int? room1_user2_friend_point;
	public int? room1_user3_friend_point;
	public int? room1_user4_friend_point;
	public int? room2_user1_friend_point;
	public int? room2_user2_friend_point;
	public int? room2_user3_friend_point;
	public int? room2_user4_friend_point;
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
	public string create_at;
	public string update_at;

	public BattleResultEnum battleResult
	{
		get
		{
			// A null code reads as Invalid; any other integer is cast as it is, even one that no
			// enum member names.
			if (!result_type_id.HasValue) return BattleResultEnum.Invalid;
			return (BattleResultEnum)result_type_id.Value;
		}
		set
		{
			result_type_id = (int)value;
		}
	}
}
