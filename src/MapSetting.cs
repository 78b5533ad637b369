/*
 * Describes one battle map: the stage-step master record that supplies its prefab and turn limit,
 * plus unit spawner settings for the former and latter sides and gimmick spawner settings. The
 * master record comes from a step id, from a ring, or is passed in directly. The private
 * constructor applies them in that order, and a later one replaces an earlier one. Callers then
 * run a SetupSpawnerSettings method per side and one gimmick setup. The character and gimmick
 * properties read back from those arrays, and null slots are kept so an array index matches a
 * spawn slot.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


[Serializable]
public class MapSetting
{
    /// <summary>
    /// These are the slot counts per side; the party-based setup puts the helper character in the
    /// last slot, index 3.
    /// </summary>
    public const int FORMER_MAX_COUNT = 4;
    public const int LATTER_MAX_COUNT = 4;

    int _mstStageStepId;
    public int mstStageStepId
    {
        get { return _mstStageStepId; }
        set
        {
            _mstStageStepId = value;
            // Ids of zero or below leave mstStageStep as it was, which lets the constructors pass
            // -1 when the record comes from elsewhere.
            if (_mstStageStepId > 0)
            {
                mstStageStep = MstStageStep.FindByID(_mstStageStepId);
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
            // A null ring keeps the current mstStageStep, so the private constructor can pass null
            // without wiping a record loaded from an id.
            if (_mstRing != null)
            {
                mstStageStep = MstStageStep.CreateFromMstRing(_mstRing);
            }
        }
    }

    [SerializeField]
    StepPositionsModel _stepPositions;
    public StepPositionsModel stepPositions
    {
        get { return _stepPositions; }
        private set { _stepPositions = value; }
    }

    [Newtonsoft.Json.JsonIgnoreAttribute]
    public MstStageStep mstStageStep { get; private set; }

    [Newtonsoft.Json.JsonIgnoreAttribute]
    public int mapPrefabId
    {
        // Both this and maxTurn read mstStageStep directly, so they need one of the constructors
        // to have resolved a step record.
        get { return mstStageStep.prefab_id; }
    }

    [Newtonsoft.Json.JsonIgnoreAttribute]
    public int maxTurn
    {
        get { return mstStageStep.limit_turn_count; }
    }

    [Newtonsoft.Json.JsonIgnoreAttribute]
    public UnitSpawnerSetting[] formerSettings = null;
    [Newtonsoft.Json.JsonIgnoreAttribute]
    public UnitSpawnerSetting[] latterSettings = null;

    [Newtonsoft.Json.JsonIgnoreAttribute]
    public Character[] formerCharacters
    {
        get { return GetCharactersFromSettings(formerSettings, FORMER_MAX_COUNT); }
    }

    [Newtonsoft.Json.JsonIgnoreAttribute]
    public Character[] latterCharacters
    {
        get { return GetCharactersFromSettings(latterSettings, LATTER_MAX_COUNT); }
    }

    /// <summary>
    /// Returns exactly maxCount entries, with null where a slot's setting is null; settings must be
    /// non-null and hold at least maxCount entries, and a longer array is cut to its first
    /// maxCount.
    /// </summary>
    Character[] GetCharactersFromSettings(UnitSpawnerSetting[] settings, int maxCount)
    {
        Character[] chars = new Character[maxCount];
        for (int i = 0; i < maxCount; i++)
        {
            UnitSpawnerSetting ss = settings[i];
            chars[i] = (ss != null) ? ss.character : null;
        }
        return chars;
    }

    [Newtonsoft.Json.JsonIgnoreAttribute]
    public GimmickSpawnerSetting[] gimmickSettings;

    [Newtonsoft.Json.JsonIgnoreAttribute]
    public MstGimmick[] gimmicks
    {
        get { return GetGimmicksFromSettings(); }
    }

    /// <summary>
    /// Returns null when no gimmick setup has run, otherwise only the non-null master gimmicks, so
    /// the result can be shorter than gimmickSettings and its indices need not match spawn slots.
    /// </summary>
    MstGimmick[] GetGimmicksFromSettings()
    {
        if (gimmickSettings == null)
        {
            return null;
        }

        List<MstGimmick> list = new List<MstGimmick>();
        foreach (GimmickSpawnerSetting s in gimmickSettings)
        {
            if (s != null && s.mstGimmick != null)
            {
                list.Add(s.mstGimmick);
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// Spaces units evenly along x at mid-height: count 3 gives (0.2, 0.5), (0.4, 0.5), (0.6, 0.5),
    /// and count 5 reaches x 1.0.
    /// </summary>
    public static Vector2[] GetDefaultUnitPositions(int count)
    {
        List<Vector2> list = new List<Vector2>();
        for (int i = 0; i < count; i++)
        {
            list.Add(new Vector2(0.2f * (i + 1), 0.5f));
        }
        return list.ToArray();
    }

    public MapSetting(MstRing mstRing) : this(-1, mstRing, null, null)
    {
    }

    public MapSetting(int mstStageStepId, StepPositionsModel stepPositions = null) : this(mstStageStepId, null, stepPositions, null)
    {
    }

    public MapSetting(MstStageStep tutorialMstStageStep, StepPositionsModel stepPositions = null) : this(-1, null, stepPositions, tutorialMstStageStep)
    {
    }

    /// <summary>
    /// Order matters: the id setter loads a step when the id is positive, the ring setter replaces
    /// it when the ring is non-null, and an explicit step wins last.
    /// </summary>
    MapSetting(int mstStageStepId, MstRing mstRing, StepPositionsModel stepPositions, MstStageStep mstStageStep)
    {
        this.mstStageStepId = mstStageStepId;
        this.mstRing = mstRing;
        this.stepPositions = stepPositions;
        if (mstStageStep != null)
        {
            this.mstStageStep = mstStageStep;
        }
    }

    public void SetupSpawnerSettingsFromPositions(UserCharacterModel[] userCharacters, Vector2[] unitPositions, Battle.Side side)
    {
        List<SetupInfoUnitSpawner> tmpList = new List<SetupInfoUnitSpawner>();
        for (int i = 0; i < userCharacters.Length; i++)
        {
            // Latter positions are mirrored through the centre, so (0.2, 0.5) becomes (0.8, 0.5)
            // and both sides can share one layout in relative coordinates.
            Vector2 pos = (side == Battle.Side.Former) ? unitPositions[i] : (Vector2.one - unitPositions[i]);
            Character chara = new Character(userCharacters[i]);
            tmpList.Add(new SetupInfoUnitSpawner(pos, chara));
        }
        SetupSpawnerSettings(tmpList, UnitSpawnerSetting.Coordinate.relation, side);
    }

    public void SetupSpawnerSettingsFromPartyData(UserCharacterModel[] userCharacters, UserPartyModel party, Battle.Side side)
    {
        List<Vector2> list = new List<Vector2>();
        int unitCount = (side == Battle.Side.Former) ? FORMER_MAX_COUNT : LATTER_MAX_COUNT;
        // With four slots, indices 0 to 2 take party member positions and index 3 takes the helper
        // position.
        int helperCharaIndex = unitCount - 1;
        for (int i = 0; i < unitCount; i++)
        {
            list.Add((i == helperCharaIndex) ? party.helperCharacterPosition : party.partyMemberPositions[i]);
        }
        UserCharacterModel[] chars = new UserCharacterModel[unitCount];
        // Copies only the first unitCount characters; userCharacters must have at least that many.
        Array.Copy(userCharacters, chars, unitCount);
        SetupSpawnerSettingsFromPositions(chars, list.ToArray(), side);
    }

    /// <summary>
    /// Builds the latter side from the enemy position model, using absolute coordinates and the
    /// given user index for each character; with no model the existing latterSettings stay as they
    /// are.
    /// </summary>
    public void SetupSpawnerSettingsFromPositionModel(int userIndex)
    {
        if (stepPositions == null)
        {
            return;
        }

        List<SetupInfoUnitSpawner> tmpList = new List<SetupInfoUnitSpawner>();
        for (int i = 0; i < LATTER_MAX_COUNT; i++)
        {
            PositionModelForEnemy posModel = stepPositions.positionArray[i];
            if (posModel == null)
            {
                // An empty slot is kept as null so that each spawner keeps its slot index.
                tmpList.Add(null);
            }
            else
            {
                Vector2 pos = new Vector2(posModel.position_x, posModel.position_y);
                Character chara = new Character(posModel, userIndex);
                tmpList.Add(new SetupInfoUnitSpawner(pos, chara, posModel.boss, posModel.ace, posModel.initialBuffID));
            }
        }
        SetupSpawnerSettings(tmpList, UnitSpawnerSetting.Coordinate.absolute, Battle.Side.Latter);
    }

    /// <summary>
    /// Temporary per-unit bundle passed to SetupSpawnerSettings, which turns each one into a
    /// UnitSpawnerSetting.
    /// </summary>
    class SetupInfoUnitSpawner {
        public Vector2 pos;
        public Character character;
        public bool boss;
        public bool ace;
        public int? initBuffID;

        public SetupInfoUnitSpawner(Vector2 pos, Character character, bool boss = false, bool ace = false, int? initBuffID = null)
        {
            this.pos = pos;
            this.character = character;
            this.boss = boss;
            this.ace = ace;
            this.initBuffID = initBuffID;
        }
    }

    /// <summary>
    /// A null info becomes a null setting at the same index; the result replaces only the chosen
    /// side's array.
    /// </summary>
    void SetupSpawnerSettings(List<SetupInfoUnitSpawner> infoList, UnitSpawnerSetting.Coordinate coord, Battle.Side side)
    {
        List<UnitSpawnerSetting> spawnerSettings = new List<UnitSpawnerSetting>();
        foreach (SetupInfoUnitSpawner info in infoList)
        {
            if (info == null)
            {
                spawnerSettings.Add(null);
                continue;
            }
            UnitSpawnerSetting setting = new UnitSpawnerSetting(info.pos, info.character, coord, info.boss, info.ace, info.initBuffID);
            spawnerSettings.Add(setting);
        }
        if (side == Battle.Side.Former)
        {
            this.formerSettings = spawnerSettings.ToArray();
        }
        else if (side == Battle.Side.Latter)
        {
            this.latterSettings = spawnerSettings.ToArray();
        }
    }

    public void SetupGimmickSpawnerSettings(int userIndex)
    {
        if (stepPositions == null || stepPositions.gimmicks == null)
        {
            return;
        }

        List<GimmickSpawnerSetting> tmpList = new List<GimmickSpawnerSetting>();
        // i counts every slot, null ones included, so each gimmick setting gets the index of its
        // place in stepPositions.gimmicks.
        int i = 0;
        foreach (PositionModelForGimmick g in stepPositions.gimmicks)
        {
            GimmickSpawnerSetting setting = null;
            if (g != null)
            {
                setting = new GimmickSpawnerSetting(g, i, userIndex);
            }
            tmpList.Add(setting);
            i++;
        }
        gimmickSettings = tmpList.ToArray();
    }

    public void SetupGimmickSpawnerSettingsFromMstRingGimmickIds(int[] mstIds)
    {
        if (mstIds == null)
        {
            return;
        }

        List<GimmickSpawnerSetting> tmpList = new List<GimmickSpawnerSetting>();
        foreach (int id in mstIds)
        {
            GimmickSpawnerSetting setting = null;
            MstRingGimmick mstModel = MstRingGimmick.FindByID(id);
            // An id whose lookup yields null leaves a null entry, so the array length always
            // equals mstIds.Length; either gimmick setup replaces gimmickSettings wholesale.
            if (mstModel != null)
            {
                setting = new GimmickSpawnerSetting(mstModel);
            }
            tmpList.Add(setting);
        }
        gimmickSettings = tmpList.ToArray();
    }
}
