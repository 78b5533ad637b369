/*
 * Holds a player-owned character as the server sends it: base stats plus bonus values and a lazily
 * cached master row. It also wraps the character endpoints for listing, selling, evolving and
 * locking, each sending ids or JSON and forwarding the parsed reply. Helpers build characters from
 * master data, from fixed test values and from the positional arrays used on the my page, and copy
 * a character through a JSON round trip.
 */
using System.Collections.Generic;
using ZaldeTia;
using Newtonsoft.Json;
using System;
using UnityEngine;

[Serializable]
public class UserCharacterModel : BaseModel
{
	public int user_id;
	public int mst_character_id;
	public int level;
	public int level_max_plus;
	public int exp;
	public int hp;
	public int hp_plus;
	public int attack;
	public int attack_plus;
	public int castle_attack;
	public int castle_attack_plus;
	public int defense;
	public int defense_plus;
	public int move;
	public int move_plus;
	public int special_skill_level;
	public bool locked;
	public string created_at;
	public string updated_at;
	/// <summary>
	/// Base route for every request here; the subclass that strengthens characters builds its route
	/// from it as well.
	/// </summary>
	protected static readonly string ResourcePath = "/api/user_characters";
	/// <summary>
	/// The {0} slot takes the base character's id: 42 gives "/api/user_characters/own/42/evolve".
	/// </summary>
	private static readonly string EvolutionResourcePath = "/api/user_characters/own/{0}/evolve";

	/// <summary>
	/// Scans every party of the current user and matches this character's id against all three
	/// slots; it needs GameController's user to be loaded.
	/// </summary>
	public bool IsPartyMember{ get
		{
			foreach (UserPartyModel userParty in SingletonMonoBehaviour<GameController>.Instance.user.parties)
			{
				if (this.id == userParty.user_character1_id ||
				    this.id == userParty.user_character2_id ||
				    this.id == userParty.user_character3_id)
					return true;
			}
			return false;
		}
	}
	
	[JsonIgnore]
	public int totalHp{ get { return hp + hp_plus; }}
	[JsonIgnore]
	public int totalAttack{ get { return attack + attack_plus; }}
	[JsonIgnore]
	public int totalCastleAttack{ get { return castle_attack + castle_attack_plus; }}
	[JsonIgnore]
	public int totalDefense{ get { return defense + defense_plus; }}
	[JsonIgnore]
	public int totalMove{ get { return move + move_plus; }}
	[JsonIgnore]
	public int totalMaxLevel { get { return mstCharacter.level_max + level_max_plus; } }
	[JsonIgnore]
	public bool IsMaxLevel { get { return this.level == this.totalMaxLevel; } }

	/// <summary>
	/// Not public and without a JSON attribute, so JSON copies leave it empty and it is looked up
	/// again on first access.
	/// </summary>
	MstCharacter cachedMstCharacter;
	[JsonIgnore]
	public MstCharacter mstCharacter
	{
		get
		{
			// The cache is filled only from a non-null lookup result; a null result is looked up
			// again on the next access.
			if (this.cachedMstCharacter == null)
			{
				cachedMstCharacter = MstCharacter.FindByID (mst_character_id); 
				return cachedMstCharacter;
			}
			else
				return cachedMstCharacter;
		}
	}

	/// <summary>
	/// Works on a copy, so the input array is unchanged. Every character whose id appears in ids is
	/// dropped, and ids not found are ignored.
	/// </summary>
	public static UserCharacterModel[] RemoveCharacterForIds( UserCharacterModel[] characters, int[] ids )
	{
		List<UserCharacterModel> list = new List<UserCharacterModel>( characters );
		list.RemoveAll( character => Array.FindIndex( ids, id => id == character.id ) != -1 );
		return list.ToArray ();
	}

