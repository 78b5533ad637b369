/*
 * Loads the game's master data tables into one shared Mst instance, reading JSON from the server
 * and keeping per-table copies in MstDataStorage. Load first fetches the unversioned tables on
 * every call, then gets the server's MasterVersions and compares each table's value with the
 * locally stored record. Equal values reuse the in-memory array or the stored file; different
 * values download, store and save the table. CheckLoadRoutine handles 31 tables one after another,
 * while CheckLoadRoutineASync, the one Load uses, loads 13 in sequence and starts 18 together,
 * finishing through a shared counter in CheckMasterDataLoaded.
 */
using System.Collections;
using CielaSpike;
using Debug = UnityEngine.Debug;
using Newtonsoft.Json;
using ZaldeTia;
using UnityEngine;


/// <summary>
/// Holds one public array per master table. The arrays start null and are filled by the load
/// callbacks below. Those callbacks write through the static mst field, not through this, so only
/// the instance that Load creates ever gets filled.
/// </summary>
public class Mst : BaseModel
{
    /// <summary>
    /// 36 is the number of onProgress reports in a full first load that includes the tutorial
    /// table: 3 from FixedLoad, 1 for the server MasterVersions, 1 for "Local MasterVersion" and 31
    /// tables. It is also the base of the parallel counter, since 36 - 18 leaves 18, one for each
    /// table that CheckLoadRoutineASync starts without waiting.
    /// </summary>
    private const int TOTAL_LOAD_ITEM = 36;

    private bool m_isLoad = false;

    /// <summary>
    /// Per-table version record that every table load compares against. LoadMasterVersionsStorage
    /// sets it from the stored record, and it is replaced by the server's record once a load has
    /// saved that record.
    /// </summary>
    public MasterVersions   masterVersions;

    /// <summary>
    /// Filled by FixedLoad on every Load straight from the API, unlike the versioned arrays that
    /// follow.
    /// </summary>
    public MstConstant[]                    mstConstants;
    public MstPrefecture[]                  mstPrefectures;
    public MstPrefectureRegionBase[]        mstPrefectureRegions;
    public MstStageEvent[]                  mstStageEvents;
    public MstStageBase[]                   mstStages;
    public MstStageArea[]                   mstStageAreas;
    public MstStageStepBase[]               mstStageSteps;
    public MstStageCharacterEvent[]         mstStageCharacterEvents;
    /// <summary>
    /// Holds StorageModelLight records rather than typed models; MstLoadRoutineLight converts the
    /// downloaded MstStageCharacterEventSerif data into them.
    /// </summary>
    public StorageModelLight[]              mstStageCharacterEventSerifs;
    /// <summary>
    /// The one array that ReleaseRetainAssets walks.
    /// </summary>
    public MstCharacterBase[]               mstCharacter;
    public MstCharacterTypeBase[]           mstCharacterTypes;
    public MstCharacterSubtype[]            mstCharacterSubtypes;
    public MstCharacterRare[]               mstCharacterRares;
    public MstCharacterLevelUp[]            mstCharacterLevelUps;
    public MstCharacterLeaderSkill[]        mstCharacterLeaderSkills;
    public MstCharacterSpecialSkill[]       mstCharacterSpecialSkills;
    public MstCharacterSpecialSkillLevel[]  mstCharacterSpecialSkillLevels;
    public MstCharacterComboSkill[]         mstCharacterComboSkills;
    public MstCharacterEvolutionBase[]      mstCharacterEvolutions;
    public MstFriendPoint[]                 mstFriendPoints;
    public MstGimmick[]                     mstGimmicks;
    public MstItemBase[]                    mstItems;
    public MstUserLevelUp[]                 mstUserLevelUps;
    public MstRingRankUp[]                  mstRingRankUps;
    public MstCharacterGroup[]              mstCharacterGroups;
    public MstLoginSheet[]                  mstLoginSheets;
    public MstLogin[]                       mstLogins;
    public MstLoginRewardBase[]             mstLoginRewards;
    public MstCampaigns[]                   mstCampaigns;
    public MstRingRankUpRewardBase[]        mstRingRankUpRewards;

    public MstRingGimmickBase[]             mstRingGimmicks;
    public MstFameDifficulty[]              mstFameDifficulties;
    public MstFameStepClearTurn[]           mstFameStepClearTurns;
    public MstBondLevelUp[]                 mstBondLevelUps;
    public MstCampaignLogins[]              mstCampaignLogins;
    public MstCampaignLoginRewards[]        mstCampaignLoginRewards;
    
    /// <summary>
    /// Filled only when FixedLoad requests it early in the tutorial, so it can stay null for a user
    /// past that point.
    /// </summary>
    public MstTutorial[]                    mstTutorials;
    public MstInvitation[]                  mstInvitations;
    public MstInvitationReward[]            mstInvitationRewards;
    
    
    
    /// <summary>
    /// Count of the parallel table loads still outstanding in CheckLoadRoutineASync. It is set to
    /// 18 before they start, and CheckMasterDataLoaded decrements it once per completion, finishing
    /// the load when it reaches zero or below.
    /// </summary>
    public int remainLoadMaster;

    /// <summary>
    /// Completion callback that CheckLoadRoutineASync stores for CheckMasterDataLoaded. It is
    /// invoked once when the parallel counter runs out and is then cleared, so a further decrement
    /// does not call it a second time.
    /// </summary>
    public System.Action<Mst> OnSuccessCallback;

    /// <summary>
    /// Server MasterVersions kept on the instance because the parallel callbacks finish after the
    /// coroutine that fetched the record has returned. CheckMasterDataLoaded saves it as the local
    /// record.
    /// </summary>
    private MasterVersions templatestMasterVersions;

    /// <summary>
    /// Shared instance behind Instance, created by Load and read by every static routine here.
    /// CheckLoadRoutine and CheckLoadRoutineASync dereference it without a null check, so Load must
    /// have created it first.
    /// </summary>
    private static Mst mst = null;

