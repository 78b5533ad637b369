/*
 * Builds and holds the full setup of one battle: which mode runs, which side the local player
 * controls, each side's characters, party, helper and link record, the server battle model, and
 * the StageSetting that carries spawner settings. Each public constructor handles one kind of
 * battle and follows the same order: create stageSetting from the battle model, fill sides and
 * characters, set up spawners, then build links, because quest enemy links are read from the
 * spawners. CreateSerializableData and CreateBattleSetting round-trip this state through
 * BattleSettingData using JSON deep copies, and rebuild stage data afterwards. During battle,
 * GetLeaderUnit, GetHelper and the Is* checks answer questions from this state.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class BattleSetting
{
	public QuestMode questMode { get; private set; }
	public MultiPlayController.Mode multiPlayMode { get; private set; }
	public MultiPlayController.PlayerType multiPlayerType { get; private set; }
    /// <summary>
    /// Every constructor sets this to false, and it is not copied into BattleSettingData, so a
    /// restored setting also starts as false.
    /// </summary>
    public bool restart;

    /// <summary>
    /// Each constructor sets these two to opposite sides; solo and multi quest always put the local
    /// player on Former.
    /// </summary>
    public Battle.Side ownSide { get; private set; }
    public Battle.Side antiSide { get; private set; }

    /// <summary>
    /// Link records hold a side's character ids, leader id, owner user and whether the fourth
    /// character is a friend's; GetLeaderUnit and IsHelperFriend read them.
    /// </summary>
    public PlayerCharacterLink formerLinks { get; private set; }
    public PlayerCharacterLink latterLinks { get; private set; }

    public UserPartyModel formerPartyModel { get; private set; }
    public UserPartyModel latterPartyModel { get; private set; }

    public UserCharacterModel[] formerCharacters { get; private set; }
    public UserCharacterModel[] latterCharacters { get; private set; }
	
	public HelperModel formerHelper { get; private set; }
    public HelperModel latterHelper { get; private set; }

    public UserStageBattlesModel userStageBattle { get; private set; }
    public RoomStageBattleModel roomStageBattle { get; private set; }
    public RoomRingBattleModel roomRingBattle { get; private set; }
    public RoomFriendBattleModel roomFriendBattle { get; private set; }
    public StageSetting stageSetting { get; private set; }

    private UnitSpawnerSetting[] formerSpawnerSettings;
    private UnitSpawnerSetting[] latterSpawnerSettings;

    // シリアライズされない要素
    [JsonIgnore]
    public UserLeftEventStockController userLeftEventStock;

    /// <summary>
    /// In ring and friend battles only the local player's side is given a helper, so the other
    /// side's helper stays null.
    /// </summary>
    public HelperModel ownSideHelper { get { return GetHelper(ownSide); } }
    private HelperModel GetHelper(Battle.Side side)
    {
        if (side == Battle.Side.Former)
        {
            return formerHelper;
        }
        return latterHelper;
    }

    public UserCharacterModel[] ownSideCharacters { get { return GetUserCharacters(ownSide); } }
    private UserCharacterModel[] GetUserCharacters(Battle.Side side)
    {
        if (side == Battle.Side.Former)
        {
            return formerCharacters;
        }
        else
        {
            return latterCharacters;
        }
    }

    private BattleSetting() { }

    /// <summary>
    /// ストーリーモード
    /// </summary>
    /// <param name="userStageBattle"></param>
    /// <param name="user"></param>
    /// <param name="party"></param>
    /// <param name="helper"></param>
    /// <param name="isHelperAsFriend"></param>
    public BattleSetting(UserStageBattlesModel userStageBattle, UserModel user, UserPartyModel party, HelperModel helper, bool isHelperAsFriend)
    {
        ///stageSettingは(イベント)クエストシリーズの場合の序盤で参加フェースで使用されるので
        ///戦闘タイプに関係なくここで作成する
        stageSetting = new StageSetting(userStageBattle);
        // stageSetting must be assigned before this call, because InitializeForSolo sets up solo
        // spawners on it and then reads the enemy spawners of its first map for the latter links.
        InitializeForSolo(userStageBattle, user, party, helper, isHelperAsFriend);
    }
    /// <summary>
    /// チュートリアルモード
    /// </summary>
    /// <param name="tutorialStageBattle"></param>
    /// <param name="user"></param>
    /// <param name="party"></param>
    /// <param name="helper"></param>
    /// <param name="isHelperAsFriend"></param>
    public BattleSetting(TutorialStageBattlesModel tutorialStageBattle, UserModel user, UserPartyModel party, HelperModel helper, bool isHelperAsFriend)
    {
        stageSetting = new StageSetting(tutorialStageBattle);
        // The tutorial model is handed on where a UserStageBattlesModel is expected, so a tutorial
        // battle is stored in userStageBattle and runs as a solo battle.
        InitializeForSolo(tutorialStageBattle, user, party, helper, isHelperAsFriend);
    }
    /// <summary>
    /// マルチクエスト
    /// </summary>
    /// <param name="stageBattleModel"></param>
    /// <param name="playerType"></param>
    /// <param name="userLeftEventStock"></param>
    public BattleSetting(RoomStageBattleModel stageBattleModel, MultiPlayController.PlayerType playerType, UserLeftEventStockController userLeftEventStock)
    {
        roomStageBattle = stageBattleModel;
        stageSetting = new StageSetting(roomStageBattle);

        questMode = QuestMode.Multi;
        multiPlayMode = MultiPlayController.Mode.VsCpu;
        multiPlayerType = playerType;
        restart = false;
        ownSide = Battle.Side.Former;
        antiSide = Battle.Side.Latter;
        // Only the former side is filled from the room; latterCharacters stays null because the
        // enemy side comes from the stage's spawner settings.
        formerCharacters = roomStageBattle.characters;
        formerHelper = null; // マルチでは助っ人なし

        // マルチクエスト用stageSettingのスポナー設定
        int meIndex = roomStageBattle.GetUserIndex(GameController.Instance.user.id);
        stageSetting.SetupSpawnerSettingsForMultiQuest(meIndex, formerCharacters);

        // party , links
        UserPartyModel tmpPartyModel;
        PlayerCharacterLink tmpLinks;
        // The leader number is fixed at 1 here, and passing the room model copies its four spawn
        // positions into the generated party.
        CreateMultiPartyAndLinks(out tmpPartyModel, out tmpLinks, formerCharacters, 1, roomStageBattle);
        formerPartyModel = tmpPartyModel;
        formerLinks = tmpLinks;

        // Must follow the spawner setup above, since it reads the enemy spawners of the first map.
        InitializeQuestLatterLinks();

        this.userLeftEventStock = userLeftEventStock;
    }
    /// <summary>
    /// マルチVS プレイヤー
    /// </summary>
    /// <param name="ringBattleModel"></param>
    public BattleSetting(RoomRingBattleModel ringBattleModel, MultiPlayController.PlayerType playerType, HelperModel helper)
    {
        roomRingBattle = ringBattleModel;
        stageSetting = new StageSetting(roomRingBattle);

        questMode = QuestMode.Multi;
        multiPlayMode = MultiPlayController.Mode.VsPlayers;
        multiPlayerType = playerType;
        restart = false;
        ownSide = roomRingBattle.GetOwnside();
        antiSide = ownSide == Battle.Side.Former ? Battle.Side.Latter : Battle.Side.Former;
        formerCharacters = roomRingBattle.GetFormerCharacters();
        latterCharacters = roomRingBattle.GetLatterCharacters();
        // The helper passed in is attached only to the side the local player owns.
        formerHelper = ownSide == Battle.Side.Former ? helper : null;
        latterHelper = ownSide == Battle.Side.Latter ? helper : null;

        stageSetting.SetupSpawnerSettingsForVSPlayers(roomRingBattle);

        // Scales the characters' HP in place before the parties are built; restoring from
        // BattleSettingData does not call this again, so the serialized characters already carry
        // the scaled values.
        AdjustUnitsMaxHpForMultiVs(formerCharacters);
        AdjustUnitsMaxHpForMultiVs(latterCharacters);

        var formerParty = roomRingBattle.GetFormerPartyData();
        var latterParty = roomRingBattle.GetLatterPartyData();

        InitializeMultiVsPartyAndLinks(formerParty, latterParty);
    }

    /// <summary>
    /// マルチVS
    /// </summary>
    /// <param name="friendBattleModel"></param>
    public BattleSetting(RoomFriendBattleModel friendBattleModel, HelperModel helper)
    {
        roomFriendBattle = friendBattleModel;
        stageSetting = new StageSetting(roomFriendBattle);

        questMode = QuestMode.Multi;
        multiPlayMode = MultiPlayController.Mode.VsFriend;
        // Friend battles always mark the local player as Host, while ring battles take the player
        // type from the caller.
        multiPlayerType = MultiPlayController.PlayerType.Host;
        restart = false;
        ownSide = roomFriendBattle.GetOwnside();
        antiSide = ownSide == Battle.Side.Former ? Battle.Side.Latter : Battle.Side.Former;
        formerCharacters = roomFriendBattle.GetFormerCharacters();
        latterCharacters = roomFriendBattle.GetLatterCharacters();
        formerHelper = ownSide == Battle.Side.Former ? helper : null;
        latterHelper = ownSide == Battle.Side.Latter ? helper : null;

        stageSetting.SetupSpawnerSettingsForVSFriends(roomFriendBattle);

        AdjustUnitsMaxHpForMultiVs(formerCharacters);
        AdjustUnitsMaxHpForMultiVs(latterCharacters);

        var formerParty = roomFriendBattle.GetFormerPartyData();
        var latterParty = roomFriendBattle.GetLatterPartyData();

        InitializeMultiVsPartyAndLinks(formerParty, latterParty);
    }

    #region シリアライズ

    /// <summary>
    /// Copies by writing JSON and reading it back, so the result shares no objects with the source;
    /// members that Json.NET skips, such as those marked JsonIgnore, are not carried over.
    /// </summary>
    private static T PublicDeepCopy<T>(T source)
    {
        string serializedString = JsonConvert.SerializeObject(source);

        return JsonConvert.DeserializeObject<T>(serializedString);
    }

    /// <summary>
    /// Snapshots the setting into BattleSettingData with deep copies, so later changes to the live
    /// setting do not reach the snapshot. Optional parts are copied only when present and stay
    /// unset otherwise; restart and userLeftEventStock are not copied.
    /// </summary>
    public static BattleSettingData CreateSerializableData(BattleSetting setting)
    {
        BattleSettingData battleSettingData = new BattleSettingData()
        {
            questMode = setting.questMode,
            multiPlayMode = setting.multiPlayMode,
            multiPlayerType = setting.multiPlayerType,
            ownSide = setting.ownSide,
            antiSide = setting.antiSide,
            formerLinks = PublicDeepCopy<BattleSetting.PlayerCharacterLink>(setting.formerLinks),
            latterLinks = PublicDeepCopy<BattleSetting.PlayerCharacterLink>(setting.latterLinks),
        };

        if (setting.formerPartyModel != null)
        {
            battleSettingData.formerPartyModel = PublicDeepCopy<UserPartyModel>(setting.formerPartyModel);
        }
        if (setting.latterPartyModel != null)
        {
            battleSettingData.latterPartyModel = PublicDeepCopy<UserPartyModel>(setting.latterPartyModel);
        }
        if (setting.formerCharacters != null)
        {
            battleSettingData.formerCharacters = PublicDeepCopy<UserCharacterModel[]>(setting.formerCharacters);
        }
        if (setting.latterCharacters != null)
        {
            battleSettingData.latterCharacters = PublicDeepCopy<UserCharacterModel[]>(setting.latterCharacters);
        }
        if (setting.formerHelper != null)
        {
            battleSettingData.formerHelper = PublicDeepCopy<HelperModel>(setting.formerHelper);
        }
        if (setting.latterHelper != null)
        {
            battleSettingData.latterHelper = PublicDeepCopy<HelperModel>(setting.latterHelper);
        }
        if (setting.userStageBattle != null)
        {
            battleSettingData.userStageBattle = PublicDeepCopy<UserStageBattlesModel>(setting.userStageBattle);
        }
        if (setting.roomStageBattle != null)
        {
            battleSettingData.roomStageBattle = PublicDeepCopy<RoomStageBattleModel>(setting.roomStageBattle);
        }
        if (setting.roomRingBattle != null)
        {
            battleSettingData.roomRingBattle = PublicDeepCopy<RoomRingBattleModel>(setting.roomRingBattle);
        }
        if (setting.roomFriendBattle != null)
        {
            battleSettingData.roomFriendBattle = PublicDeepCopy<RoomFriendBattleModel>(setting.roomFriendBattle);
        }
        battleSettingData.stageSetting = PublicDeepCopy<StageSetting>(setting.stageSetting);

        return battleSettingData;
    }

    /// <summary>
    /// Rebuilds a live setting from a snapshot through the private constructor, deep-copying again
    /// so the snapshot itself stays untouched. Links and parties are taken as stored rather than
    /// rebuilt; afterwards stage data for the result screen is reinitialised, and spawner settings
    /// are rebuilt for solo and multi-quest battles only, while ring and friend battles get no
    /// spawner setup here.
    /// </summary>
    public static BattleSetting CreateBattleSetting(BattleSettingData data)
    {
        BattleSetting battleSetting = new BattleSetting()
        {
            questMode = data.questMode,
            multiPlayMode = data.multiPlayMode,
            multiPlayerType = data.multiPlayerType,
            ownSide = data.ownSide,
            antiSide = data.antiSide,
        };

        if (data.formerLinks != null)
        {
            battleSetting.formerLinks = PublicDeepCopy<BattleSetting.PlayerCharacterLink>(data.formerLinks);
        }
        if (data.latterLinks != null)
        {
            battleSetting.latterLinks = PublicDeepCopy<BattleSetting.PlayerCharacterLink>(data.latterLinks);
        }
        if (data.formerPartyModel != null)
        {
            battleSetting.formerPartyModel = PublicDeepCopy<UserPartyModel>(data.formerPartyModel);
        }
        if (data.latterPartyModel != null)
        {
            battleSetting.latterPartyModel = PublicDeepCopy<UserPartyModel>(data.latterPartyModel);
        }
        if (data.formerCharacters != null)
        {
            battleSetting.formerCharacters = PublicDeepCopy<UserCharacterModel[]>(data.formerCharacters);
        }
        if (data.latterCharacters != null)
        {
            battleSetting.latterCharacters = PublicDeepCopy<UserCharacterModel[]>(data.latterCharacters);
        }
        if (data.formerHelper != null)
        {
            battleSetting.formerHelper = PublicDeepCopy<HelperModel>(data.formerHelper);
        }
        if (data.latterHelper != null)
        {
            battleSetting.latterHelper = PublicDeepCopy<HelperModel>(data.latterHelper);
        }
        if (data.userStageBattle != null)
        {
            battleSetting.userStageBattle = PublicDeepCopy<UserStageBattlesModel>(data.userStageBattle);
        }
        if (data.roomStageBattle != null)
        {
            battleSetting.roomStageBattle = PublicDeepCopy<RoomStageBattleModel>(data.roomStageBattle);
        }
        if (data.roomRingBattle != null)
        {
            battleSetting.roomRingBattle = PublicDeepCopy<RoomRingBattleModel>(data.roomRingBattle);
        }
        if (data.roomFriendBattle != null)
        {
            battleSetting.roomFriendBattle = PublicDeepCopy<RoomFriendBattleModel>(data.roomFriendBattle);
        }
        battleSetting.stageSetting = PublicDeepCopy<StageSetting>(data.stageSetting);

        // リザルト画面で使用されるもの
        battleSetting.InitializeStageSetting();

        // Solo spawner setup expects formerCharacters to end with the helper's leader, as
        // InitializeForSolo stored them.
        if (battleSetting.questMode == QuestMode.Solo)
        {
            battleSetting.stageSetting.SetupSpawnerSettingsForSolo(battleSetting.formerCharacters, battleSetting.formerPartyModel);
        }
        else if (battleSetting.questMode == QuestMode.Multi && battleSetting.multiPlayMode == MultiPlayController.Mode.VsCpu)
        {
            // The index is looked up for the user logged in now, not for one saved in the data.
            int meIndex = battleSetting.roomStageBattle.GetUserIndex(GameController.Instance.user.id);
            battleSetting.stageSetting.SetupSpawnerSettingsForMultiQuest(meIndex, battleSetting.formerCharacters);
        }

        // Always recreated with Mode.Invalid, whatever mode the restored battle had.
        battleSetting.userLeftEventStock = new UserLeftEventStockController(MultiPlayController.Mode.Invalid); // （シリアライズされない変数）

        return battleSetting;
    }

    #endregion

    #region モード別初期化

    /// <summary>
    /// シングルプレイ初期化
    /// </summary>
    /// <param name="userStageBattle"></param>
    /// <param name="user"></param>
    /// <param name="party"></param>
    /// <param name="helper"></param>
    private void InitializeForSolo(UserStageBattlesModel userStageBattle, UserModel user, UserPartyModel party, HelperModel helper, bool isHelperAsFriend)
    {
        this.userStageBattle = userStageBattle;
        questMode = QuestMode.Solo;
        multiPlayMode = MultiPlayController.Mode.Invalid;
        // Solo play counts as Host, so IsHost returns true for it.
        multiPlayerType = MultiPlayController.PlayerType.Host;
        restart = false;
        ownSide = Battle.Side.Former;
        antiSide = Battle.Side.Latter;

        // characters の作成
        List<UserCharacterModel> characterList = new List<UserCharacterModel>(party.partyMembers);
        characterList.Add(helper.leader_character); // 仮で助っ人を最後添付
        formerCharacters = characterList.ToArray();
        formerPartyModel = party;
        formerHelper = helper;

        stageSetting.SetupSpawnerSettingsForSolo(formerCharacters, formerPartyModel);

        // Links の作成
        formerLinks = new PlayerCharacterLink();
        List<int> characterIdList = new List<int>();
        foreach (var ch in formerCharacters)
        {
            characterIdList.Add(ch.id);
        }
        formerLinks.characterIds = characterIdList.ToArray();
        // The leader id comes from party.leader, so the leader need not be the first character.
        formerLinks.leaderCharacterId = party.leader.id;
        formerLinks.isFriend4thCharacter = isHelperAsFriend;
        formerLinks.ownerUser = user.id;
        // Latter links come from the enemy spawners, so this must run after the spawner setup
        // above.
        InitializeQuestLatterLinks();

        userLeftEventStock = new UserLeftEventStockController(MultiPlayController.Mode.Invalid);
    }

    /// <summary>
    /// マルチVSモード初期化
    /// </summary>
    /// <param name="formerRoomParty"></param>
    /// <param name="latterRoomParty"></param>
    private void InitializeMultiVsPartyAndLinks(RoomPartyData formerRoomParty, RoomPartyData latterRoomParty)
    {
        UserPartyModel tmpPartyModel = null;
        PlayerCharacterLink tmpLinks = null;

        int leaderNum = (formerRoomParty != null) ? formerRoomParty.leader_number : 1;
        CreateMultiPartyAndLinks(out tmpPartyModel, out tmpLinks, formerCharacters, leaderNum);
        formerPartyModel = tmpPartyModel;
        formerLinks = tmpLinks;

        tmpPartyModel = null;
        tmpLinks = null;

        int latterLeaderNum = (latterRoomParty != null)  ? latterRoomParty.leader_number : 1;
        CreateMultiPartyAndLinks(out tmpPartyModel, out tmpLinks, latterCharacters, latterLeaderNum);
        latterPartyModel = tmpPartyModel;
        latterLinks = tmpLinks;
    }

    /// <summary>
    /// Spawner設定の後に行う
    /// </summary>
    private void InitializeQuestLatterLinks()
    {
        latterLinks = new PlayerCharacterLink();
        MapSetting mapSetting = stageSetting.mapSettings[0];
        List<int> characters = new List<int>();
        foreach (UnitSpawnerSetting setting in mapSetting.latterSettings)
        {
            if (setting == null) continue;
            Character character = setting.character;
            characters.Add(character.entityId);
            if (character.enemyLeader)
            {
                latterLinks.leaderCharacterId = character.entityId;
            }
        }
        latterLinks.characterIds = characters.ToArray();
    }

    /// <summary>
    /// マルチ用パーティ & links 作成
    /// </summary>
    private void CreateMultiPartyAndLinks(out UserPartyModel partyModel, out PlayerCharacterLink links, UserCharacterModel[] characters, int leaderNum, RoomStageBattleModel roomStageBattle = null)
    {
        partyModel = CreateUserPartyModel(characters, leaderNum, roomStageBattle);
        
        links = new PlayerCharacterLink();
        links.ownerUser = partyModel.user_id;
        List<int> characterIdList = new List<int>();
        foreach (var ch in characters)
        {
            characterIdList.Add(ch.id);
        }
        links.characterIds = characterIdList.ToArray();
        links.leaderCharacterId = partyModel.leader.id;
        // Set to true when FriendUtil reports the owner of the fourth character as a friend.
        links.isFriend4thCharacter = FriendUtil.isFriend(characters[3].user_id);
    }

    /// <summary>
    /// Fills a party model with id 0 and party number 1, takes its owner from the first character,
    /// and records only the first three character ids. Spawn positions are copied only when a room
    /// stage battle is given, with its fourth position going to the helper slot; otherwise the
    /// position fields keep their defaults.
    /// </summary>
    private UserPartyModel CreateUserPartyModel(UserCharacterModel[] characters, int leaderNum, RoomStageBattleModel roomStageBattle = null)
    {
        UserPartyModel partyModel = new UserPartyModel();
        partyModel.partyMembers = characters;
        partyModel.user_character1_id = characters[0].id;
        partyModel.user_character2_id = characters[1].id;
        partyModel.user_character3_id = characters[2].id;
        partyModel.id = 0;
        partyModel.leader_number = leaderNum;
        partyModel.party_number = 1;
        partyModel.user_id = characters[0].user_id;
        if (roomStageBattle != null)
        {
            partyModel.character1_position_x = roomStageBattle.spownPos1X;
            partyModel.character1_position_y = roomStageBattle.spownPos1Y;
            partyModel.character2_position_x = roomStageBattle.spownPos2X;
            partyModel.character2_position_y = roomStageBattle.spownPos2Y;
            partyModel.character3_position_x = roomStageBattle.spownPos3X;
            partyModel.character3_position_y = roomStageBattle.spownPos3Y;
            partyModel.helper_character_position_x = roomStageBattle.spownPos4X;
            partyModel.helper_character_position_y = roomStageBattle.spownPos4Y;
        }

        return partyModel;
    }

    /// <summary>
    /// VSマルチのキャラクターのHP調整
    /// </summary>
    /// <param name="models"></param>
    private void AdjustUnitsMaxHpForMultiVs(UserCharacterModel[] models)
    {
        var userRaidModel = MstConstant.FindByID(1);
        int constMaxHp = userRaidModel.ring_character_hp_constant;
        float maxHpMagnification = 1 + (userRaidModel.ring_character_hp_coefficient * 0.01f);

        foreach (var x in models)
        {
            x.hp = (int)(x.hp * maxHpMagnification) + constMaxHp;
            x.hp_plus = (int)(x.hp_plus * maxHpMagnification);
        }
    }

    #endregion

    /// <summary>
    /// ストーリーモードも含めて、全バトルで設計資料をもとに使用するデータの取得
    /// （リザルト画面で使用される。ユニット作成時に取得が必要なデータは落城済のため対象外）
    /// </summary>
    private void InitializeStageSetting()
    {
        if (userStageBattle != null)
        {
            stageSetting.Initialize(userStageBattle);
        }
        else if (roomStageBattle != null)
        {
            stageSetting.Initialize(roomStageBattle);
        }
        else if (roomRingBattle != null)
        {
            stageSetting.Initialize(roomRingBattle);
        }
        else if (roomFriendBattle != null)
        {
            stageSetting.Initialize(roomFriendBattle);
        }
    }

    /// <summary>
    /// コンテニュー用のバトルモデル再設定
    /// </summary>
    /// <param name="userStageBattle"></param>
    public void UpdateBattleModelForContinue(UserStageBattlesModel userStageBattle)
    {
        this.userStageBattle = userStageBattle;
    }

    /// <summary>
    /// コンテニュー用のバトルモデル再設定
    /// </summary>
    /// <param name="roomStageBattle"></param>
    public void UpdateBattleModelForContinue(RoomStageBattleModel roomStageBattle)
    {
        roomStageBattle.users = this.roomStageBattle.users;
        roomStageBattle.characters = this.roomStageBattle.characters;
        this.roomStageBattle = roomStageBattle;
    }

    /// <summary>
    /// コンテニュー用のバトルモデル再設定
    /// </summary>
    /// <param name="roomRingBattle"></param>
    public void UpdateBattleModelForContinue(RoomRingBattleModel roomRingBattle)
    {
        this.roomRingBattle = roomRingBattle;
    }
	
	/// <summary>
    /// コンテニュー用のバトルモデル再設定
    /// </summary>
    /// <param name="roomFriendBattle"></param>
    public void UpdateBattleModelForContinue(RoomFriendBattleModel roomFriendBattle)
    {
        this.roomFriendBattle = roomFriendBattle;
    }

    [Serializable]
    public class PlayerCharacterLink
    {
        public int ownerUser; //< プレイヤー情報を他ユーザーから読む為に必要（クラスをまたいで使用する情報が乏しいので）
        public int[] characterIds;
        /// <summary>
        /// Stays 0 when no leader is assigned, as in quest enemy links without a flagged leader.
        /// </summary>
        public int leaderCharacterId;
        public bool isFriend4thCharacter;

        public PlayerCharacterLink() { }

        public bool IsLeader(int characterId)
        {
            if (characterId == leaderCharacterId)
                return true;
            return false;
        }
    }

    /// <summary>
    /// Finds the leader unit of one side. For the enemy side of solo and VsCpu battles it uses each
    /// character's enemyLeader flag and keeps the last match; otherwise it matches entity ids
    /// against that side's link leader and stops at the first match. Null units are skipped, and
    /// null is returned when nothing matches or the side is neither Former nor Latter.
    /// </summary>
    public UnitController GetLeaderUnit(List<UnitController> units, Battle.Side side)
    {
        UnitController leaderUnit = null;
        if (antiSide == side && (questMode == QuestMode.Solo || multiPlayMode == MultiPlayController.Mode.VsCpu))
        {
            foreach (var unit in units)
            {
                if (unit == null) continue;
                if (unit.unit.character.enemyLeader)
                {
                    leaderUnit = unit;
                }
            }
        }
        else
        {
            PlayerCharacterLink links = null;
            if (side == Battle.Side.Former)
            {
                links = formerLinks;
            }
            else if (side == Battle.Side.Latter)
            {
                links = latterLinks;
            }

            foreach (var unit in units)
            {
                if (unit == null) continue;
                if (IsUnitLeader(unit, links))
                {
                    leaderUnit = unit;
                    break;
                }
            }
        }
        return leaderUnit;
    }

    bool IsUnitLeader(UnitController unitController, PlayerCharacterLink link)
    {
        if (link != null)
            return link.IsLeader(unitController.unit.character.entityId);
        return false;
    }

    /// <summary>
    /// Returns the unit at index 3, the fixed helper slot, only in helper modes and only when there
    /// are more than three units. A unit built from an enemy model is refused, and an empty slot
    /// gives null.
    /// </summary>
    public UnitController GetHelper(List<UnitController> units)
    {
        if (!IsHelperMode()) return null;
        if (units.Count <= 3) return null;
        UnitController helper = units[3];
        if (helper != null && helper.unit.character.isEnemyModel)
        {
            // 敵である場合は認めない
            return null;
        }
        return helper;
    }

    /// <summary>
    /// True for solo battles, which include tutorials, and for friend battles; VsCpu and VsPlayers
    /// battles have no helper.
    /// </summary>
    public bool IsHelperMode()
    {
        if (questMode == QuestMode.Solo || multiPlayMode == MultiPlayController.Mode.VsFriend)
        {
            return true;
        }
        return false;
    }
	
	/// <summary>
    /// 助っ人のキャラクターを友人から選んだかどうかを返す
    /// 必ずどちらかの陣営が友人枠であることが確定している前提の函数
    /// </summary>
    /// <param name="side"></param>
    /// <returns></returns>
    public bool IsHelperFriend(Battle.Side side)
    {
        PlayerCharacterLink link = null;
        if (side == Battle.Side.Former)
        {
            link = formerLinks;
        }
        else if (side == Battle.Side.Latter)
        {
            link = latterLinks;
        }
        if (!IsHelperMode()) return false;
        if (link == null) return false;
        return link.isFriend4thCharacter;
    }

    public bool IsMultiPlay()
    {
        return questMode == QuestMode.Multi;
    }

    /// <summary>
    /// Solo and friend battles always set Host; multi-quest and ring battles keep the player type
    /// passed to their constructors.
    /// </summary>
    public bool IsHost()
    {
        return multiPlayerType == MultiPlayController.PlayerType.Host;
    }
}
