/*
 * Loads the parts of one special skill as child objects, applies per-level data to each part, and
 * then acts as the single front that battle code queries and fires. LoadingSkillParts must run
 * first. It requests every part by ID through AssetBundleManager, waits until all instances exist,
 * and puts them back into skillPartsNum order. It then runs skillPartsInitialize, which copies the
 * level's SpecialSkillData into each SkillBehaviour before onLoaded is called. Most queries read
 * only specialSkillParts[0], while the pickup, ailment and gimmick checks scan every part. Emit
 * routes each part's end callback to OnPartsSkillEnd, so onSkillEnd is called once all parts have
 * reported their end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// 特殊スキルのセッティング表示とセーブ
/// </summary>
public class SpecialSkillSetting : MonoBehaviour
{
    /// <summary>
    /// Part IDs are zero-padded to six digits, so ID 16 loads from
    /// Skills/SpecialSkills/SkillParts/SpecialSkill000016. The name format below is the same text
    /// without the folder and is matched against the spawned objects' names.
    /// </summary>
    const string specialSkillFormat = "Skills/SpecialSkills/SkillParts/SpecialSkill{0:000000}"; 
    const string skillPartsNameFormat = "SpecialSkill{0:000000}";

    /// <summary>
    /// Order matters: it sets the load path of each part, the order of specialSkillParts after
    /// loading, and the column used in skillPartsData. The ID at index 0 becomes the part that most
    /// queries read.
    /// </summary>
    [SerializeField] int[] skillPartsNum;                           //スキルパーツのID
    /// <summary>
    /// Laid out level by level, one entry per part: entry (level - 1) * part count + part index.
    /// When left empty, the parts keep whatever data their prefabs carry.
    /// </summary>
    [SerializeField] SpecialSkillData[] skillPartsData;             //スキルレベルごとのスペシャルスキルデータ
    /// <summary>
    /// Indexed by skill level minus one through chargeTurn.
    /// </summary>
    [SerializeField] int[] skillChargeTurn;                         //スキルチャージターン
    /// <summary>
    /// Checked in OnValidate, which fires DebugEmit and then clears the flag again.
    /// </summary>
    [SerializeField] bool specialSkillTest;                         //インスペクタからスキルをテスト発動する
    [SerializeField]float _fieldEffectWaitSec;                      //ミサイルの始点から着弾までの時間(秒)
    [SerializeField] SkillConditionBase skillUseConditionValueBase; //発動条件基礎値
    [SerializeField] float skillUseConditionValue;                  //発動条件値

    /*Unitからのリンク*/
    [HideInInspector] public UnitController owner;                  //スキルを使用するユニット
    /*ギミックIconのリンク*/
    [HideInInspector] public int emitCount;                         //ギミックが現場に出ている数
    /*BGM用*/
    [HideInInspector] public string bgmName;                        //BGM名
    /// <summary>
    /// Filled from the master data in LoadingSkillParts for this skill's ID and level.
    /// </summary>
    [HideInInspector] public int bgmTurn;                           //BGMを再生するターン数

    /// <summary>フィールドエフェクトの待ち時間</summary>
    public float fieldEffectWaitSec
    {
        get
        {
            return _fieldEffectWaitSec;
        }
        private set
        {
            _fieldEffectWaitSec = value;
        }
    }

    /// <summary>
    /// Set at the start of LoadingSkillParts and passed to each part's Initialize.
    /// </summary>
    public MstCharacterSpecialSkill mstSpecialSkill { get; private set; }
    /// <summary>
    /// One-based level; chargeTurn and the skillPartsData index both subtract one from it.
    /// </summary>
    private int skillLevel;
    /// <summary>
    /// Copied from the first part at the end of skillPartsInitialize; the isOn...Type properties
    /// compare against it.
    /// </summary>
    private SkillBehaviour.TriggerType _triggerType;

    public SkillBehaviour.TriggerType triggerType
    {
        get
        {
            return _triggerType;
        }
        protected set 
        {
            _triggerType = value;
        }
    }

    /// <summary>スキルがユニットに当たったときのコールバック</summary>
    public Action<UnitController> onUnitSkillHit;

    /// <summary>スキルの1ターン目が終わったときのコールバック</summary>
    public Action onSkillEnd;

    /// <summary>
    /// Counts the parts that have reported their end since the last onSkillEnd call;
    /// OnPartsSkillEnd raises and resets it.
    /// </summary>
    private int skillPartsCount;
    /// <summary>
    /// Filled in skillPartsNum order by LoadingSkillParts. Every query and Emit goes through this
    /// list, so they need loading to have finished.
    /// </summary>
    private List<GameObject> specialSkillParts = new List<GameObject>();

    [ReadOnlyField] public GameObject touchedObject;

    /// <summary> スキルチャージターン </summary>
    public int chargeTurn
    {
        get
        {
            // Level 1 reads index 0; a level of 0, or one above the array length, throws
            // IndexOutOfRangeException.
            return this.skillChargeTurn[this.skillLevel - 1];
        }
    }

    /// <summary>
    /// Coroutine that builds the skill for one unit. It records the master data, level and owner,
    /// then requests every part asset at once, and each load callback instantiates its asset under
    /// this object. The loop below polls every frame until one instance exists per ID. The parts
    /// are then sorted and initialized, and only after that is this object handed to onLoaded.
    /// </summary>
    public IEnumerator LoadingSkillParts(MstCharacterSpecialSkill mstSkill, GameObject unit, int level, Action<SpecialSkillSetting> onLoaded)
    {
        this.mstSpecialSkill = mstSkill;
        this.skillLevel = level;

        // A null unit leaves owner as it was, and the parts then receive that value in
        // skillPartsInitialize.
        if (unit != null)
        {
            this.owner = unit.GetComponent<UnitController>();
        }

        /// Skill BGM
        if (mstSkill.bgm_name != null &&  !mstSkill.bgm_name.Equals(string.Empty))
        {
            bgmName = mstSkill.bgm_name;
        }
         
        bgmTurn = MstCharacterSpecialSkill.GetSpecialSkillBGMPlayingTurn(mstSkill.id, this.skillLevel);

        // Collects the instances in the order the loads complete, which need not match
        // skillPartsNum.
        List<UnityEngine.GameObject> skillPratsBufferList = new List<UnityEngine.GameObject>();

        for (int i = 0; i < skillPartsNum.Length; i += 1) 
        {
            // path is declared inside the loop body, so each callback captures and logs the path
            // for its own ID.
            var path = string.Format(specialSkillFormat, skillPartsNum[i]);
            SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<UnityEngine.GameObject>(path, (go) =>
            {
                // A missing asset logs an error and destroys this whole skill object instead of
                // adding an instance.
                if (go == null)
                {
                    UnityEngine.Debug.LogError("UnitFactory : assetNotfoud : " + path);
                    UnityEngine.Object.Destroy(gameObject);
                    return;
                }

                // Unity's overloaded == reports a destroyed object as null, so a callback that
                // arrives after this object was destroyed does nothing.
                if (this == null)
                {
                    return;
                }
                GameObject instance = Util.InstantiateTo(this.transform, go.gameObject);
                skillPratsBufferList.Add(instance);
            });
            
        }

        // Waits one frame per pass until every requested part has been added to the buffer.
        while (skillPratsBufferList.Count != skillPartsNum.Length)
        {
            yield return 0;
        }

        ///スキルの生成順番をスキルパーツの並びで初期化
        foreach(int partsNum in skillPartsNum)
        {
            // Rebuilds specialSkillParts in skillPartsNum order by matching names. Example: IDs
            // {16, 3} that loaded as [000003, 000016] end up as [000016, 000003]. Each match is
            // removed from the buffer, so a repeated ID takes a different instance each time.
            foreach(GameObject obj in skillPratsBufferList)
            {
                if (obj.name.Contains(string.Format(skillPartsNameFormat, partsNum)))
                {
                    specialSkillParts.Add(obj);
                    // The removal during foreach is followed straight by break, so the enumerator
                    // is never advanced after the list changes.
                    skillPratsBufferList.Remove(obj);
                    break;
                }
            }
        }

        ///スキルパーツ初期化完了まで待機
        yield return StartCoroutine(this.skillPartsInitialize(level));

        // onLoaded runs only after every part has its level data, so the caller can query this
        // object right away.
        onLoaded(this);

        yield return 0;
    }

    ///<summary>
    ///スキルパーツの初期化処理
    ///</summary>
    public IEnumerator skillPartsInitialize(int level)
    {
        // Holds the largest hitEffectWaitTime among the parts, gathered only when one of the part
        // IDs is 16.
        float maxWaitTime = 0;
        for (int i = 0; i < specialSkillParts.Count; i += 1)
        {
            SkillBehaviour skill = specialSkillParts[i].GetComponent<SkillBehaviour>();
            if (skill != null)
            {
                skill.owner = this.owner;
                skill.Initialize(mstSpecialSkill);
                if (this.skillPartsData.Length > 0)
                {
                    // Example: with 3 parts at level 2, parts 0, 1 and 2 take entries 3, 4 and 5.
                    // The array must therefore hold at least level times part count entries.
                    skillPartsData[(level-1) * specialSkillParts.Count + i].SkillDataSetting(skill);
                }

                //自傷ダメージパーツ(16)のWaitTimeを作成
                if (Array.IndexOf(skillPartsNum, 16) != -1)
                {
                    // The ID test does not depend on the current part, so when 16 is present every
                    // part's wait time takes part in the maximum, part 16 included. Each wait time
                    // is read after that part's level data was applied.
                    if (maxWaitTime < skill.hitEffectWaitTime)
                    {
                        maxWaitTime = skill.hitEffectWaitTime;
                    }
                }
            }
        }

        //自傷ダメージパーツを探してMaxwaitTime        
        GameObject selfDamageObj = Array.Find(specialSkillParts.ToArray(), (GameObject obj) =>
                                {
                                    return obj.name.Contains(string.Format(skillPartsNameFormat, 16));
                                });
        // The part whose name carries ID 16 receives the maximum. For example, wait times 0.5, 1.2
        // and 0.8 give it 1.2 through SetHitEffectWaitTime; without such a part, nothing is
        // changed.
        if (selfDamageObj != null)
        {
            SkillBehaviour selfDamageParts = selfDamageObj.GetComponent<SkillBehaviour>();
            if (selfDamageParts != null)
            {
                selfDamageParts.SetHitEffectWaitTime(maxWaitTime);
            }
        }

        // The skill's trigger type comes from the first part alone.
        triggerType = specialSkillParts[0].GetComponent<SkillBehaviour>().triggerType;
        yield return 0;
    }

    /// <summary>
    /// スキルパーツのIDを取得
    /// </summary>
    /// <param name="count">番目</param>
    /// <returns>スキルパーツのID</returns>
    public int GetSkillPartsID(int count)
    {
        // Counts at or past the length give 0 instead of throwing.
        if (count < skillPartsNum.Length)
        {
            return skillPartsNum[count];
        }

        return 0;
    }

    /// <summary>
    /// スキルパーツの名前を取得
    /// </summary>
    /// <param name="count">番目</param>
    /// <returns>スキルパーツの名前</returns>
    public string GetSkillPartsName(int count)
    {
        // Reads the instantiated object's name, so real names only appear after loading; past the
        // end it returns NONE.
        if (count < specialSkillParts.Count)
        {
            return specialSkillParts[count].name;
        }
        return "NONE";
    }

    /// <summary>
    /// スキルパーツのユニットコールバック
    /// </summary>
	public void SetCallbackUnitSkillHit(System.Action<UnitController> onUnitSkillHit)
    {
        // Only the first part gets the callback; Emit does the same with onUnitSkillHit.
        specialSkillParts[0].GetComponent<SkillBehaviour>().onUnitSkillHit = onUnitSkillHit;
    }

    /// <summary>
    /// スキルパーツのスキルエリア取得
    /// </summary>
    public SkillArea GetSpecialSkillArea()
    {
        // This getter and the ones below read specialSkillParts[0], so they assume loading has
        // finished and that the first part carries a SkillBehaviour.
        return specialSkillParts[0].GetComponent<SkillBehaviour>().area;
    }

    /// <summary>
    /// スキルパーツのスキルレンジ取得
    /// </summary>
    public float GetSKillRange()
    {
        return specialSkillParts[0].GetComponent<SkillBehaviour>().range;
    }

    /// <summary>
    /// スキルパーツのスキルヒットパーツリザルト取得
    /// </summary>
    public SkillHitResult GetSkillHitResult()
    {
        return specialSkillParts[0].GetComponent<SkillBehaviour>().hitResult;
    }

    /// <summary>
    /// スキルパーツのフィルター取得
    /// </summary>
    public SkillHitFilter GetSkillHitFilter()
    {
        return specialSkillParts[0].GetComponent<SkillBehaviour>().hitFillter;
    }

    /// <summary>
    /// ミサイルスキルのツリーの本数取得
    /// </summary>
    public int GetSkillTreeNum()
    {
        return specialSkillParts[0].GetComponent<SkillBehaviour>().treeNum;
    }

    /// <summary>
    /// スキルパーツの角度取得
    /// </summary>
    public float GetSkillAngleDegree()
    {
        return specialSkillParts[0].GetComponent<SkillBehaviour>().angleDegree;
    }

    /// <summary>
    /// スキルパーツのディグリーインターバル取得
    /// </summary>
    public float GetSkillDegreeInterval()
    {
        return specialSkillParts[0].GetComponent<SkillBehaviour>().degreeInterval;
    }

    /// <summary>
    /// 発動タイプがタッチ場合trueを返す
    /// </summary>
    public bool isOnTouchType { get { return triggerType == SkillBehaviour.TriggerType.Touch; } }

    /// <summary>
    /// 発動タイプがタップ場合trueを返す
    /// </summary>
    public bool isOnTapType { get { return triggerType == SkillBehaviour.TriggerType.Tap; } }

    /// <summary>
    /// 発動タイプがショット場合trueを返す
    /// </summary>
    public bool isOnShotType { get { return triggerType == SkillBehaviour.TriggerType.Shot; } }

    /// <summary>
    /// 発動タイプがレーザーの場合trueを返す
    /// </summary>
    public bool isOnLaserType { get { return triggerType == SkillBehaviour.TriggerType.Laser; } }

    /// <summary>
    /// 発動タイプが移動後ショットの場合true
    /// </summary>
    public bool isOnMoveAfterShotType { get { return triggerType == SkillBehaviour.TriggerType.MoveAfterShot; } }

    /// <summary>
    /// 発動タイプが移動後ギミック配置の場合true
    /// </summary>
    public bool isOnMoveGimmickPutType { get { return triggerType == SkillBehaviour.TriggerType.MoveGimmickPut; } }

    /// <summary>
    /// スキルに自ユニットが当たる判定か取得
    /// </summary>
    public bool CanHitOwnUnitSkill()
    {
        // Needs canHitUnit plus the own-side flag on the first part; a first part without
        // SkillBehaviour gives false, as in the checks below.
        SkillBehaviour partsSkill = specialSkillParts[0].GetComponent<SkillBehaviour>();
        if (partsSkill != null)
        {
            return partsSkill.hitFillter.canHitUnit && partsSkill.hitFillter.canHitOwnSide;
        }
        return false;
    }

    /// <summary>
    /// スキルに敵ユニットが当たる判定か取得
    /// </summary>
    public bool CanHitAntiUnitSkill()
    {
        SkillBehaviour partsSkill = specialSkillParts[0].GetComponent<SkillBehaviour>();
        if (partsSkill != null)
        {
            return partsSkill.hitFillter.canHitUnit && partsSkill.hitFillter.canHitAntiSide;
        }
        return false;
    }

    /// <summary>
    /// スキルがスタン付与か判定を取得
    /// </summary>
    public bool IsStunUnitHitSkill()
    {
        SkillBehaviour partsSkill = specialSkillParts[0].GetComponent<SkillBehaviour>();
        if (partsSkill != null)
        {
            // The result depends only on the first part's value target: Revive or ReviveTurnCure
            // gives true.
            return partsSkill.hitResult.valueTarget == SkillHitResult.ValueTarget.Revive ||
                partsSkill.hitResult.valueTarget == SkillHitResult.ValueTarget.ReviveTurnCure;
        }
        return false;
    }

    /// <summary>
    /// ユニットピックアップスキルか取得
    /// </summary>
    public bool IsHitUnitPickUpSkill()
    {
        // Any part with UnitPickUp makes the result true, and later parts cannot reset it.
        bool isPickUp = false;
        foreach(GameObject obj in specialSkillParts)
        {
            SkillBehaviour partsSkill = obj.GetComponent<SkillBehaviour>();
            if (partsSkill != null && partsSkill.hitFillter.pluralType == SkillHitFilter.PluralType.UnitPickUp)
            {
                isPickUp = true;
            }
        }
        return isPickUp;
    }

    /// <summary>
    /// 敵ユニットピックアップスキルか取得
    /// </summary>
    public bool IsPickUpEnemyUnit()
    {
        // The pickup condition is rechecked over all parts on each pass, not for this part alone.
        // Each part that can hit units overwrites the result, so the last such part decides, and a
        // part hitting only the anti side gives true.
        bool isPickUpEnemyUnit = false;
        foreach(GameObject obj in specialSkillParts)
        {
            SkillBehaviour partsSkill = obj.GetComponent<SkillBehaviour>();
            if (partsSkill != null &&
                (IsHitUnitPickUpSkill() || IsHealthAndDamageSkill())
               )
            {
                //ユニットに当たるスキルか
                if (partsSkill.hitFillter.canHitUnit)
                {
                    isPickUpEnemyUnit = partsSkill.hitFillter.canHitAntiSide && !partsSkill.hitFillter.canHitOwnSide;
                }
            }
        }
        return isPickUpEnemyUnit;
    }

    /// <summary>
    /// 自ユニットピックアップスキルか取得
    /// </summary>
    public bool IsPickUpOwnUnit()
    {
        // Same scan as IsPickUpEnemyUnit; the result is true when the last unit-hitting part hits
        // only the own side.
        bool isPickUpOwnUnit = false;
        foreach(GameObject obj in specialSkillParts)
        {
            SkillBehaviour partsSkill = obj.GetComponent<SkillBehaviour>();
            if (partsSkill != null &&
                (IsHitUnitPickUpSkill() || IsHealthAndDamageSkill())
               )
            {
                //ユニットに当たるスキルか
                if (partsSkill.hitFillter.canHitUnit)
                {
                    isPickUpOwnUnit = !partsSkill.hitFillter.canHitAntiSide && partsSkill.hitFillter.canHitOwnSide;
                }
            }
        }
        return isPickUpOwnUnit;
    }

    /// <summary>
    /// 全ユニットピックアップスキルか取得
    /// </summary>
    public bool IsPickUpAllUnit()
    {
        // Same scan again; the result is true when the last unit-hitting part hits both sides.
        bool isPickUpAllUnit = false;
        foreach(GameObject obj in specialSkillParts)
        {
            SkillBehaviour partsSkill = obj.GetComponent<SkillBehaviour>();
            if (partsSkill != null &&
                (IsHitUnitPickUpSkill() || IsHealthAndDamageSkill())
               )
            {
                //ユニットに当たるスキルか
                if (partsSkill.hitFillter.canHitUnit)
                {
                    isPickUpAllUnit = partsSkill.hitFillter.canHitAntiSide && partsSkill.hitFillter.canHitOwnSide;
                }
            }
        }
        return isPickUpAllUnit;
    }

    /// <summary>
    /// 次ターンダメージ付与のスキルか取得
    /// </summary>
    public bool IsAdditionalDamageSkill()
    {
        // Any part whose value target is AdditionalDamage makes the result true;
        // EmitAdditionalDamage fires exactly those parts.
        bool isAdditionalDamge = false;
        foreach(GameObject obj in specialSkillParts)
        {
            SkillBehaviour partsSkill = obj.GetComponent<SkillBehaviour>();
            if (partsSkill != null && partsSkill.hitResult.valueTarget == SkillHitResult.ValueTarget.AdditionalDamage)
            {
                isAdditionalDamge = true;
            }
        }
        return isAdditionalDamge;
    }

    /// <summary>
    /// 弱体スキルか取得
    /// </summary>
    public bool IsHealthAndDamageSkill()
    {
        // Any HealthAndDamage part makes the result true; the three pickup checks above also
        // accept such skills.
        bool isAilment = false;
        foreach(GameObject obj in specialSkillParts)
        {
            SkillBehaviour partsSkill = obj.GetComponent<SkillBehaviour>();
            if (partsSkill != null && partsSkill.hitResult.valueTarget == SkillHitResult.ValueTarget.HealthAndDamage)
            {
                isAilment = true;
            }
        }
        return isAilment;
    }

    public CharacterType[] GetFillteringCharacterType()
    {
        // Stays null when no part has the HealthAndDamage value target; with several such parts,
        // the last one's hittable types are returned.
        CharacterType[] characterType = null;
        foreach(GameObject obj in specialSkillParts)
        {
            SkillBehaviour partsSkill = obj.GetComponent<SkillBehaviour>();
            if (partsSkill != null && partsSkill.hitResult.valueTarget == SkillHitResult.ValueTarget.HealthAndDamage)
            {
                characterType = partsSkill.hitFillter.unitFilter.hittableCharacterTypes;
            }
        }
        return characterType;
    }

    /// <summary>
    /// 自ユニットの向きを考慮するスキルか
    /// </summary>
    public bool IsOwnerAngleSkill()
    {
        //自ユニットの向きを考慮するスキルか
        SkillBehaviour partsSkill = specialSkillParts[0].GetComponent<SkillBehaviour>();
        // This check and the three below compare the first part's angleMode to one mode each, and
        // return false when that part has no SkillBehaviour.
        if (partsSkill != null)
        {
            return (partsSkill.angleMode == SkillBehaviour.AngleMode.OwnerAngle);
        }
        return false;
    }

    /// <summary>
    /// オーバーフィールドスキルか
    /// </summary>
    public bool IsOverFieldSkill()
    {
        SkillBehaviour partsSkill = specialSkillParts[0].GetComponent<SkillBehaviour>();
        if (partsSkill != null)
        {
            return (partsSkill.angleMode == SkillBehaviour.AngleMode.Field);
        }
        return false;
    }

    /// <summary>
    /// 自エリアアタックスキルか
    /// </summary>
    public bool IsOwnDefenceAreaSkill()
    {
        SkillBehaviour partsSkill = specialSkillParts[0].GetComponent<SkillBehaviour>();
        if (partsSkill != null)
        {
            return (partsSkill.angleMode == SkillBehaviour.AngleMode.OwnDefenceArea);
        }
        return false;
    }

    /// <summary>
    /// 敵エリアアタックスキルか
    /// </summary>
    public bool IsEnemyDefenceAreaSkill()
    {
        SkillBehaviour partsSkill = specialSkillParts[0].GetComponent<SkillBehaviour>();
        if (partsSkill != null)
        {
            return (partsSkill.angleMode == SkillBehaviour.AngleMode.EnemyDefenceArea);
        }
        return false;
    }

    /// <summary>
    /// スキルのフィールドエフェクトがあるか取得
    /// </summary>
    public bool HasSkillFieldEffectPrefab()
    {
        SkillBehaviour skill = specialSkillParts[0].GetComponent<SkillBehaviour>();
        if (skill != null)
        {
           // The effect checks delegate to the first part; the Get...Prefab methods below use the
           // same test before looking up the prefab.
           return skill.HasSkillFieldEffect();
        }
        return false;
    }

    /// <summary>
    /// スキルの中心エフェクトがあるか取得
    /// </summary>
    public bool HasSkillCenterEffectPrefab()
    {
        SkillBehaviour skill = specialSkillParts[0].GetComponent<SkillBehaviour>();
        if (skill != null)
        {
            return skill.HasSkillCenterEffect();
        }
        return false;
    }

    /// <summary>
    /// スキルのカメラエフェクトがあるか取得
    /// </summary>
    public bool HasSkillCameraEffectPrefab()
    {
        SkillBehaviour skill = specialSkillParts[0].GetComponent<SkillBehaviour>();
        if (skill != null)
        {
            return skill.HasSkillCameraEffect();
        }
        return false;
    }

    /// <summary>
    /// スキルのフィールドエフェクト取得
    /// </summary>
    public GameObject GetSkillFieldEffectPrefab()
    {
        GameObject fieldEffectPrefab = null;
        SkillBehaviour skill = specialSkillParts[0].GetComponent<SkillBehaviour>();
        if (skill != null && skill.HasSkillFieldEffect())
        {
            // The prefab is resolved by its GUID among those already loaded by SharedPrefabBattle;
            // without a field effect, the method returns null.
            fieldEffectPrefab = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.GetLoadedPrefabFromGUID(skill.GetSkillFieldEffect().guid);
        }

        return fieldEffectPrefab;
    }

    /// <summary>
    /// スキルの中心エフェクト取得
    /// </summary>
    public GameObject GetSkillCenterEffectPrefab()
    {
        GameObject screenEffectPrefab = null;
        SkillBehaviour skill = specialSkillParts[0].GetComponent<SkillBehaviour>();
        if (skill != null && skill.HasSkillCenterEffect())
        {
            screenEffectPrefab = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.GetLoadedPrefabFromGUID(skill.GetSkillCenterEffect().guid);
        }

        return screenEffectPrefab;
    }

    /// <summary> スキルの中心を取得 </summary>
    public Vector3 GetSkillCenterPosition()
    {
        SkillBehaviour skill = specialSkillParts[0].GetComponent<SkillBehaviour>();
        if(skill != null)
        {
            // The first part computes the center from this object's local z rotation in Euler
            // angles.
            return skill.GetSkillCenterPosition(this.transform.localEulerAngles.z);
        }
        return Vector3.zero;
    }

    /// <summary> スキルの範囲を取得 </summary>
    public SkillArea GetSkillArea()
    {
        SkillBehaviour skill = specialSkillParts[0].GetComponent<SkillBehaviour>();
        if (skill != null)
        {
            // Same result as GetSpecialSkillArea, but returns null when the first part has no
            // SkillBehaviour.
            return skill.area;
        }
        return null;
    }

    /// <summary>
    /// スキルのカメラエフェクト取得
    /// </summary>
    public GameObject GetSkillCameraEffectPrefab()
    {
        GameObject cameraEffectPrefab = null;
        SkillBehaviour skill = specialSkillParts[0].GetComponent<SkillBehaviour>();
        if (skill != null && skill.HasSkillCameraEffect())
        {
            cameraEffectPrefab = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.GetLoadedPrefabFromGUID(skill.GetSkillCameraEffect().guid);
        }
        return cameraEffectPrefab;
    }

    /// <summary>
    /// スキルのギミックが陣かを取得
    /// </summary>
    public Prefab GetJinGimmickPrefab()
    {
        // Only the first part that has a gimmick prefab is examined. That prefab is instantiated
        // at this object's position, checked for a GimmickJinController anywhere in its children,
        // and destroyed. The prefab is returned when the controller exists, and null otherwise.
        Prefab jinGimickPrefab = null;
        foreach(GameObject obj in specialSkillParts)
        {
            SkillBehaviour skill = obj.GetComponent<SkillBehaviour>();
            if (skill != null)
            {
                Prefab gimmickPrefab = skill.GetGimmickPrefab();
                if (gimmickPrefab != null)
                {
                    GameObject instantiatedGimmick = (GameObject)UnityEngine.Object.Instantiate
                        (gimmickPrefab.gameObject, this.transform.position, Quaternion.Euler(Vector3.zero));

                    //陣かチェック
                    GimmickJinController jinController = instantiatedGimmick.GetComponentInChildren<GimmickJinController>();
                    if (jinController != null)
                    {
                        jinGimickPrefab = gimmickPrefab;
                    }
                    // Object.Destroy takes effect at the end of the frame, so the temporary
                    // instance still exists until then.
                    UnityEngine.Object.Destroy(instantiatedGimmick);
                    break;
                }
            }
        }
        return jinGimickPrefab;
    }

    /// <summary>
    /// スキルパーツの角度モードを取得
    /// </summary>
    public SkillBehaviour.AngleMode getAngleMode()
    {
        return this.specialSkillParts[0].GetComponent<SkillBehaviour>().angleMode;
    }

    /// <summary>
    /// skillのparrentをSpecialSkillSettingの最初のスキルに設定する
    /// </summary>
	public void SkillAreaParentSetting(GameObject obj)
    {
        // The object becomes a child of the first part with zero local rotation, so from then on
        // it takes that part's rotation.
        obj.transform.parent = this.specialSkillParts[0].transform;
        obj.transform.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// 発動条件を適用したか
    /// </summary>
    /// <returns></returns>
    public bool HasSkillUseCondition()
    {
        // Any base other than None counts as having a use condition.
        if (this.skillUseConditionValueBase != SkillConditionBase.None)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 発動条件基礎値を取得
    /// </summary>
    /// <returns></returns>
    public SkillConditionBase GetSkillUseConditionValueBase()
    {
        return this.skillUseConditionValueBase;
    }

    /// <summary>
    /// 発動条件値を取得
    /// </summary>
    /// <returns></returns>
    public float GetSkillUseConditionValue()
    {
        return this.skillUseConditionValue;
    }

    /// <summary>
    /// Serialized, and only exposed through the getter below.
    /// </summary>
    [SerializeField] private UnityEngine.Color32 skillAreaColor;
    public UnityEngine.Color32 GetSkillAreaColor()
    {
        return this.skillAreaColor;
    }

    ///<summary>
    /// 各スキルパーツの発動メソッド
    ///</summary>
    public void Emit(GameObject touched)
    {
        //スキル終了時コールバックを各パーツごとに行うため関数を設定
        foreach(GameObject obj in specialSkillParts){
            // Every part's end is routed to OnPartsSkillEnd before anything is emitted, so no
            // part's end goes uncounted.
            obj.GetComponent<SkillBehaviour>().onSkillEnd = OnPartsSkillEnd;
        }

        // The hit callback reaches only the first part, and a null callback leaves any earlier one
        // on that part.
        if (onUnitSkillHit != null) {
            specialSkillParts[0].GetComponent<SkillBehaviour>().onUnitSkillHit = onUnitSkillHit;
        }

        foreach (GameObject obj in specialSkillParts)
        {
            SkillBehaviour skill = obj.GetComponent<SkillBehaviour>();
            if (skill != null)
            {
                // Parts are emitted in list order, one after another within the same call.
                skill.Emit(touched);
            }
        }
    }

    public void ResetFirstHIt()
    {
        foreach(GameObject obj in specialSkillParts)
        {
            SkillBehaviour skill = obj.GetComponent<SkillBehaviour>();
            if (skill != null)
            {
                skill.firstHit = false;
            }
        }
    }

    private void OnPartsSkillEnd()
    {
        // Example with three parts: the third end call makes the count 3, which matches the list
        // size, so the count goes back to 0 and onSkillEnd is called.
        skillPartsCount += 1;
        if (skillPartsCount == specialSkillParts.Count)
        {
            if (onSkillEnd != null)
            {
                skillPartsCount = 0;
                onSkillEnd();
            }
        }
    }

    public IEnumerator EmitAdditionalDamage()
    {
        foreach (GameObject obj in specialSkillParts)
        {
            SkillBehaviour skill = obj.GetComponent<SkillBehaviour>();
            if (skill != null)
            {
                if (skill.hitResult.valueTarget == SkillHitResult.ValueTarget.AdditionalDamage)
                {
                    // The parts' coroutines are started on this object; this method yields once
                    // and does not wait for them to finish.
                    StartCoroutine(skill.EmitAdditionalDamage());  
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// ギミック配置完了数のリセット
    /// </summary>
    public void ResetEmitCount()
    {
        this.emitCount = 0;
    }

    public bool IsFirstHit_Touch()
    {
        // True as soon as one part is both Touch-triggered and uses the TouchUnit plural type.
        bool isFirstHit = false;
        foreach (GameObject obj in specialSkillParts)
        {
            SkillBehaviour skill = obj.GetComponent<SkillBehaviour>();
            if (skill != null
                && skill.triggerType == SkillBehaviour.TriggerType.Touch
                && skill.hitFillter.pluralType == SkillHitFilter.PluralType.TouchUnit)
            {
                isFirstHit = true;
                break;
            }
        }
        
        return isFirstHit;
    }

	public void SpecialSkillValueSetting()
	{
        foreach (GameObject obj in specialSkillParts)
        {
            SkillBehaviour skill = obj.GetComponent<SkillBehaviour>();
            if (skill != null)
            {
                // Only parts whose value base depends on battle state are recalculated here; a
                // None base keeps its value.
                switch (skill.hitResult.valueBase)
                {
                    case SkillHitResult.ValueBase.None:
                        //継続スキル用--処理なし--
                        break;
                    case SkillHitResult.ValueBase.SelfHP:
                        // SelfHP passes the owner's current hp and buffered maximum hp, so owner
                        // must be set.
                        skill.SetSkillValue(this.owner.unit.hp, this.owner.unit.bufferedMaxHp, skill.hitResult.valueTarget, skill.hitResult.health.ailmentKind);
                        break;
                    case SkillHitResult.ValueBase.OwnSideUnitCount:
                        Party ownParty = null;
                        // When owner.isLatter is true, the match's anti party serves as the own
                        // party here, and the own party serves as the anti party in the case
                        // below.
                        if (this.owner.isLatter)
                        {
                            //ラター陣営の時は敵陣にする
                            ownParty = SingletonMonoBehaviour<BattleController>.Instance.battle.match.GetAntiParty();
                        }
                        else
                        {
                            ownParty = SingletonMonoBehaviour<BattleController>.Instance.battle.match.GetOwnParty();
                        }

                        skill.SetSkillValue_Party(ownParty, skill.hitResult.valueTarget, skill.hitResult.health.ailmentKind);
                        break;
                    case SkillHitResult.ValueBase.AntiSideUnitCount:
                        Party antiParty = null;
                        if (this.owner.isLatter)
                        {
                            //ラター陣営の時は自陣にする
                            antiParty = SingletonMonoBehaviour<BattleController>.Instance.battle.match.GetOwnParty();
                        }
                        else
                        {
                            antiParty = SingletonMonoBehaviour<BattleController>.Instance.battle.match.GetAntiParty();
                        }

                        skill.SetSkillValue_Party(antiParty, skill.hitResult.valueTarget, skill.hitResult.health.ailmentKind);
                        break;
                    default:
                        break;
                }
            }

        }
    }

    public void PutGimmick()
    {
        foreach (GameObject obj in specialSkillParts)
        {
            SkillBehaviour skill = obj.GetComponent<SkillBehaviour>();
            if (skill != null && skill.triggerType == SkillBehaviour.TriggerType.MoveGimmickPut)
            {
                // Each MoveGimmickPut part starts placing at the owner's current position with no
                // rotation.
                StartCoroutine(skill.InstantiateHitOrGimmick(this.owner.transform.position, Quaternion.identity));
            }
        }
    }

    /// <summary>
    /// ギミック配置する間隔距離取得
    /// </summary>
    public float GetGimmickPutDistance()
    {
        // Returns 0 when no part is MoveGimmickPut; with several, the last one's distance wins.
        float gimmickPutDistance = 0;
        foreach (GameObject obj in specialSkillParts)
        {
            SkillBehaviour skill = obj.GetComponent<SkillBehaviour>();
            if (skill != null && skill.triggerType == SkillBehaviour.TriggerType.MoveGimmickPut)
            {
                gimmickPutDistance = skill.gimmickPutDistance;
            }
        }
        return gimmickPutDistance;
    }

	public UnitController[] GetWillHitUnit(List<UnitController> units)
	{
        UnitController[] hitTargets;
        // Outside Solo mode, only units still listed in battle.allUnits are kept, in allUnits
        // order. Example: units {A, B} with only B in allUnits gives [B]. Solo mode returns the
        // given list as it is.
        if (SingletonMonoBehaviour<BattleController>.Instance.battle.setting.questMode != QuestMode.Solo)
        {
            List<UnitController> survivalUnits = new List<UnitController>();
            //削除発動したユニットはAllUnitsから除外される
            foreach (var unit in SingletonMonoBehaviour<BattleController>.Instance.battle.allUnits)
            {
                if (units.Contains(unit))
                {
                    survivalUnits.Add(unit);
                }
            }
            hitTargets = survivalUnits.ToArray();
        }
        else
        {
            hitTargets = units.ToArray();
        }

        return hitTargets;
	}

	void OnValidate()
	{
        // Unity calls OnValidate in the editor when inspector values change, so ticking the test
        // box fires every part once and then unticks the box.
        if (specialSkillTest)
        {
            DebugEmit();
            specialSkillTest = false;
        }
	}

	public void DebugEmit()
	{
        foreach (GameObject obj in specialSkillParts)
        {
            obj.GetComponent<SkillBehaviour>().DebugEmit();
        }
	}

    /// <summary> スキルの発動条件の基礎値 </summary>
    public enum SkillConditionBase
    {
        /// <summary>
        /// HasSkillUseCondition treats None as having no condition.
        /// </summary>
        None = 0,                       // なし
        SelfHpHigher = 1,               // 自ユニットのHPが指定値以上
        SelfHpLower = 2,                // 自ユニットのHPが指定値以下
        PartyUnitRetreated = 3,         // 味方ユニットのやられた数が指定値以上
        OwnCastleHpHigher = 4,          // 自城のHPが指定値以上
        OwnCastleHpLower = 5,           // 自城のHPが指定値以下
    }
}
