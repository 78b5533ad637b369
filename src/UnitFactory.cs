/*
 * Builds a unit's GameObject from asset bundles. CreateUnit makes a throwaway GameObject that
 * hosts a factory, and the factory runs CreateUnitRoutine. The routine first requests the unit
 * prefab, then the special and combo skill prefabs for any skill whose master record is found. It
 * waits up to 90 seconds for those loads and instantiates everything under the unit, adding the
 * smash skill, a tap target, an aura and any initial buff. It then passes the UnitController to
 * the callback and destroys the factory object. A failed asset load goes through FailLoad instead,
 * which reports null and destroys the factory.
 */
using UnityEngine;
using System.Collections;
using System;
using UniRx;
using static Battle;

public class UnitFactory : MonoBehaviour
{
    /// <summary>
    /// Ids are zero-padded to six digits, so assetID 42 gives "Units/Unit000042".
    /// </summary>
    private const string format = "Units/Unit{0:000000}";
    private const string specialSkillFormat = "Skills/SpecialSkills/SpecialSkillSet{0:000000}";
    private const string comboSkillFormat = "Skills/ComboSkills/ComboSkill{0:000000}";

    // アセットで細かくやるとセッティングが大変そうなので、ここにコードで書いておく
    private const float TAP_COLLIDER_RADIUS = 0.7f;

    /// <summary>
    /// This blocks a second run of the routine on the same factory. CreateUnit makes a new factory
    /// for each build.
    /// </summary>
    private bool loading;

    private GameObject unitAsset;
    private GameObject turnSkillAsset;
    private GameObject comboSkillAsset;
    private GameObject smashAsset;

    /// <summary>
    /// The callback is kept in a field so that FailLoad, called from an asset-load callback, can
    /// report null to the caller.
    /// </summary>
    private Action<UnitController> onLoadedCallback;

