/*
 * Models one of the user's parties: three character slots stored as nullable ids, plus positions
 * for those slots and a helper kept as separate floats. InitializePartyMember resolves the ids
 * into partyMembers by searching GameController.Instance.user's characters, and Show,
 * ParseMyPagePartyModel, UpdateParty, ChangeMember, Reset and MakeCopy call it so leader and cost
 * read a current array. Static methods fetch and save parties under /api/user_parties, parse rows
 * from the my-page data, and search the parties cached on the current user. Vector2 views of the
 * positions are built fresh on each read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using ZaldeTia;

[System.Serializable]
public class UserPartyModel : BaseModel {
	/* Response Params */
	public int    user_id;	// ユーザーID
	public int    party_number;	// パーティ番号
	public int    leader_number;	// リーダー番号
	public int?   user_character1_id;	// ユーザキャラクタID1
	public int?   user_character2_id;	// ユーザキャラクタID2
	public int?   user_character3_id;	// ユーザキャラクタID3
	public float  character1_position_x;	// ユーザキャラクタ1X座標
	public float  character1_position_y;	// ユーザキャラクタ1Y座標
	public float  character2_position_x;	// ユーザキャラクタ2X座標
	public float  character2_position_y;	// ユーザキャラクタ2Y座標
	public float  character3_position_x;	// ユーザキャラクタ3X座標
	public float  character3_position_y;	// ユーザキャラクタ3Y座標
	public float  helper_character_position_x;	// ユーザヘルパーキャラクタX座標
	public float  helper_character_position_y;	// ユーザヘルパーキャラクタY座標
	public string created_at;		//  作成日時
	public string updated_at;

	/// <summary>
	/// Logic params
	/// </summary>
	private const float DEFAULT_POSITION_X1 = 0.2f;
	private const float DEFAULT_POSITION_X2 = 0.4f;
	private const float DEFAULT_POSITION_X3 = 0.6f;
	private const float DEFAULT_POSITION_X4 = 0.8f;
	private const float DEFAULT_POSITION_Y = 0.5f;
	[JsonIgnore]
	public DateTime createdAt {
		// DateTime.Parse throws on a null or unparseable string, so this should only be read after
		// created_at is set.
		get { return System.DateTime.Parse(this.created_at); }
	}
	[JsonIgnore]
	public DateTime updatedAt {
		get { return System.DateTime.Parse(this.updated_at); }
	}
	[JsonIgnore]
	public UserCharacterModel leader {
		get {
			if (this.isEmpty) {
				return null;
			}
			return partyMembers[leader_number - 1];
		}
	}
	[JsonIgnore]
	public UserCharacterModel[] partyMembers { get; set; }
	[JsonIgnore]
	public Vector2[] partyMemberPositions {
		get{
			return new Vector2[3]{
				new Vector2(character1_position_x, character1_position_y),
				new Vector2(character2_position_x, character2_position_y),
				new Vector2(character3_position_x, character3_position_y),
			};
		}
	}
	[JsonIgnore]
	public Vector2 helperCharacterPosition {
		get { return new Vector2(helper_character_position_x, helper_character_position_y); }
	}

	/// <summary>
	/// Compares ids, so different instances of the same character still match.
	/// </summary>
	public bool IsLeader(UserCharacterModel characterModel) {
		if (this.leader == null) {
			return false;
		}
		return this.leader.id == characterModel.id;
	}

	/// <summary>
	/// Each slot is an int?, so an empty slot never equals the character's id; characterModel must
	/// be non-null.
	/// </summary>
	public bool IsPartyMember(UserCharacterModel characterModel) {
		if (characterModel.id == this.user_character1_id
			|| characterModel.id == this.user_character2_id
			|| characterModel.id == this.user_character3_id) {
			return true;
		}
		return false;
	}

	[JsonIgnore]
	public bool isEmpty {
		get {
			// A party with one or two filled slots is neither empty nor full.
			return this.user_character1_id == null && this.user_character2_id == null && this.user_character3_id == null;
		}
	}
	[JsonIgnore]
	public bool isFull {
		get {
			return this.user_character1_id != null && this.user_character2_id != null && this.user_character3_id != null;
		}
	}

	[JsonIgnore]
	public int cost {
		// Null entries, from an empty slot or an id not found in the owned characters, add 0;
		// partyMembers must be initialized.
		get{
			var cost = 0;
			cost += partyMembers[0] != null? partyMembers[0].mstCharacter.cost : 0;
			cost += partyMembers[1] != null? partyMembers[1].mstCharacter.cost : 0;
			cost += partyMembers[2] != null? partyMembers[2].mstCharacter.cost : 0;
			return cost;
		}
	}

	public UserPartyModel() {
		this.character1_position_x = DEFAULT_POSITION_X1;
		this.character1_position_y = DEFAULT_POSITION_Y;
		this.character2_position_x = DEFAULT_POSITION_X2;
		this.character2_position_y = DEFAULT_POSITION_Y;
		this.character3_position_x = DEFAULT_POSITION_X3;
		this.character3_position_y = DEFAULT_POSITION_Y;
		this.helper_character_position_x = DEFAULT_POSITION_X4;
		this.helper_character_position_y = DEFAULT_POSITION_Y;
	}

	/// <summary>
	/// Apis
	/// </summary>
	private static readonly string ResourcePath = "/api/user_parties";
	/// <summary>
	/// ShowOwn and Show(userId) share the private Show below; only the path differs.
	/// </summary>
	public static void ShowOwn(System.Action<UserPartyModel[]> onSuccess, System.Action onError = null) {
		Show(ResourcePath + "/own", onSuccess, onError);
	}
	public static void Show(int userId, System.Action<UserPartyModel[]> onSuccess, System.Action onError) {
		Show(ResourcePath + "/" + userId, onSuccess, onError);
	}
	private static void Show(string path, System.Action<UserPartyModel[]> onSuccess, System.Action onError) {
		// Members are resolved before onSuccess runs, always against the local user's characters,
		// including for another user's parties; onSuccess must be non-null.
		Func<UserPartyModel[], bool> wrappedOnSuccess = delegate (UserPartyModel[] userParties) {
			foreach (var userParty in userParties) {
				userParty.InitializePartyMember();
			}
			onSuccess(userParties);
			return true;
		};
		Func<HTTP, bool> wrappedOnError = delegate (HTTP http) {
			if (onError != null) {
				onError();
			}
			return true;
		};
		Net.HTTP.GetAndParse<UserPartyModel[]>(path, null, wrappedOnSuccess, null, wrappedOnError);
	}

	/// <summary>
	/// Each row holds 17 positional columns: id, user_id, party_number, leader_number, three
	/// nullable character ids, eight position floats, then created_at and updated_at. Values go
	/// through ToString, so any boxed numeric type parses.
	/// </summary>
	public static UserPartyModel[] ParseMyPagePartyModel(object[][] data) {
		List<UserPartyModel> userParties = new List<UserPartyModel>();
		foreach(var tempData in data) {
			UserPartyModel party = new UserPartyModel();
			party.id = Int32.Parse(tempData[0].ToString());
			party.user_id = Int32.Parse(tempData[1].ToString());
			party.party_number = Int32.Parse(tempData[2].ToString());
			party.leader_number = Int32.Parse(tempData[3].ToString());
			if(tempData[4] != null)
				party.user_character1_id = Int32.Parse(tempData[4].ToString());
			else
				party.user_character1_id = null;
			if(tempData[5] != null)
				party.user_character2_id = Int32.Parse(tempData[5].ToString());
			else
				party.user_character2_id = null;
			if(tempData[6] != null)
				party.user_character3_id = Int32.Parse(tempData[6].ToString());
			else
				party.user_character3_id = null;
			party.character1_position_x = float.Parse(tempData[7].ToString());
			party.character1_position_y = float.Parse(tempData[8].ToString());
			party.character2_position_x = float.Parse(tempData[9].ToString());
			party.character2_position_y = float.Parse(tempData[10].ToString());
			party.character3_position_x = float.Parse(tempData[11].ToString());
			party.character3_position_y = float.Parse(tempData[12].ToString());
			party.helper_character_position_x = float.Parse(tempData[13].ToString());
			party.helper_character_position_y = float.Parse(tempData[14].ToString());
			party.created_at = tempData[15].ToString();
			party.updated_at = tempData[16].ToString();

			party.InitializePartyMember();

			userParties.Add(party);
		}

		return userParties.ToArray();
	}

	public static void UpdateParty(UserPartyModel party, Func<UserPartyModel, bool> onSuccess=null, Func<HTTP, bool> onError=null) {
		// Empty slots are sent as empty strings; the party passed in is not modified, and a new
		// parsed instance with resolved members goes to onSuccess, whose return value is passed
		// back.
		var path = ResourcePath + "/own/" + party.id.ToString();
		var param = new WWWForm();
		param.AddField("leader_number", party.leader_number.ToString());
		param.AddField("user_character1_id", party.user_character1_id.HasValue ? party.user_character1_id.Value.ToString() : String.Empty );
		param.AddField("user_character2_id", party.user_character2_id.HasValue ? party.user_character2_id.Value.ToString() : String.Empty );
		param.AddField("user_character3_id", party.user_character3_id.HasValue ? party.user_character3_id.Value.ToString() : String.Empty );
		// Positions are formatted with the invariant culture, so the decimal separator does not
		// depend on the device locale.
		param.AddField("character1_position_x", party.character1_position_x.ToString(CultureInfo.InvariantCulture));
		param.AddField("character1_position_y", party.character1_position_y.ToString(CultureInfo.InvariantCulture));
		param.AddField("character2_position_x", party.character2_position_x.ToString(CultureInfo.InvariantCulture));
		param.AddField("character2_position_y", party.character2_position_y.ToString(CultureInfo.InvariantCulture));
		param.AddField("character3_position_x", party.character3_position_x.ToString(CultureInfo.InvariantCulture));
		param.AddField("character3_position_y", party.character3_position_y.ToString(CultureInfo.InvariantCulture));
		param.AddField("helper_character_position_x", party.helper_character_position_x.ToString(CultureInfo.InvariantCulture));
		param.AddField("helper_character_position_y", party.helper_character_position_y.ToString(CultureInfo.InvariantCulture));

		Func<HTTP, bool> wrappedOnError = delegate (HTTP http) {
			if(onError != null) {
				return onError(http);
			}
			return true;
		};

		Net.HTTP.PutAndParse<UserPartyModel>(path, param, delegate(UserPartyModel updatedParty) {
			updatedParty.InitializePartyMember();
			if( onSuccess != null ){
				return onSuccess(updatedParty);
			}
			return true;
		}, null, wrappedOnError);
	}

	/// <summary>
	/// Util Methods
	/// </summary>
	public void ChangeLeader() {
		// Rotates the leader 1 to 2 to 3 and back to 1; whether the chosen slot is filled is not
		// checked.
		this.leader_number = this.leader_number == 3 ? 1 : this.leader_number + 1;
	}

	/// <summary>
	/// memberIndex is 0-based, unlike the 1-based leader_number; a null character or an index
	/// outside 0 to 2 throws, and members are re-resolved after the change.
	/// </summary>
	public void ChangeMember(int memberIndex, UserCharacterModel updatedCharacter) {
		if (updatedCharacter == null) {
			throw new UnityException("UpdatedCharacter is Null");
		}
		switch (memberIndex) {
			case 0:
				this.user_character1_id = updatedCharacter.id;
				break;
			case 1:
				this.user_character2_id = updatedCharacter.id;
				break;
			case 2:
				this.user_character3_id = updatedCharacter.id;
				break;
			default:
				throw new UnityException("memberIndex Out of Range");
		}
		this.InitializePartyMember();
	}

	/// <summary>
	/// Previews a swap without changing the party, returning -1 for bad input; e.g. members costing
	/// 5, 7 and an empty slot, with a cost-4 character at index 2, give 5 + 7 + 4 = 16.
	/// </summary>
	public int CalculateTotalCostOnChangeMember(int updatedMemberIndex, UserCharacterModel updatedCharacter) {
		if (updatedCharacter == null || updatedMemberIndex < 0 || updatedMemberIndex > 2) {
			return -1;
		}

		var totalCost = 0;
		for (var i = 0; i < partyMembers.Length; i++) {
			if (i == updatedMemberIndex) {
				totalCost += updatedCharacter.mstCharacter.cost;
			} else if (partyMembers[i] != null) {
				totalCost += partyMembers[i].mstCharacter.cost;
			}
		}
		return totalCost;
	}

	/// <summary>
	/// An empty party returns early and keeps its leader_number; otherwise the leader goes back to
	/// 1 and all slots are cleared, while positions keep their values.
	/// </summary>
	public void Reset() {
		if (this.isEmpty) {
			return;
		}
		this.leader_number = 1;
		this.user_character1_id = null;
		this.user_character2_id = null;
		this.user_character3_id = null;
		this.InitializePartyMember();
	}

	/// <summary>
	/// Null or fewer than three entries are ignored, as are entries beyond the third; the values
	/// end up in the float fields.
	/// </summary>
	public void UpdateMemberPositions(List<Vector2> updatedPositions) {
		if (updatedPositions == null || updatedPositions.Count < 3) {
			return;
		}
		for (var i = 0; i < 3; i++) {
			var updatedPosition = updatedPositions[i];
			this.partyMemberPositions[i] = new Vector2(updatedPosition.x, updatedPosition.y);
			if (i == 0) {
				this.character1_position_x = updatedPosition.x;
				this.character1_position_y = updatedPosition.y;
			} else if (i == 1) {
				this.character2_position_x = updatedPosition.x;
				this.character2_position_y = updatedPosition.y;
			} else if (i == 2) {
				this.character3_position_x = updatedPosition.x;
				this.character3_position_y = updatedPosition.y;
			}
		}
	}

	public void UpdateHelperPosition(Vector2 updatedPosition) {
		this.helper_character_position_x = updatedPosition.x;
		this.helper_character_position_y = updatedPosition.y;
	}

	/// <summary>
	/// Copies the fields, then resolves a separate partyMembers array, so slot edits on the copy
	/// leave the original's ids alone, although both arrays point at the same character objects.
	/// </summary>
	public static UserPartyModel MakeCopy(UserPartyModel partyModel) {
		if (partyModel == null) {
			return null;
		}
		var copy = new UserPartyModel() {
			id = partyModel.id,
			user_id = partyModel.user_id,
			party_number = partyModel.party_number,
			leader_number = partyModel.leader_number,
			user_character1_id = partyModel.user_character1_id,
			user_character2_id = partyModel.user_character2_id,
			user_character3_id = partyModel.user_character3_id,
			character1_position_x = partyModel.character1_position_x,
			character1_position_y = partyModel.character1_position_y,
			character2_position_x = partyModel.character2_position_x,
			character2_position_y = partyModel.character2_position_y,
			character3_position_x = partyModel.character3_position_x,
			character3_position_y = partyModel.character3_position_y,
			helper_character_position_x = partyModel.helper_character_position_x,
			helper_character_position_y = partyModel.helper_character_position_y,
			created_at = partyModel.created_at,
			updated_at = partyModel.updated_at,
		};
		copy.InitializePartyMember();
		return copy;
	}

	/// <summary>
	/// Scans the parties cached on the current user, skipping null entries; unlike
	/// UserModel.FindPartyByID, parties must be non-null here.
	/// </summary>
	public static UserPartyModel FindByID(int id) {
		foreach(var item in GameController.Instance.user.parties){
			if(item != null && item.id == id){
				return item;
			}
		}
		return null;
	}
	/// <summary>
	/// index is an array position, not party_number; an out-of-range index returns null.
	/// </summary>
	public static UserPartyModel FindByIndex(int index) {
		if( index < 0 || GameController.Instance.user.parties.Length <= index){
			return null;
		}
		return GameController.Instance.user.parties[index];
	}

	/// <summary>
	/// Builds a fixed three-entry array in which an empty slot or an id missing from the user's
	/// characters stays null; the user's characters must be loaded, and this must be called again
	/// after slots or owned characters change.
	/// </summary>
	public void InitializePartyMember() {
		var members = new List<UserCharacterModel>() { null, null, null };
		if (this.user_character1_id != null) {
			UserCharacterModel character1 = GameController.Instance.user.FindCharacterByID((int)this.user_character1_id);
			members[0] = character1;
		}
		if (this.user_character2_id != null) {
			UserCharacterModel character2 = GameController.Instance.user.FindCharacterByID((int)this.user_character2_id);
			members[1] = character2;
		}
		if (this.user_character3_id != null) {
			UserCharacterModel character3 = GameController.Instance.user.FindCharacterByID((int)this.user_character3_id);
			members[2] = character3;
		}
		this.partyMembers = members.ToArray();
	}
}
