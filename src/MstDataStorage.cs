/// <summary>
/// Holds one BaseModelStorage per master-data type in a single shared instance, so each table has
/// its own file and its own in-memory record set. The static constructor fills every field before
/// any caller can reach Instance. StorageClear removes the local storage folder that all of these
/// storages share. Each storage names its file after its model type's full name, so the type
/// arguments below decide which file each table reads and writes through the parameterless
/// overloads.
/// </summary>
public class MstDataStorage
{
    //
    // initialize
    //

    private static MstDataStorage mstDataStorage = null;

    /// <summary>
    /// Runs once, before the first use of any static member. The mstDataStorage = null initializer
    /// runs before this body, so the getter creates the object here and Instance returns a filled
    /// object from its first call.
    /// </summary>
    static MstDataStorage()
    {
        StorageInitialize();
    }

    /// <summary>
    /// Creates the object on first access. During the static constructor, this getter builds it;
    /// later calls return the same object.
    /// </summary>
    public static MstDataStorage Instance
    {
        get
        {
            if (mstDataStorage == null)
            {
                mstDataStorage = new MstDataStorage();
            }
            return mstDataStorage;
        }
    }

    /// <summary>
    /// Every assignment goes through Instance, so all fields land on the one shared object. A field
    /// not assigned here would stay null.
    /// </summary>
    private static void StorageInitialize()
    {
        // マスタデータ群
        Instance.masterVersionsStorage          = new BaseModelStorage<MasterVersions>();

        // Each new storage starts with a null record set until it is loaded, cleared or updated.
        Instance.mstPrefectureStorage           = new BaseModelStorage<MstPrefecture>();
        Instance.mstPrefectureRegionStorage     = new BaseModelStorage<MstPrefectureRegionBase>();

        Instance.mstStageStorage                = new BaseModelStorage<MstStageBase>();
        Instance.mstStageAreaStorage            = new BaseModelStorage<MstStageArea>();

        Instance.mstStageStepStorage            = new BaseModelStorage<MstStageStepBase>();
        Instance.mstStageCharacterEventStorage  = new BaseModelStorage<MstStageCharacterEvent>();
        // Typed as StorageModelLight, so its parameterless file name is StorageModelLights.dat.
        // Any other StorageModelLight storage would share that file unless a typeName overload is
        // used.
        Instance.mstStageCharacterEventSerifStorage = new BaseModelStorage<StorageModelLight>();

        Instance.mstCharacterStorage            = new BaseModelStorage<MstCharacterBase>();
        Instance.mstCharacterTypeStorage        = new BaseModelStorage<MstCharacterTypeBase>();
        Instance.mstCharacterSubtypeStorage     = new BaseModelStorage<MstCharacterSubtype>();
        Instance.mstCharacterRareStorage        = new BaseModelStorage<MstCharacterRare>();
        Instance.mstCharacterLevelUpStorage     = new BaseModelStorage<MstCharacterLevelUp>();

        Instance.mstCharacterLeaderSkillStorage = new BaseModelStorage<MstCharacterLeaderSkill>();
        Instance.mstCharacterSpecialSkillStorage = new BaseModelStorage<MstCharacterSpecialSkill>();
        Instance.mstCharacterSpecialSkillLevelStorage = new BaseModelStorage<MstCharacterSpecialSkillLevel>();
        Instance.mstCharacterComboSkillStorage  = new BaseModelStorage<MstCharacterComboSkill>();
        Instance.mstCharacterEvolutionStorage = new BaseModelStorage<MstCharacterEvolutionBase>();

        Instance.mstFriendPointStorage          = new BaseModelStorage<MstFriendPoint>();

        Instance.mstGimmickStorage              = new BaseModelStorage<MstGimmick>();

        Instance.mstItemStorage                 = new BaseModelStorage<MstItemBase>();

        Instance.mstUserLevelUpStorage          = new BaseModelStorage<MstUserLevelUp>();

        Instance.mstRingRankUpStorage           = new BaseModelStorage<MstRingRankUp>();

        // 初回クリア報酬
        Instance.mstStageFirstClearRewardStorage = new BaseModelStorage<MstStageFirstClearReward>();

        // エリアクリア報酬
        Instance.mstStageAreaCompleteRewardStorage = new BaseModelStorage<MstStageAreaCompleteReward>();

        // キャラクターネオ
        Instance.mstCharacterGroupStorage = new BaseModelStorage<MstCharacterGroup>();

        // ログインプレゼント
        Instance.mstLoginSheetStorage = new BaseModelStorage<MstLoginSheet>();
        Instance.mstLoginStorage = new BaseModelStorage<MstLogin>();
        Instance.mstLoginRewardStorage = new BaseModelStorage<MstLoginRewardBase>();

        // リングランクアップ報酬
        Instance.mstRingRankUpRewardStorage = new BaseModelStorage<MstRingRankUpRewardBase>();

        // リングギミック
        Instance.mstRingGimmickStorage = new BaseModelStorage<MstRingGimmickBase>();

        // 名声ステージ　
        Instance.mstFameDifficultyStorage = new BaseModelStorage<MstFameDifficulty>();
        Instance.mstFameStepClearTurnStorage = new BaseModelStorage<MstFameStepClearTurn>();

        // キズナレベルアップ
        Instance.mstBondLevelUpStorage = new BaseModelStorage<MstBondLevelUp>();
    }

