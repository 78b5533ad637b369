/*
 * Runs one unit skill during a battle: Emit picks a path from the trigger type, either a single
 * touch test, a fan of missiles that fly to spawn points and leave gimmicks and hit prefabs, or a
 * fan of lasers. Every spawned missile, laser and hit forwards its trigger contacts here, and
 * SkillHitFilter.OnCollisionSome sends each contact to the unit, castle or gimmick handler. The
 * unit handler starts a coroutine per target that shows the hit effect, waits hitEffectWaitTime
 * and then applies the effect chosen by hitResult.valueTarget. Per-emit state (hit units,
 * counters, pickup flags, firstEmit) lives in fields and is cleared by OnSkillEnd, which runs once
 * the tracked missiles, lasers or hits are all destroyed and then raises onSkillEnd. Initialize
 * and the InitializeSkill* setters, plus owner, must be set before Emit, since nearly every path
 * reads owner's unit status and side.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UniRx;

/// <summary>
/// MonoBehaviour for one skill of one unit; one instance is reused across emits, so any per-emit
/// field it adds must also be cleared in OnSkillEnd.
/// </summary>
public class SkillBehaviour : MonoBehaviour
{
	/// <summary>
	/// Extra delay added to hitEffectWaitTime before SelfDamage applies, used only when
	/// hitEffectWaitTime is above zero; with a wait of 0.5 the owner takes the damage after 0.55
	/// seconds, just after the other hit coroutines started by the same contact.
	/// </summary>
	private const float SELF_DAMAGE_ADD_WAIT_TIME = 0.05f;

    /// <summary>
    /// Chooses the emit path: Shot, Tap and MoveAfterShot run EmitInstantiate, Laser runs
    /// EmitInstantiateLaser, and Touch runs EmitTouch; MoveGimmickPut has no case in Emit or
    /// DebugEmit, so for it those methods spawn nothing.
    /// </summary>
    public enum TriggerType
    {
        Touch,
        Shot,
        Laser,
        Tap,
        MoveAfterShot,
        MoveGimmickPut
    }

    /// <summary>
    /// Picks the base rotation in CalcZDegree; the castle, defence area and Field modes also
    /// overwrite range with the distance to their target, and the defence area and Field modes
    /// overwrite the area size too.
    /// </summary>
    public enum AngleMode {
        FixedAngle,
        FixedAngleBySide,
        OwnerAngle,
        TargetAngle,
        OwnCastle,
        EnemyCastle,
        OwnDefenceArea,
        EnemyDefenceArea,
        Field
    }

    /// <summary>
    /// Side passed to a spawned gimmick's Initialize_Skill: OwnSide uses the owner's side, while
    /// both None and Neutral leave it at Battle.Side.Neutral.
    /// </summary>
    public enum GimmickSide {
        None,
        OwnSide,
        Neutral
    }

    [HideInInspector]
    public UnitController owner;
    [HideInInspector]
    public int emitCount = 0;

    public MstCharacterSpecialSkill mstSpecialSkill { get; private set; }
    public MstCharacterComboSkill mstComboSkill { get; private set; }

    public Action onSkillEnd;
    /// <summary>
    /// Wraps the onSkillEnd delegate as an observable; each subscription adds a handler and
    /// disposing removes it, so a subscriber gets one value per skill end.
    /// </summary>
    public IObservable<UniRx.Unit> OnSkillEndAsObservable()
    {
        return Observable.FromEvent(h => onSkillEnd += h, h => onSkillEnd -= h);
    }
    [ReadOnlyField]
    public GameObject touchedObject;

    [SerializeField]
    private TriggerType _triggerType;
    public TriggerType triggerType
    {
        get { return _triggerType; }
        set { _triggerType = value; }
    }
    [SerializeField]
    private float _gimmickPutDistance;
    public float gimmickPutDistance
    {
        get { return _gimmickPutDistance; }
        private set { _gimmickPutDistance = value; }
    }
    [SerializeField]
    private bool isSmash;
    [SerializeField]
    private bool isCombo;

    /// <summary>
    /// Decides what a contact may hit (passed to SkillHitFilter.OnCollisionSome) and how many:
    /// pluralType, pickUpCategory, pickUpCount and the unit type, region and prefecture lists are
    /// read by the hit handlers.
    /// </summary>
    public SkillHitFilter hitFillter;
    /// <summary>
    /// Effect settings for every hit: valueTarget selects the branch in OnUnitHit, OnCastleHit and
    /// OnGimmickHit, while val, valSecond, damageType, hpCureType and health parameterise it;
    /// SetSkillValue can rewrite val at runtime.
    /// </summary>
    public SkillHitResult hitResult;

    /// <summary>
    /// Passed unchanged with gimmickSide, gimmickHitFilter and gimmickHitResult to Initialize_Skill
    /// of each gimmick this skill spawns.
    /// </summary>
    public int gimmickMstID = 0;

    public GimmickSide gimmickSide = GimmickSide.None;
    public GimmickHitFilter gimmickHitFilter;
    public List<GimmickHitResult> gimmickHitResult;

    [SerializeField]
    private PrefabLink hitPrefab;
    [SerializeField]
    private PrefabLink missilePrefab;
    [SerializeField]
    private PrefabLink laserPrefab;
    [SerializeField]
    private PrefabLink fieldEffectPrefab;
    [SerializeField]
    private PrefabLink skillCenterEffect;
    [SerializeField]
    private PrefabLink cameraEffectPrefab;
    [SerializeField]
    private Prefab gimmickPrefab;

    /// <summary>
    /// Last recorded position and normalised travel direction of this transform, maintained by
    /// LateUpdate and used to place Tap gimmicks when the owner has stopped.
    /// </summary>
    private Vector3 prevPosition = Vector3.zero;
    private Vector3 lastDirection = Vector3.zero;
    [SerializeField]
    private int _contactCount;
    public int contactCount
    {
        get { return _contactCount; }
        private set { _contactCount = value; }
    }
    [SerializeField]
    private int _rapidCount;
    public int rapidCount
    {
        get { return _rapidCount; }
        private set { _rapidCount = value; }
    }
    [SerializeField]
    private float _rapidInterval;
    public float rapidInterval
    {
        get { return _rapidInterval; }
        private set { _rapidInterval = value; }
    }
    [SerializeField]
    private float _degreeInterval = 30.0f;
    public float degreeInterval
    {
        get { return _degreeInterval; }
        private set { _degreeInterval = value; }
    }

    [SerializeField]
    private int _treeNum = 1;
    public int treeNum
    {
        get { return _treeNum; }
        private set { _treeNum = value; }
    }

    /// <summary>
    /// Flight time in seconds of a missile from this transform to its spawn point; at 0 or below no
    /// missile is spawned and the gimmick and hit appear at once.
    /// </summary>
    public float missileWaitSecond = 2.0f;
   
    /// <summary>
    /// Missile and laser counters for the current emit; the totals are set at emit time, the dead
    /// counts rise in CheckSkillHitLife, and OnSkillEnd resets the dead counts.
    /// </summary>
    private int deadMissileCount = 0;
    private int totalMissileCount = 0;

    private int deadLaserCount = 0;
    private int totalLaserCount = 0;

    [SerializeField]
    private AngleMode _angleMode = AngleMode.OwnerAngle;
    public AngleMode angleMode
    {
        get { return _angleMode; }
        private set { _angleMode = value; }
    }
    [SerializeField]
    private float _angleDegree = 0.0f;
    public float angleDegree
    {
        get { return _angleDegree; }
        private set { _angleDegree = value; }
    }
    [SerializeField]
    private float _range = 5.0f;
    public float range
    {
        get { return _range; }
        private set { _range = value; }
    }
    [SerializeField]
    private float _hitEffectWaitTime;
    public float hitEffectWaitTime
    {
        get { return _hitEffectWaitTime; }
        private set { _hitEffectWaitTime = value; }
    }
    [SerializeField]
    private SkillArea _area;
    public SkillArea area
    {
        get { return _area; }
        private set { _area = value; }
    }

    /// <summary>
    /// Raised after HpDamage lands on a unit (in the smash path just before the damage is dealt);
    /// no other effect type raises it.
    /// </summary>
    public Action<UnitController> onUnitSkillHit;

    [HideInInspector]
    public bool firstHit = false;

    /// <summary>
    /// Units already hit in this emit, so repeated contacts from several missiles or frames apply
    /// each unit's effect once; cleared by OnSkillEnd and by every smash hit.
    /// </summary>
    private List<UnitController> skillHitUnit = new List<UnitController>();

    [SerializeField]
    private bool testEmit = false;
    /// <summary>
    /// Set once the first tracked SkillHit of an emit is spawned for non-smash skills; OnSkillEnd
    /// clears it.
    /// </summary>
    private bool firstEmit = false;
    /// <summary>
    /// Guards once-per-emit work in CallOnUnitHit: the UnitPickUp selection and the HealthAndDamage
    /// target count.
    /// </summary>
    private bool doUnitPickUp = false;

    /// <summary>
    /// HealthAndDamage bookkeeping: healthHitUnit is how many of the owner's willHitUnits match the
    /// type filter, and callCount counts applied hits until it reaches that number and the owner
    /// pays the self damage.
    /// </summary>
    private int healthHitUnit;
    private int callCount;

    [SerializeField]
    private string description = "(Description for Development)";

    /// <summary>
    /// Descending thresholds from 0.95 to 0.00 in steps of 0.05; SetSkillValue uses the index of
    /// the first threshold the ratio reaches as an index into hitResult.skillValueArray, so a ratio
    /// of 0.87 selects index 2.
    /// </summary>
    float[] comparisonValueArray =
    {
        0.95f,
        0.90f,
        0.85f,
        0.80f,
        0.75f,
        0.70f,
        0.65f,
        0.60f,
        0.55f,
        0.50f,
        0.45f,
        0.40f,
        0.35f,
        0.30f,
        0.25f,
        0.20f,
        0.15f,
        0.10f,
        0.05f,
        0.00f
    };

    /// <summary>
    /// Returns the gimmick prefab only when it has a gameObject, otherwise null.
    /// </summary>
    public Prefab GetGimmickPrefab()
    {
        if (gimmickPrefab.gameObject != null)
        {
            return gimmickPrefab;
        }
        return null;
    }

    public void SetHitEffectWaitTime(float time)
    {
        hitEffectWaitTime = time;
    }
    
    /// <summary>
    /// Tracked SkillHit instances of the current emit; each removes itself through
    /// CheckSkillHitLife when destroyed, and the emptied list ends the skill.
    /// </summary>
    private List<SkillHit> emittedHit = new List<SkillHit>();

    /// <summary>
    /// Each Has* check and Get* accessor below treats a link with an empty guid as absent, and the
    /// Get* accessors return null in that case.
    /// </summary>
    public bool HasSkillFieldEffect()
    {
        return !string.IsNullOrEmpty(fieldEffectPrefab.guid);
    }

    public bool HasSkillCenterEffect()
    {
        return !string.IsNullOrEmpty(skillCenterEffect.guid);
    }

    public bool HasSkillCameraEffect()
    {
        return !string.IsNullOrEmpty(cameraEffectPrefab.guid);
    }

    public PrefabLink GetSkillFieldEffect()
    {
        PrefabLink returnPrefabLink = null;

        if (!string.IsNullOrEmpty(fieldEffectPrefab.guid))
        {
            returnPrefabLink = fieldEffectPrefab;
        }

        return returnPrefabLink;
    }

    public PrefabLink GetSkillCenterEffect()
    {
        PrefabLink returnPrefabLink = null;

        if (!string.IsNullOrEmpty(skillCenterEffect.guid))
        {
            returnPrefabLink = skillCenterEffect;
        }

        return returnPrefabLink;
    }

    /// <summary>
    /// zDegは、エフェクト回転用のz
    /// </summary>
    public Vector3 GetSkillCenterPosition(float zDeg)
    {
        // Adds zDeg to angleDegree, turns it 180 degrees when the battle is not against the CPU
        // and the local player is on the Latter side, then adds 90 to match the direction
        // convention of CalcDirectionVector used for missile positions; the result is a local
        // offset of length range with z 0.
        float desDegree = angleDegree + zDeg;
        if (!SingletonMonoBehaviour<BattleController>.Instance.IsVsCPU() && SingletonMonoBehaviour<BattleController>.Instance.battle.setting.ownSide == Battle.Side.Latter)
        {
            desDegree = desDegree + 180;
        }
        Vector2 vec = VectorUtil2D.CalcDirectionVector(desDegree + 90.0f) * range;
        Vector3 returnVec = new Vector3(vec.x, vec.y);
        return returnVec;
    }

    public PrefabLink GetSkillCameraEffect()
    {
        PrefabLink returnPrefabLink = null;

        if (!string.IsNullOrEmpty(cameraEffectPrefab.guid))
        {
            returnPrefabLink = cameraEffectPrefab;
        }

        return returnPrefabLink;
    }

    /// <summary>
    /// Collects the non-empty guids of the six effect links in a fixed order, for example for
    /// preloading; the gimmick prefab is not included and equal guids are not merged.
    /// </summary>
    public string[] GetEffectGuids()
    {
        List<string> guids = new List<string>();
        if (!string.IsNullOrEmpty(hitPrefab.guid))
        {
            guids.Add(hitPrefab.guid);
        }
        if (!string.IsNullOrEmpty(missilePrefab.guid))
        {
            guids.Add(missilePrefab.guid);
        }
        if (!string.IsNullOrEmpty(laserPrefab.guid))
        {
            guids.Add(laserPrefab.guid);
        }
        if (!string.IsNullOrEmpty(fieldEffectPrefab.guid))
        {
            guids.Add(fieldEffectPrefab.guid);
        }
        if (!string.IsNullOrEmpty(skillCenterEffect.guid))
        {
            guids.Add(skillCenterEffect.guid);
        }
        if (!string.IsNullOrEmpty(cameraEffectPrefab.guid))
        {
            guids.Add(cameraEffectPrefab.guid);
        }
        return guids.ToArray();
    }

    [ContextMenu("Initialize")]
    public void Initialize()
    {
    }

    /// <summary>
    /// Stores the master record and restarts the health effect at its full turn count, so each
    /// initialised skill begins from maxTurn.
    /// </summary>
    public void Initialize(MstCharacterSpecialSkill mstSkill)
    {
        mstSpecialSkill = mstSkill;
        hitResult.health.currentTurn = hitResult.health.maxTurn;
    }

    public void Initialize(MstCharacterComboSkill mstSkill)
    {
        mstComboSkill = mstSkill;
        hitResult.health.currentTurn = hitResult.health.maxTurn;
    }

    /// <summary>
    /// Replaces all prefab references together; passing a link with an empty guid turns that part
    /// of the skill off.
    /// </summary>
    public void InitializeSkillPrefabs(PrefabLink hit, PrefabLink missile, PrefabLink laser, Prefab gimmick, PrefabLink field, PrefabLink skillCenter, PrefabLink camera)
    {
        hitPrefab = hit;
        missilePrefab = missile;
        laserPrefab = laser;
        gimmickPrefab = gimmick;
        fieldEffectPrefab = field;
        skillCenterEffect = skillCenter;
        cameraEffectPrefab = camera;
    }

    /// <summary>
    /// Stores each argument in order into the matching property; rapid count and interval, the
    /// smash and combo flags and the hit settings are left unchanged.
    /// </summary>
    public void InitializeSkillOtherDatas(TriggerType trigger, float gpd, float di, int tn, AngleMode am, float ad, float rg, float hitWaitTime, SkillArea sa)
    {
        triggerType = trigger;
        gimmickPutDistance = gpd;
        degreeInterval = di;
        treeNum = tn;
        angleMode = am;
        angleDegree = ad;
        range = rg;
        hitEffectWaitTime = hitWaitTime;
        area = sa;
    }

    /// <summary>
    /// Test path: uses the parent UnitController as the touched object and skips the revive early
    /// exit, the emitCount update, OnSkillEnd for Touch and the BattleActionDispController
    /// notification that Emit performs.
    /// </summary>
    public void DebugEmit()
    {
        UnitController unit = this.gameObject.GetComponentInParent<UnitController>();
        touchedObject = unit.gameObject;
        switch (triggerType)
        {
            case TriggerType.Shot:
            case TriggerType.Tap:
            case TriggerType.MoveAfterShot:
                StartCoroutine(EmitInstantiate());
                break;
            case TriggerType.Laser:
                EmitInstantiateLaser();
                break;
            case TriggerType.Touch:
                EmitTouch();
                break;
        }
    }

    public void Emit(GameObject touched = null)
    {
        // A Revive or ReviveTurnCure skill ends at once, without emitting, when the opposing
        // side's win condition does not have KillCastle active; this exit happens only when
        // onSkillEnd has a listener, and it calls the delegate directly, so OnSkillEnd's per-emit
        // reset does not run.
        if (hitResult.valueTarget == SkillHitResult.ValueTarget.Revive || hitResult.valueTarget == SkillHitResult.ValueTarget.ReviveTurnCure)
        {
            if ((owner.side == Battle.Side.Former && !SingletonMonoBehaviour<BattleController>.Instance.currentMapInfo.latterWinCondition.IsActive(WinCondition.State.KillCastle)) ||
                (owner.side == Battle.Side.Latter && !SingletonMonoBehaviour<BattleController>.Instance.currentMapInfo.formerWinCondition.IsActive(WinCondition.State.KillCastle)))
            {
                if (onSkillEnd != null)
                {
                    onSkillEnd();
                    return;
                }
            }
        }

        touchedObject = touched;
        switch (triggerType)
        {
            case TriggerType.Shot:
            case TriggerType.Tap:
            case TriggerType.MoveAfterShot:
                // The coroutine runs up to its first yield before the counter rises, so the first
                // volley already exists when emitCount changes.
                StartCoroutine(EmitInstantiate());
                emitCount++;
                break;
            case TriggerType.Laser:
                EmitInstantiateLaser();
                break;
            case TriggerType.Touch:
                // A touch skill ends right after its single test; the OnUnitHit coroutines started
                // by that test keep running after OnSkillEnd.
                if (EmitTouch()) {
                    emitCount++;
                }
                OnSkillEnd();
                break;
        }

        // Reported for every emit that was not stopped by the revive exit, whatever the trigger
        // type or hit result.
        SingletonMonoBehaviour<BattleActionDispController>.Instance.OnEmitSkill(this, owner.side);
    }

    public bool EmitTouch()
    {
        // Tests the touched object once against the filter; the result is true when the filter
        // reports a hit, and the matching unit, castle or gimmick handler has already run by then.
        bool isHit = SkillHitFilter.OnCollisionSome(touchedObject, hitFillter, owner,
        CallOnUnitHit,
        OnCastleHit,
        OnGimmickHit);

        return isHit;
    }

    public IEnumerator EmitInstantiate()
    {
        // Starts a fresh set of tracked hits for this emit; hits from an earlier emit that are
        // still alive are no longer counted.
        emittedHit.Clear();

        // Base angle plus angleDegree plus 90, the same offset GetSkillCenterPosition and the
        // gizmo add before CalcDirectionVector; lasers skip the 90 because their angle is used
        // directly as a rotation.
        float zDegree = CalcZDegree(angleMode);
        zDegree += angleDegree;
        zDegree += 90.0f;


        treeNum = Mathf.Clamp(treeNum, 1, Int32.MaxValue);
        float halfAdjust = 0.0f;
        if (treeNum > 1)
        {
            // Centres the fan on the base angle: with treeNum 3 and degreeInterval 30, halfAdjust
            // is 30 and the branches sit at -30, 0 and +30 degrees.
            halfAdjust = (degreeInterval * (treeNum - 1)) / 2.0f;
        }

        int shotCount = rapidCount;
        if (rapidCount == 0)
        {
            shotCount = 1;
        }

        // Expected number of missiles for this emit, for example 3 branches times 2 volleys is 6;
        // CheckSkillHitLife ends the skill when that many missiles have been destroyed.
        totalMissileCount = treeNum * shotCount;
        for (int rap = 0; rap < shotCount; rap++)
        {
            for (int i = 0; i < treeNum; i++)
            {
                // Each branch spawns range units from this transform in its fan direction; the
                // missile flies there and the gimmick and hit appear there.
                Vector2 shift = CalcPositionShift(zDegree, degreeInterval * i,halfAdjust,range);
                
                Quaternion missileRotation = Quaternion.identity;
                // In TargetAngle mode the hit prefab takes this transform's rotation, otherwise it
                // starts unrotated.
                if (angleMode == AngleMode.TargetAngle)
                {
                    missileRotation = transform.rotation;
                }
                if (isCombo)
                {
                    // Combo branches also rotate the hit prefab by angleDegree plus the branch's
                    // fan offset, so every branch visually points along its own direction.
                    StartCoroutine(InstantiateHitOrGimmick(this.transform.position + (Vector3)shift, missileRotation * Quaternion.Euler(0, 0, angleDegree + (degreeInterval * i) - halfAdjust)));
                }
                else
                {
                    StartCoroutine(InstantiateHitOrGimmick(this.transform.position + (Vector3)shift, missileRotation));
                }
            }

            // The wait follows every volley including the last, so the coroutine ends
            // rapidInterval after the final volley.
            if (shotCount >= 2)
            {
                //うってきをずらすかどうか
                yield return new WaitForSeconds(rapidInterval);
            }
        }
    }

    private Vector2 CalcPositionShift(float baseDegree, float angleAdd,float halfAdjust, float range)
    {
        // Direction vector at the given base angle plus the branch offset minus halfAdjust, scaled
        // to the given length.
        return VectorUtil2D.CalcDirectionVector(baseDegree + angleAdd - halfAdjust) * range;
    }

    /// <summary>
    /// Spawns treeNum lasers at this transform's position, each rotated to its fan angle; lasers
    /// reach their targets by rotation rather than by a position offset, and the skill ends once
    /// totalLaserCount lasers report destruction.
    /// </summary>
    public void EmitInstantiateLaser()
    {
        float zDegree = CalcZDegree(angleMode);
        zDegree += angleDegree;

        treeNum = Mathf.Clamp(treeNum, 1, Int32.MaxValue);
        totalLaserCount = treeNum;
        float halfAdjust = 0.0f;
        if (treeNum > 1)
        {
            halfAdjust = (degreeInterval * (treeNum - 1)) / 2.0f;
        }

        for (int i = 0; i < treeNum; i++)
        {
            float z = zDegree;
            float degreeAdd = degreeInterval * i;

            StartCoroutine(InstantiateLaser(this.transform.position, Quaternion.Euler(0, 0, z + degreeAdd - halfAdjust)));
            
        }
    }


    /// <summary>
    /// Returns the base z angle for the fan and, as a side effect, may overwrite range and area for
    /// this emit; modes that find no target keep the angle at 0.
    /// </summary>
    private float CalcZDegree(AngleMode angleMode)
    {
        float zDegree = 0;

        switch (angleMode) {
            case AngleMode.FixedAngle:
                zDegree = 0;
                break;

            case AngleMode.FixedAngleBySide:
                // FixedAngleBySide flips the fan by 180 degrees for units on the battle's anti
                // side, so both sides fire toward each other with one setting.
                if (owner.side == SingletonMonoBehaviour<BattleController>.Instance.battle.setting.antiSide) {
                    zDegree = 180;
                }
                break;
            case AngleMode.OwnerAngle:
                zDegree = transform.rotation.eulerAngles.z;
                break;
            case AngleMode.TargetAngle:
                // Aims at the nearest target accepted by the hit filter; when there is none the
                // angle stays 0.
                Transform target = BattleController.GetNearyTarget(SingletonMonoBehaviour<BattleController>.Instance.battle, hitFillter, owner.transform);
                if (target != null)
                {
                    Vector3 direction = target.position - (owner).transform.position;
                    Quaternion targetRotation = VectorUtil2D.LoockAt2D(direction);
                    zDegree = targetRotation.eulerAngles.z;
                }
                break;
            case AngleMode.OwnCastle:
                // Castle modes aim at the gate of the chosen castle and set range to the distance,
                // so the spawn point lands on the gate itself.
                Transform ownTarget = null;
                if (owner.isLatter) {
                    ownTarget = SingletonMonoBehaviour<BattleController>.Instance.battle.latterCastle.gateObject.transform;
                } else {
                    ownTarget = SingletonMonoBehaviour<BattleController>.Instance.battle.formerCastle.gateObject.transform;
                }
                if (ownTarget != null) {
                    Vector3 direction = ownTarget.position - (owner).transform.position;
                    Quaternion targetRotation = VectorUtil2D.LoockAt2D(direction);
                    zDegree = targetRotation.eulerAngles.z;
                    range = Mathf.Abs(direction.magnitude);
                }
                break;
            case AngleMode.EnemyCastle:
                Transform emTarget = null;
                if (owner.isLatter) {
                    emTarget = SingletonMonoBehaviour<BattleController>.Instance.battle.formerCastle.gateObject.transform;
                } else {
                    emTarget = SingletonMonoBehaviour<BattleController>.Instance.battle.latterCastle.gateObject.transform;
                }
                if (emTarget != null) {
                    Vector3 direction = emTarget.position - (owner).transform.position;
                    Quaternion targetRotation = VectorUtil2D.LoockAt2D(direction);
                    zDegree = targetRotation.eulerAngles.z;
                    range = Mathf.Abs(direction.magnitude);
                }
                break;
            case AngleMode.OwnDefenceArea:
                // Defence area modes aim at the area's centre, set range to the distance and size
                // the area from the collider transform's lossyScale rather than from the
                // collider's bounds.
                DefenseArea defenceArea = null;
                if (owner.isLatter) {
                    defenceArea = SingletonMonoBehaviour<BattleController>.Instance.currentMapInfo.latterDefenseArea;
                } else {
                    defenceArea = SingletonMonoBehaviour<BattleController>.Instance.currentMapInfo.formerDefenseArea;
                }

                if (defenceArea != null) {
                    Vector3 direction = defenceArea.transform.position - (owner).transform.position;
                    Quaternion targetRotation = VectorUtil2D.LoockAt2D(direction);
                    zDegree = targetRotation.eulerAngles.z;
                    range = Mathf.Abs(direction.magnitude);
                    var col = defenceArea.GetComponent<BoxCollider2D>();
                    if (col != null) {
                        area.sizeX = col.transform.lossyScale.x;
                        area.sizeY = col.transform.lossyScale.y;
                    }
                }
                break;
            case AngleMode.EnemyDefenceArea:
                DefenseArea emdefenceArea = null;
                if (owner.isLatter) {
                    emdefenceArea = SingletonMonoBehaviour<BattleController>.Instance.currentMapInfo.formerDefenseArea;
                } else {
                    emdefenceArea = SingletonMonoBehaviour<BattleController>.Instance.currentMapInfo.latterDefenseArea;
                }

                if (emdefenceArea != null) {
                    Vector3 direction = emdefenceArea.transform.position - (owner).transform.position;
                    Quaternion targetRotation = VectorUtil2D.LoockAt2D(direction);
                    zDegree = targetRotation.eulerAngles.z;
                    range = Mathf.Abs(direction.magnitude);
                    var col = emdefenceArea.GetComponent<BoxCollider2D>();
                    if (col != null) {
                        area.sizeX = col.transform.lossyScale.x;
                        area.sizeY = col.transform.lossyScale.y;
                    }
                }
                break;
            case AngleMode.Field:
                // Field mode aims from the owner to the battle camera position flattened to z 0
                // and sizes the area to the camera's whole field rect, so the spawn covers the
                // visible field.
                Vector3 target3d = SingletonMonoBehaviour<BattleController>.Instance.GetBattleCamera().transform.position;
                target3d.z = 0f;
                Vector3 field = target3d - (owner).transform.position;
                Quaternion fRotation = VectorUtil2D.LoockAt2D(field);
                zDegree = fRotation.eulerAngles.z;
                range = Mathf.Abs(field.magnitude);
                Rect rect = SingletonMonoBehaviour<BattleController>.Instance.GetBattleCamera().fieldRect;
                area.sizeX = rect.xMax - rect.xMin;
                area.sizeY = rect.yMax - rect.yMin;
                break;
        }
        return zDegree;
    }

    /// <summary>
    /// Clears per-emit state and raises onSkillEnd; it can run more than once per emit, for example
    /// once from a laser count and again from an emptied hit list.
    /// </summary>
    public void OnSkillEnd()
    {
        deadMissileCount = 0;
        deadLaserCount = 0;
        doUnitPickUp = false;

        skillHitUnit.Clear();
        firstEmit = false;

        //フィールドエリアの場合リセット
        if (angleMode == AngleMode.Field || angleMode == AngleMode.OwnDefenceArea || angleMode == AngleMode.EnemyDefenceArea) {
            // These three modes recompute range on the next emit, so zeroing it here only affects
            // the gizmo and GetSkillCenterPosition in between.
            range = 0f;
        }

        if (onSkillEnd != null)
        {
            onSkillEnd();
        }
    }

    /// <summary>
    /// Called by each destroyed laser; the skill ends when the count equals the total set by
    /// EmitInstantiateLaser.
    /// </summary>
    public void CheckSkillHitLife(SkillLaser skillaser)
    {
        deadLaserCount++;
        if (deadLaserCount == totalLaserCount)
        {
            OnSkillEnd();
        }
    }

    /// <summary>
    /// Called by each destroyed missile; the skill ends when the count equals the volley times
    /// branch total set by EmitInstantiate.
    /// </summary>
    public void CheckSkillHitLife(SkillMissile skillMissile)
    {
        deadMissileCount++;
        if (deadMissileCount == totalMissileCount)
        {
            OnSkillEnd();
        }
    }

    /// <summary>
    /// Called by each destroyed tracked hit; the skill ends only when the list is empty and
    /// onSkillEnd has a listener, so without a listener the per-emit state is not reset here.
    /// </summary>
    public void CheckSkillHitLife(SkillHit skill)
    {
        emittedHit.Remove(skill);
        if (emittedHit.Count == 0 && onSkillEnd != null)
        {
            OnSkillEnd();
        }
    }

    /// <summary>
    /// Spawns one laser at once when a laser guid is set; it is a coroutine so callers can start it
    /// like the missile path.
    /// </summary>
    IEnumerator InstantiateLaser(Vector3 position, Quaternion rotation)
    {
        if (!string.IsNullOrEmpty(laserPrefab.guid))
        {
            _InstantiateLaser(laserPrefab, position, rotation);
        }
        yield break;
    }

    /// <summary>
    /// Copies a prefab already loaded into SharedPrefabBattle under the guid; if it is not loaded
    /// the error is logged and null returned. The laser reports contacts to OnLaserTriggerEnter and
    /// its destruction to CheckSkillHitLife.
    /// </summary>
    private SkillLaser _InstantiateLaser(PrefabLink prefabLink, Vector3 position, Quaternion rotation)
    {
        GameObject instance = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.GetLoadedPrefabFromGUID(prefabLink.guid);
        if (instance == null)
        {
            Debug.LogError("instance Error!:" + prefabLink.path + " : " + prefabLink.guid);
            return null;
        }
        var instantiated = Instantiate(instance, position, rotation) as GameObject;
        SkillLaser skillLaser = instantiated.GetComponent<SkillLaser>();
        skillLaser.Initialize(owner, this);
        skillLaser.onTriggerEnter = OnLaserTriggerEnter;
        skillLaser.onDestroy = CheckSkillHitLife;

        return skillLaser;
    }
    
    /// <summary>
    /// Runs three phases for one branch in order: an optional missile flight to the spawn point,
    /// then an optional gimmick, then the hit prefab at the final position, which the gimmick
    /// placement may have moved.
    /// </summary>
    public IEnumerator InstantiateHitOrGimmick(Vector3 position, Quaternion rotation)
    {
        float cachedSecond = 0.0f;

        //Missileの発射
        if (!string.IsNullOrEmpty(missilePrefab.guid) && missileWaitSecond > 0f)
        {
            SkillMissile missile = _InstantiateMissile(missilePrefab, position);
            // The added body is made kinematic with no gravity or angular drag so the
            // frame-by-frame movement below is not changed by physics, and the collider is made a
            // trigger so the missile passes through objects.
            Rigidbody2D rigid = missile.gameObject.AddComponent<Rigidbody2D>();

            if (rigid != null)
            {
                rigid.isKinematic = true;

                rigid.angularDrag = 0;
                rigid.gravityScale = 0;
            }
            Collider2D missileColl = missile.gameObject.GetComponentInChildren<Collider2D>();
            if (missileColl != null)
            {
                missileColl.isTrigger = true;
            }

            // Each frame the missile is set at the linear blend between this transform's current
            // position and the spawn point by elapsed over total time; with missileWaitSecond 2,
            // after 0.5 seconds it is a quarter of the way. The loop also stops when the missile
            // is deactivated or leaves the camera field rect.
            while (missileWaitSecond > cachedSecond)
            {
                if(!missile.gameObject.activeSelf)
                {
                    break;
                }
                
                //向かってる途中に当たったらそれで終わり
                float x = Mathf.Lerp(this.transform.position.x, position.x, cachedSecond / missileWaitSecond);
                float y = Mathf.Lerp(this.transform.position.y, position.y, cachedSecond / missileWaitSecond);
                missile.transform.position = new Vector3(x, y);

                if (missile.isRotateMissile)
                {
                    missile.transform.rotation = rotation;
                }
                else
                {
                    missile.transform.rotation = Quaternion.identity;
                }

                //ミサイルが画面外に出た場合も終わるように
                Rect fieldRect = SingletonMonoBehaviour<BattleController>.Instance.GetBattleCamera().fieldRect;

                if (!fieldRect.Contains(missile.transform.position))
                {
                    break;
                }

                cachedSecond += Time.deltaTime;
                yield return 0;
            }
            cachedSecond = 0.0f;

            // However the flight stopped, the gimmick and hit below still appear at the planned
            // spawn point, not where the missile was.
            Destroy(missile.gameObject);
        }

        //Hit Prefabの発射
        if (gimmickPrefab != null && (gimmickPrefab.gameObject != null))
        {
            if(shouldAdjustGimmickPosition(gimmickPrefab))
            {
                Vector3 defaultPos = position;
                // For a Tap with OwnerAngle while the owner is nearly still (speed under 0.001),
                // the spawn point is moved onto the last travel direction at the same distance: a
                // distance of 3 with lastDirection (1,0) places it 3 units to the right of this
                // transform.
                if (triggerType == TriggerType.Tap && angleMode == AngleMode.OwnerAngle && (owner).rigidbody2D != null)
                {
                    if ((owner).rigidbody2D.velocity.magnitude < 0.001f)
                    {
                        float length = (position - transform.position).magnitude;

                        defaultPos = transform.position + (length * lastDirection);
                    }
                }
                
                //リーダースキル適用済みの位置指定
                //ギミックを目的地　～　自キャラ間に配置
                MapInfo map = SingletonMonoBehaviour<BattleController>.Instance.currentMapInfo;
                Rect fieldInRect = map.CalculateInFieldRect();
                // The point is first turned around this transform until it falls inside the field,
                // then the gimmick is spawned and shifted so its collider box stays inside the
                // field; the shifted point is also where the hit prefab appears.
                position = CalculateGimmickPutPosition(fieldInRect, transform.position, defaultPos);
                GimmickController gimmick = _InstantiateGimmick(gimmickPrefab, position);

                //位置補正
                position = AdjustGimmickPosInField(fieldInRect, gimmick);
                gimmick.transform.position = position;
            }
            else
            {
                // Gimmick types excluded from adjustment are placed exactly at the spawn point,
                // even outside the field.
                _InstantiateGimmick(gimmickPrefab, position);
            }
        }
        if (!string.IsNullOrEmpty(hitPrefab.guid))
        {
            _InstantiateSkillHit(hitPrefab, position, rotation, owner);
        }
    }
    /// <summary>
    /// Returns false for a null prefab or when any GimmickController in it, inactive children
    /// included, is of type Jin, Nobi, RevivalPlace, AilmentPlace or Wind; all other gimmicks get
    /// the in-field adjustment.
    /// </summary>
    private bool shouldAdjustGimmickPosition( Prefab gimmickPrefab )
    {
        if (gimmickPrefab == null)
        {
            return false;
        }
        GimmickController[] gimmicks = gimmickPrefab.gameObject.GetComponentsInChildren<GimmickController>(true);
        foreach (var gimmick in gimmicks)
        {
            if (gimmick.gimmick.gimmickType == Gimmick.GimmickType.Jin)
            {
                return false;
            }
            if (gimmick.gimmick.gimmickType == Gimmick.GimmickType.Nobi)
            {
                return false;
            }
            if (gimmick.gimmick.gimmickType == Gimmick.GimmickType.RevivalPlace)
            {
                return false;
            }
            if (gimmick.gimmick.gimmickType == Gimmick.GimmickType.AilmentPlace)
            {
                return false;
            }
            if (gimmick.gimmick.gimmickType == Gimmick.GimmickType.Wind)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Keeps the distance from basePos to defaultPos and tries the angles in the list, alternating
    /// sides in 22.5 degree steps up to 180, returning the first point inside fieldInRect. A target
    /// closer than 0.01 is returned unchanged, and if no angle fits the owner's position is used.
    /// </summary>
    private Vector3 CalculateGimmickPutPosition(Rect fieldInRect, Vector3 basePos, Vector3 defaultPos)
    {
        Vector3 diffVec = defaultPos - basePos;
        float diffSquaredMagnitude = diffVec.sqrMagnitude;
        float diffSquaredMagnitudeThreshold = 0.0001f;
        if (diffSquaredMagnitude < diffSquaredMagnitudeThreshold)
        {
            return defaultPos;
        }
        float[] putAngles = {0, 22.5f, -22.5f, 45, -45, 67.5f, -67.5f, 90, -90, 112.5f, -112.5f, 135, -135, 157.5f, -157.5f, 180};
        float magnitude = diffVec.magnitude;
        foreach (var addAngle in putAngles)
        {
            // 目的地 0度 として計算
            float diffAngle = Mathf.Atan2(diffVec.normalized.y, diffVec.normalized.x) * Mathf.Rad2Deg;
            float angle = (diffAngle + addAngle) * Mathf.Deg2Rad;
            Vector3 posX = basePos + new Vector3(
                                         magnitude * Mathf.Cos(angle),
                                         magnitude * Mathf.Sin(angle)
                                         );
            // Gives the fallback basePos the target's z; the x and y tests by Rect.Contains ignore
            // z.
            basePos.z = defaultPos.z;
            if (fieldInRect.Contains(posX))
            {
                return posX;
            }
        }
        //どこにもおけなかったら発射者の位置に設置する
        return basePos;
    }

    /// <summary>
    /// Uses the first collider that is a direct child of the gimmick root and shifts the position
    /// so the collider bounds fit in fieldInRect: with fieldInRect.xMin 0 and bounds xMin -0.5 the
    /// shift is +0.5. When both edges overflow on an axis only the min edge is corrected, and
    /// without such a collider the position is returned unchanged.
    /// </summary>
    private Vector3 AdjustGimmickPosInField(Rect fieldInRect, GimmickController gimmick)
    {
        Vector3 position = gimmick.transform.position;
        Collider2D col = null;
        Collider2D[] cols = gimmick.GetComponentsInChildren<Collider2D>();
        foreach (var eCol in cols)
        {
            if (eCol.transform.parent == gimmick.transform)
            {
                col = eCol;
                break;
            }
        }
        if (col != null)
        {

            Bounds bounds = col.bounds;
            Vector2 gimmickColliderPos = new Vector2(bounds.min.x, bounds.min.y);
            Vector2 gimmickColliderSize = new Vector2(bounds.size.x, bounds.size.y);
            Rect gimmickColliderRect = new Rect(gimmickColliderPos.x, gimmickColliderPos.y,
                gimmickColliderSize.x, gimmickColliderSize.y);
            Vector3 sft = Vector3.zero;
            if (fieldInRect.xMin > gimmickColliderRect.xMin)
            {
                sft.x = fieldInRect.xMin - gimmickColliderRect.xMin;
            }
            else if (fieldInRect.xMax < gimmickColliderRect.xMax)
            {
                sft.x = fieldInRect.xMax - gimmickColliderRect.xMax;
            }
            if (fieldInRect.yMin > gimmickColliderRect.yMin)
            {
                sft.y = fieldInRect.yMin - gimmickColliderRect.yMin;
            }
            else if (fieldInRect.yMax < gimmickColliderRect.yMax)
            {
                sft.y = fieldInRect.yMax - gimmickColliderRect.yMax;
            }
            if (sft != Vector3.zero)
            {
                position += sft;
            }
        }
        return position;
    }

    /// <summary>
    /// Same lookup as the laser helper; missiles spawn unrotated, report contacts to
    /// OnMissileTriggerEnter and report destruction to CheckSkillHitLife.
    /// </summary>
    private SkillMissile _InstantiateMissile(PrefabLink prefabLink, Vector3 position)
    {
        GameObject instance = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.GetLoadedPrefabFromGUID(prefabLink.guid);
        if (instance == null)
        {
            Debug.LogError("instance Error!:" + prefabLink.path + " : " + prefabLink.guid);
            return null;
        }
        var instantiated = Instantiate(instance, position, Quaternion.identity) as GameObject;
        SkillMissile skillMissile = instantiated.GetComponent<SkillMissile>();
        skillMissile.Initialize(owner, this);
        skillMissile.onTriggerEnter = OnMissileTriggerEnter;
        skillMissile.onDestroy = CheckSkillHitLife;

        return skillMissile;
    }

    /// <summary>
    /// Always spawns the effect, but only some spawns become tracked SkillHits: combo skills never,
    /// and other skills only for the first spawn of an emit (every spawn when smashing) with a
    /// non-Touch trigger and a hit result other than AdditionalDamage. All others stay plain
    /// effects and null is returned.
    /// </summary>
    private SkillHit _InstantiateSkillHit(PrefabLink prefabLink, Vector3 position, Quaternion rotation, UnitController unit)
    {
        GameObject instance = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.GetLoadedPrefabFromGUID(prefabLink.guid);
        if (instance == null)
        {
            Debug.LogError("instance Error!:" + prefabLink.path + " : " + prefabLink.guid);
            return null;
        }
        SkillHit skillHit = null;
        var instantiated = Instantiate(instance, position, rotation) as GameObject;
        if (isCombo)
        {
            if ((hitResult.valueTarget == SkillHitResult.ValueTarget.HpCure || hitResult.valueTarget == SkillHitResult.ValueTarget.Health))
            {
                // Combo heal and ailment effects are attached to the target unit at its origin so
                // they follow it.
                instantiated.transform.parent = unit.transform;
                instantiated.transform.localPosition = Vector3.zero;
            }
        }
        else
        {
            if (!firstEmit && (triggerType != TriggerType.Touch && hitResult.valueTarget != SkillHitResult.ValueTarget.AdditionalDamage) )
            {
                if (!isSmash)
                {
                    firstEmit = true;
                }

                skillHit = instantiated.GetComponent<SkillHit>();

                DestroyAtTime destroyAtTime = instantiated.GetComponent<DestroyAtTime>();
                // When a gimmick prefab object exists but holds no gameObject and the hit has a
                // DestroyAtTime, the hit keeps only its timer: its child effects are removed and
                // its lifetime grows by hitEffectWaitTime, so a destroyTime of 1.0 with a wait of
                // 0.5 becomes 1.5.
                if (gimmickPrefab != null && gimmickPrefab.gameObject == null && destroyAtTime != null)
                {
                    foreach (Transform effect in instantiated.transform)
                    {
                        Destroy(effect.gameObject);
                    }
                    if (hitEffectWaitTime != 0.0f)
                    {
                        destroyAtTime.destroyTime += hitEffectWaitTime;
                    }
                }
                skillHit.Initialize(owner, this);
                skillHit.onTriggerEnter = OnHitTriggerEnter;
                skillHit.onDestroy = CheckSkillHitLife;


                // In OwnerAngle mode the hit copies the local rotation of the parent
                // SpecialSkillSetting so it faces the same way as the skill setup.
                if (angleMode == AngleMode.OwnerAngle)
                {
                    SpecialSkillSetting script = this.gameObject.GetComponentInParent<SpecialSkillSetting>();
                    if (script != null)
                    {
                        Vector3 euler = script.transform.localEulerAngles;
                        skillHit.transform.localEulerAngles = euler;
                    }
                }
                emittedHit.Add(skillHit);
            }
        }
        return skillHit;
    }

    /// <summary>
    /// Spawns a gimmick on the map, owned by the owner's status side, and initialises it with
    /// leader skill value changes, hitResult.val truncated to an int, the gimmick hit settings, the
    /// gimmickSide result and a prefab id parsed from the object name with "Gimmick" removed (0
    /// when parsing fails). The gimmick is then bound, added to the owner's created list, logged
    /// and given a raycast receiver if it has none.
    /// </summary>
    private GimmickController _InstantiateGimmick(Prefab prefab, Vector3 position)
    {
        GameObject gimmick = SingletonMonoBehaviour<BattleController>.Instance.currentMapInfo.InstantiateToMap(prefab.gameObject, position, Quaternion.identity);
        Battle.Side side = Battle.Side.Neutral;
        GimmickController gimmickController = gimmick.GetComponent<GimmickController>();
        gimmickController.gimmick.side = owner.unit.status.side;
        gimmickController.instanceID = GimmickFactory.currentinstanceID;

        //リーダースキル効果の取得
        GimmickValueChange[] valueChanges = SingletonMonoBehaviour<BattleController>.Instance.leaderSkillManager.GetGimmickValueChanges(gimmickController);
        gimmick.name = gimmick.name + "[Skill]";

        if (gimmickSide == GimmickSide.OwnSide)
        {
            side = owner.side;
        }
        else if(gimmickSide == GimmickSide.Neutral)
        {
            side = Battle.Side.Neutral;
        }

        int gimmickPrefabId;
        int.TryParse(prefab.gameObject.name.Replace("Gimmick", string.Empty), out gimmickPrefabId);
        gimmickController.Initialize_Skill(valueChanges, (int)hitResult.val, gimmickHitResult, side, gimmickMstID, gimmickHitFilter, gimmickPrefabId);
        SingletonMonoBehaviour<BattleController>.Instance.BindGimmicks();
        owner.createdGimmickList.Add(gimmickController);

        if(gimmickController.gimmick.mstGimmick != null)
        {
            SingletonMonoBehaviour<BattleLogController>.Instance.OnCreateGimmick(gimmickController.gimmick.mstGimmick.id);
        }

        if(gimmickController.GetComponent<BattleControllerRaycastReceiver>() == null)
        {
            gimmickController.gameObject.AddComponent<BattleControllerRaycastReceiver>();
        }

        return gimmickController;
    }

    /// <summary>
    /// Each tracked hit contact is passed straight to the filter, which calls the unit, castle or
    /// gimmick handler that applies.
    /// </summary>
    private void OnHitTriggerEnter(SkillHit skillHit, Collider2D otherCollider)
    {
        SkillHitFilter.OnCollisionSome(otherCollider.gameObject, hitFillter, owner, 
                                       CallOnUnitHit, 
                                       OnCastleHit, 
                                       OnGimmickHit);
    }
    /// <summary>
    /// Returns true for colliders on layers 9, 10 or 11; a missile touching these is deactivated
    /// without any hit processing.
    /// </summary>
    private bool CheckDeleteCollider(Collider2D coll)
    {
        if (coll.gameObject.layer == 9 || coll.gameObject.layer == 10 || coll.gameObject.layer == 11)
        {
            
            return true;
        }
        return false;
    }
    /// <summary>
    /// Gimmick types None, FireFence, Pillar and Treasure stop a SingleFirst missile.
    /// </summary>
    private bool CheckDeleteGimmickCollider(GimmickController controller)
    {
        //オブジェクト、炎柱、石柱、宝箱
        if (controller != null)
        {
            if (controller.gimmick.gimmickType == Gimmick.GimmickType.None || controller.gimmick.gimmickType == Gimmick.GimmickType.FireFence || controller.gimmick.gimmickType == Gimmick.GimmickType.Pillar || controller.gimmick.gimmickType == Gimmick.GimmickType.Treasure)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Deactivating the missile ends its flight loop in InstantiateHitOrGimmick on the next frame.
    /// Other contacts still go to the filter, and a SingleFirst missile stops at its first opposing
    /// unit that is not stunned, or at a blocking gimmick that is neutral or on another side.
    /// </summary>
    private void OnMissileTriggerEnter(SkillMissile skillMissile, Collider2D otherCollider)
    {
        if(CheckDeleteCollider(otherCollider))
        {
            skillMissile.gameObject.SetActive(false);
        }
        else
        {
            if (hitFillter.pluralType == SkillHitFilter.PluralType.SingleFirst)
            {
                if (otherCollider.gameObject.GetComponent<UnitController>() != null)
                {
                    UnitController charactorUnit;
                    charactorUnit = otherCollider.gameObject.GetComponent<UnitController>();
                    if (charactorUnit != owner && charactorUnit.unit.status.side != owner.unit.status.side)
                    {
                        if (charactorUnit.unit.status.isNotStun == true)
                        {
                            skillMissile.gameObject.SetActive(false);
                        }
                    }
                }
                else if(otherCollider.gameObject.GetComponentInParent<GimmickController>() != null)
                {
                    GimmickController gimmickController;
                    gimmickController = otherCollider.gameObject.GetComponentInParent<GimmickController>();

                    if(gimmickController != null)
                    {
                        if(CheckDeleteGimmickCollider(gimmickController))
                        {
                            if (gimmickController.gimmick.side != owner.unit.status.side
                            || gimmickController.gimmick.side == Battle.Side.Neutral)
                            {
                                

                                skillMissile.gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }

            SkillHitFilter.OnCollisionSome(otherCollider.gameObject, hitFillter, owner, 
                                           CallOnUnitHit, 
                                           OnCastleHit, 
                                           OnGimmickHit);
        }
    }

    private void OnLaserTriggerEnter(SkillLaser skillLaser, Collider2D otherCollider)
    {
        SkillHitFilter.OnCollisionSome(otherCollider.gameObject, hitFillter, owner, 
                                       CallOnUnitHit, 
                                       OnCastleHit, 
                                       OnGimmickHit);
    }

    /// <summary>
    /// Applies one unit contact. Nothing happens while the owner is retreating or stunned;
    /// SingleFirstNotStop stops after its first hit; UnitPickUp ignores which unit was touched and,
    /// once per emit, hits the units chosen by SkillHitUnitPickUp. Otherwise the unit must pass the
    /// type, region and prefecture lists (an empty list allows all) and must not have been hit yet
    /// in this emit.
    /// </summary>
    private void CallOnUnitHit(UnitController unit)
    {
        UnitController contactedUnit = unit;

        if (owner.unit.status.isRetreat || owner.unit.status.isStun)
        {
            return;
        }

        if (hitFillter.pluralType == SkillHitFilter.PluralType.SingleFirstNotStop && firstHit)
        {
            return;
        }
        else if (hitFillter.pluralType == SkillHitFilter.PluralType.UnitPickUp)
        {
            if (doUnitPickUp)
            {
                return;
            }

            doUnitPickUp = true;

            List<UnitController> pickUpUnits = SkillHitUnitPickUp();

            if (pickUpUnits != null)
            {
                foreach (UnitController pickUpUnit in pickUpUnits)
                {
                    StartCoroutine(OnUnitHit(pickUpUnit));
                }
            }
        }
        else
        {
            if (hitResult.valueTarget == SkillHitResult.ValueTarget.HealthAndDamage && !doUnitPickUp)
            {
                doUnitPickUp = true;
                healthHitUnit = 0;

                CharacterType[] charactorTypes = hitFillter.unitFilter.hittableCharacterTypes;
                // With an empty type list nothing is counted, and healthHitUnit stays at 0.
                if (charactorTypes.Length != 0)
                {
                    // Counts the owner's willHitUnits whose type is in the list: with four such
                    // units of which three match, healthHitUnit becomes 3, the number of
                    // HealthAndDamage hits to wait for before the owner pays.
                    for (int i = 0; i < owner.willHitUnits.Length; i++)
                    {
                        bool isHit = false;

                        for (int j = 0; j < charactorTypes.Length; j++)
                        {
                            if (owner.willHitUnits[i].unit.type == charactorTypes[j])
                            {
                                isHit = true;
                            }
                        }
                        if (isHit)
                        {
                            healthHitUnit++;
                        }
                    }
                }
                
            }

            // 対象キャラタイプ
            if (hitFillter.unitFilter.hittableCharacterTypes.Length != 0)
            {
                CharacterType[] charactorTypes = hitFillter.unitFilter.hittableCharacterTypes;

                bool isHit = false;

                for (int i = 0; i < charactorTypes.Length; i++)
                {
                    if (unit.unit.type == charactorTypes[i])
                    {
                        isHit = true;
                    }
                }

                if (!isHit)
                {
                    return;
                }
            }

            // 対象地方
            if (hitFillter.unitFilter.hittableRegions.Length != 0)
            {
                PrefectureRegion[] prefectureRegions = hitFillter.unitFilter.hittableRegions;

                bool isHit = false;

                for (int i = 0; i < prefectureRegions.Length; i++)
                {
                    PrefectureRegion region = unit.unit.character.prefectureRegion;
                    if (region == prefectureRegions[i])
                    {
                        isHit = true;
                    }
                }

                if (!isHit)
                {
                    return;
                }
            }

            // 対象都道府県
            if (hitFillter.unitFilter.hittablePrefectures.Length != 0)
            {
                Prefecture[] prefectures = hitFillter.unitFilter.hittablePrefectures;

                bool isHit = false;

                for (int i = 0; i < prefectures.Length; i++)
                {
                    Prefecture prefecture = unit.unit.character.prefecture;
                    if (prefecture == prefectures[i])
                    {
                        isHit = true;
                    }
                }

                if (!isHit)
                {
                    return;
                }
            }


            // A unit is added and its effect started only once per emit, which also sets firstHit
            // for SingleFirstNotStop.
            if (!skillHitUnit.Contains(contactedUnit))
            {
                skillHitUnit.Add(contactedUnit);
                StartCoroutine(OnUnitHit(contactedUnit));

                if (hitFillter.pluralType == SkillHitFilter.PluralType.SingleFirstNotStop && !firstHit)
                {
                    firstHit = true;
                }
            }
        }
    }

    /// <summary>
    /// Chooses units from the owner's willHitUnits by pickUpCategory, returning null when there are
    /// none. Stunned and retreating units are skipped (stunned ones are kept by RandomUnit for
    /// revive skills); the scans use strict comparisons, so on a tie the earlier unit wins.
    /// </summary>
    private List<UnitController> SkillHitUnitPickUp()
    {
        List<UnitController> returnSkillHitUnits = new List<UnitController>();
        UnitController[] willUnits = owner.willHitUnits;
        if (willUnits == null || willUnits.Length <= 0)
        {
            return null;
        }
        switch (hitFillter.pickUpCategory)
        {
            case SkillHitFilter.PickUpCategory.RandomUnit:
                List<int> random = new List<int>();
                List<UnitController> units = new List<UnitController>();

                foreach (UnitController unit in willUnits)
                {
                    if (unit == null || unit.unit.status.isRetreat)
                    {
                        continue;
                    }

                    if (unit.unit.status.isStun && hitResult.valueTarget != SkillHitResult.ValueTarget.Revive && hitResult.valueTarget != SkillHitResult.ValueTarget.ReviveTurnCure)
                    {
                        continue;
                    }

                    units.Add(unit);
                }
                // A single random pick reuses the owner's stored randomNumber, clamped to the last
                // index, instead of rolling: a stored 7 with 5 candidates picks index 4.
                if (hitFillter.pickUpCount == 1 && owner.randomNumber != -1)
                {
                    int randomNumber = -1;
                    if (owner.randomNumber > units.Count - 1)
                    {
                        randomNumber = units.Count - 1;
                    }
                    else
                    {
                        randomNumber = owner.randomNumber;
                    }
                    
                    if (randomNumber >= 0)
                    {
                        random.Add(randomNumber);
                    }
                }
                else
                {
                    // Draws distinct indices, retrying any repeat; pickCount is capped by the
                    // candidate count so the loop always ends. With 5 candidates and pickUpCount
                    // 2, two different units are chosen.
                    int pickCount = Mathf.Min(hitFillter.pickUpCount, units.Count);
                    for (int i = 0; i < pickCount; i++)
                    {
                        int randomNumber = UnityEngine.Random.Range(0, units.Count);
                        if (!random.Contains(randomNumber))
                        {
                            random.Add(randomNumber);
                        }
                        else
                        {
                            i--;
                        }
                    }
                }

                foreach (int number in random)
                {
                    returnSkillHitUnits.Add(units[number]);
                }
                break;
            case SkillHitFilter.PickUpCategory.HighestAttack:

                UnitController highestAttackUnit = null;

                for (int i = 0; i < willUnits.Length; i++)
                {
                    if (willUnits[i] == null || willUnits[i].unit.status.isStun || willUnits[i].unit.status.isRetreat)
                    {
                        continue;
                    }

                    if (highestAttackUnit == null)
                    {
                        highestAttackUnit = willUnits[i];
                    }
                    else
                    {
                        if (highestAttackUnit.unit.bufferedAttack < willUnits[i].unit.bufferedAttack)
                        {
                            highestAttackUnit = willUnits[i];
                        }
                    }
                }
                returnSkillHitUnits.Add(highestAttackUnit);
                break;
            case SkillHitFilter.PickUpCategory.LowestDefence:

                UnitController lowestDefenceUnit = null;

                for (int i = 0; i < willUnits.Length; i++)
                {
                    if (willUnits[i] == null || willUnits[i].unit.status.isStun || willUnits[i].unit.status.isRetreat)
                    {
                        continue;
                    }

                    if (lowestDefenceUnit == null)
                    {
                        lowestDefenceUnit = willUnits[i];
                    }
                    else
                    {
                        if (lowestDefenceUnit.unit.bufferedDefense > willUnits[i].unit.bufferedDefense)
                        {
                            lowestDefenceUnit = willUnits[i];
                        }
                    }
                }
                returnSkillHitUnits.Add(lowestDefenceUnit);
                break;
            case SkillHitFilter.PickUpCategory.HighestMaxHp:

                UnitController highestMaxHpUnit = null;

                for (int i = 0; i < willUnits.Length; i++)
                {
                    if (willUnits[i] == null || willUnits[i].unit.status.isStun || willUnits[i].unit.status.isRetreat)
                    {
                        continue;
                    }

                    if (highestMaxHpUnit == null)
                    {
                        highestMaxHpUnit = willUnits[i];
                    }
                    else
                    {
                        if (highestMaxHpUnit.unit.bufferedMaxHp < willUnits[i].unit.bufferedMaxHp)
                        {
                            highestMaxHpUnit = willUnits[i];
                        }
                    }
                }
                returnSkillHitUnits.Add(highestMaxHpUnit);
                break;
            case SkillHitFilter.PickUpCategory.LowestNowHp:

                UnitController lowestNowHpUnit = null;

                for (int i = 0; i < willUnits.Length; i++)
                {
                    if (willUnits[i] == null || willUnits[i].unit.status.isStun || willUnits[i].unit.status.isRetreat)
                    {
                        continue;
                    }

                    if (lowestNowHpUnit == null)
                    {
                        lowestNowHpUnit = willUnits[i];
                    }
                    else
                    {
                        if (lowestNowHpUnit.unit.hp > willUnits[i].unit.hp)
                        {
                            lowestNowHpUnit = willUnits[i];
                        }
                    }
                }
                returnSkillHitUnits.Add(lowestNowHpUnit);
                break;
            case SkillHitFilter.PickUpCategory.HighestCastleAttack:

                UnitController highestCastleAttackUnit = null;

                for (int i = 0; i < willUnits.Length; i++)
                {
                    if (willUnits[i] == null || willUnits[i].unit.status.isStun || willUnits[i].unit.status.isRetreat)
                    {
                        continue;
                    }

                    if (highestCastleAttackUnit == null)
                    {
                        highestCastleAttackUnit = willUnits[i];
                    }
                    else
                    {
                        if (highestCastleAttackUnit.unit.bufferedCastleAttack < willUnits[i].unit.bufferedCastleAttack)
                        {
                            highestCastleAttackUnit = willUnits[i];
                        }
                    }
                }
                returnSkillHitUnits.Add(highestCastleAttackUnit);
                break;
            case SkillHitFilter.PickUpCategory.HighestMove:

                UnitController highestMoveUnit = null;

                for (int i = 0; i < willUnits.Length; i++)
                {
                    if (willUnits[i] == null || willUnits[i].unit.status.isStun || willUnits[i].unit.status.isRetreat)
                    {
                        continue;
                    }

                    if (highestMoveUnit == null)
                    {
                        highestMoveUnit = willUnits[i];
                    }
                    else
                    {
                        if (highestMoveUnit.unit.bufferedMove < willUnits[i].unit.bufferedMove)
                        {
                            highestMoveUnit = willUnits[i];
                        }
                    }
                }
                returnSkillHitUnits.Add(highestMoveUnit);
                break;
            case SkillHitFilter.PickUpCategory.Leader:

                UnitController leaderUnit = null;

                // The leader comes from the anti party for enemy owners and from the own party
                // otherwise, and is added only when it is neither stunned nor retreating.
                if (owner.isEnemy)
                {
                    leaderUnit = SingletonMonoBehaviour<BattleController>.Instance.battle.match.GetAntiParty().leaderUnit;
                }
                else
                {
                    leaderUnit = SingletonMonoBehaviour<BattleController>.Instance.battle.match.GetOwnParty().leaderUnit;
                }
                if (leaderUnit != null && !leaderUnit.unit.status.isStun && !leaderUnit.unit.status.isRetreat)
                {
                    returnSkillHitUnits.Add(leaderUnit);
                }
                break;
        }
        return returnSkillHitUnits;
    }

    /// <summary>
    /// Second stage of AdditionalDamage: every unit on another side marked contacted by an earlier
    /// hit, and not stunned or retreating, gets its own damage coroutine; the contacted flags are
    /// not cleared here.
    /// </summary>
    public IEnumerator EmitAdditionalDamage()
    {
        UnitController[] allEnemyUnits = SingletonMonoBehaviour<BattleController>.Instance.battle.allUnits;
        foreach (UnitController unit in allEnemyUnits)
        {
            if (unit.side == owner.side)
            {
                continue;
            }

            if (unit.contacted)
            {
                if(unit.unit.status.isStun || unit.unit.status.isRetreat)
                {
                    continue;
                }

                StartCoroutine(DealAdditionalDamage(unit));
            }
        }

        yield return null;
    }
    /// <summary>
    /// Shows the hit effect at the unit, waits hitEffectWaitTime and deals damage. Rate types are
    /// percentages rounded up: RateDamageMax with val 10 on 1234 max HP deals 124. Any other damage
    /// type deals and logs 0.
    /// </summary>
    IEnumerator DealAdditionalDamage(UnitController unit)
    {
        if (!string.IsNullOrEmpty(hitPrefab.guid))
        {
            _InstantiateSkillHit(hitPrefab, unit.transform.position, Quaternion.Euler(Vector3.zero), unit);
        }

        yield return new WaitForSeconds(hitEffectWaitTime);

        if (hitResult.damageType == SkillHitResult.DamageType.ConstPointDamage)
        {

            int damage = UnitController.CalcDamage_Skill(owner.unit.bufferedAttack, unit.unit.bufferedDefense, hitResult.val, unit.unit.isStayAntiDefenceArea, unit.unit.isStayOwnDefenceArea, owner.unit.type, unit.unit.type, unit.isLatter);
            SingletonMonoBehaviour<BattleLogController>.Instance.OnUnitDamage(unit, damage, false, false, false);
            if (!isCombo)
            {
                owner.AddTotalDamagePoint(damage);
            }
            unit.DealFixedDamage(damage, false, false, false);
        }
        else
        {
            int damage = 0;
            if (hitResult.damageType == SkillHitResult.DamageType.RateDamageMax)
            {
                damage = Mathf.CeilToInt(unit.unit.bufferedMaxHp * (hitResult.val * 0.01f));
            }
            else if(hitResult.damageType == SkillHitResult.DamageType.RateDamageNow)
            {
                damage = Mathf.CeilToInt(unit.unit.hp * (hitResult.val * 0.01f));
            }
            else if(hitResult.damageType == SkillHitResult.DamageType.AttackBaseDamage)
            {
                damage = Mathf.CeilToInt(owner.unit.bufferedAttack * (hitResult.val * 0.01f));
            }
            
            SingletonMonoBehaviour<BattleLogController>.Instance.OnUnitDamage(unit, damage, false, false, false);
            if (!isCombo)
            {
                owner.AddTotalDamagePoint(damage);
            }
            unit.DealFixedDamage(damage, false, false, false);
        }
    }

    /// <summary>
    /// Effect coroutine for one unit. Most branches skip stunned targets, show the hit effect and
    /// wait hitEffectWaitTime first; Revive requires a stunned target, ReviveTurnCure has no stun
    /// check, and Warp and AdditionalDamage act at once.
    /// </summary>
    private IEnumerator OnUnitHit(UnitController contactedUnit)
    {
        //自分の所属と違えば戦った相手としてリストに加える
        if(contactedUnit.side != owner.side)
        {
            // Opponents hit by the skill are recorded on the owner whatever the effect.
            owner.AddDamagedUnit(contactedUnit);
        }

        switch (hitResult.valueTarget)
        {
            case SkillHitResult.ValueTarget.HpDamage:
                if (contactedUnit.unit.status.isStun)
                {
                    break;
                }

                if (isSmash)
                {
                    // Smash damage uses the unit attack formula with the owner's remaining move
                    // distance, then removes the smash coefficient share: a base of 200 with
                    // coefficient 0.3 gives 140. It is clamped to 0..999999, truncated, added to
                    // the total and raised to at least 1 before logging and dealing.
                    int baseDamage = UnitController.CalcDamage_Unit(owner.unit.bufferedAttack, 
                                                                    owner.remainingMoveDistance,
                                                                    owner.unit.bufferedCauseDamageIncrease,
                                                                    contactedUnit.unit.bufferedDefense, 
                                                                    contactedUnit.unit.bufferedReceiveDamageDecrease,
                                                                    SingletonMonoBehaviour<GameParameter>.Instance.AttackAttenuationDistance, 
                                                                    SingletonMonoBehaviour<GameParameter>.Instance.AttackAttenuationLowerLimitRate, 
                                                                    contactedUnit.unit.isStayAntiDefenceArea,
                                                                    contactedUnit.unit.isStayOwnDefenceArea,
                                                                    owner.unit.type,
                                                                    contactedUnit.unit.type,
                                                                    contactedUnit.isLatter);
                    float smashDamage = baseDamage * (1.0f - Mst.Instance.mstConstants[0].character_smash_coefficient);

                    int fixDamage = (int) Mathf.Clamp(smashDamage, 0f, 999999f);
                    owner.AddTotalDamagePoint(fixDamage);
                    fixDamage = fixDamage <= 0 ? 1 : fixDamage;
                    SingletonMonoBehaviour<BattleLogController>.Instance.OnUnitDamage(contactedUnit, fixDamage, false, false, true);
                    
                    if (onUnitSkillHit != null)
                    {
                        onUnitSkillHit(contactedUnit);
                    }
                    contactedUnit.DealFixedDamage(fixDamage, false, false, false);

                    SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("normalHit", contactedUnit.transform.position, Quaternion.identity);
                    // Clearing the hit list after a smash lets the same unit be hit again later in
                    // this emit.
                    skillHitUnit.Clear();
                }
                else 
                {
                	if (!string.IsNullOrEmpty(hitPrefab.guid))
                	{
                	    _InstantiateSkillHit(hitPrefab, contactedUnit.transform.position, Quaternion.Euler(Vector3.zero), contactedUnit);
                	}

					yield return new WaitForSeconds(hitEffectWaitTime);

	                // Constant damage goes through the skill formula with hitResult.val and the
	                // defence area and type modifiers; the rate types below are percentages of max
	                // HP, current HP or the owner's attack, rounded up.
	                if (hitResult.damageType == SkillHitResult.DamageType.ConstPointDamage)
	                {
	                    int damage = UnitController.CalcDamage_Skill(owner.unit.bufferedAttack, contactedUnit.unit.bufferedDefense, hitResult.val, contactedUnit.unit.isStayAntiDefenceArea, contactedUnit.unit.isStayOwnDefenceArea, owner.unit.type, contactedUnit.unit.type, contactedUnit.isLatter);
	                    SingletonMonoBehaviour<BattleLogController>.Instance.OnUnitDamage(contactedUnit, damage, false, true, false);
	
	                    owner.AddTotalDamagePoint(damage);
						contactedUnit.DealFixedDamage(damage, false, false, false);
	                    if (onUnitSkillHit != null)
	                    {
	                        onUnitSkillHit(contactedUnit);
	                    }
	                }
	                else
	                {
	                    int damage = 0;
	                    if (hitResult.damageType == SkillHitResult.DamageType.RateDamageMax)
	                    {
	                        damage = Mathf.CeilToInt(contactedUnit.unit.bufferedMaxHp * (hitResult.val * 0.01f));
	                    }
	                    else if (hitResult.damageType == SkillHitResult.DamageType.RateDamageNow)
	                    {
	                        damage = Mathf.CeilToInt(contactedUnit.unit.hp * (hitResult.val * 0.01f));
	                    }
	                    else if (hitResult.damageType == SkillHitResult.DamageType.AttackBaseDamage)
	                    {
	                        damage = Mathf.CeilToInt(owner.unit.bufferedAttack * (hitResult.val * 0.01f));
	                    }
	                    else if (hitResult.damageType == SkillHitResult.DamageType.ConstPointDamage)
	                    {
							damage = (int)hitResult.val;
	                    }
	                    
	                    SingletonMonoBehaviour<BattleLogController>.Instance.OnUnitDamage(contactedUnit, damage, false, true, false);
	                    owner.AddTotalDamagePoint(damage);
						contactedUnit.DealFixedDamage(damage, false, false, false);
	                    if (onUnitSkillHit != null)
	                    {
	                        onUnitSkillHit(contactedUnit);
	                    }
	                }
				}
                break;
            case SkillHitResult.ValueTarget.HpCure:                
                if(contactedUnit.unit.status.isStun)
                {
                    break;
                }

                if (!string.IsNullOrEmpty(hitPrefab.guid))
                {
                    _InstantiateSkillHit(hitPrefab, contactedUnit.transform.position, Quaternion.Euler(Vector3.zero), contactedUnit);
                }

				yield return new WaitForSeconds(hitEffectWaitTime);

                // Point heals hitResult.val truncated; Rate heals that percent of max HP
                // truncated, so 15 on 1000 max HP heals 150.
                if (hitResult.hpCureType == SkillHitResult.HpCureType.Point)
                {
                    contactedUnit.HealByLiveEvent((int)hitResult.val, isCombo);
                    
                }
                else if (hitResult.hpCureType == SkillHitResult.HpCureType.Rate)
                {
                    contactedUnit.HealByLiveEvent((int)(contactedUnit.unit.bufferedMaxHp * (hitResult.val * 0.01f)), isCombo);
                }
                SingletonMonoBehaviour<BattleLogController>.Instance.OnHealSuccess();
                break;
            case SkillHitResult.ValueTarget.Health:
                if(contactedUnit.unit.status.isStun)
                {
                    break;
                }

                if (!string.IsNullOrEmpty(hitPrefab.guid))
                {
                    _InstantiateSkillHit(hitPrefab, contactedUnit.transform.position, Quaternion.Euler(Vector3.zero), contactedUnit);
                }

				yield return new WaitForSeconds(hitEffectWaitTime);

                UnitController taunter = null;

                // A Taunt ailment records the owner as taunter; other ailments are set without
                // one.
                if(hitResult.health.ailmentKind == UnitHealth.AilmentKind.Taunt)
                {
                    taunter = owner;
                }

                contactedUnit.healthController.SetUnitHealthFromOtherTiming(hitResult.health, taunter);
                break;
            case SkillHitResult.ValueTarget.Revive:
                if (!contactedUnit.unit.status.isStun)
                {
                    break;
                }

                if (!string.IsNullOrEmpty(hitPrefab.guid))
                {
                    _InstantiateSkillHit(hitPrefab, contactedUnit.transform.position, Quaternion.Euler(Vector3.zero), contactedUnit);
                }

				yield return new WaitForSeconds(hitEffectWaitTime);

                // Revive passes hitResult.val as the second argument, while ReviveTurnCure below
                // passes it truncated as the first; the two differ only in these arguments and the
                // stun check.
                contactedUnit.SkillRevive(0, hitResult.val, true);
                break;
            case SkillHitResult.ValueTarget.ReviveTurnCure:
                if (!string.IsNullOrEmpty(hitPrefab.guid))
                {
                    _InstantiateSkillHit(hitPrefab, contactedUnit.transform.position, Quaternion.Euler(Vector3.zero), contactedUnit);
                }
                yield return new WaitForSeconds(hitEffectWaitTime);

                contactedUnit.SkillRevive((int)hitResult.val, 0, false);

                break;
            case SkillHitResult.ValueTarget.Warp:

                if(contactedUnit.unit.status.isStun)
                {
                    break;
                }

                // Warp starts the unit's own coroutine with no hit effect or wait.
                StartCoroutine(contactedUnit.WarpDefenceArea());
                break;
            case SkillHitResult.ValueTarget.AdditionalDamage:
                // Only marks an opposing unit; the damage comes later from EmitAdditionalDamage.
                if(contactedUnit.side != owner.side && !contactedUnit.contacted)
                {
                    contactedUnit.contacted = true;
                }
                break;
            case SkillHitResult.ValueTarget.HealthCure:
                if(contactedUnit.unit.status.isStun)
                {
                    break;
                }

                if (!string.IsNullOrEmpty(hitPrefab.guid))
                {
                    _InstantiateSkillHit(hitPrefab, contactedUnit.transform.position, Quaternion.Euler(Vector3.zero), contactedUnit);
                }

				yield return new WaitForSeconds(hitEffectWaitTime);

                // Removes the ailment described by hitResult.health from the target.
                contactedUnit.healthController.RemoveUnitHealth(hitResult.health);

                break;
            case SkillHitResult.ValueTarget.TransHealth:
                if(contactedUnit.unit.status.isStun)
                {
                    break;
                }

                // Needs a transferable ailment on the owner; it is moved to the target, the
                // owner's ailments are cleaned, and the target's hit effect follows a fixed 0.8
                // second delay instead of hitEffectWaitTime.
                if(!owner.healthController.HasTransableHealth(owner.healthController))
                {
                    break;
                }

                contactedUnit.healthController.TransUnitHealth(owner.healthController, owner);
                owner.healthController.CleanUnitHealth();

                SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("healthMove_out", owner.transform.position, Quaternion.identity);

                yield return new WaitForSeconds(0.8f);

                if (!string.IsNullOrEmpty(hitPrefab.guid))
                {
                    _InstantiateSkillHit(hitPrefab, contactedUnit.transform.position, Quaternion.Euler(Vector3.zero), contactedUnit);
                }
                break;
            case SkillHitResult.ValueTarget.SelfDamage:
                // Damages the owner, not the touched unit, once for every unit this hit reaches.
                // Last1 sets HP to 1 directly; MaxHp and NowHp take a percentage rounded up, so 50
                // on 301 current HP deals 151; any other type deals 0.
                if (owner.unit.status.isStun || owner.unit.status.isRetreat)
                {
                    yield break;
                } 

                if (hitEffectWaitTime > 0.0f)
                {
                    yield return new WaitForSeconds(hitEffectWaitTime + SELF_DAMAGE_ADD_WAIT_TIME);
                }

                if (hitResult.selfDamageType == SkillHitResult.SelfDamageType.Last1)
                {
                    owner.unit.hp = 1;
                }
                else
                {
                    int selfDamage = 0;
                    if (hitResult.selfDamageType == SkillHitResult.SelfDamageType.MaxHp)
                    {
                        selfDamage = Mathf.CeilToInt(owner.unit.bufferedMaxHp * (hitResult.val * 0.01f));
                    }
                    else if (hitResult.selfDamageType == SkillHitResult.SelfDamageType.NowHp)
                    {
                        selfDamage = Mathf.CeilToInt(owner.unit.hp * (hitResult.val * 0.01f));
                    }
                    owner.DealFixedDamage(selfDamage, false, false, false);
                }
                break;

            case SkillHitResult.ValueTarget.Drain:
                if(contactedUnit.unit.status.isStun)
                {
                    break;
                }

                if (!string.IsNullOrEmpty(hitPrefab.guid))
                {
                    _InstantiateSkillHit(hitPrefab, contactedUnit.transform.position, Quaternion.Euler(Vector3.zero), contactedUnit);
                }
                yield return new WaitForSeconds(hitEffectWaitTime);

                // Drain deals skill-formula damage and heals the owner by valSecond percent of it,
                // rounded up: 200 damage with valSecond 30 heals 60.
                int drainBaseDamage = UnitController.CalcDamage_Skill(owner.unit.bufferedAttack, contactedUnit.unit.bufferedDefense, 
                                                                  hitResult.val, 
                                                                  contactedUnit.unit.isStayAntiDefenceArea,
                                                                  contactedUnit.unit.isStayOwnDefenceArea,
                                                                  owner.unit.type,
                                                                  contactedUnit.unit.type,
                                                                  contactedUnit.isLatter);
                    if(!isCombo)
                    {
                        owner.AddTotalDamagePoint(drainBaseDamage);
                    }

                    contactedUnit.DealFixedDamage(drainBaseDamage, false, false, false);
                    owner.HealByLiveEvent(Mathf.CeilToInt(drainBaseDamage * (hitResult.valSecond * 0.01f)), isCombo);
                break;


            case SkillHitResult.ValueTarget.ReviveTurnAddByBeat:
                if(contactedUnit.unit.status.isStun)
                {
                    break;
                }

				if (!string.IsNullOrEmpty(hitPrefab.guid))
				{
				    _InstantiateSkillHit(hitPrefab, contactedUnit.transform.position, Quaternion.Euler(Vector3.zero), contactedUnit);
				}

				yield return new WaitForSeconds(hitEffectWaitTime);

                int skillDamage = UnitController.CalcDamage_Skill(owner.unit.bufferedAttack, contactedUnit.unit.bufferedDefense, 
                                                                  hitResult.val, 
                                                                  contactedUnit.unit.isStayAntiDefenceArea,
                                                                  contactedUnit.unit.isStayOwnDefenceArea,
                                                                  owner.unit.type,
                                                                  contactedUnit.unit.type,
                                                                  contactedUnit.isLatter);
                if (!isCombo)
                {
                    owner.AddTotalDamagePoint(skillDamage);
                }
                contactedUnit.DealFixedDamage(skillDamage, false, false, false);

                //自城撃破モードでないときチェック
                if ((owner.side == Battle.Side.Former && SingletonMonoBehaviour<BattleController>.Instance.currentMapInfo.formerWinCondition.IsActive(WinCondition.State.KillCastle)) ||
                    (owner.side == Battle.Side.Latter && SingletonMonoBehaviour<BattleController>.Instance.currentMapInfo.latterWinCondition.IsActive(WinCondition.State.KillCastle)))
                {
                    if (contactedUnit.unit.hp <= 0)
                    {
                        contactedUnit.ShowStunTurnLabel((int)hitResult.valSecond);
						contactedUnit.unit.status.respawnRemainTurn += (int)hitResult.valSecond;
					}
                }
                break;

            case SkillHitResult.ValueTarget.HealthAndDamage:
                if(contactedUnit.unit.status.isStun)
                {
                    break;
                }

				if (!string.IsNullOrEmpty(hitPrefab.guid))
				{
				    _InstantiateSkillHit(hitPrefab, contactedUnit.transform.position, Quaternion.Euler(Vector3.zero), contactedUnit);
				}

				yield return new WaitForSeconds(hitEffectWaitTime);

				// Each target gets the ailment with no taunter, and each hit counts toward
				// healthHitUnit.
				contactedUnit.healthController.SetUnitHealthFromOtherTiming(hitResult.health,null);


                callCount ++;

                if(callCount >= healthHitUnit)
                {
                    // The owner loses 20 percent of current HP per counted unit, rounded up: 3
                    // units on 500 HP cost 300, and 5 or more cost at least all current HP. With a
                    // count of 0 the first hit triggers this with 0 damage.
                    owner.DealFixedDamage(Mathf.CeilToInt(owner.unit.hp * (healthHitUnit * 0.2f)), false, false, false);
                    // Only callCount is reset here. healthHitUnit is reset when the next emit
                    // starts counting.
                    callCount = 0;
                }
                break;

            case SkillHitResult.ValueTarget.SkillTurnDamage:
                // Skips units that are stunned or already on standby, then adds hitResult.val,
                // which may be negative, to the remaining skill turns and floors the result at 0:
                // 2 remaining with val -3 gives 0.
                if(contactedUnit.unit.status.isStun ||
                contactedUnit.isSkillStandby)
                {
                    break;
                }

                if (!string.IsNullOrEmpty(hitPrefab.guid))
                {
                    _InstantiateSkillHit(hitPrefab, contactedUnit.transform.position, Quaternion.Euler(Vector3.zero), contactedUnit);
                }
                yield return new WaitForSeconds(hitEffectWaitTime);
                contactedUnit.unit.status.skillRemainTurn += (int)hitResult.val;
                
                if(contactedUnit.unit.status.skillRemainTurn <= 0)
                {
                    contactedUnit.unit.status.skillRemainTurn = 0;
                }

                break;
        }
        yield break;
    }

    /// <summary>
    /// Castle hits ignore destroyed castles. HpDamage with ConstPointDamage passes the owner's
    /// castle attack and hitResult.val with the last flag true; the rate types pass a rounded-up
    /// percent of max or current castle HP with the flag false. Effect and log run for any damage
    /// type; HpCure only plays an effect.
    /// </summary>
    private void OnCastleHit(CastleController contactedCastle)
    {
        if (contactedCastle.isDestroyed)
        {
            return;
        }
        switch (hitResult.valueTarget)
        {
            case SkillHitResult.ValueTarget.HpDamage:
                if (hitResult.damageType == SkillHitResult.DamageType.ConstPointDamage)
                {
                    contactedCastle.DealSkillDamage(owner.unit.bufferedCastleAttack, 0.0f, hitResult.val, true);
                }
                else if(hitResult.damageType == SkillHitResult.DamageType.RateDamageMax)
                {
                    contactedCastle.DealSkillDamage(Mathf.CeilToInt(contactedCastle.castle.maxHp * (hitResult.val * 0.01f)), 0.0f, hitResult.val, false);
                }
                else if(hitResult.damageType == SkillHitResult.DamageType.RateDamageNow)
                {
                    contactedCastle.DealSkillDamage(Mathf.CeilToInt(contactedCastle.hp * (hitResult.val * 0.01f)), 0.0f, hitResult.val, false);
                }

                SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("normalHit", contactedCastle.transform.position, Quaternion.identity);
                SingletonMonoBehaviour<BattleLogController>.Instance.OnCastleDamage(contactedCastle);
                break;
            case SkillHitResult.ValueTarget.HpCure:
                SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("autocure", contactedCastle.transform.position, Quaternion.identity);
                break;
            case SkillHitResult.ValueTarget.None:
                break;
        }
    }

    /// <summary>
    /// Gimmick hits ignore destroyed gimmicks and act only when the gimmick type matches
    /// hitResult.gimmickType or that type is All. HpDamage deals hitResult.val truncated whatever
    /// the damage type; HpCure heals a point value or a truncated percent of max HP.
    /// </summary>
    private void OnGimmickHit(GimmickController contactedFieldObject)
    {
        if (contactedFieldObject.isDestroyed)
        {
            return;
        }

        switch (hitResult.valueTarget)
        {
            case SkillHitResult.ValueTarget.HpDamage:
                if(contactedFieldObject.gimmick.gimmickType == hitResult.gimmickType || hitResult.gimmickType == Gimmick.GimmickType.All)
                {
                    contactedFieldObject.DealDamage((int)hitResult.val, owner);
                    SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("normalHit", contactedFieldObject.transform.position, Quaternion.identity);
                }

                break;
            case SkillHitResult.ValueTarget.HpCure:
                if(contactedFieldObject.gimmick.gimmickType == hitResult.gimmickType || hitResult.gimmickType == Gimmick.GimmickType.All)
                {
                    if (hitResult.hpCureType == SkillHitResult.HpCureType.Point)
                    {
                        contactedFieldObject.Heal((int)hitResult.val);
                    }
                    else if (hitResult.hpCureType == SkillHitResult.HpCureType.Rate)
                    {
                        contactedFieldObject.Heal((int)(contactedFieldObject.gimmick.maxHp * (hitResult.val * 0.01f)));
                    }
                    SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("autocure", contactedFieldObject.transform.position, Quaternion.identity);

                }

                break;
            case SkillHitResult.ValueTarget.None:
                break;
        }
    }

    /// <summary>
    /// Sets the value from the ratio nowValue / maxValue floored to two decimals and matched to the
    /// first comparisonValueArray threshold it reaches: 87 of 100 gives 0.87 and index 2, 1 of 3
    /// gives 0.33 and index 13. HpDamage and HpCure set hitResult.val; Health changes the ailment
    /// value only for Distrub, and other targets are left alone.
    /// </summary>
    public void SetSkillValue(int nowValue, int maxValue, SkillHitResult.ValueTarget _target, UnitHealth.AilmentKind _ailment)
    {
        float[] targetValueArray = hitResult.skillValueArray;

        if (targetValueArray == null || (targetValueArray != null && targetValueArray.Length == 0))
        {
            return;
        }

        float per = 0.0f;

        per = (float)nowValue / (float)maxValue;
        per *= 100;
        per = Mathf.Floor(per);
        per *= 0.01f;

        switch (_target)
        {
            case SkillHitResult.ValueTarget.HpDamage:
            case SkillHitResult.ValueTarget.HpCure:
                for (int i = 0; i < comparisonValueArray.Length; i++)
                {
                    if (per >= comparisonValueArray[i])
                    {
                        hitResult.val = targetValueArray[i];
                        break;
                    }
                }
                break;
            case SkillHitResult.ValueTarget.Health:
                if (_ailment == UnitHealth.AilmentKind.Distrub)
                {
                    for (int i = 0; i < comparisonValueArray.Length; i++)
                    {
                        if (per >= comparisonValueArray[i])
                        {
                            hitResult.health.ValueChagneSetting(targetValueArray[i]);
                            break;
                        }
                    }
                }
                break;
            default :
                break;
        }
    }

    /// <summary>
    /// Picks a value by how many party units are null, stunned or retreating: 5 units with 2 of
    /// them down selects index 2 of skillValueArray, used the same way as in SetSkillValue.
    /// </summary>
    public void SetSkillValue_Party(Party party, SkillHitResult.ValueTarget _target, UnitHealth.AilmentKind _ailment)
    {
        float[] targetValueArray = hitResult.skillValueArray;

        if (targetValueArray == null || (targetValueArray != null && targetValueArray.Length == 0))
        {
            return;
        }

        UnitController[] indivisualUnits = party.unitParty.rawUnits.ToArray();

        int unitcount = indivisualUnits.Length;
        foreach(var u in indivisualUnits)
        {
            if(u == null || u.unit.status.isStun || u.unit.status.isRetreat)
            {
                unitcount -= 1;
            }
        }

        switch (_target)
        {
            case SkillHitResult.ValueTarget.HpDamage:
            case SkillHitResult.ValueTarget.HpCure:
                hitResult.val = targetValueArray[indivisualUnits.Length - unitcount];
                break;
            case SkillHitResult.ValueTarget.Health:
                if (_ailment == UnitHealth.AilmentKind.Distrub)
                {
                    hitResult.health.ValueChagneSetting(targetValueArray[indivisualUnits.Length - unitcount]);
                }
                break;
            default :
                break;
        }
    }

    /// <summary>
    /// Records a new direction only after this transform has moved more than 0.1 from the last
    /// recorded position, so small moves add up across frames instead of replacing the direction
    /// with jitter.
    /// </summary>
    private void LateUpdate()
    {
        if ((transform.position - prevPosition).magnitude > 0.1f)
        {
            lastDirection = (transform.position - prevPosition).normalized;
            prevPosition = transform.position;
        }
        
    }

    /// <summary>
    /// Draws the skill area in this transform's local space: a red line to the centre, a wire box
    /// or circle of the area size and a green marker. It turns by 180 degrees from owner.side,
    /// while GetSkillCenterPosition turns from the battle setting.
    /// </summary>
    void OnDrawGizmos()
    {
        if (owner == null)
        {
            return;
        }
        Gizmos.matrix = transform.localToWorldMatrix;

        float desDegree = angleDegree;
        if (owner.side == Battle.Side.Latter)
        {
            desDegree = desDegree + 180;
        }
        Vector2 vec = VectorUtil2D.CalcDirectionVector(desDegree + 90.0f) * range;

        Gizmos.color = Color.red;
        Gizmos.DrawLine(Vector3.zero, new Vector3(vec.x, vec.y));
        switch (area.primitive)
        {
            case SkillArea.ColliderPrimitive.Box:
                Gizmos.DrawWireCube(new Vector3(vec.x, vec.y), new Vector3(area.sizeX, area.sizeY));
                break;
            case SkillArea.ColliderPrimitive.Circle:
                Gizmos.DrawWireSphere(new Vector3(vec.x, vec.y), area.radius);
                break;
        }
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(new Vector3(vec.x, vec.y), 0.2f);
    }
}
