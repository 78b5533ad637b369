/*
 * Holds the signed-in player's profile as parsed from the users API, alongside client-side
 * character, party and item arrays whose setters fire the matching GameController callbacks so
 * listeners can refresh. Current action and battle points are computed on read from the stored
 * count, its last update time and the recovery interval in the first mstConstants row, capped at
 * the stored maximum. Static methods wrap HTTP calls under /api/users and hand the parsed
 * UserModel or UserLoginModel to callbacks, while Reload copies a fetched model's fields onto this
 * same instance. UserLeaderModel adds a leader character to a lookup by user code, UserLoginModel
 * wraps the login response, and UnitParty groups battle units with a leader and a helper.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ZaldeTia;

[System.Serializable]
public class UserModel : BaseModel {
	/* Response Params */
	public string code;				// ユーザコード
	public string name;				// ユーザ名
	public int    level;			// ユーザレベル
	public int    exp;				// ユーザ経験値
	public int    action_point;		// 所持AP
	public DateTime? action_point_updated_at;// AP更新時間 未消費時：null
	public int    action_point_max;	// 所持AP最大値
	public int    battle_point;		// 所持BP
	public DateTime? battle_point_updated_at;// BP更新時間 未消費時：null
	public int    battle_point_max;	// 所持BP最大値
	public int    friend_max;		// フレンド枠数
	public int    cost_max;			// cost上限
	public int    castle_hp_max;	// 城HP上限
	public int    zeni;				// 所持ゼニ
	public int    diamond;			// 所持ダイヤ
	public int    free_diamond;		// フリーダイヤ
	public int    friend_point;		// フレンドポイント
	public int    character_max;	// 所持キャラ数上限
	public int    contribution;		// 貢献度
	public int?   contribution_ranking; // 貢献度ランキング, 算出データの為NULL 有
	public string comment;			// プロフィール文
	public int?   mst_prefecture_id;// 都道府県マスタID
	public int    ring_rank;		// リングランク
	public int    ring_rank_point;	// リングランクポイント
	public string rankName;			// リングランク称号
	public int    ring_victory_count; // リング勝ち数
	public DateTime? logged_in_at;  // ログイン日時
	public int?	  mst_login_id;		// ログイン日数マスタID
	public DateTime? campaign_logged_in_at;  // キャンペーン用ログイン日時
	public int?	  mst_campaign_login_id;	 // キャンペーンでのログイン日数マスタID
	public int? tutorial_status_id; // 現在のチュートリアルのID

	public bool? tutorial_position_status;	// フレンド配置チュートリアルをクリアしていたらtrue
	public bool? tutorial_party_status;		// パーティ編成チュートリアルをクリアしていたらtrue
	public bool? tutorial_composition_status;	// キャラ入替チュートリアルをクリアしていたらtrue
	public bool? tutorial_evolution_status;		// キャラ進化チュートリアルをクリアしていたらtrue

	/// <summary>
	/// Logic Params
	/// </summary>
	private UserCharacterModel[] _characters;
	/// <summary>
	/// Assigning fires onUpdatedCharacters every time, even when the same array is assigned again,
	/// but changing elements in place fires nothing, so replace the array to notify listeners.
	/// </summary>
	public UserCharacterModel[] characters{
		get{
			return this._characters;
		}
		set{
			this._characters = value;
			if(GameController.Instance.onUpdatedCharacters != null){
				GameController.Instance.onUpdatedCharacters();
			}
		}
	}
	private UserPartyModel[] _parties;
	/// <summary>
	/// Like characters, only assignment fires onUpdatedParty; editing a party object inside the
	/// array does not.
	/// </summary>
	public UserPartyModel[] parties{
		get {
			return this._parties;
		}
		set {
			this._parties = value;
			if(GameController.Instance.onUpdatedParty!=null){
				GameController.Instance.onUpdatedParty();
			}
		}
	}
	private UserItemModel[] _items;
	/// <summary>
	/// Only assignment fires onUpdatedItems.
	/// </summary>
	public UserItemModel[] items{
		get {
			return this._items;
		}
		set {
			this._items = value;
			if(GameController.Instance.onUpdatedItems!=null){
				GameController.Instance.onUpdatedItems();
			}
		}
	}

	/// <summary>
	/// These flags are written only through the SetReceived and SetShowed methods below, so other
	/// classes can read them but not assign them directly.
	/// </summary>
	public bool isReceivedLoginBonus { get; private set; }
	public bool isReceivedCampaignLoginBonus { get; private set; }
	public bool isShowedPrefectureRankCutIn { get; private set; }
	public int last_prefecture_rank {get; set;}

	/// <summary>
	/// Paid and free diamonds summed, e.g. diamond 30 and free_diamond 5 give 35.
	/// </summary>
	public int totalDiamond{
		get{
			return this.diamond + this.free_diamond;
		}
	}
	/// <summary>
	/// The master lookup runs only when a prefecture id is present; otherwise the result is null
	/// without a lookup.
	/// </summary>
	public MstPrefecture mstPrefecture{
		get {
			return this.mst_prefecture_id.HasValue ? MstPrefecture.FindByID(this.mst_prefecture_id.Value) : null;
		}
	}
	/// <summary>
	/// Reads characters.Length directly, so characters must be assigned first; e.g. 100 owned with
	/// character_max 100 gives true.
	/// </summary>
	public bool canGetCharacter{
		get{
			return characters.Length <= character_max;
		}
	}

	public bool isTutorial{
		get{
			return !this.finishedMainTutorialFlow;
		}
	}
	/// <summary>
	/// The main tutorial counts as finished only when the status id is exactly 40; a null id or any
	/// other id makes isTutorial true.
	/// </summary>
	public bool finishedMainTutorialFlow{
		get{
			return this.tutorial_status_id.HasValue && this.tutorial_status_id.Value == 40;
		}
	}

	/// <summary>
	/// True only when all four flags are non-null and true; a null flag counts as not cleared.
	/// </summary>
	public bool finishedSubTutorialFlow{
		get{
			return this.tutorial_position_status.HasValue  		&& this.tutorial_position_status.Value 
				&& this.tutorial_party_status.HasValue			&& this.tutorial_party_status.Value 
				&& this.tutorial_composition_status.HasValue	&& this.tutorial_composition_status.Value 
				&& this.tutorial_evolution_status.HasValue		&& this.tutorial_evolution_status.Value;
		}
	}

	/// <summary>
	/// The raw id is cast straight to the enum, so a number with no named member passes through
	/// unchanged; only a null id maps to Invalid.
	/// </summary>
	public TutorialManager.TutorialState tutorialState{
		get {
			if( !this.tutorial_status_id.HasValue || !this.tutorial_status_id.HasValue){
				return TutorialManager.TutorialState.Invalid;
			}
			return (TutorialManager.TutorialState)this.tutorial_status_id.Value;
		}
	}

	/// <summary>
	/// Action Point
	/// </summary>
	public int NowActionPoint() {
		// A null timestamp means there is no pending recovery, so the stored count is returned as
		// it is.
		if( !this.action_point_updated_at.HasValue) {
			return this.action_point;
		}
		// 回復分を計算
		var timeSpan = (System.DateTime.Now - this.action_point_updated_at.Value);
		// E.g. 17 minutes elapsed with a 5-minute interval gives floor(3.4) = 3 recovered points;
		// a negative elapsed time is clamped to 0 so nothing is subtracted.
		double rawMinutes = Math.Max(timeSpan.TotalMinutes, 0);
		double recoverMinutes = Mst.Instance.mstConstants[0].action_point_recover_minute;
		var recoverPoint = (int)Math.Floor(rawMinutes / recoverMinutes);

		// 合わせた値を返す
		return Mathf.Min(this.action_point + recoverPoint, this.action_point_max);
	}

	/// <summary>
	/// Time until the next point is the interval minus the elapsed remainder, e.g. interval 5 and
	/// 17 minutes elapsed leave 17 % 5 = 2, so 3 minutes remain; null when there is no timestamp,
	/// and the maximum is not checked here.
	/// </summary>
	public TimeSpan? NextAcrionRecoveryTimeSpan() {
		if( !this.action_point_updated_at.HasValue ) {
			return null;
		}

		var timeSpan = (System.DateTime.Now - this.action_point_updated_at.Value);
		double recoverMinutes = Mst.Instance.mstConstants[0].action_point_recover_minute;
		double restMinutes = timeSpan.TotalMinutes % recoverMinutes;

		return TimeSpan.FromMinutes(recoverMinutes) - TimeSpan.FromMinutes(restMinutes);
	}

	/// <summary>
	/// Battle Point
	/// </summary>
	public int NowBattlePoint() {
		// Same recovery rule as NowActionPoint but with the battle point fields and
		// battle_point_recover_minute.
		if( !this.battle_point_updated_at.HasValue) {
			return this.battle_point;
		}
		// 回復分を計算
		var timeSpan = (System.DateTime.Now - this.battle_point_updated_at.Value);
		double recoverMinutes = Mst.Instance.mstConstants[0].battle_point_recover_minute;
		// As in the action point path, a negative elapsed time is clamped to zero so the stored
		// value is never reduced.
		var recoverPoint = (int)Math.Floor(Math.Max(timeSpan.TotalMinutes, 0) / recoverMinutes);

		// 合わせた値を返す
		return Mathf.Min(this.battle_point + recoverPoint, this.battle_point_max);
	}

	/// <summary>
	/// Same remainder calculation as the action point version, using the battle interval.
	/// </summary>
	public TimeSpan? NextBattleRecoveryTimeSpan() {
		if( !this.battle_point_updated_at.HasValue ) {
			return null;
		}

		var timeSpan = (System.DateTime.Now - this.battle_point_updated_at.Value);
		double recoverMinutes = Mst.Instance.mstConstants[0].battle_point_recover_minute;
		double restMinutes = timeSpan.TotalMinutes % recoverMinutes;

		return TimeSpan.FromMinutes(recoverMinutes) - TimeSpan.FromMinutes(restMinutes);
	}

	public override string ToString () {
        return string.Format ("[User: {0}:{1} level={2} castleHpMax={3}]", this.id, this.name, this.level, this.castle_hp_max);
    }


	/// <summary>
	/// ダミーユーザを生成
	/// </summary>
	public static UserModel CreateDummyUser() {
		// Only level, name and castle_hp_max are set; the character and party arrays stay null, so
		// FindCharacterByID or canGetCharacter on this object would throw.
		return new UserModel() {
			level = 10,
			name = "dummy",
			castle_hp_max = 1000,
		};
	}

	/// <summary>
	/// Rpcで受け取ったデータからUserModelを作成
	/// ルーム部屋のホストユーザデータから作成
	/// </summary>
	public static UserModel CreateRoomHostUser(int userID, RoomHostData data) {
		// Only id, name, castle_hp_max and ring_rank come from the host data; every other field
		// keeps its default.
		return new UserModel() {
			id = userID,
			name = data.name,
			castle_hp_max = data.castle_hp_max,
			ring_rank = data.ring_rank,
		};
	}

	public void SetReceivedLoginBonus(bool flg) {
		this.isReceivedLoginBonus = flg;
	}

	public void SetReceivedCampaignLoginBonus(bool flg) {
		this.isReceivedCampaignLoginBonus = flg;
	}

	public void SetShowedPrefectureRankingCutIn(bool isShowed) {
		this.isShowedPrefectureRankCutIn = isShowed;
	}

	public void RemoveCharacters(int[] ids){
		// Goes through the characters setter, so onUpdatedCharacters fires after removal.
		this.characters = UserCharacterModel.RemoveCharacterForIds(this.characters, ids);
	}

	// ゼニを増減
	// マイナスできる
	public void AddZeni(int zeni){
		// Only an upper cap is applied, e.g. zeni_max 999999 and zeni 999990 plus 20 stores
		// 999999; negative amounts are added with no lower bound.
		this.zeni += zeni;
		if( Mst.Instance.mstConstants[0].zeni_max < this.zeni ){
			this.zeni = Mst.Instance.mstConstants[0].zeni_max;
		}

		if(GameController.Instance.onUpdatedUser != null){
			GameController.Instance.onUpdatedUser();
		}
	}

	// フリーダイヤ増減
	// マイナスできる
	public void AddFreeDiamond(int freeDiamond){
		// Unlike zeni and friend points, no cap is applied here before onUpdatedUser fires.
		this.free_diamond += freeDiamond;

		if (GameController.Instance.onUpdatedUser != null) {
			GameController.Instance.onUpdatedUser ();
		}
	}

	// 友情ポイント増減
	// マイナスできる
	public void AddFriendPoint(int friendPoint){
		this.friend_point += friendPoint;
		// Capped at friend_point_max from the first constants row, like zeni.
		if( Mst.Instance.mstConstants[0].friend_point_max < this.friend_point ){
			this.friend_point = Mst.Instance.mstConstants[0].friend_point_max;
		}

		if (GameController.Instance.onUpdatedUser != null) {
			GameController.Instance.onUpdatedUser ();
		}
	}

	/// <summary>
	/// Api
	/// </summary>
	protected static string ResourcePath = "/api/users";
	/// <summary>
	/// Returns the base path, which UserLeaderModel also builds its query on.
	/// </summary>
	public override string EntryPoint() {
		return ResourcePath;
	}

	/// <summary>
	/// Issues a GET to /own; onSuccess is called without a null check, so callers must pass one,
	/// while onError may be null.
	/// </summary>
	public static void Show(System.Action<UserModel> onSuccess, Action onError) {
		Func<UserModel, bool> wrappedOnSuccess = delegate (UserModel model) {
			onSuccess(model);
			return true;
		};
		// A failed request calls onError when one is given.
		Net.HTTP.GetAndParse<UserModel>(ResourcePath + "/own", null, wrappedOnSuccess, null, delegate(HTTP http) {
			if(onError != null) {
				onError();
			}
			return true;
		});
	}

	/// <summary>
	/// Sends a PUT with an empty form; the updated user parsed from the response goes to onSuccess
	/// and is not applied to any instance here, so callers use Reload(model) to apply it.
	/// </summary>
	public static void CharacterBoxExtension(System.Action<UserModel> onSuccess, Action onError) {
		var param = new WWWForm();
		Func<HTTP, bool> wrappedOnError = delegate (HTTP http) {
			if( onError != null ){
				onError();
			}
			return true;
		};
		Net.HTTP.PutAndParse<UserModel>(ResourcePath + "/own/extend_character_max", param, delegate(UserModel model) {
			if( onSuccess != null ){
				onSuccess(model);
			}
			return true;
		}, null, wrappedOnError);
	}

	/// <summary>
	/// Same empty-form PUT pattern as CharacterBoxExtension, against the action point recovery
	/// path.
	/// </summary>
	public static void ActionPointRecover(System.Action<UserModel> onSuccess, Action onError) {
		var param = new WWWForm();
		Func<HTTP, bool> wrappedOnError = delegate (HTTP http) {
			if(onError != null) {
				onError();
			}
			return true;
		};
		Net.HTTP.PutAndParse<UserModel>(ResourcePath + "/own/recover_action_point", param, delegate(UserModel model) {
			if(onSuccess != null) {
				onSuccess(model);
			}
			return true;
		}, null, wrappedOnError);
	}

	/// <summary>
	/// Same pattern again, against the battle point recovery path.
	/// </summary>
	public static void BattlePointRecover(System.Action<UserModel> onSuccess, Action onError) {
		var param = new WWWForm();
		Func<HTTP, bool> wrappedOnError = delegate (HTTP http) {
			if(onError != null) {
				onError();
			}
			return true;
		};
		Net.HTTP.PutAndParse<UserModel>(ResourcePath + "/own/recover_battle_point", param, delegate(UserModel model) {
			if(onSuccess != null) {
				onSuccess(model);
			}
			return true;
		}, null, wrappedOnError);
	}

	/// <summary>
	/// Applies an already fetched model synchronously, with no request.
	/// </summary>
	public void Reload(UserModel model, System.Action onSuccess=null){	/* 登録用メソッド */
		this._Reload(model, onSuccess);
	}

	/// <summary>
	/// Fetches with a null error callback, so on failure nothing is copied and onSuccess is never
	/// called.
	/// </summary>
	public void Reload(System.Action onSuccess=null){
		Show (delegate(UserModel user) {
			this._Reload(user, onSuccess);
		}, null);
	}

	/// <summary>
	/// Copying field by field keeps existing references to this object seeing the new values;
	/// characters, parties, items, id, the four sub-tutorial flags, the bonus flags and
	/// last_prefecture_rank are left as they were.
	/// </summary>
	private void _Reload(UserModel user, System.Action onSuccess=null){
		/* 再ロード */
		this.code						= user.code;
		this.name						= user.name;
		this.level						= user.level;
		this.castle_hp_max				= user.castle_hp_max;
		this.comment					= user.comment;	
		this.exp						= user.exp;
		this.ring_rank_point			= user.ring_rank_point;
		this.rankName					= user.rankName;
		this.action_point				= user.action_point;
		this.action_point_updated_at = user.action_point_updated_at;
		this.action_point_max			= user.action_point_max;
		this.battle_point				= user.battle_point;
		this.battle_point_updated_at = user.battle_point_updated_at;
		this.battle_point_max			= user.battle_point_max;
		this.friend_max				  = user.friend_max;
		this.cost_max					= user.cost_max;
		this.diamond					= user.diamond;
		this.free_diamond				= user.free_diamond;
		this.friend_point				= user.friend_point;
		this.character_max				= user.character_max;
		this.zeni						= user.zeni;
		this.contribution				= user.contribution;
		this.contribution_ranking		= user.contribution_ranking;
		this.ring_rank					= user.ring_rank;
		this.ring_victory_count			= user.ring_victory_count;
		this.mst_prefecture_id			= user.mst_prefecture_id;
		this.tutorial_status_id			= user.tutorial_status_id;
		this.logged_in_at				= user.logged_in_at;
		this.mst_login_id				= user.mst_login_id;
		this.campaign_logged_in_at		= user.campaign_logged_in_at;
		this.mst_campaign_login_id		= user.mst_campaign_login_id;
		if (onSuccess != null){
			onSuccess();
		}
	}

	/// <summary>
	/// Sends a PATCH to the base path; the local name changes only in the success callback, and no
	/// error handler is passed.
	/// </summary>
	public void UpdateName(string name, System.Action onSuccess=null){
		var param = new WWWForm();
		param.AddField("name", name);
		Net.HTTP.Patch(ResourcePath, param, delegate(HTTP http) {
			this.name = name;
			if( onSuccess != null){
				onSuccess();
			}
			return true;
		}, null, null);
	}

	/// <summary>
	/// The local comment changes only after the PUT succeeds; the response is parsed as an HTTP
	/// object and not read.
	/// </summary>
	public void UpdateComment(string comment, System.Action onSuccess=null, System.Action onError=null){
		var param = new WWWForm();
		param.AddField("comment", comment);

		Func<HTTP, bool> wrappedOnError = delegate (HTTP http) {
			if(onError != null) {
				onError();
			}
			return true;
		};
		Net.HTTP.PutAndParse<HTTP>(ResourcePath + "/own", param, delegate(HTTP http){
			this.comment = comment;
			if( onSuccess != null){
				onSuccess();
			}
			return true;
		}, null, wrappedOnError);
	}

	/// <summary>
	/// The login response is parsed into UserLoginModel, which carries the user and the previous
	/// prefecture rank.
	/// </summary>
	public static void LogIn(System.Action<UserLoginModel> onSuccess, System.Action onError=null) {
		var param = new WWWForm();
		Func<HTTP, bool> wrappedOnError = delegate (HTTP http) {
			if(onError != null) {
				onError();
			}
			return true;
		};
		Net.HTTP.PutAndParse<UserLoginModel>(ResourcePath + "/own/login", param, delegate(UserLoginModel model) {
			if(onSuccess != null) {
				onSuccess(model);
			}
			return true;
		}, null, wrappedOnError);
	}

	/// <summary>
	/// The fetched array replaces characters through the setter, firing onUpdatedCharacters before
	/// onSuccess; on error the caller's onError result is returned, otherwise true.
	/// </summary>
	public void ReloadUserCharacters(System.Action<UserCharacterModel[]> onSuccess=null, Func<HTTP,bool> onError=null){
		UserCharacterModel.ShowOwn (delegate(UserCharacterModel[] models) {
			this.characters = models;
			if(onSuccess != null) {
				onSuccess(models);
			}
		}, delegate(HTTP http) {
			if(onError != null) {
				return onError(http);
			}
			return true;
		});
	}

	/// <summary>
	/// Returns the first match or null; characters must be non-null, since unlike FindPartyByID
	/// there is no guard.
	/// </summary>
	public UserCharacterModel FindCharacterByID(int id){
		return Array.Find (characters, delegate(UserCharacterModel character) {
			return character.id == id;
		});
	}

	public UserPartyModel FindPartyByID(int id){
		// With no parties loaded this returns null instead of searching.
		if( this.parties == null ){
			return null;
		}
		return Array.Find(this.parties, delegate(UserPartyModel party) {
			return party.id == id;
		});
	}
}