	/// <summary>
	/// Fixed test values with a master id of 1; through the totals above they give hp 3004, attack
	/// 1306 and defense 502.
	/// </summary>
	public static UserCharacterModel CreateDummy()
	{
		UserCharacterModel character = new UserCharacterModel();
		character.id		  = 1 ;									//ユーザモンスターID 
		character.user_id = -1 ;									//ユーザーID 
		character.mst_character_id = 1 ;							    //マスターキャラクターID 
		character.level = 1;										//キャラクターレベル 
		character.exp = 2;						                      	//キャラクターの使った経験値 
		character.hp = 3000 ;										//キャラクター進化面値　ステータスボーナス体力 （進化の際に上昇する）
		character.hp_plus = 4;										//キャラクター進化面値　ステータスボーナス体力 （進化の際に上昇する）
		character.attack = 1300;					    				//キャラクター進化面値　ステータスボーナス攻撃力 （進化の際に上昇する）
		character.attack_plus = 6;									//キャラクター進化面値　ステータスボーナス追加攻撃力 （進化の際に上昇する）
		character.castle_attack = 7;								//キャラクター進化面値　ステータスボーナス拠点攻撃力 （進化の際に上昇する）
		character.castle_attack_plus = 8;			    				//キャラクター進化面値　ステータスボーナス拠点追加攻撃力 （進化の際に上昇する）
		character.defense = 500;								     //キャラクター進化面値　ステータスボーナス防御力 （進化の際に上昇する）
		character.defense_plus = 2;							   //キャラクター進化面値　ステータスボーナス追加防御力 （進化の際に上昇する）
		character.move = 11;							          //キャラクター進化面値　ステータスボーナス移動力 （進化の際に上昇する）
		character.move_plus = 2;									//キャラクター進化面値　ステータスボーナス追加移動力 （進化の際に上昇する）
		character.locked = false;			          //ロック（進化などへの誤操作防止）
		character.created_at = string.Empty;				//作成日付 
		character.updated_at = string.Empty;				//更新日付 
		return character;
		
	}
	
	/// <summary>
	/// Returns null for a null master row. Otherwise it starts at level 1 with base stats, zero
	/// bonuses and skill level 1, owned by the current user, with id -1 in place of a server id.
	/// </summary>
	public static UserCharacterModel CreateCharacterForMstCharacter( MstCharacter mstCharacter )
	{
		if ( mstCharacter == null ) return null;
		UserCharacterModel character   = new UserCharacterModel();
		character.id		    = -1;
		character.user_id = SingletonMonoBehaviour<GameController>.Instance.user.id;
		character.mst_character_id = mstCharacter.id;
		character.level = 1;
		character.exp = 0;
		character.hp = mstCharacter.hp_base;
		character.hp_plus = 0;
		character.attack = mstCharacter.attack_base;
		character.attack_plus = 0;
		character.castle_attack = mstCharacter.castle_attack_base;
		character.castle_attack_plus = 0;
		character.defense = mstCharacter.defense_base;
		character.defense_plus = 0;
		character.move = mstCharacter.move_base;
		character.move_plus = 0;
		character.special_skill_level = 1;
		character.locked = false;
		character.created_at = string.Empty;
		character.updated_at = string.Empty;
		return character;		
	}
	
	/// <summary>
	/// Serializing and then deserializing gives a new object with its own field values, so edits to
	/// the copy do not reach the source.
	/// </summary>
	public static UserCharacterModel CreateCopyForSerialize( UserCharacterModel fromModel )
	{
		if ( fromModel == null ) return null;
		
		string serializeStr = JsonConvert.SerializeObject( fromModel );
		UserCharacterModel character = JsonConvert.DeserializeObject<UserCharacterModel>( serializeStr );
		return character;
	}
	
