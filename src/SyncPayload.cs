/*
 * Defines the node sync messages and the payload helpers they share. NodeSync carries model and
 * verb strings, parsed case-insensitively into enums, plus a roomId and a fromRemote flag. Each
 * subclass holds a nested Data payload deriving from SyncPayload, which adds a checksum field and
 * static helpers that quote bare JSON numbers as "@num" strings and back, and that build an
 * HMAC-MD5 hex code of a string with a salt appended. BattleSync's payload records its concrete
 * type name when constructed, and SetupReceivedPayload uses that name to deserialize the same JSON
 * again into the matching subtype.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Text;

[Serializable]
public abstract class SyncPayload
{
	public string checksum;

	public static string EncodeNumbers (string original)
	{
		string pattern = 
			":\\s*(\\-?[0-9]+)(\\.[0-9]+)?([Ee][\\+\\-][0-9]+)?([}\\]\\)/,\\ ])";

		string replacement = ":\"@num$1$2$3\"$4";
		string modified = Regex.Replace(original, pattern, replacement);
		return modified;
	}

	public static string DecodeNumbers (string modified)
	{
		string pattern = ":\\s*\"@num(\\-?[0-9]+)(\\.[0-9]+)?([Ee][\\+\\-][0-9]+)?\"";

		string replacement = ":$1$2$3";
		string original = Regex.Replace(modified, pattern, replacement);
		return original;
	}

	/// <summary>
	/// The result depends on the exact characters of str, so any change in JSON formatting or
	/// number encoding gives a different code.
	/// </summary>
	public static string GetChecksum(string str)
	{
		return GenerateVerifyCode(str);
    }

	private static string Salt
	{
		get
		{
			return "YOUR_SALT_HERE";
		}
	}

	/// <summary>
	/// Generates the verify code.
	/// </summary>
	/// <returns>The verify code.</returns>
	private static string GenerateVerifyCode(string str)
	{
		// The hashed message is str immediately followed by Salt, with no separator.
		StringBuilder builder = new StringBuilder();
		builder.Append(str);
		builder.Append(Salt);

		var buffer = Encoding.UTF8.GetBytes(builder.ToString());
		// Keyed with the UTF-8 bytes of ServerConfig.sharedSecret; two codes of the same string
		// agree only when both the key and Salt match.
		var hasher = new HMACMD5(Encoding.UTF8.GetBytes(ServerConfig.sharedSecret));
		var bytes = hasher.ComputeHash(buffer);
		// Convert.ToString(byte, 16) gives lowercase hex without a leading zero, so each byte is
		// padded to two digits, e.g. 10 becomes "0a". MD5 yields 16 bytes, so the string is
		// already 32 characters and the final pad leaves it unchanged.
		var result = new StringBuilder();

		// bytes to string
		for (int i = 0; i < bytes.Length; i++)
			result.Append(Convert.ToString(bytes[i], 16).PadLeft(2, '0'));

		// 32文字以下なら頭から32文字までPadする
		return result.ToString().PadLeft(32, '0');
	}
}

[Serializable]
public class NodeSync
{
	#region Properties

	public enum State
	{
		Invalid = 0,
		Destroyed = 1,
		Updated = 2,
		Started = 3,
		Played = 4,
	}

	/// <summary>
	/// Parses verb case-insensitively, so "updated" gives Updated, and a null verb gives Invalid. A
	/// name that matches no member, or an empty string, makes Enum.Parse throw ArgumentException. A
	/// numeric string such as "7" parses to that number even though no member has it.
	/// </summary>
	public State state {
		get {
			return verb == null ? State.Invalid :
				(State)Enum.Parse (typeof (State), verb, true);
		}
	}

	public enum ModelName
	{
		Invalid = 0,
		Room = 1,
		Ring = 2,
	}

	/// <summary>
	/// Parses model the same way as state: "ring" gives Ring, null gives Invalid, and an unknown
	/// name throws.
	/// </summary>
	public ModelName modelName {
		get {
			return model == null ? ModelName.Invalid :
				(ModelName)Enum.Parse (typeof (ModelName), model, true);
		}
	}

	public string model;
	public string verb;
	public int roomId;

	public bool fromRemote { get; private set; }

	#endregion

	#region Public Methods

	/// <summary>
	/// This is the only way to set fromRemote; an instance reads false until it is called.
	/// </summary>
	public void Initialize (bool fromRemote)
	{
		this.fromRemote = fromRemote;
	}

	#endregion

	#region Protected Methods

	public override string ToString ()
	{
		return string.Format ("[NodeSync] name={0}, verb={1}", model, verb);
	}

	#endregion
}

public class DeserializerPayload
{
	public object data;
}

[Serializable]
public class RoomDestroySync : NodeSync
{
	[Serializable]
	public class Data : SyncPayload
	{
		public int id;
	}

	public Data data;

	public RoomDestroySync ()
	{
		data = new Data ();
	}

	#region Protected Methods

	public override string ToString ()
	{
		return string.Format ("[RoomDestroySync] id={0}", data.id);
	}

	#endregion
}

[Serializable]
public class RingDestroySync : NodeSync
{
	[Serializable]
	public class Data : SyncPayload
	{
		public string id;
		public int leave;
	}

	public Data data;

	public RingDestroySync ()
	{
		data = new Data ();
	}

	#region Protected Methods

	public override string ToString ()
	{
		return string.Format ("[RingDestroySync] id={0} leave={1}", data.id, data.leave);
	}

	#endregion
}

[Serializable]
public class RoomSwitchPrepareSync : NodeSync
{
	[Serializable]
	public class Data : SyncPayload
	{
		public bool isPrepared;
		public int fromPlayer;
	}

	public Data data;

	public RoomSwitchPrepareSync ()
	{
		data = new Data ();
	}

	#region Protected Methods

	public override string ToString ()
	{
		return string.Format ("[RoomSwitchPrepareSync] isPrepared={0} fromPlayer={1}", data.isPrepared.ToString (), data.fromPlayer);
	}

	#endregion
}

[Serializable]
public class RoomPreparedUserSync : NodeSync
{
	[Serializable]
	public class Data : SyncPayload
	{
		public int preparedUser1;
		public int preparedUser2;
		public int preparedUser3;
		public int preparedUser4;
		public int fromPlayer;
	}

	public Data data;

	public RoomPreparedUserSync ()
	{
		data = new Data ();
	}

	/// <summary>
	/// Copies at most the first four ids, in order; extra ids are ignored and missing slots stay 0.
	/// Example: {5, 9} gives user1=5, user2=9, user3=0, user4=0. A null array throws
	/// NullReferenceException.
	/// </summary>
	public RoomPreparedUserSync (int[] userIDs, int fromPlayerID)
	{
		data = new Data ();
		if (userIDs.Length > 0) data.preparedUser1 = userIDs [0];
		if (userIDs.Length > 1) data.preparedUser2 = userIDs [1];
		if (userIDs.Length > 2) data.preparedUser3 = userIDs [2];
		if (userIDs.Length > 3) data.preparedUser4 = userIDs [3];
		data.fromPlayer = fromPlayerID;
	}

	#region Protected Methods

	public override string ToString ()
	{
		return string.Format ("[RoomPreparedUserSync] user1={0} user2={1} user3={2} user4={3}", data.preparedUser1, data.preparedUser2, data.preparedUser3, data.preparedUser4);
	}

	#endregion
}

[Serializable]
public class RoomUpdatedPartySync : NodeSync
{
	[Serializable]
	public class Data : SyncPayload
	{
		public string serializedParty;
		public int fromPlayer;
	}

	public Data data;

	public RoomUpdatedPartySync ()
	{
		data = new Data ();
	}

	public RoomUpdatedPartySync (string serializedParty, int fromPlayerID)
	{
		data = new Data ();
		data.serializedParty = serializedParty;
		data.fromPlayer = fromPlayerID;
	}

	#region Protected Methods

	public override string ToString ()
	{
		return string.Format ("[RoomUpdatedPartySync] partyData={0} fromPlayer={1}", data.serializedParty, data.fromPlayer);
	}

	#endregion
}

[Serializable]
public class RoomBeginVsCpuSync : NodeSync
{
	[Serializable]
	public class Data : SyncPayload
	{
		public bool isVsCpuStart;
		public int fromPlayer;
		public RoomStageBattleModel stageBattleModel;
	}

	public Data data;

	public RoomBeginVsCpuSync ()
	{
		data = new Data ();
	}

	#region Protected Methods

	public override string ToString ()
	{
		// stageBattleModel may be null, so it is printed as "null" instead of calling ToString on
		// it.
		var modelStr = data.stageBattleModel != null ? data.stageBattleModel.ToString () : "null";
		return string.Format ("[RoomBeginVsCpuSync] isVsCpuStart={0} fromPlayer={1} stageBattleModel={2}", data.isVsCpuStart.ToString (), data.fromPlayer, modelStr);
	}

	#endregion
}

[Serializable]
public class RoomBeginVsCpuFailSync : NodeSync
{
	[Serializable]
	public class Data : SyncPayload
	{
		public bool isVsCpuFail;
		public int fromPlayer;
	}

	public Data data;

	public RoomBeginVsCpuFailSync ()
	{
		data = new Data ();
	}

	#region Protected Methods

	public override string ToString ()
	{
		return string.Format ("[RoomBeginVsCpuFailSync] isVsCpuFail={0} fromPlayer={1}", data.isVsCpuFail, data.fromPlayer);
	}

	#endregion
}

[Serializable]
public class RoomBeginMatchingSync : NodeSync
{
	[Serializable]
	public class Data : SyncPayload
	{
		public bool isBeginMatching;
	}

	public Data data;

	public RoomBeginMatchingSync ()
	{
		data = new Data ();
	}

	#region Protected Methods

	public override string ToString ()
	{
		return string.Format ("[RoomBeginMatchingSync] isBeginMatching={0}", data.isBeginMatching.ToString ());
	}

	#endregion
}

[Serializable]
public class RoomWaitingMatchingCanceledSync : NodeSync
{
	[Serializable]
	public class Data : SyncPayload
	{
		public bool isWaitingTimeoutMatchingCanceled;
		public string serializedRoomParty;
		public int fromPlayerID;
	}

	public Data data;

	public RoomWaitingMatchingCanceledSync (string serializedParty, int fromPlayerID, bool isTimeout)
	{
		data = new Data ();
		// isTimeout is stored in isWaitingTimeoutMatchingCanceled; this class has no parameterless
		// constructor.
		data.isWaitingTimeoutMatchingCanceled = isTimeout;
		data.serializedRoomParty = serializedParty;
		data.fromPlayerID = fromPlayerID;
	}

	#region Protected Methods

	public override string ToString ()
	{
		return string.Format ("[RoomWaitingMatchingCanceledSync] isWaitingMatchingCanceled={0} & fromPlayerID={1}", data.isWaitingTimeoutMatchingCanceled.ToString (), data.fromPlayerID.ToString ());
	}

	#endregion
}

[Serializable]
public class RingBeginSync : NodeSync
{
	[Serializable]
	public class Data : SyncPayload
	{
		public string channel;
		public string ring_id;
		public string node_id;
		public RoomUserModel friend_requests;
		public RoomRingBattleModel room_ring_battle;
		public RoomFriendBattleModel room_friend_battle;
		public UserCharacterModel[] joined_user_characters;
		public RoomHostModel host;
		public RoomPartyModel party;
		public RoomRankingModel ranking;
		public MstRing mst_ring;
		public int[] mst_ring_gimmick_ids;
	}

	public Data data;

	public RingBeginSync ()
	{
		data = new Data ();
	}

	#region Protected Methods

	public override string ToString ()
	{
		var ret = string.Format ("[RingBeginSync] channel={0} ring_id={1} node_id={2} ", data.channel, data.ring_id, data.node_id);
		return ret;
	}

	#endregion
}

[Serializable]
public class MemberChangeSync : NodeSync
{
	[Serializable]
	public class Data : SyncPayload
	{
		public int join;
		public int leave;
		public int[] players;
	}

	public Data data;

	public MemberChangeSync ()
	{
		data = new Data ();
	}

	#region Properties

	/// <summary>
	/// RoomModel の filteredPlayers と同じ、0番目にオーナー
	/// </summary>
	/// <value>The room owner.</value>
	public int roomOwner { get { return data.players != null && data.players.Length > 0 ? data.players [0] : -1; } }

	#endregion

	#region Public Methods

	/// <summary>
	/// Returns the elements of left that do not occur in right, in left's order, keeping duplicates
	/// from left; each check is a linear Array.IndexOf scan. Example: left {1, 1, 3} with right {3}
	/// gives {1, 1}. A null left throws in the foreach, and a null right throws
	/// ArgumentNullException once left has an element.
	/// </summary>
	public static T[] SubtractArray<T> (T[] left, T[] right)
	{
		var subtract = new List<T> ();
		foreach (var element in left) {
			if (Array.IndexOf (right, element) < 0) {
				subtract.Add (element);
			}
		}
		return subtract.ToArray ();
	}

	/// <summary>
	/// Players present in newPlayers but not in oldPlayers: old {1, 2} and new {2, 3} give {3}.
	/// </summary>
	public static int[] GetDiffAddPlayers (int[] oldPlayers, int[] newPlayers)
	{
		return SubtractArray<int> (newPlayers, oldPlayers);
	}

	/// <summary>
	/// Players present in oldPlayers but gone from newPlayers: old {1, 2} and new {2, 3} give {1}.
	/// </summary>
	public static int[] GetDiffSubPlayers (int[] oldPlayers, int[] newPlayers)
	{
		return SubtractArray<int> (oldPlayers, newPlayers);
	}

	#endregion

	#region Protected Methods

	public override string ToString ()
	{
		var ret = string.Format ("[MemberChangeSync] ");
		// Each id is followed by a comma, so players {4, 5} prints "[MemberChangeSync]
		// players=4,5,". A null or empty players array prints only the prefix.
		if (data.players != null && data.players.Length > 0) {
			ret += "players=";
			foreach (var player in data.players)
				ret += string.Format ("{0},", player);
		}
		return ret;
	}

	#endregion
}

[Serializable]
public class RingFriendBattleStartSync : NodeSync
{
	[Serializable]
	public class Data : SyncPayload
	{
		public RoomFriendBattleModel roomFriendBattle;
		public SocketIoManager.PlayersInRingModel friendBattlePlayers;
		public int fromPlayerId;
	}

	public Data data;

	public RingFriendBattleStartSync (RoomFriendBattleModel roomFriendBattle, SocketIoManager.PlayersInRingModel players, int fromPlayerId)
	{
		data = new Data ();
		data.roomFriendBattle = roomFriendBattle;
		data.friendBattlePlayers = players;
		data.fromPlayerId = fromPlayerId;
	}

	#region Protected Methods

	public override string ToString ()
	{
		// Reads roomFriendBattle directly, so it must be non-null when this is called.
		var ret = string.Format ("[RingFriendBattleStartSync] channel={0} node_ring_id={1}", data.roomFriendBattle.channel, data.roomFriendBattle.node_ring_id);
		return ret;
	}

	#endregion
}

[Serializable]
public class RingUpdatedPartySync : NodeSync
{
	[Serializable]
	public class Data : SyncPayload
	{
		public string serializedParty;
		public RoomFriendBattleModel roomFriendBattle;
		public int fromPlayer;
	}

	public Data data;

	public RingUpdatedPartySync (string serializedParty, RoomFriendBattleModel roomFriendBattle, int fromPlayerID)
	{
		data = new Data ();
		data.serializedParty = serializedParty;
		data.roomFriendBattle = roomFriendBattle;
		data.fromPlayer = fromPlayerID;
	}

	#region Protected Methods

	public override string ToString ()
	{
		return string.Format ("[RingUpdatedPartySync] partyData={0} fromPlayer={1}", data.serializedParty, data.fromPlayer);
	}

	#endregion
}

[Serializable]
public class BattleSync : NodeSync
{
	[Serializable]
	// Serializer専用
	public class Data : SyncPayload
	{
		/// <summary>
		/// Set in the constructor from GetType().Name, so it holds the runtime subclass name, e.g.
		/// "ShootSync" for a ShootSync instance; SetupReceivedPayload dispatches on it.
		/// </summary>
		public string typeName;
		public StepAndTurnAndContinue stepTurnContinue;
		public int ownerId { get; set; }

		/// <summary>
		/// Newtonsoft calls this constructor before filling fields from JSON. A payload without
		/// typeName therefore keeps the name of the type it is deserialized into, and
		/// stepTurnContinue is first read from the local battle until a JSON value, if present,
		/// replaces it.
		/// </summary>
		public Data ()
		{
			typeName = GetType ().Name;
			// Without a BattleController instance, step, turn and continue all start at 0.
			if (SingletonMonoBehaviour<BattleController>.Instance != null) {
				stepTurnContinue = SingletonMonoBehaviour<BattleController>.Instance.GetStepTurnContinue ();
			} else {
				stepTurnContinue = new StepAndTurnAndContinue (new StepAndTurn (0, 0), 0);
			}
		}

		public bool IsOwner (int userId)
		{
			return ownerId == userId;
		}
	}

	public Data data;

	#region reflection for dynamic type

	/// <summary>
	/// Requires data to already hold the received payload as the base Data type, so that typeName
	/// is known. It then deserializes the whole JSON again as the named subtype and replaces data;
	/// e.g. typeName "UnitHealSync" leads to ParsePayload&lt;UnitHealSync&gt;. Each branch compares
	/// the full name, so branch order does not change the outcome, and a name that matches no
	/// branch leaves data as it was.
	/// </summary>
	public void SetupReceivedPayload (string payloadJson)
	{
		if (IsTypeShoot ()) {
			data = JsonConvert.DeserializeObject<ShootSync> (payloadJson);
		} else if (IsTypeForceTurnSync ()) {
			data = JsonConvert.DeserializeObject<ForceTurnSync> (payloadJson);
		} else if (IsParseableTo (typeof (CastleHpSync))) {
			ParsePayload<CastleHpSync> (payloadJson);
		} else if (IsParseableTo (typeof (TapStopSync))) {
			ParsePayload<TapStopSync> (payloadJson);
		} else if (IsParseableTo (typeof (StopMovingSync))) {
			ParsePayload<StopMovingSync> (payloadJson);
		} else if (IsParseableTo (typeof (EmitComboSkillSync))) {
			ParsePayload<EmitComboSkillSync> (payloadJson);
		} else if (IsParseableTo (typeof (ToggleSkillStandbySync))) {
			ParsePayload<ToggleSkillStandbySync> (payloadJson);
		} else if (IsParseableTo (typeof (UnitHealSync))) {
			ParsePayload<UnitHealSync> (payloadJson);
		} else if (IsParseableTo (typeof (UnitDamageSync))) {
			ParsePayload<UnitDamageSync> (payloadJson);
		} else if (IsParseableTo (typeof (CastleDamageSync))) {
			ParsePayload<CastleDamageSync> (payloadJson);
		} else if (IsParseableTo (typeof (CastleHealSync))) {
			ParsePayload<CastleHealSync> (payloadJson);
		} else if (IsParseableTo (typeof (GimmickDamageSync))) {
			ParsePayload<GimmickDamageSync> (payloadJson);
		} else if (IsParseableTo (typeof (GimmickHealSync))) {
			ParsePayload<GimmickHealSync> (payloadJson);
		} else if (IsParseableTo (typeof (ContinueSync))) {
			ParsePayload<ContinueSync> (payloadJson);
		} else if (IsParseableTo (typeof (CommonTimingSync))) {
			ParsePayload<CommonTimingSync> (payloadJson);
		} else if (IsParseableTo (typeof (GameStartSync))) {
			ParsePayload<GameStartSync> (payloadJson);
		} else if (IsParseableTo (typeof (InterruptSync))) {
			ParsePayload<InterruptSync> (payloadJson);
		} else if (IsParseableTo (typeof (UserLeftSync))) {
			ParsePayload<UserLeftSync> (payloadJson);
		} else if (IsParseableTo (typeof (AimingSync))) {
			ParsePayload<AimingSync> (payloadJson);
		} else if (IsParseableTo (typeof (DestroyListSync))) {
			ParsePayload<DestroyListSync> (payloadJson);
		} else if (IsParseableTo (typeof (SetUnitHealthSync))) {
			ParsePayload<SetUnitHealthSync> (payloadJson);
		} else if (IsParseableTo (typeof (SelectTimeUpSync))) {
			ParsePayload<SelectTimeUpSync> (payloadJson);
		}
	}

	/// <summary>
	/// Compares typeName with the simple type name only, without namespace, using case-sensitive
	/// string.Compare. A null typeName compares unequal and gives false, while a null data throws.
	/// </summary>
	public bool IsParseableTo (System.Type type)
	{
		return string.Compare (data.typeName, type.Name) == 0;
	}

	/// <summary>
	/// The T : Data constraint lets the subtype result be stored in the base-typed data field.
	/// </summary>
	void ParsePayload<T> (string payloadJson) where T : Data
	{
		data = JsonConvert.DeserializeObject<T> (payloadJson);
	}

	public bool IsTypeShoot ()
	{
		return string.Compare (data.typeName, typeof (ShootSync).Name) == 0;
	}

	public bool IsTypeForceTurnSync ()
	{
		return string.Compare (data.typeName, typeof (ForceTurnSync).Name) == 0;
	}

	#endregion

	public override string ToString ()
	{
		// content is data's own ToString, so the concrete subtype's override, if it has one, is
		// used; data must be non-null.
		return string.Format ("[BattleSync] typeName={0}, content={1}", data.typeName, data);
	}
}