    public static void StorageClear()
    {
        // Any T works here because the folder path is the same for every T. Only files are
        // deleted; the in-memory record sets of these storages keep their contents.
        BaseModelStorage<BaseModel>.AllClear();
    }

    
    /// <summary>
    /// Built and cleared like the mst tables, with its own file named after MasterVersions.
    /// </summary>
    public BaseModelStorage<MasterVersions> masterVersionsStorage;

    //
    // member
    //

    public BaseModelStorage<MstPrefecture> mstPrefectureStorage;
    public BaseModelStorage<MstPrefectureRegionBase> mstPrefectureRegionStorage;

    public BaseModelStorage<MstStageBase> mstStageStorage;
    public BaseModelStorage<MstStageArea> mstStageAreaStorage;
    public BaseModelStorage<MstStageStepBase>       mstStageStepStorage;
    public BaseModelStorage<MstStageCharacterEvent> mstStageCharacterEventStorage;
    /// <summary>
    /// Records here are StorageModelLight entries, each an id plus a JSON text.
    /// </summary>
    public BaseModelStorage<StorageModelLight> mstStageCharacterEventSerifStorage;

    public BaseModelStorage<MstCharacterBase> mstCharacterStorage;
    public BaseModelStorage<MstCharacterTypeBase> mstCharacterTypeStorage;
    public BaseModelStorage<MstCharacterSubtype> mstCharacterSubtypeStorage;
    public BaseModelStorage<MstCharacterRare> mstCharacterRareStorage;
    public BaseModelStorage<MstCharacterLevelUp> mstCharacterLevelUpStorage;
    public BaseModelStorage<MstCharacterLeaderSkill> mstCharacterLeaderSkillStorage;
    public BaseModelStorage<MstCharacterSpecialSkill> mstCharacterSpecialSkillStorage;
    public BaseModelStorage<MstCharacterSpecialSkillLevel> mstCharacterSpecialSkillLevelStorage;
    public BaseModelStorage<MstCharacterComboSkill> mstCharacterComboSkillStorage;
    public BaseModelStorage<MstCharacterEvolutionBase> mstCharacterEvolutionStorage;

    public BaseModelStorage<MstFriendPoint> mstFriendPointStorage;

    public BaseModelStorage<MstGimmick> mstGimmickStorage;

    public BaseModelStorage<MstItemBase> mstItemStorage;

    public BaseModelStorage<MstUserLevelUp> mstUserLevelUpStorage;

    public BaseModelStorage<MstRingRankUp> mstRingRankUpStorage;

    // ステージ初回クリア報酬
    public BaseModelStorage<MstStageFirstClearReward> mstStageFirstClearRewardStorage;

    // エリアクリア報酬
    public BaseModelStorage<MstStageAreaCompleteReward> mstStageAreaCompleteRewardStorage;

    // キャラクターネオ
    public BaseModelStorage<MstCharacterGroup> mstCharacterGroupStorage;

    // ログインプレゼント
    public BaseModelStorage<MstLoginSheet> mstLoginSheetStorage;
    public BaseModelStorage<MstLogin> mstLoginStorage;
    public BaseModelStorage<MstLoginRewardBase> mstLoginRewardStorage;

    // リングランクアップ報酬
    public BaseModelStorage<MstRingRankUpRewardBase> mstRingRankUpRewardStorage;

    // リングギミック
    public BaseModelStorage<MstRingGimmickBase> mstRingGimmickStorage;

    // 名声ステージ
    public BaseModelStorage<MstFameDifficulty> mstFameDifficultyStorage;
    public BaseModelStorage<MstFameStepClearTurn> mstFameStepClearTurnStorage;

    // キズナレベルアップ
    public BaseModelStorage<MstBondLevelUp> mstBondLevelUpStorage;
}