    /// <summary>
    /// Used for every JSON parse in JsonDeserializeRoutine. With DefaultValueHandling.Ignore, a
    /// JSON value equal to a member's default is not assigned, so that member keeps whatever its
    /// initializer set.
    /// </summary>
    public static JsonSerializerSettings serializerSettings = new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore };

    /// <summary>
    /// Null until Load has run once. Load never replaces an existing instance, so a reference taken
    /// from here stays valid across reloads.
    /// </summary>
    public static Mst Instance
    {
        get
        {
            return mst;
        }
    }

    /// <summary>
    /// False from creation until Load's loading coroutines return. Once it is true, a later load
    /// whose server master_version matches the stored one skips every table comparison.
    /// </summary>
    public bool isInitialized { get; private set; }

    /// <summary>
    /// Expected number of onProgress reports in a full load. It is 36 while there is no user or the
    /// main tutorial flow is unfinished, and 35 otherwise, which is the full-load count without the
    /// tutorial table.
    /// </summary>
    public static int loadItemSum
    {
        get
        {
            if ( SingletonMonoBehaviour<GameController>.Instance.user == null )
            {
                return TOTAL_LOAD_ITEM;
            }
            if ( !SingletonMonoBehaviour<GameController>.Instance.user.finishedMainTutorialFlow )
            {
                return TOTAL_LOAD_ITEM;
            }
            return 35;
        }
    }



    /// <summary>
    /// Returns -1 while masterVersions is null, that is, before LoadMasterVersionsStorage has
    /// delivered a record. Otherwise it returns the master_version held in memory: the stored one
    /// during a load, and the server's once that has been saved.
    /// </summary>
    public int GetMasterVersion()
    {
        if ( masterVersions == null )
        {
            return -1;
        }
        return masterVersions.master_version;
    }

    /// <summary>
    /// コルーチンでは動かない
    /// ※以降コルーチン用メソッド書かない様に
    /// </summary>
    private static void GetAndAsyncParse<T>(MonoBehaviour coroutineRunner, string apiPath, System.Action<T> onSuccess, System.Func<HTTP, bool> onError = null)
    {
        // Issues a GET and, on success, starts JsonDeserializeRoutine through CielaSpike's
        // StartCoroutineAsync so the parse runs off the main thread. onSuccess is therefore called
        // in a later frame, never before this method returns. onError is handed to the HTTP call
        // unchanged, and this method adds no handling of its own.
        Net.HTTP.Get(apiPath, null,
            (http) =>
            {
                coroutineRunner.StartCoroutineAsync(JsonDeserializeRoutine<T>(http, onSuccess));
                return true;
            }, null, onError);
    }

    /// <summary>
    /// The deserialize before the yield runs on a background thread. Yielding Ninja.JumpToUnity
    /// moves the rest of the routine onto the Unity main thread, so onComplete may touch Unity
    /// objects and the shared Mst fields. Nothing placed before that jump may call Unity APIs.
    /// </summary>
    private static IEnumerator JsonDeserializeRoutine<T>(HTTP http, System.Action<T> onComplete)
    {
        T models = JsonConvert.DeserializeObject<T>(http.response.DataAsText, serializerSettings);
        yield return Ninja.JumpToUnity;

        if ( onComplete != null )
        {
            onComplete( models );
        }
    }

    /// <summary>
    /// Starts the storage's own load, then polls once per frame until GetModels returns non-null
    /// and hands that array to onComplete. An empty array counts as loaded, because only null is
    /// tested.
    /// </summary>
    private static IEnumerator MstStorageLoadRoutine<T>(MonoBehaviour coroutineRunner, BaseModelStorage<T> storage, System.Action<T[]> onComplete) where T : BaseModel
    {
        storage.Load(coroutineRunner);

        while (storage.GetModels() == null)
        {
            yield return 0;
        }
        if (onComplete != null)
        {
            onComplete(storage.GetModels());
        }
    }

    /// <summary>
    /// Same wait as the overload above, but it passes typeName to Load. The storage then loads the
    /// records that the light routines saved with Save(typeName).
    /// </summary>
    private static IEnumerator MstStorageLoadRoutine<T>(MonoBehaviour coroutineRunner, BaseModelStorage<T> storage, System.Action<T[]> onComplete, string typeName) where T : BaseModel
    {
        storage.Load(coroutineRunner, typeName);

        while (storage.GetModels() == null)
        {
            yield return 0;
        }
        if (onComplete != null)
        {
            onComplete(storage.GetModels());
        }
    }

    /// <summary>
    /// Makes masterVersionsStorage hold a record and passes its first element to onLoaded. With no
    /// stored file, the server record is put in place with no Save call here, so every table value
    /// then equals the server's and each table comes from its own file or a download. With a stored
    /// file, TryLoad reads it and is given a callback that clears MstDataStorage and substitutes
    /// the server record.
    /// </summary>
    private static IEnumerator LoadMasterVersionsStorage(MonoBehaviour coroutineRunner, MasterVersions latestMasterVersions, System.Action<MasterVersions> onLoaded)
    {
        if (MstDataStorage.Instance.masterVersionsStorage.FileExist())
        {
            MstDataStorage.Instance.masterVersionsStorage.TryLoad(coroutineRunner, () =>
            {
                MstDataStorage.StorageClear();
                MstDataStorage.Instance.masterVersionsStorage.UpdateRecord(latestMasterVersions);
            });
        }
        else
        {
            MstDataStorage.Instance.masterVersionsStorage.UpdateRecord(latestMasterVersions);
        }

        // Waits one frame at a time until the storage exposes its models, whichever branch above
        // filled them.
        while ( MstDataStorage.Instance.masterVersionsStorage.GetModels() == null )
        {
            yield return 0;
        }

        if ( onLoaded != null )
        {
            onLoaded( MstDataStorage.Instance.masterVersionsStorage.GetModels()[ 0 ] );
        }
    }

    /// <summary>
    /// Entry point for a full load. mst is created before anything else because FixedLoad and the
    /// versioned loaders write to it without null checks. Later calls keep the same instance, so
    /// arrays whose tables are unchanged are reused.
    /// </summary>
    public static IEnumerator Load(MonoBehaviour coroutineRunner, System.Action<Mst> onSuccess, System.Action onError = null, System.Action<string> onProgress = null)
    {
        if (mst == null)
        {
            mst = new Mst();
            mst.isInitialized = false;
        }

        // Yielding the started coroutine makes Load wait for FixedLoad's two or three requests
        // before the version check begins.
        yield return coroutineRunner.StartCoroutine(FixedLoad(coroutineRunner, onProgress));

        yield return coroutineRunner.StartCoroutine(CheckLoadRoutineASync(coroutineRunner, onSuccess, onError, onProgress));
        // Set when CheckLoadRoutineASync returns. That happens once its 18 parallel loads have
        // been started, or after its early exit. The end of those parallel loads is reported only
        // through onSuccess, called from CheckMasterDataLoaded.
        mst.isInitialized = true;
    }

    /// <summary>
    /// Fetches the unversioned tables on every call, with no storage or version check: constants
    /// and active campaigns always, tutorials only early in the tutorial. Each block starts one
    /// request and polls its own flag every frame, so the requests run strictly one after another.
    /// It reads GameController's user without a null check, so a user must exist before Load is
    /// called.
    /// </summary>
    private static IEnumerator FixedLoad(MonoBehaviour coroutineRunner, System.Action<string> onProgress = null)
    {
        //
        //	固定Master ------------------
        //
        //	MstConstant
        {
            // Each block declares its own flag in its own scope for its lambda to capture. The
            // callback runs on the main thread after JumpToUnity, so a plain bool needs no
            // locking.
            bool isComplete = false;

            GetAndAsyncParse<MstConstant[]>(coroutineRunner, "/api/mst_constants",(mstData) =>
            {
                isComplete = true;

                mst.mstConstants = mstData;
                                    
                // onProgress gets the full type name of each finished table, and the number of
                // these calls in a run is what TOTAL_LOAD_ITEM and loadItemSum count.
                if(onProgress !=null) onProgress(typeof(MstConstant).FullName);    
                return;
            });

            while( isComplete == false ){ yield return 0;}
        }
        //
        //	MstCampaigns
        {
            bool isComplete = false;

            GetAndAsyncParse<MstCampaigns[]>(coroutineRunner, "/api/mst_campaigns/active",(mstCampaigns) =>
            {
                isComplete = true;

                // Only the active-campaign endpoint is fetched, and the array is replaced
                // wholesale on every Load.
                mst.mstCampaigns = mstCampaigns;

                if(onProgress !=null) onProgress(typeof(MstCampaigns).FullName);   
            });

            while( isComplete == false ){ yield return 0;}
        }

        //　　チュートリアルフロー終了していない場合はチュートリアルMstを取得.

        if ( (int) SingletonMonoBehaviour<GameController>.Instance.user.tutorialState < (int)TutorialManager.TutorialState.CHECK_POINT_4 )
        {
            
            //	MstTutorial
            {
                // Reached only when tutorialState's integer value is below CHECK_POINT_4, so the
                // test depends on the integer values assigned in TutorialState. When skipped,
                // mstTutorials keeps its previous value, which is null on a first load.
                bool isComplete = false;

                GetAndAsyncParse<MstTutorial[]>(coroutineRunner, "/api/mst_tutorials",(mstTutorials) =>
                {
                    isComplete = true;

                    mst.mstTutorials = mstTutorials;

                    if(onProgress !=null) onProgress(typeof(MstTutorial).FullName);   
                });

                while( isComplete == false ){ yield return 0;}

            }
        }
    }

    /// <summary>
    /// Sequential variant of the versioned load. Each of the 31 tables is yielded, so one finishes
    /// before the next starts; the version record is then saved and onSuccess is called once at the
    /// end. It requires mst from Load and applies the same per-table rule as the parallel variant,
    /// through MstLoadRoutine.
    /// </summary>
    public static IEnumerator CheckLoadRoutine(MonoBehaviour coroutineRunner, System.Action<Mst> onSuccess, System.Action onError = null, System.Action<string> onProgress = null)
    {
        MasterVersions latestMasterVersions = null;
        GetAndAsyncParse<MasterVersions>( coroutineRunner, MasterVersions.ResourcePath, (mstData) =>
        {
            latestMasterVersions = mstData;
            if (onProgress != null) onProgress(typeof(MasterVersions).FullName);
        });
        // latestMasterVersions also serves as the completion flag: it stays null until the parse
        // callback assigns it, so nothing after this loop runs without the server record.
        while( latestMasterVersions == null )
        {
            yield return 0;
        }

        //------------

        yield return coroutineRunner.StartCoroutine(LoadMasterVersionsStorage( coroutineRunner, latestMasterVersions, (model) =>
        {
            // At this point masterVersions is the stored local record, or the server one when no
            // file existed. The table loads below compare its per-table values against
            // latestMasterVersions.
            mst.masterVersions = model;
            if ( onProgress != null )
            {
                onProgress( "Local MasterVersion" );
            }
        } ));   

        //既にマスタロードしている場合は早期終了
        if ( mst.isInitialized && mst.masterVersions.master_version == latestMasterVersions.master_version )
        {
            // Early exit for an instance that has already completed a load while the overall
            // master_version still matches the server's. No table is compared or reloaded, and
            // onSuccess gets the arrays already in memory. On the first Load isInitialized is
            // still false, so this path is never taken then.
            if ( onSuccess != null )
            {
                onSuccess( mst );    
            }            
            yield break;
        }
        
         //
        //	MstPrefecture
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstPrefecture>(
            coroutineRunner,
            MstDataStorage.Instance.mstPrefectureStorage,
            mst.masterVersions.mstPrefecture,
            latestMasterVersions.mstPrefecture,
            latestMasterVersions.GetMstPrefecturePath(),
            ( models ) =>
            {
                // Each block passes the current array as its last argument, read when the block is
                // reached. A table whose values are unchanged and that is already in memory is
                // therefore handed back as is, with no file read.
                mst.mstPrefectures = models;
                if ( onProgress != null ) onProgress( typeof( MstPrefecture ).FullName );
            },
            mst.mstPrefectures
        ) );


        //
        //	MstPrefectureRegion
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstPrefectureRegionBase>(
            coroutineRunner,
            MstDataStorage.Instance.mstPrefectureRegionStorage,
            mst.masterVersions.mstPrefectureRegion,
            latestMasterVersions.mstPrefectureRegion,
            latestMasterVersions.GetMstPrefectureRegionPath(),
            ( models ) =>
            {
                mst.mstPrefectureRegions = models;
                if ( onProgress != null ) onProgress( typeof( MstPrefectureRegionBase ).FullName );
            },
            mst.mstPrefectureRegions
        ) );

        //
        //	MstStage
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstStageBase>(
            coroutineRunner,
            MstDataStorage.Instance.mstStageStorage,
            mst.masterVersions.mstStage,
            latestMasterVersions.mstStage,
            latestMasterVersions.GetMstStagePath(),
            ( models ) =>
            {
                // In this variant the stage tables load after the prefecture tables and before the
                // character tables. In CheckLoadRoutineASync they are among the tables started in
                // parallel.
                mst.mstStages = models;
                if ( onProgress != null ) onProgress( typeof( MstStageBase ).FullName );
            },
            mst.mstStages
        ) );

        //
        //	mstStageAreas
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstStageArea>(
            coroutineRunner,
            MstDataStorage.Instance.mstStageAreaStorage,
            mst.masterVersions.mstStageArea,
            latestMasterVersions.mstStageArea,
            latestMasterVersions.GetMstStageAreaPath(),
            ( models ) =>
            {
                mst.mstStageAreas = models;
                if ( onProgress != null ) onProgress( typeof( MstStageArea ).FullName );
            },
            mst.mstStageAreas
        ) );

        //
        //	MstStageStep
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstStageStepBase>(
            coroutineRunner,
            MstDataStorage.Instance.mstStageStepStorage,
            mst.masterVersions.mstStageStep,
            latestMasterVersions.mstStageStep,
            latestMasterVersions.GetMstStageStepPath(),
            ( models ) =>
            {
                mst.mstStageSteps = models;
                if ( onProgress != null ) onProgress( typeof( MstStageStepBase ).FullName );
            },
            mst.mstStageSteps
        ) );
        
        //
        //	mstCharacter
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstCharacterBase>(
            coroutineRunner,
            MstDataStorage.Instance.mstCharacterStorage,
            mst.masterVersions.mstCharacter,
            latestMasterVersions.mstCharacter,
            latestMasterVersions.GetMstCharacterPath(),
            ( models ) =>
            {
                // When the character values are unchanged on a reload, this receives the same
                // array object that was already assigned, so the existing character models stay in
                // use.
                mst.mstCharacter = models;
                if ( onProgress != null ) onProgress( typeof( MstCharacterBase ).FullName );
            },
            mst.mstCharacter
        ) );
        //
        //	MstCharacterType
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstCharacterTypeBase>(
            coroutineRunner,
            MstDataStorage.Instance.mstCharacterTypeStorage,
            mst.masterVersions.mstCharacterType,
            latestMasterVersions.mstCharacterType,
            latestMasterVersions.GetMstCharacterTypePath(),
            ( models ) =>
            {
                mst.mstCharacterTypes = models;
                if ( onProgress != null ) onProgress( typeof( MstCharacterTypeBase ).FullName );
            },
            mst.mstCharacterTypes
        ) );
        //
        //	MstCharacterSubtype
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstCharacterSubtype>(
            coroutineRunner,
            MstDataStorage.Instance.mstCharacterSubtypeStorage,
            mst.masterVersions.mstCharacterSubtype,
            latestMasterVersions.mstCharacterSubtype,
            latestMasterVersions.GetMstCharacterSubtypePath(),
            ( models ) =>
            {
                mst.mstCharacterSubtypes = models;
                if ( onProgress != null ) onProgress( typeof( MstCharacterSubtype ).FullName );
            },
            mst.mstCharacterSubtypes
        ) );
        //
        //	MstCharacterRare
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstCharacterRare>(
            coroutineRunner,
            MstDataStorage.Instance.mstCharacterRareStorage,
            mst.masterVersions.mstCharacterRare,
            latestMasterVersions.mstCharacterRare,
            latestMasterVersions.GetMstCharacterRarePath(),
            ( models ) =>
            {
                mst.mstCharacterRares = models;
                if ( onProgress != null ) onProgress( typeof( MstCharacterRare ).FullName );
            },
            mst.mstCharacterRares
        ) );
        //
        //	MstCharacterLevelUp
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstCharacterLevelUp>(
            coroutineRunner,
            MstDataStorage.Instance.mstCharacterLevelUpStorage,
            mst.masterVersions.mstCharacterLevelUp,
            latestMasterVersions.mstCharacterLevelUp,
            latestMasterVersions.GetMstCharacterLevelUpPath(),
            ( models ) =>
            {
                mst.mstCharacterLevelUps = models;
                if ( onProgress != null ) onProgress( typeof( MstCharacterLevelUp ).FullName );
            },
            mst.mstCharacterLevelUps
        ) );
        //
        //	MstCharacterLeaderSkill
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstCharacterLeaderSkill>(
            coroutineRunner,
            MstDataStorage.Instance.mstCharacterLeaderSkillStorage,
            mst.masterVersions.mstCharacterLeaderSkill,
            latestMasterVersions.mstCharacterLeaderSkill,
            latestMasterVersions.GetMstCharacterLeaderSkillPath(),
            ( models ) =>
            {
                mst.mstCharacterLeaderSkills = models;
                if ( onProgress != null ) onProgress( typeof( MstCharacterLeaderSkill ).FullName );
            },
            mst.mstCharacterLeaderSkills
        ) );
        //
        //	MstCharacterSpecialSkill
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstCharacterSpecialSkill>(
            coroutineRunner,
            MstDataStorage.Instance.mstCharacterSpecialSkillStorage,
            mst.masterVersions.mstCharacterSpecialSkill,
            latestMasterVersions.mstCharacterSpecialSkill,
            latestMasterVersions.GetMstCharacterSpecialSkillPath(),
            ( models ) =>
            {
                mst.mstCharacterSpecialSkills = models;
                if ( onProgress != null ) onProgress( typeof( MstCharacterSpecialSkill ).FullName );
            },
            mst.mstCharacterSpecialSkills
        ) );
        //
        //	MstCharacterSpecialSkillLevel
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstCharacterSpecialSkillLevel>(
            coroutineRunner,
            MstDataStorage.Instance.mstCharacterSpecialSkillLevelStorage,
            mst.masterVersions.mstCharacterSpecialSkillLevel,
            latestMasterVersions.mstCharacterSpecialSkillLevel,
            latestMasterVersions.GetMstCharacterSpecialSkillLevelPath(),
            ( models ) =>
            {
                mst.mstCharacterSpecialSkillLevels = models;
                if ( onProgress != null ) onProgress( typeof( MstCharacterSpecialSkillLevel ).FullName );
            },
            mst.mstCharacterSpecialSkillLevels
        ) );
        //
        //	MstCharacterComboSkill
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstCharacterComboSkill>(
            coroutineRunner,
            MstDataStorage.Instance.mstCharacterComboSkillStorage,
            mst.masterVersions.mstCharacterComboSkill,
            latestMasterVersions.mstCharacterComboSkill,
            latestMasterVersions.GetMstCharacterComboSkillPath(),
            ( models ) =>
            {
                mst.mstCharacterComboSkills = models;
                if ( onProgress != null ) onProgress( typeof( MstCharacterComboSkill ).FullName );
            },
            mst.mstCharacterComboSkills
        ) );
        //
        //	MstCharacterEvolution
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstCharacterEvolutionBase>(
            coroutineRunner,
            MstDataStorage.Instance.mstCharacterEvolutionStorage,
            mst.masterVersions.mstCharacterEvolution,
            latestMasterVersions.mstCharacterEvolution,
            latestMasterVersions.GetMstCharacterEvolutionPath(),
            ( models ) =>
            {
                mst.mstCharacterEvolutions = models;
                if ( onProgress != null ) onProgress( typeof( MstCharacterEvolutionBase ).FullName );
            },
            mst.mstCharacterEvolutions
        ) );
        //
        //	MstGimmick
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstGimmick>(
            coroutineRunner,
            MstDataStorage.Instance.mstGimmickStorage,
            mst.masterVersions.mstGimmick,
            latestMasterVersions.mstGimmick,
            latestMasterVersions.GetMstGimmickPath(),
            ( models ) =>
            {
                // ReplaceLineFeedCode runs on every element right after the array is assigned,
                // whichever source the array came from, and before progress is reported.
                mst.mstGimmicks = models;
                foreach ( var gimmick in mst.mstGimmicks )
                {
                    gimmick.ReplaceLineFeedCode();
                }

                if ( onProgress != null ) onProgress( typeof( MstGimmick ).FullName );
            },
            mst.mstGimmicks
        ) );
        //
        //	MstItem
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstItemBase>(
            coroutineRunner,
            MstDataStorage.Instance.mstItemStorage,
            mst.masterVersions.mstItem,
            latestMasterVersions.mstItem,
            latestMasterVersions.GetMstItemPath(),
            ( models ) =>
            {
                mst.mstItems = models;
                if ( onProgress != null ) onProgress( typeof( MstItemBase ).FullName );
            },
            mst.mstItems
        ) );
        //
        //	MstUserLevelUp
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstUserLevelUp>(
            coroutineRunner,
            MstDataStorage.Instance.mstUserLevelUpStorage,
            mst.masterVersions.mstUserLevelUp,
            latestMasterVersions.mstUserLevelUp,
            latestMasterVersions.GetMstUserLevelUpPath(),
            ( models ) =>
            {
                mst.mstUserLevelUps = models;
                if ( onProgress != null ) onProgress( typeof( MstUserLevelUp ).FullName );
            },
            mst.mstUserLevelUps
        ) );
        //
        //  MstRingRankUp
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstRingRankUp>(
            coroutineRunner,
            MstDataStorage.Instance.mstRingRankUpStorage,
            mst.masterVersions.mstRingRankUp,
            latestMasterVersions.mstRingRankUp,
            latestMasterVersions.GetMstRingRankUpPath(),
            ( models ) =>
            {
                mst.mstRingRankUps = models;
                if ( onProgress != null ) onProgress( typeof( MstRingRankUp ).FullName );
            },
            mst.mstRingRankUps
        ) );
        //
        //	MstCharacterGroup
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstCharacterGroup>(
            coroutineRunner,
            MstDataStorage.Instance.mstCharacterGroupStorage,
            mst.masterVersions.mstCharacterGroup,
            latestMasterVersions.mstCharacterGroup,
            latestMasterVersions.GetMstCharacterGroupPath(),
            ( models ) =>
            {
                mst.mstCharacterGroups = models;
                if ( onProgress != null ) onProgress( typeof( MstCharacterGroup ).FullName );
            },
            mst.mstCharacterGroups
        ) );
        //
        //	MstFriendPoint
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstFriendPoint>(
            coroutineRunner,
            MstDataStorage.Instance.mstFriendPointStorage,
            mst.masterVersions.mstFriendPoint,
            latestMasterVersions.mstFriendPoint,
            latestMasterVersions.GetMstFriendPointPath(),
            ( models ) =>
            {
                mst.mstFriendPoints = models;
                if ( onProgress != null ) onProgress( typeof( MstFriendPoint ).FullName );
            },
            mst.mstFriendPoints
        ) );
        //
        //	MstStageCharacterEvent
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstStageCharacterEvent>(
            coroutineRunner,
            MstDataStorage.Instance.mstStageCharacterEventStorage,
            mst.masterVersions.mstStageCharacterEvent,
            latestMasterVersions.mstStageCharacterEvent,
            latestMasterVersions.GetMstStageCharacterEventPath(),
            ( models ) =>
            {
                mst.mstStageCharacterEvents = models;
                if ( onProgress != null ) onProgress( typeof( MstStageCharacterEvent ).FullName );
            },
            mst.mstStageCharacterEvents
        ) );
        //
        //	MstStageCharacterEventSerif
        yield return coroutineRunner.StartCoroutine( MstLoadRoutineLight<MstStageCharacterEventSerif>(
            coroutineRunner,
            MstDataStorage.Instance.mstStageCharacterEventSerifStorage,
            mst.masterVersions.mstStageCharacterEventSerif,
            latestMasterVersions.mstStageCharacterEventSerif,
            latestMasterVersions.GetMstStageCharacterEventSerifPath(),
            ( models ) =>
            {
                // Loaded through MstLoadRoutineLight, so the field receives StorageModelLight
                // records built from MstStageCharacterEventSerif rather than typed models.
                mst.mstStageCharacterEventSerifs = models;
                if ( onProgress != null ) onProgress( typeof( MstStageCharacterEventSerif ).FullName );
            },
            mst.mstStageCharacterEventSerifs
        ) );
        //
        //	MstLoginSheet
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstLoginSheet>(
            coroutineRunner,
            MstDataStorage.Instance.mstLoginSheetStorage,
            mst.masterVersions.mstLoginSheet,
            latestMasterVersions.mstLoginSheet,
            latestMasterVersions.GetMstLoginSheetPath(),
            ( models ) =>
            {
                mst.mstLoginSheets = models;
                if ( onProgress != null ) onProgress( typeof( MstLoginSheet ).FullName );
            },
            mst.mstLoginSheets
        ) );
        //
        //	MstLogin
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstLogin>(
            coroutineRunner,
            MstDataStorage.Instance.mstLoginStorage,
            mst.masterVersions.mstLogin,
            latestMasterVersions.mstLogin,
            latestMasterVersions.GetMstLoginPath(),
            ( models ) =>
            {
                mst.mstLogins = models;
                if ( onProgress != null ) onProgress( typeof( MstLogin ).FullName );
            },
            mst.mstLogins
        ) );
        //
        //	MstLoginReward
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstLoginRewardBase>(
            coroutineRunner,
            MstDataStorage.Instance.mstLoginRewardStorage,
            mst.masterVersions.mstLoginReward,
            latestMasterVersions.mstLoginReward,
            latestMasterVersions.GetMstLoginRewardPath(),
            ( models ) =>
            {
                mst.mstLoginRewards = models;
                if ( onProgress != null ) onProgress( typeof( MstLoginRewardBase ).FullName );
            },
            mst.mstLoginRewards
        ) );
        //
        //	MstRingRankUpReward
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstRingRankUpRewardBase>(
            coroutineRunner,
            MstDataStorage.Instance.mstRingRankUpRewardStorage,
            mst.masterVersions.mstRingRankUpReward,
            latestMasterVersions.mstRingRankUpReward,
            latestMasterVersions.GetMstRingRankUpRewardPath(),
            ( models ) =>
            {
                mst.mstRingRankUpRewards = models;
                if ( onProgress != null ) onProgress( typeof( MstRingRankUpRewardBase ).FullName );
            },
            mst.mstRingRankUpRewards
        ) );
        //
        //	MstRingGimmick
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstRingGimmickBase>(
            coroutineRunner,
            MstDataStorage.Instance.mstRingGimmickStorage,
            mst.masterVersions.mstRingGimmick,
            latestMasterVersions.mstRingGimmick,
            latestMasterVersions.GetMstRingGimmickPath(),
            ( models ) =>
            {
                mst.mstRingGimmicks = models;
                if ( onProgress != null ) onProgress( typeof( MstRingGimmickBase ).FullName );
            },
            mst.mstRingGimmicks
        ) );
        //
        //	mstFameDifficulty
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstFameDifficulty>(
            coroutineRunner,
            MstDataStorage.Instance.mstFameDifficultyStorage,
            mst.masterVersions.mstFameDifficulty,
            latestMasterVersions.mstFameDifficulty,
            latestMasterVersions.GetMstFameDifficultyPath(),
            ( models ) =>
            {
                mst.mstFameDifficulties = models;
                if ( onProgress != null ) onProgress( typeof( MstFameDifficulty ).FullName );
            },
            mst.mstFameDifficulties
        ) );

        //
        //	MstFameStepClearTurn
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstFameStepClearTurn>(
            coroutineRunner,
            MstDataStorage.Instance.mstFameStepClearTurnStorage,
            mst.masterVersions.mstFameStepClearTurn,
            latestMasterVersions.mstFameStepClearTurn,
            latestMasterVersions.GetMstFameStepClearTurnPath(),
            ( models ) =>
            {
                mst.mstFameStepClearTurns = models;
                if ( onProgress != null ) onProgress( typeof( MstFameStepClearTurn ).FullName );
            },
            mst.mstFameStepClearTurns
        ) );
        //
        //	MstBondLevelUp
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstBondLevelUp>(
            coroutineRunner,
            MstDataStorage.Instance.mstBondLevelUpStorage,
            mst.masterVersions.mstBondLevelUp,
            latestMasterVersions.mstBondLevelUp,
            latestMasterVersions.GetMstBondLevelUpPath(),
            ( models ) =>
            {
                mst.mstBondLevelUps = models;
                if ( onProgress != null ) onProgress( typeof( MstBondLevelUp ).FullName );
            },
            mst.mstBondLevelUps
        ) );


        //
        //	Save MasterVersions
        if ( !MstDataStorage.Instance.masterVersionsStorage.FileExist() || MstDataStorage.Instance.masterVersionsStorage.GetModels()[ 0 ].master_version != latestMasterVersions.master_version )
        {
            // Reached when there is no stored version file or its master_version differs from the
            // server's. This happens only after all 31 tables above have been assigned, and
            // masterVersions then switches to the server record.
            Debug.Log( "Master Update --- ServerMasterVer:" + latestMasterVersions.master_version );
            if ( MstDataStorage.Instance.masterVersionsStorage.Exist() )
            {
                // Logs the replaced local version only when the storage reports Exist, a check
                // separate from FileExist.
                Debug.Log( "LocalMasterVer:" + MstDataStorage.Instance.masterVersionsStorage.GetModels()[ 0 ].master_version );
            }

            MstDataStorage.Instance.masterVersionsStorage.UpdateRecord( latestMasterVersions );
            MstDataStorage.Instance.masterVersionsStorage.Save();
            mst.masterVersions = latestMasterVersions;
        }  

        if ( onSuccess != null )
        {
            // Runs after the version save, so when an update happened a listener already sees
            // masterVersions at the server's record.
            onSuccess( mst );
        }
    }

    
    
  
    
    //	並列ロード
    public static IEnumerator CheckLoadRoutineASync(MonoBehaviour coroutineRunner, System.Action<Mst> onSuccess, System.Action onError = null, System.Action<string> onProgress = null)
    {
        // onSuccessを退避し、各ロード完了後にコールバック実行
        mst.OnSuccessCallback = onSuccess;


        
        // Applies the same version check and per-table rule as CheckLoadRoutine, but only the
        // prefecture and character-related tables (13) load one after another. The remaining 18
        // start without waiting, and each completion calls CheckMasterDataLoaded. This coroutine
        // therefore ends before those loads finish, and onSuccess, stored first in
        // OnSuccessCallback, is then called from CheckMasterDataLoaded rather than here.
        MasterVersions latestMasterVersions = null;
        GetAndAsyncParse<MasterVersions>( coroutineRunner, MasterVersions.ResourcePath, (mstData) =>
        {
            latestMasterVersions = mstData;
            if (onProgress != null) onProgress(typeof(MasterVersions).FullName);
        });
        while( latestMasterVersions == null )
        {
            yield return 0;
        }

        //------------

        yield return coroutineRunner.StartCoroutine(LoadMasterVersionsStorage( coroutineRunner, latestMasterVersions, (model) =>
        {
            mst.masterVersions = model;
            if ( onProgress != null )
            {
                onProgress( "Local MasterVersion" );
            }
        } ));

        //既にマスタロードしている場合は早期終了
        if ( mst.isInitialized && mst.masterVersions.master_version == latestMasterVersions.master_version )
        {
            // On the early exit onSuccess is called here directly and no parallel load starts, so
            // CheckMasterDataLoaded does not run for this call.
            if ( onSuccess != null )
            {
                onSuccess( mst );    
            }            
            yield break;
        }
        
         //
        //	MstPrefecture
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstPrefecture>(
            coroutineRunner,
            MstDataStorage.Instance.mstPrefectureStorage,
            mst.masterVersions.mstPrefecture,
            latestMasterVersions.mstPrefecture,
            latestMasterVersions.GetMstPrefecturePath(),
            ( models ) =>
            {
                // Every table in this sequential part is assigned before any of the parallel loads
                // below is started.
                mst.mstPrefectures = models;
                if ( onProgress != null ) onProgress( typeof( MstPrefecture ).FullName );
            },
            mst.mstPrefectures
        ) );


        //
        //	MstPrefectureRegion
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstPrefectureRegionBase>(
            coroutineRunner,
            MstDataStorage.Instance.mstPrefectureRegionStorage,
            mst.masterVersions.mstPrefectureRegion,
            latestMasterVersions.mstPrefectureRegion,
            latestMasterVersions.GetMstPrefectureRegionPath(),
            ( models ) =>
            {
                mst.mstPrefectureRegions = models;
                if ( onProgress != null ) onProgress( typeof( MstPrefectureRegionBase ).FullName );
            },
            mst.mstPrefectureRegions
        ) );

        //
        //	mstCharacter
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstCharacterBase>(
            coroutineRunner,
            MstDataStorage.Instance.mstCharacterStorage,
            mst.masterVersions.mstCharacter,
            latestMasterVersions.mstCharacter,
            latestMasterVersions.GetMstCharacterPath(),
            ( models ) =>
            {
                // The character tables load here in a different order than in CheckLoadRoutine.
                // Each load depends only on its own version values and writes only its own field,
                // so the order changes no result.
                mst.mstCharacter = models;
                if ( onProgress != null ) onProgress( typeof( MstCharacterBase ).FullName );
            },
            mst.mstCharacter
        ) );
        //
        //	MstCharacterType
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstCharacterTypeBase>(
            coroutineRunner,
            MstDataStorage.Instance.mstCharacterTypeStorage,
            mst.masterVersions.mstCharacterType,
            latestMasterVersions.mstCharacterType,
            latestMasterVersions.GetMstCharacterTypePath(),
            ( models ) =>
            {
                mst.mstCharacterTypes = models;
                if ( onProgress != null ) onProgress( typeof( MstCharacterTypeBase ).FullName );
            },
            mst.mstCharacterTypes
        ) );
        //
        //	MstCharacterSpecialSkill
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstCharacterSpecialSkill>(
            coroutineRunner,
            MstDataStorage.Instance.mstCharacterSpecialSkillStorage,
            mst.masterVersions.mstCharacterSpecialSkill,
            latestMasterVersions.mstCharacterSpecialSkill,
            latestMasterVersions.GetMstCharacterSpecialSkillPath(),
            ( models ) =>
            {
                mst.mstCharacterSpecialSkills = models;
                if ( onProgress != null ) onProgress( typeof( MstCharacterSpecialSkill ).FullName );
            },
            mst.mstCharacterSpecialSkills
        ) );
        //
        //	MstCharacterSpecialSkillLevel
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstCharacterSpecialSkillLevel>(
            coroutineRunner,
            MstDataStorage.Instance.mstCharacterSpecialSkillLevelStorage,
            mst.masterVersions.mstCharacterSpecialSkillLevel,
            latestMasterVersions.mstCharacterSpecialSkillLevel,
            latestMasterVersions.GetMstCharacterSpecialSkillLevelPath(),
            ( models ) =>
            {
                mst.mstCharacterSpecialSkillLevels = models;
                if ( onProgress != null ) onProgress( typeof( MstCharacterSpecialSkillLevel ).FullName );
            },
            mst.mstCharacterSpecialSkillLevels
        ) );
        //
        //	MstCharacterSubtype
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstCharacterSubtype>(
            coroutineRunner,
            MstDataStorage.Instance.mstCharacterSubtypeStorage,
            mst.masterVersions.mstCharacterSubtype,
            latestMasterVersions.mstCharacterSubtype,
            latestMasterVersions.GetMstCharacterSubtypePath(),
            ( models ) =>
            {
                mst.mstCharacterSubtypes = models;
                if ( onProgress != null ) onProgress( typeof( MstCharacterSubtype ).FullName );
            },
            mst.mstCharacterSubtypes
        ) );
        //
        //	MstCharacterRare
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstCharacterRare>(
            coroutineRunner,
            MstDataStorage.Instance.mstCharacterRareStorage,
            mst.masterVersions.mstCharacterRare,
            latestMasterVersions.mstCharacterRare,
            latestMasterVersions.GetMstCharacterRarePath(),
            ( models ) =>
            {
                mst.mstCharacterRares = models;
                if ( onProgress != null ) onProgress( typeof( MstCharacterRare ).FullName );
            },
            mst.mstCharacterRares
        ) );
        //
        //	MstCharacterLevelUp
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstCharacterLevelUp>(
            coroutineRunner,
            MstDataStorage.Instance.mstCharacterLevelUpStorage,
            mst.masterVersions.mstCharacterLevelUp,
            latestMasterVersions.mstCharacterLevelUp,
            latestMasterVersions.GetMstCharacterLevelUpPath(),
            ( models ) =>
            {
                mst.mstCharacterLevelUps = models;
                if ( onProgress != null ) onProgress( typeof( MstCharacterLevelUp ).FullName );
            },
            mst.mstCharacterLevelUps
        ) );
        //
        //	MstCharacterLeaderSkill
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstCharacterLeaderSkill>(
            coroutineRunner,
            MstDataStorage.Instance.mstCharacterLeaderSkillStorage,
            mst.masterVersions.mstCharacterLeaderSkill,
            latestMasterVersions.mstCharacterLeaderSkill,
            latestMasterVersions.GetMstCharacterLeaderSkillPath(),
            ( models ) =>
            {
                mst.mstCharacterLeaderSkills = models;
                if ( onProgress != null ) onProgress( typeof( MstCharacterLeaderSkill ).FullName );
            },
            mst.mstCharacterLeaderSkills
        ) );
        //
        //	MstCharacterComboSkill
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstCharacterComboSkill>(
            coroutineRunner,
            MstDataStorage.Instance.mstCharacterComboSkillStorage,
            mst.masterVersions.mstCharacterComboSkill,
            latestMasterVersions.mstCharacterComboSkill,
            latestMasterVersions.GetMstCharacterComboSkillPath(),
            ( models ) =>
            {
                mst.mstCharacterComboSkills = models;
                if ( onProgress != null ) onProgress( typeof( MstCharacterComboSkill ).FullName );
            },
            mst.mstCharacterComboSkills
        ) );
        //
        //	MstCharacterEvolution
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstCharacterEvolutionBase>(
            coroutineRunner,
            MstDataStorage.Instance.mstCharacterEvolutionStorage,
            mst.masterVersions.mstCharacterEvolution,
            latestMasterVersions.mstCharacterEvolution,
            latestMasterVersions.GetMstCharacterEvolutionPath(),
            ( models ) =>
            {
                mst.mstCharacterEvolutions = models;
                if ( onProgress != null ) onProgress( typeof( MstCharacterEvolutionBase ).FullName );
            },
            mst.mstCharacterEvolutions
        ) );
        //
        //	MstCharacterGroup
        yield return coroutineRunner.StartCoroutine( MstLoadRoutine<MstCharacterGroup>(
            coroutineRunner,
            MstDataStorage.Instance.mstCharacterGroupStorage,
            mst.masterVersions.mstCharacterGroup,
            latestMasterVersions.mstCharacterGroup,
            latestMasterVersions.GetMstCharacterGroupPath(),
            ( models ) =>
            {
                // Last sequential table. After it the counter is set and the parallel loads begin.
                mst.mstCharacterGroups = models;
                if ( onProgress != null ) onProgress( typeof( MstCharacterGroup ).FullName );
            },
            mst.mstCharacterGroups
        ) );







        //
        //	MstStage
        mst.remainLoadMaster = TOTAL_LOAD_ITEM - 18; //nowMasterVersion分引く
        
        // The counter (TOTAL_LOAD_ITEM - 18 = 18, one for each parallel load started below) and
        // the server record must be stored before the first StartCoroutine. A table already in
        // memory invokes its callback synchronously inside StartCoroutine, so
        // CheckMasterDataLoaded can run before the next load has even started. Adding or removing
        // a parallel load means changing the 18.
        mst.templatestMasterVersions = latestMasterVersions;

        // Not yielded. StartCoroutine runs MstLoadRoutine up to its first yield and returns, so
        // all following loads start in the same frame and may finish in any order.
        coroutineRunner.StartCoroutine( MstLoadRoutine<MstStageBase>(
            coroutineRunner,
            MstDataStorage.Instance.mstStageStorage,
            mst.masterVersions.mstStage,
            latestMasterVersions.mstStage,
            latestMasterVersions.GetMstStagePath(),
            ( models ) =>
            {
                mst.mstStages = models;
                if ( onProgress != null ) onProgress( typeof( MstStageBase ).FullName );
                // Called after the field is set and progress is reported. The final call is the
                // one that saves the versions and runs onSuccess, so by then every array from this
                // method has been assigned.
                CheckMasterDataLoaded();
            },
            mst.mstStages
        ) );

        //
        //	mstStageAreas
        coroutineRunner.StartCoroutine( MstLoadRoutine<MstStageArea>(
            coroutineRunner,
            MstDataStorage.Instance.mstStageAreaStorage,
            mst.masterVersions.mstStageArea,
            latestMasterVersions.mstStageArea,
            latestMasterVersions.GetMstStageAreaPath(),
            ( models ) =>
            {
                mst.mstStageAreas = models;
                if ( onProgress != null ) onProgress( typeof( MstStageArea ).FullName );
                CheckMasterDataLoaded();
            },
            mst.mstStageAreas
        ) );
        //
        //	MstStageStep
        coroutineRunner.StartCoroutine( MstLoadRoutine<MstStageStepBase>(
            coroutineRunner,
            MstDataStorage.Instance.mstStageStepStorage,
            mst.masterVersions.mstStageStep,
            latestMasterVersions.mstStageStep,
            latestMasterVersions.GetMstStageStepPath(),
            ( models ) =>
            {
                mst.mstStageSteps = models;
                if ( onProgress != null ) onProgress( typeof( MstStageStepBase ).FullName );
                CheckMasterDataLoaded();
            },
            mst.mstStageSteps
        ) );
        
        //
        //	MstGimmick
         coroutineRunner.StartCoroutine( MstLoadRoutine<MstGimmick>(
            coroutineRunner,
            MstDataStorage.Instance.mstGimmickStorage,
            mst.masterVersions.mstGimmick,
            latestMasterVersions.mstGimmick,
            latestMasterVersions.GetMstGimmickPath(),
            ( models ) =>
            {
                mst.mstGimmicks = models;
                foreach ( var gimmick in mst.mstGimmicks )
                {
                    // Done before this table's decrement, so by the time onSuccess runs the
                    // gimmick texts have already been converted.
                    gimmick.ReplaceLineFeedCode();
                }

                if ( onProgress != null ) onProgress( typeof( MstGimmick ).FullName );
                CheckMasterDataLoaded();
            },
            mst.mstGimmicks
        ) );
        //
        //	MstItem
        coroutineRunner.StartCoroutine( MstLoadRoutine<MstItemBase>(
            coroutineRunner,
            MstDataStorage.Instance.mstItemStorage,
            mst.masterVersions.mstItem,
            latestMasterVersions.mstItem,
            latestMasterVersions.GetMstItemPath(),
            ( models ) =>
            {
                // Items load in parallel here but in sequence in CheckLoadRoutine; in both
                // variants mstItems is assigned before onSuccess runs.
                mst.mstItems = models;
                if ( onProgress != null ) onProgress( typeof( MstItemBase ).FullName );
                CheckMasterDataLoaded();
            },
            mst.mstItems
        ) );
        //
        //	MstUserLevelUp
        coroutineRunner.StartCoroutine( MstLoadRoutine<MstUserLevelUp>(
            coroutineRunner,
            MstDataStorage.Instance.mstUserLevelUpStorage,
            mst.masterVersions.mstUserLevelUp,
            latestMasterVersions.mstUserLevelUp,
            latestMasterVersions.GetMstUserLevelUpPath(),
            ( models ) =>
            {
                mst.mstUserLevelUps = models;
                if ( onProgress != null ) onProgress( typeof( MstUserLevelUp ).FullName );
                CheckMasterDataLoaded();
            },
            mst.mstUserLevelUps
        ) );
        //
        //  MstRingRankUp
        coroutineRunner.StartCoroutine( MstLoadRoutine<MstRingRankUp>(
            coroutineRunner,
            MstDataStorage.Instance.mstRingRankUpStorage,
            mst.masterVersions.mstRingRankUp,
            latestMasterVersions.mstRingRankUp,
            latestMasterVersions.GetMstRingRankUpPath(),
            ( models ) =>
            {
                mst.mstRingRankUps = models;
                if ( onProgress != null ) onProgress( typeof( MstRingRankUp ).FullName );
                CheckMasterDataLoaded();
            },
            mst.mstRingRankUps
        ) );
        
        //
        //	MstFriendPoint
        coroutineRunner.StartCoroutine( MstLoadRoutine<MstFriendPoint>(
        coroutineRunner,
        MstDataStorage.Instance.mstFriendPointStorage,
        mst.masterVersions.mstFriendPoint,
        latestMasterVersions.mstFriendPoint,
        latestMasterVersions.GetMstFriendPointPath(),
        ( models ) =>
        {
            mst.mstFriendPoints = models;
            if ( onProgress != null ) onProgress( typeof( MstFriendPoint ).FullName );
            CheckMasterDataLoaded();
        },
        mst.mstFriendPoints
        ) );        
        
        //
        //	MstStageCharacterEvent
        coroutineRunner.StartCoroutine( MstLoadRoutine<MstStageCharacterEvent>(
            coroutineRunner,
            MstDataStorage.Instance.mstStageCharacterEventStorage,
            mst.masterVersions.mstStageCharacterEvent,
            latestMasterVersions.mstStageCharacterEvent,
            latestMasterVersions.GetMstStageCharacterEventPath(),
            ( models ) =>
            {
                // The stage character events and their serif records are started independently, so
                // either one may be assigned first.
                mst.mstStageCharacterEvents = models;
                if ( onProgress != null ) onProgress( typeof( MstStageCharacterEvent ).FullName );
                CheckMasterDataLoaded();
            },
            mst.mstStageCharacterEvents
        ) );
        //
        //	MstStageCharacterEventSerif
        coroutineRunner.StartCoroutine( MstLoadRoutineLight<MstStageCharacterEventSerif>(
            coroutineRunner,
            MstDataStorage.Instance.mstStageCharacterEventSerifStorage,
            mst.masterVersions.mstStageCharacterEventSerif,
            latestMasterVersions.mstStageCharacterEventSerif,
            latestMasterVersions.GetMstStageCharacterEventSerifPath(),
            ( models ) =>
            {
                mst.mstStageCharacterEventSerifs = models;
                if ( onProgress != null ) onProgress( typeof( MstStageCharacterEventSerif ).FullName );
                // The light serif load counts toward the same 18 as the typed loads.
                CheckMasterDataLoaded();
            },
            mst.mstStageCharacterEventSerifs
        ) );
        //
        //	MstLoginSheet
        coroutineRunner.StartCoroutine( MstLoadRoutine<MstLoginSheet>(
            coroutineRunner,
            MstDataStorage.Instance.mstLoginSheetStorage,
            mst.masterVersions.mstLoginSheet,
            latestMasterVersions.mstLoginSheet,
            latestMasterVersions.GetMstLoginSheetPath(),
            ( models ) =>
            {
                mst.mstLoginSheets = models;
                if ( onProgress != null ) onProgress( typeof( MstLoginSheet ).FullName );
                CheckMasterDataLoaded();
            },
            mst.mstLoginSheets
        ) );
        //
        //	MstLogin
        coroutineRunner.StartCoroutine( MstLoadRoutine<MstLogin>(
            coroutineRunner,
            MstDataStorage.Instance.mstLoginStorage,
            mst.masterVersions.mstLogin,
            latestMasterVersions.mstLogin,
            latestMasterVersions.GetMstLoginPath(),
            ( models ) =>
            {
                mst.mstLogins = models;
                if ( onProgress != null ) onProgress( typeof( MstLogin ).FullName );
                CheckMasterDataLoaded();
            },
            mst.mstLogins
        ) );
        //
        //	MstLoginReward
        coroutineRunner.StartCoroutine( MstLoadRoutine<MstLoginRewardBase>(
            coroutineRunner,
            MstDataStorage.Instance.mstLoginRewardStorage,
            mst.masterVersions.mstLoginReward,
            latestMasterVersions.mstLoginReward,
            latestMasterVersions.GetMstLoginRewardPath(),
            ( models ) =>
            {
                mst.mstLoginRewards = models;
                if ( onProgress != null ) onProgress( typeof( MstLoginRewardBase ).FullName );
                CheckMasterDataLoaded();
            },
            mst.mstLoginRewards
        ) );
        //
        //	MstRingRankUpReward
        coroutineRunner.StartCoroutine( MstLoadRoutine<MstRingRankUpRewardBase>(
            coroutineRunner,
            MstDataStorage.Instance.mstRingRankUpRewardStorage,
            mst.masterVersions.mstRingRankUpReward,
            latestMasterVersions.mstRingRankUpReward,
            latestMasterVersions.GetMstRingRankUpRewardPath(),
            ( models ) =>
            {
                mst.mstRingRankUpRewards = models;
                if ( onProgress != null ) onProgress( typeof( MstRingRankUpRewardBase ).FullName );
                CheckMasterDataLoaded();
            },
            mst.mstRingRankUpRewards
        ) );
        //
        //	MstRingGimmick
        coroutineRunner.StartCoroutine( MstLoadRoutine<MstRingGimmickBase>(
            coroutineRunner,
            MstDataStorage.Instance.mstRingGimmickStorage,
            mst.masterVersions.mstRingGimmick,
            latestMasterVersions.mstRingGimmick,
            latestMasterVersions.GetMstRingGimmickPath(),
            ( models ) =>
            {
                // Unlike MstGimmick, ring gimmicks get no line-feed replacement in either variant.
                mst.mstRingGimmicks = models;
                if ( onProgress != null ) onProgress( typeof( MstRingGimmickBase ).FullName );
                CheckMasterDataLoaded();
            },
            mst.mstRingGimmicks
        ) );
        //
        //	mstFameDifficulty
        coroutineRunner.StartCoroutine( MstLoadRoutine<MstFameDifficulty>(
            coroutineRunner,
            MstDataStorage.Instance.mstFameDifficultyStorage,
            mst.masterVersions.mstFameDifficulty,
            latestMasterVersions.mstFameDifficulty,
            latestMasterVersions.GetMstFameDifficultyPath(),
            ( models ) =>
            {
                mst.mstFameDifficulties = models;
                if ( onProgress != null ) onProgress( typeof( MstFameDifficulty ).FullName );
                CheckMasterDataLoaded();
            },
            mst.mstFameDifficulties
        ) );

        //
        //	MstFameStepClearTurn
        coroutineRunner.StartCoroutine( MstLoadRoutine<MstFameStepClearTurn>(
            coroutineRunner,
            MstDataStorage.Instance.mstFameStepClearTurnStorage,
            mst.masterVersions.mstFameStepClearTurn,
            latestMasterVersions.mstFameStepClearTurn,
            latestMasterVersions.GetMstFameStepClearTurnPath(),
            ( models ) =>
            {
                mst.mstFameStepClearTurns = models;
                if ( onProgress != null ) onProgress( typeof( MstFameStepClearTurn ).FullName );
                CheckMasterDataLoaded();
            },
            mst.mstFameStepClearTurns
        ) );
        
        //
        //	MstBondLevelUp
        coroutineRunner.StartCoroutine( MstLoadRoutine<MstBondLevelUp>(
            coroutineRunner,
            MstDataStorage.Instance.mstBondLevelUpStorage,
            mst.masterVersions.mstBondLevelUp,
            latestMasterVersions.mstBondLevelUp,
            latestMasterVersions.GetMstBondLevelUpPath(),
            ( models ) =>
            {
                mst.mstBondLevelUps = models;
                if ( onProgress != null ) onProgress( typeof( MstBondLevelUp ).FullName );
                // Eighteenth parallel load. Whichever of these callbacks runs last brings the
                // counter to zero.
                CheckMasterDataLoaded();
            },
            mst.mstBondLevelUps
        ) );


    }

    /// <summary>
    /// Decrements the parallel counter once per finished table. Every caller shown runs on the
    /// Unity main thread, so the decrement needs no locking. At zero or below it saves the server
    /// version record if the stored one is missing or differs, switches masterVersions to it, and
    /// invokes OnSuccessCallback once. Because the method is public, any extra call from elsewhere
    /// also counts as a finished table.
    /// </summary>
    public static void CheckMasterDataLoaded()
    {
        mst.remainLoadMaster--;
        if (mst.remainLoadMaster <= 0 )
        {
            // Reads templatestMasterVersions because the coroutine that fetched the server record
            // has already returned by the time the last table finishes.
            if ( !MstDataStorage.Instance.masterVersionsStorage.FileExist() || MstDataStorage.Instance.masterVersionsStorage.GetModels()[ 0 ].master_version != mst.templatestMasterVersions.master_version )
            {
                MstDataStorage.Instance.masterVersionsStorage.UpdateRecord(mst.templatestMasterVersions);
                MstDataStorage.Instance.masterVersionsStorage.Save();
                mst.masterVersions = mst.templatestMasterVersions;
            }
            if (mst.OnSuccessCallback != null) 
            {
                mst.OnSuccessCallback(mst);
                mst.OnSuccessCallback = null;
            }
        }
    }



    /// <summary>
    /// Applies the per-table rule. When the local and server values for the table are equal, it
    /// reuses modelDatas if that is in memory, else reads the stored file, or downloads if no file
    /// exists. When they differ, it downloads, stores and saves the table. onLoaded receives the
    /// array in every branch, and the coroutine ends only after it has run.
    /// </summary>
    private static IEnumerator MstLoadRoutine<T>(MonoBehaviour coroutineRunner, BaseModelStorage<T> storage, int currentVersionCount, int latestVersionCount, string resourcePath, System.Action<T[]> onLoaded, T[] modelDatas) where T : BaseModel
    {
        bool isComplete = false;

        // Appending runs the caller's callback first and then sets the flag, so the wait below
        // ends only after the field assignment and any counter decrement. The += builds a new
        // delegate for this call and leaves the caller's delegate unchanged.
        onLoaded += ( _ ) => { isComplete = true; };

        // Example: a local value of 3 and a server value of 3, with the array already loaded, goes
        // straight to onLoaded. A local 3 and a server 4 always downloads, even when a stored file
        // exists.
        if ( currentVersionCount == latestVersionCount )
        {
            if ( modelDatas != null )
            {
                // Called before the first yield, so when this coroutine is started with
                // StartCoroutine the callback has already run by the time StartCoroutine returns.
                onLoaded( modelDatas );
            }
            else
            {
                TryStorageLoad<T>( coroutineRunner, storage, resourcePath, onLoaded );
            }
        }
        else
        {
            GetAndAsyncParse<T[]>( coroutineRunner, resourcePath, ( models ) =>
            {
                // The download is written to storage before onLoaded is called, so the next run
                // can take the equal-values branch and read the table from the file.
                storage.UpdateRecords( models );
                storage.Save();

                onLoaded( models );
            } );
        }

        // Yields a frame at a time until onLoaded fires, giving the HTTP, parse and storage-read
        // callbacks time to arrive.
        while ( !isComplete )
        {
            yield return null;
        }
    }

    /// <summary>
    /// Reads a table from its stored file when one exists; otherwise it downloads and saves the
    /// table so a file exists next time. The file read runs as a separate coroutine that is not
    /// yielded, and callers wait on their own completion flag instead.
    /// </summary>
    private static void TryStorageLoad<T>(MonoBehaviour coroutineRunner, BaseModelStorage<T> storage, string resourcePath, System.Action<T[]> onLoaded) where T : BaseModel
    {
        if ( storage.FileExist() )
        {
            coroutineRunner.StartCoroutine(MstStorageLoadRoutine<T>(coroutineRunner, storage, onLoaded ));
        }
        else
        {
            GetAndAsyncParse<T[]>( coroutineRunner, resourcePath, ( models ) =>
            {
                storage.UpdateRecords( models );
                storage.Save();

                onLoaded( models );
            }, null );
        }
    }

    /// <summary>
    /// モデルをキャッシュしない（アクセス頻度が他に対して低い為）
    /// </summary>
    private static IEnumerator MstLoadRoutineLight<T>(MonoBehaviour coroutineRunner, BaseModelStorage<StorageModelLight> storage, int currentVersionCount, int latestVersionCount, string resourcePath, System.Action<StorageModelLight[]> onLoaded, StorageModelLight[] modelDatas) where T : BaseModel
    {
        // typeName, the full name of the typed model, is the key under which the StorageModelLight
        // records are saved, checked and loaded. Downloads are parsed as T[] and converted with
        // StorageModelLight.CreateModelArray<T> before storing; apart from that, the branches
        // match MstLoadRoutine.
        string typeName = typeof( T ).FullName;

        bool isComplete = false;

        onLoaded += ( _ ) => { isComplete = true; };

        if ( currentVersionCount == latestVersionCount )
        {
            if ( modelDatas != null )
            {
                onLoaded( modelDatas );
            }
            else
            {
                // Calls the TryStorageLoad overload that takes the StorageModelLight storage and
                // the type name.
                TryStorageLoad<T>( coroutineRunner, storage, resourcePath, onLoaded, typeName );
            }
        }
        else
        {
            GetAndAsyncParse<T[]>( coroutineRunner, resourcePath, ( models ) =>
            {
                // Only the converted records are stored and passed on; the typed T[] from the
                // parse is not kept.
                StorageModelLight[] lightWeightModels = StorageModelLight.CreateModelArray<T>( models );
                storage.UpdateRecords( lightWeightModels );
                storage.Save( typeName );

                onLoaded( lightWeightModels );
            } );
        }

        while ( !isComplete )
        {
            yield return null;
        }
    }

    /// <summary>
    /// Light counterpart of TryStorageLoad. It checks for and loads the file under typeName, or
    /// downloads T[], converts it to StorageModelLight records and saves them under typeName.
    /// </summary>
    private static void TryStorageLoad<T>(MonoBehaviour coroutineRunner, BaseModelStorage<StorageModelLight> storage, string resourcePath, System.Action<StorageModelLight[]> onLoaded, string typeName) where T : BaseModel
    {
        if ( storage.FileExist( typeName ) )
        {
            coroutineRunner.StartCoroutine( MstStorageLoadRoutine<StorageModelLight>( coroutineRunner, storage, onLoaded, typeName ) );
        }
        else
        {
            GetAndAsyncParse<T[]>( coroutineRunner, resourcePath, ( models ) =>
            {
                StorageModelLight[] lightWeightModels = StorageModelLight.CreateModelArray<T>( models );
                storage.UpdateRecords( lightWeightModels );
                storage.Save( typeName );

                onLoaded( lightWeightModels );
            } );
        }
    }


    /// <summary>
    /// Calls ReleaseAssets on each loaded character model. It does nothing before Load has created
    /// the instance or while mstCharacter is null. The array itself is kept, so a later reload with
    /// unchanged character values hands back these same objects.
    /// </summary>
    public static void ReleaseRetainAssets()
    {
        if ( mst == null )
        {
            return;
        }
        
        if ( mst.mstCharacter != null )
        {
            foreach ( var character in mst.mstCharacter )
            {
                character.ReleaseAssets();
            }
        }
    }
}