/// <summary>
/// Show looks up another user by code through a query string on the users path; onSuccess is called
/// without a null check.
/// </summary>
[System.Serializable]
public class UserLeaderModel : UserModel {
	/* Response Params */
	public UserCharacterModel leader_character;		// キャラクター

	/// <summary>
	/// Apis
	/// </summary>
	public static void Show(string code, System.Action<UserLeaderModel> onSuccess, Func<HTTP, bool> onError) {
		Func<UserLeaderModel, bool> wrappedOnSuccess = delegate (UserLeaderModel model) {
			onSuccess(model);
			return true;
		};
		Net.HTTP.GetAndParse<UserLeaderModel>(UserModel.ResourcePath + "?code=" + code, null, wrappedOnSuccess, null, delegate(HTTP http) {
			if(onError != null) {
				return onError(http);
			}
			return true;
		});
	}
}

/// <summary>
/// Parsed login response; last_prefecture_rank may be null.
/// </summary>
[System.Serializable]
public class UserLoginModel : BaseModel {
	/* Response Params */
	public UserModel login_user;	// ログインユーザ
	public int? last_prefecture_rank; // 昨日の県ランキングのランク
}



//pvp用の部隊の詰め込みクラス
public class UnitParty{
  
  /// <summary>
  /// Stores the given list and controllers as references; nothing is copied.
  /// </summary>
  public UnitParty(List<UnitController> rawUnits,UnitController leader,UnitController helper,bool isFriendHelper){
    this.rawUnits = rawUnits;
    this.leaderUnit = leader;
    this.helperUnit = helper;
    this.isFriendHelper = isFriendHelper;
  }
  
  public List<UnitController> rawUnits{
    get;private set;
  }
  public UnitController leaderUnit{
    get;private set;
  }
  public UnitController helperUnit{
    get;private set;
  }
  
  public bool isFriendHelper{
    get; private set;
  }

  /// <summary>
  /// Compares character entity ids rather than controller references; leaderUnit must be non-null.
  /// </summary>
  public bool IsLeader(UnitController uc) {
    return leaderUnit.unit.character.entityId == uc.unit.character.entityId;
  }
}