    private void FailLoad()
    {
        // The field is cleared before the call, so FailLoad reports null at most once even if
        // several asset loads fail.
        var callback = onLoadedCallback;
        onLoadedCallback = null;
        if (callback != null) callback(null);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Each subscription starts a new build, emits one controller (null for a null unit) and
    /// completes, or errors if an asset is missing. Disposing does not stop the build.
    /// </summary>
    public static IObservable<UnitController> CreateUnitController(Unit unit, bool isLatter)
    {
        return Observable.Create<UnitController>(observer =>
        {
            CreateUnit(unit, isLatter, uc =>
            {
                // A null controller is a normal result for a null unit, but for a real unit it
                // means FailLoad ran.
                if (unit != null && uc == null)
                {
                    observer.OnError(new Exception("UnitFactory : unit asset not found"));
                    return;
                }
                observer.OnNext(uc);
                observer.OnCompleted();
            });
            return Disposable.Empty;
        });
    }
    private static void CreateUnit(Unit unit, bool isLatter, Action<UnitController> onLoaded)
    {
        // A null unit is answered at once with null, and no factory object is created.
        if (unit == null)
        {
            if (onLoaded != null) onLoaded(null);
            return;
        }

        var go = new GameObject("UnitFactory");
        var factory = go.AddComponent<UnitFactory>();
        // The callback is stored for the failure path and also passed to the routine for the
        // success path.
        factory.onLoadedCallback = onLoaded;
        factory.StartCoroutine(factory.CreateUnitRoutine(unit, isLatter, onLoaded));
    }

    private IEnumerator CreateUnitRoutine(Unit unit, bool isLatter, Action<UnitController> onLoaded)
    {
        if (loading) yield break;
        loading = true;

        LoadUnit(unit);

        Debug.Log("try load specialSkill : " + unit.turnSkillID);
        // An id of 0 means no skill and is skipped quietly. A nonzero id with no master record
        // logs an error, and the unit is built without that skill.
        var mstTurnSkill = MstCharacterSpecialSkill.FindByID(unit.turnSkillID);
        if (mstTurnSkill != null)
        {
            LoadTurnSkill(mstTurnSkill);
        }
        else if (unit.turnSkillID != 0)
        {
            Debug.LogError("special skill prefab not found.");
        }

        Debug.Log("try load comboSkill : " + unit.comboSkillID);
        var mstComboSkill = MstCharacterComboSkill.FindByID(unit.comboSkillID);
        if (mstComboSkill != null)
        {
            LoadComboSkill(mstComboSkill);
        }
        else if (unit.comboSkillID != 0)
        {
            Debug.LogError("combo skill prefab not found.");
        }

        // A skill asset counts toward the wait condition only if its master record was found, so a
        // unit with no skills waits only for unitAsset.
        yield return new TimeoutWait(this, () => unitAsset != null && (mstTurnSkill == null || turnSkillAsset != null) && (mstComboSkill == null || comboSkillAsset != null), 90.0f).coroutine;

        var unitObject = (GameObject)Instantiate(unitAsset);
        unitObject.name = string.Format("Unit{0:000000}", unit.assetID);

        SpecialSkillSetting turnSkill = null;
        SkillBehaviour comboSkill = null;
        SkillBehaviour smash = null;

        if (mstTurnSkill != null)
        {
            // Special skill setup loads its parts asynchronously. turnSkill is assigned through
            // the callback before the coroutine finishes, and only then is it parented.
            yield return StartCoroutine(InstantiateSpecialSkill(turnSkillAsset, mstTurnSkill, unit.turnSkillLevel, unitObject, result =>
            {
                turnSkill = result;
            }));
            turnSkill.transform.parent = unitObject.transform;
            turnSkill.transform.localPosition = Vector3.zero;
        }

        if (mstComboSkill != null)
        {
            comboSkill = InstantiateComboSkill(comboSkillAsset, mstComboSkill);
            comboSkill.transform.parent = unitObject.transform;
            comboSkill.transform.localPosition = Vector3.zero;
        }

        if (smashAsset == null)
        {
            // The smash object is created under the factory's transform and then reparented to the
            // unit, which moves it off the factory object that is destroyed at the end.
            smashAsset = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.InstantiateSmash(transform);
            smash = smashAsset.GetComponent<SkillBehaviour>();
            smash.owner = unitObject.GetComponent<UnitController>();
            smash.transform.parent = unitObject.transform;
            smash.transform.localPosition = Vector3.zero;
        }

        var unitController = unitObject.GetComponent<UnitController>();
        unitController.Initialize(unit, isLatter);
        unitController.SetSkill(turnSkill, comboSkill, smash);

        GenerateObjectForUnitTap(unitObject);

        // オーラ付与
        var characterAura = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.InstantiateCharacterAura(unitController.transform, unitController.unit.rarity, unitController.isEnemy);
        var adjuster = characterAura.AddComponent<ObjectDirectionAdjuster>();

        unitController.SetCharacterAura(characterAura);

        // unitの方向がこのタイミングで決まるのでこれで初期rotationが固定される
        adjuster.direction = Vector3.zero;
        adjuster.Update();

        // The initial buff is applied before the callback, so the caller receives a unit that
        // already carries it.
        yield return StartCoroutine(LoadInitialBuffRoutine(unitController));

        if (onLoaded != null) onLoaded(unitController);

        // 処理が終わったのでこのFactoryは削除する
        Destroy(this.gameObject);
    }

    private IEnumerator InstantiateSpecialSkill(GameObject skillAsset, MstCharacterSpecialSkill mstSkill, int level, GameObject unit, Action<SpecialSkillSetting> onLoaded)
    {
        var go = (GameObject)Instantiate(skillAsset);
        go.name = skillAsset.name + "(Clone)";

        var skill = go.GetComponent<SpecialSkillSetting>();

        yield return StartCoroutine(skill.LoadingSkillParts(mstSkill, unit, level, result => {
            onLoaded(result);
        }));
        yield return 0;
    }

    private SkillBehaviour InstantiateComboSkill(GameObject skillAsset, MstCharacterComboSkill mstSkill)
    {
        var go = (GameObject)Instantiate(skillAsset);
        go.name = skillAsset.name + "(Clone)";

        var skill = go.GetComponent<SkillBehaviour>();
        skill.Initialize(mstSkill);

        return skill;
    }

    private IEnumerator LoadInitialBuffRoutine(UnitController unitController)
    {
        // A null initialBuffID means the character has no starting buff.
        if (unitController.unit.character.initialBuffID == null) yield break;

        var buffID = unitController.unit.character.initialBuffID.Value;
        BattleInitialBuffSetting buffSetting = null;
        // For example, buffID 7 loads "InitialBuff/InitialBuff000007".
        SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<GameObject>(string.Format("InitialBuff/InitialBuff{0:000000}", buffID), go =>
        {
            buffSetting = go.GetComponent<BattleInitialBuffSetting>();
        });
        yield return new TimeoutWait(this, () => buffSetting != null, 60.0f).coroutine;

        // The health from the buff prefab is applied at the start step, after the wait has seen
        // buffSetting become non-null.
        unitController.healthController.SetUnitHealthOnStartStep(buffSetting.health);
    }

    private void LoadUnit(Unit unit)
    {
        var path = string.Format(format, unit.assetID);
        Debug.Log("try load : " + path);
        SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<GameObject>(path, go =>
        {
            if (go == null)
            {
                Debug.LogError("UnitFactory : assetNotfoud : " + path);
                // A missing asset reports a null controller and destroys the factory object, which
                // ends the coroutine that hosts the build.
                FailLoad();
            }
            this.unitAsset = go;
        });
    }

    private void LoadTurnSkill(MstCharacterSpecialSkill mstSkill)
    {
        // The master skill id forms the path, so id 15 gives
        // "Skills/SpecialSkills/SpecialSkillSet000015".
        var path = string.Format(specialSkillFormat, mstSkill.id);
        SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<GameObject>(path, go =>
        {
            if (go == null)
            {
                Debug.LogError("UnitFactory : assetNotfoud : " + path);
                FailLoad();
            }
            this.turnSkillAsset = go;
        });
    }

    private void LoadComboSkill(MstCharacterComboSkill mstSkill)
    {
        var path = string.Format(comboSkillFormat, mstSkill.id);
        SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<GameObject>(path, go =>
        {
            if (go == null)
            {
                Debug.LogError("UnitFactory : assetNotfoud : " + path);
                FailLoad();
            }
            this.comboSkillAsset = go;
        });
    }

    private void GenerateObjectForUnitTap(GameObject unitObject)
    {
        var obj = new GameObject("ForUnitTap");
        obj.layer = 26;

        // UnitTapを付与
        var unitTap = obj.AddComponent<UnitTap>();
        // The tap object points back to this unit's controller, so a tap on its collider can be
        // traced to the unit.
        unitTap.Initialize(unitObject.GetComponent<UnitController>());

        // 半径0.7
        var collider = obj.AddComponent<CircleCollider2D>();
        collider.center = Vector2.zero;
        collider.radius = TAP_COLLIDER_RADIUS;
        // A trigger of radius TAP_COLLIDER_RADIUS gives a tap area centred on the unit that has no
        // physical collisions.
        collider.isTrigger = true;

        // The raycast receiver is added only if one is not already present.
        var receiver = obj.GetComponent<BattleControllerRaycastReceiver>();
        if (receiver == null)
        {
            obj.AddComponent<BattleControllerRaycastReceiver>();
        }

        obj.transform.parent = unitObject.transform;
        Util.Normalize(obj.transform);
    }
}
