/*
 * Builds the map settings for one stage from whichever battle model starts it, then fills each
 * map's unit and gimmick spawners for the play mode. An Initialize overload sets the stage master
 * data and mapSettings. One of the SetupSpawnerSettingsFor methods must run afterwards, since each
 * one iterates mapSettings. Stage battles yield one map per non-null step, while ring and friend
 * battles yield a single map built from the ring.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


[Serializable]
public class StageSetting
{
    [SerializeField]
    MapSetting[] _mapSettings = null;
    public MapSetting[] mapSettings
    {
        get { return _mapSettings; }
        private set { _mapSettings = value; }
    }

    int _mstStageId;
    [Newtonsoft.Json.JsonIgnoreAttribute]
    public int mstStageId
    {
        get { return _mstStageId; }
        private set
        {
            _mstStageId = value;
            // Ids of zero or below skip the lookup and leave mstStage as it was.
            if (_mstStageId > 0)
            {
                mstStage = MstStage.FindByID(mstStageId);
            }
        }
    }

    MstRing _mstRing;
    [Newtonsoft.Json.JsonIgnoreAttribute]
    public MstRing mstRing
    {
        get { return _mstRing; }
        private set
        {
            _mstRing = value;
            if (_mstRing != null)
            {
                mstStage = MstStage.CreateFromMstRing(mstRing);
            }
        }
    }

    [Newtonsoft.Json.JsonIgnoreAttribute]
    public MstStage mstStage { get; private set; }

    /// <summary>
    /// Leaves mapSettings null until an Initialize overload runs.
    /// </summary>
    public StageSetting()
    {
    }

    public StageSetting(UserStageBattlesModel stageModel) 
    {
        Initialize(stageModel);    
    }

    public StageSetting(TutorialStageBattlesModel stageModel) 
    {
        Initialize(stageModel);    
    }

    public StageSetting(RoomStageBattleModel roomBattleModel)
    { 
        Initialize(roomBattleModel);
    }

    public StageSetting(RoomRingBattleModel ringBattleModel) 
    {
        Initialize(ringBattleModel);
    }

    public StageSetting(RoomFriendBattleModel friendBattleModel) 
    {
        Initialize(friendBattleModel);
    }

    public void Initialize(UserStageBattlesModel stageModel)
    {
        InitializeCommon(stageModel.mst_stage_id, null);
        var list = new List<MapSetting>();
        foreach (var mstStageStep in stageModel.mstStageSteps){
            // ind counts only the steps already added, so null steps are skipped without shifting:
            // steps [A, null, B] give A step 0 and B step 1.
            int ind = list.Count;
            if (mstStageStep != null)
            {
                list.Add(new MapSetting(mstStageStep.id, stageModel.GetStep(ind)));
            }
        }
        mapSettings = list.ToArray();
    }

    public void Initialize(TutorialStageBattlesModel stageModel)
    {
        InitializeCommon(-1, null, stageModel.mstStage);
        var list = new List<MapSetting>();
        foreach (var mstStageStep in stageModel.mstStageSteps){
            int ind = list.Count;
            if (mstStageStep != null)
            {
                list.Add(new MapSetting(mstStageStep, stageModel.GetStep(ind)));
            }
        }
        mapSettings = list.ToArray();
    }

    public void Initialize(RoomStageBattleModel roomBattleModel)
    {
        InitializeCommon(roomBattleModel.mstStageID, null);
        var list = new List<MapSetting>();
        // Reads the steps from the master stage loaded by id, so mstStageID must resolve to a
        // stage here.
        foreach (var mstStageStep in mstStage.mstStageSteps){
            int ind = list.Count;
            if (mstStageStep != null)
            {
                list.Add(new MapSetting(mstStageStep.id, roomBattleModel.GetStep(ind)));
            }
        }
        mapSettings = list.ToArray();
    }

    public void Initialize(RoomRingBattleModel ringBattleModel)
    {
        // Ring battles pass no stage id, so the stage is built from the ring.
        InitializeCommon(-1, ringBattleModel.mstRing);

        var list = new List<MapSetting>();
        var mapSetting = new MapSetting(ringBattleModel.mstRing);
        list.Add(mapSetting);
        mapSettings = list.ToArray();
    }

    public void Initialize(RoomFriendBattleModel friendBattleModel)
    {
        InitializeCommon(-1, friendBattleModel.mstRing);

        var list = new List<MapSetting>();
        var mapSetting = new MapSetting(friendBattleModel.mstRing);
        list.Add(mapSetting);
        mapSettings = list.ToArray();
    }

    /// <summary>
    /// Same precedence as in MapSetting: the id lookup, then the ring, then an explicit stage, each
    /// only when set.
    /// </summary>
    void InitializeCommon(int mstStageId, MstRing mstRing, MstStage mstStage = null)
    {
        this.mstStageId = mstStageId;
        this.mstRing = mstRing;
        if (mstStage != null)
        {
            this.mstStage = mstStage;
        }
    }

    /// <summary>
    /// Former units come from party positions, while latter units and gimmicks come from each map's
    /// position model with user index 0.
    /// </summary>
    public void SetupSpawnerSettingsForSolo(UserCharacterModel[] formerCharacters, UserPartyModel formerPartyModel)
    {
        foreach (MapSetting mapSetting in mapSettings)
        {
            mapSetting.SetupSpawnerSettingsFromPartyData(formerCharacters, formerPartyModel, Battle.Side.Former);
            mapSetting.SetupSpawnerSettingsFromPositionModel(0);
            mapSetting.SetupGimmickSpawnerSettings(0);
        }
    }

    public void SetupSpawnerSettingsForMultiQuest(int userIndex, UserCharacterModel[] formerCharacters)
    {
        // Computed once from the character count and reused for every map.
        Vector2[] positions = MapSetting.GetDefaultUnitPositions(formerCharacters.Length);
        foreach (MapSetting mapSetting in mapSettings)
        {
            mapSetting.SetupSpawnerSettingsFromPositions(formerCharacters, positions, Battle.Side.Former);
            mapSetting.SetupSpawnerSettingsFromPositionModel(userIndex);
            mapSetting.SetupGimmickSpawnerSettings(userIndex);
        }
    }

    public void SetupSpawnerSettingsForVSPlayers(RoomRingBattleModel roomRingBattle)
    {
        UserCharacterModel[] formerCharacters = roomRingBattle.GetFormerCharacters();
        UserCharacterModel[] latterCharacters = roomRingBattle.GetLatterCharacters();

        Vector2[] formerPositions = MapSetting.GetDefaultUnitPositions(formerCharacters.Length);
        // Latter positions start equal to the former ones; MapSetting mirrors them for the latter
        // side.
        Vector2[] latterPositions = MapSetting.GetDefaultUnitPositions(latterCharacters.Length);

        foreach (MapSetting mapSetting in mapSettings)
        {
            mapSetting.SetupSpawnerSettingsFromPositions(formerCharacters, formerPositions, Battle.Side.Former);
            mapSetting.SetupSpawnerSettingsFromPositions(latterCharacters, latterPositions, Battle.Side.Latter);
            mapSetting.SetupGimmickSpawnerSettingsFromMstRingGimmickIds(roomRingBattle.mstRingGimmickIds);
        }
    }

    public void SetupSpawnerSettingsForVSFriends(RoomFriendBattleModel roomFriendBattle)
    {
        UserCharacterModel[] formerCharacters = roomFriendBattle.GetFormerCharacters();
        UserCharacterModel[] latterCharacters = roomFriendBattle.GetLatterCharacters();

        // Positions come from each side's party data rather than from the default spacing.
        Vector2[] formerPositions = roomFriendBattle.GetFormerPartyData().GetUnitPositions();
        Vector2[] latterPositions = roomFriendBattle.GetLatterPartyData().GetUnitPositions();

        foreach (MapSetting mapSetting in mapSettings)
        {
            mapSetting.SetupSpawnerSettingsFromPositions(formerCharacters, formerPositions, Battle.Side.Former);
            mapSetting.SetupSpawnerSettingsFromPositions(latterCharacters, latterPositions, Battle.Side.Latter);
            mapSetting.SetupGimmickSpawnerSettingsFromMstRingGimmickIds(roomFriendBattle.mstRingGimmickIds);
        }
    }
}