	/// <summary>
	/// マイページキャラクター・友達リーダーキャラクター情報解析用
	/// </summary>
	/// <param name="data"></param>
	/// <returns></returns>
	public static UserCharacterModel[] ParseMyPageUserCharacterModel( object[] data )
	{
		List<UserCharacterModel> ret = new List<UserCharacterModel>();
		// Each entry must be an object array of at least 20 values in the fixed order below. A
		// non-numeric entry makes Int32.Parse throw; for locked, Convert.ToBoolean accepts "True"
		// or "False" but throws on "1".
		foreach( object[] box in data )
		{
			UserCharacterModel userCharacter = new UserCharacterModel();
			userCharacter.id = Int32.Parse( box[ 0 ].ToString() );
			userCharacter.user_id = Int32.Parse( box[ 1 ].ToString() );
			userCharacter.mst_character_id = Int32.Parse( box[ 2 ].ToString() );
			userCharacter.level = Int32.Parse( box[ 3 ].ToString() );
			userCharacter.level_max_plus = Int32.Parse( box[ 4 ].ToString() );
			userCharacter.exp = Int32.Parse( box[ 5 ].ToString() );
			userCharacter.hp = Int32.Parse( box[ 6 ].ToString() );
			userCharacter.hp_plus = Int32.Parse( box[ 7 ].ToString() );
			userCharacter.attack = Int32.Parse( box[ 8 ].ToString() );
			userCharacter.attack_plus = Int32.Parse( box[ 9 ].ToString() );
			userCharacter.castle_attack = Int32.Parse( box[ 10 ].ToString() );
			userCharacter.castle_attack_plus = Int32.Parse( box[ 11 ].ToString() );
			userCharacter.defense = Int32.Parse( box[ 12 ].ToString() );
			userCharacter.defense_plus = Int32.Parse( box[ 13 ].ToString() );
			userCharacter.move = Int32.Parse( box[ 14 ].ToString() );
			userCharacter.move_plus = Int32.Parse( box[ 15 ].ToString() );
			userCharacter.special_skill_level = Int32.Parse( box[ 16 ].ToString() );
			userCharacter.locked = Convert.ToBoolean( box[ 17 ].ToString() );
			userCharacter.created_at = box[ 18 ].ToString();
			userCharacter.updated_at = box[ 19 ].ToString();
			ret.Add( userCharacter );
		}
		return ret.ToArray();
	}
	
	/// <summary>
	/// マイページのフレーバー判別用
	/// </summary>
	/// <param name="data"></param>
	/// <returns></returns>
	public static UserCharacterModel ParseMyPageFriendLeaderModel( object data )
	{
		UserCharacterModel model = new UserCharacterModel();
		// Round-tripping through JSON turns whatever shape the data arrived in, such as a parsed
		// JSON array, into a plain object array. The same 20-slot layout as the list parser is
		// then applied.
		string json = JsonConvert.SerializeObject( data );
		object[] box = JsonConvert.DeserializeObject<object[]>( json );
		model.id = Int32.Parse( box[ 0 ].ToString() );
		model.user_id = Int32.Parse( box[ 1 ].ToString() );
		model.mst_character_id = Int32.Parse( box[ 2 ].ToString() );
		model.level = Int32.Parse( box[ 3 ].ToString() );
		model.level_max_plus = Int32.Parse( box[ 4 ].ToString() );
		model.exp = Int32.Parse( box[ 5 ].ToString() );
		model.hp = Int32.Parse( box[ 6 ].ToString() );
		model.hp_plus = Int32.Parse( box[ 7 ].ToString() );
		model.attack = Int32.Parse( box[ 8 ].ToString() );
		model.attack_plus = Int32.Parse( box[ 9 ].ToString() );
		model.castle_attack = Int32.Parse( box[ 10 ].ToString() );
		model.castle_attack_plus = Int32.Parse( box[ 11 ].ToString() );
		model.defense = Int32.Parse( box[ 12 ].ToString() );
		model.defense_plus = Int32.Parse( box[ 13 ].ToString() );
		model.move = Int32.Parse( box[ 14 ].ToString() );
		model.move_plus = Int32.Parse( box[ 15 ].ToString() );
		model.special_skill_level = Int32.Parse( box[ 16 ].ToString() );
		model.locked = Convert.ToBoolean( box[ 17 ].ToString() );
		model.created_at = box[ 18 ].ToString();
		model.updated_at = box[ 19 ].ToString();
		
		return model;
	}

	[JsonIgnore]
	public UnityEngine.Sprite icon { get { return mstCharacter.icon; } }
	public override string EntryPoint()
	{
		return ResourcePath;
	}

	public static void ShowOwn( Action<UserCharacterModel[]> onSuccess, Func<HTTP, bool> onError = null )
	{
		// Adapts the plain callback to the Func form the HTTP helper expects, returning true after
		// the call.
		Func<UserCharacterModel[], bool> successAction = model => { onSuccess( model ); return true; };
		Net.HTTP.GetAndParse<UserCharacterModel[]>( ResourcePath + "/own", null, successAction, onError: onError );
	}

	public static void SaleCharacter( UserCharacterModel[] saleCharacters, Action<int[], UserCharacterSaleModel> onSuccess, Action<ZaldeTia.HTTP> onError )
	{
		// The ids are collected once, so the same array goes in the request and is handed back to
		// onSuccess with the sale result.
		List<int> ids = new List<int> ();
		foreach (UserCharacterModel character in saleCharacters)
			ids.Add (character.id);

		string resource = ResourcePath + "/own/sale";

		WWWForm form = new WWWForm ();
		foreach (int id in ids)
			form.AddField ("ids[]", id);

		Net.HTTP.DeleteAndParse<UserCharacterSaleModel> (resource, form, sale => 
		                                                 {
			if (onSuccess != null)
				onSuccess (ids.ToArray (), sale);
			return true;
		}, 
		                                                 onError: http => {onError(http); return true;});
		                                                 
	}

	/// ユーザーのキャラクターを破棄して、
	/// 進化元のキャラクター中長石lを上げる。
	/// 
	/// 
	/// <param name="userCharacterId">合成する進化元のユーザーキャラクターID</param>
	/// <param name="ids">経験値の素材にするユーザーキャラクターの配列</param>
	/// <param name="onSuccess">成功時の処理</param>
	/// <param name="onError">失敗時の処理</param>
	public static void EvolveCharacter( int userCharacterId, int[] ids, Action<UserCharacterModel> onSuccess, Action<ZaldeTia.HTTP> onError )
	{
		string route = string.Format( EvolutionResourcePath, userCharacterId );
		
		WWWForm form = new WWWForm();
		foreach (int id in ids)
		{
			form.AddField( "ids[]", id );
		}

		// Both callbacks are null-checked, so either may be left out.
		Func<UserCharacterModel, bool> successfunc = character =>
		{
			if ( onSuccess != null ) onSuccess( character );
			return true;
		};

		Func<HTTP, bool> onErrorFunc = response =>
		{
			if (onError != null )
			{
				onError( response );
			}

			return true;
		};

		Net.HTTP.PutAndParse< UserCharacterModel >( route, form, successfunc, onError: onErrorFunc );
	}

	public static void LockCharacter( int userCharacterId, bool locked, Action<UserCharacterModel> onSuccess, Action<ZaldeTia.HTTP> onError )
	{
		// Serializes to a JSON body like {"locked":true} instead of a form.
		CharacterLocked lockedClass = new CharacterLocked ();
		lockedClass.locked = locked;

		string json = JsonConvert.SerializeObject (lockedClass);

		// Runs just before sending: it sets the JSON content type and writes the body as raw
		// bytes. ASCII encoding of this JSON gives one byte per character, so json.Length matches
		// the byte count.
		Func<ZaldeTia.HTTP, bool> createWWWForm = http =>
		{
			http.request.AddHeader( "Content-type", "application/json"  );
			http.request.SetHeader( "Content-Length", json.Length.ToString() );
			http.request.RawData = System.Text.Encoding.ASCII.GetBytes( json );
			return false; //falseにしてbodyへ何も値を追加しない。
		};

		Func<ZaldeTia.HTTP, bool> failure = http =>
		{
			if ( onError != null ) onError( http );
			return true;
		};

		// The route ends in the character id, e.g. 7 gives "/api/user_characters/own/7".
		Net.HTTP.PutAndParse< UserCharacterModel >( ResourcePath + "/own/" + userCharacterId.ToString(), null, character => { if ( onSuccess != null ) onSuccess( character ); return true; }, 
		                                          null, onError: failure, onBeforeSend: createWWWForm);
	}
	
}

/// <summary>
/// Payload type for LockCharacter, sent only as the JSON body of that request.
/// </summary>
[System.Serializable]
public class CharacterLocked
{
	public bool locked;
}
