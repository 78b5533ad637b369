/*
 * Runs one battle unit: a shot becomes physics movement braked over a distance budget, and
 * contacts with units, castles and walls become damage, combo skills and special skills, while
 * Unit.status moves between attack, idle, stun and retreat. In networked play Shoot, TapStop,
 * StopMoving and ToggleSkillStandby only broadcast when this device is responsible for the turn,
 * and ExecuteShoot, ApplyTapStop, ApplyStopMoving and SetSkillStandbyToBe carry the action out.
 * Initialize must come before SetSkill and is what lets FixedUpdate start. OnChangeTurn clears the
 * once-per-turn flags. Static CalcDamage methods turn master constants, stage rates, combo and
 * affinity into integer damage.
 */
using rallaren;
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// <para>基本情報は<see cref="Unit"/>にある</para>
/// <para>変更が入った時は<see cref="Unit.status"/>の状態を変える事</para>
/// </summary>
public class UnitController : MonoBehaviour
{
    /// <summary>
    /// Divisor that turns the knock-back timing parameter from milliseconds into seconds in
    /// KnockBackAction.
    /// </summary>
    private const float SECOND_BY_MILLISECOND = 1000f;
    /// <summary>
    /// Seconds the sideways tween in OverlapBreak takes to push this unit off a unit it has come to
    /// rest on.
    /// </summary>
    private const float OVERLAP_BREAK_DURATION = 0.2f;
    /// <summary>
    /// Added to the dragged angle's z so that the aim preview of owner-angle skills lines up with
    /// the drag direction.
    /// </summary>
    private const float ANTI_DEG = 90.0f;

    /// <summary>
    /// Extra gap added to the two wall-collider radii when OverlapBreak looks for a free spot;
    /// OnHitWind also reuses it as the damping factor for its distance change.
    /// </summary>
    private const float overlapMargin = 0.1f;
    /// <summary>
    /// Layer mask passed to Physics2D.OverlapCircleAll when candidate spots are probed in
    /// OverlapBreak.
    /// </summary>
    private const int collisionFilter = 37240320;

    /// <summary>
    /// Step for each green and blue change in TauntColorChange; eight steps one way then eight
    /// back, so from 255 the channels swing down to 103 and up again.
    /// </summary>
    private const byte COLOR_DIV_TAUNT = 19;
    /// <summary>
    /// Seconds between two colour steps in both blink coroutines.
    /// </summary>
    private const float COLOR_CHANGE_TIME_DIV = 0.05f;

    /// <summary>
    /// Step for the red blink on opposing targets and the plain blink on own targets; eight steps
    /// of 21 take a 255 channel down to 87 and back.
    /// </summary>
    private const byte COLOR_DIV_BLINK = 21;
    /// <summary>
    /// Red step used when the blinking own-side target is stunned; the two constants below are the
    /// matching green and blue steps, applied in the opposite direction.
    /// </summary>
    private const byte COLOR_DIV_BLINK_STUN_RED_FORMER = 7;
    private const byte COLOR_DIV_BLINK_STUN_GREEN_FORMER = 14;
    private const byte COLOR_DIV_BLINK_STUN_BLUE_FORMER = 14;

    /// <summary>
    /// Seconds between the warp_in and warp_out effects in WarpDefenceArea.
    /// </summary>
    private const float WARP_WAIT_TIME = 1.0f;

    /// <summary>
    /// Distance NextStepMovingStart adds to the local y position.
    /// </summary>
    private const float STEP_MOVING_DIRECTION = 50.0f;
    /// <summary>
    /// Seconds the NextStepMovingStart tween lasts.
    /// </summary>
    private const float STEP_MOVING_DURATION = 2f;

    /// <summary>
    /// Rotations, in degrees, tried in this order by OverlapBreak around the
    /// away-from-the-other-unit direction; the first free spot wins, so sideways moves are
    /// preferred over the straight push at 0.
    /// </summary>
    private readonly float[] positionSerchAngles = new float[] { 90f, -90f, 45f, -45f, 0f };

    /// <summary>
    /// Battle data of this unit; shown read-only in the Inspector and assigned by Initialize.
    /// </summary>
    [ReadOnlyField, SerializeField]
    private Unit _unit;
    /// <summary>
    /// Set by Shoot to a value in 0..3 on the responsible device outside score-attack events and
    /// sent with the shot; stays -1 until then.
    /// </summary>
    [HideInInspector]
    public int randomNumber = -1;

    /// <summary>
    /// Status view used to show the added stun turns from ResurveRevive.
    /// </summary>
    public UnitStatusView statusView;
    /// <summary>
    /// Raised when a shot, laser or tap-free special skill finishes and the unit returns to idle.
    /// </summary>
    public Action<UnitController> onSpecialSkillEnd;
    /// <summary>
    /// Raised after every ApplyDamage with the amount and the current shared numberType for the
    /// damage number.
    /// </summary>
    public Action<UnitController, int, NumberView.NumberType> onDamaged;
    //int:回復数
    public Action<UnitController, int> onHeal;
    /// <summary>
    /// Raised for hits on opposing units, including frozen ones, before damage is applied.
    /// </summary>
    public Action<UnitController, UnitController> onCollision;
    /// <summary>
    /// Raised when this attacking unit touches an idle unit of its own side during the shooting
    /// phase, just before the combo skill attempt.
    /// </summary>
    public Action<UnitController, UnitController> onPartyHit;

    /// <summary>
    /// Shape data of the special skill, taken in SetSkill and used to pick the preview primitive in
    /// ShowingSpecialSkillArea.
    /// </summary>
    SkillArea specialSkillArea;
    /// <summary>
    /// Last rotation applied to an owner-angle skill while aiming, already offset by ANTI_DEG.
    /// </summary>
    private Vector3 skillAngle = Vector3.zero;
    /// <summary>
    /// Shot vector saved by ExecuteShoot for move-after-shot skills and used later by
    /// MoveAfterSkillEmitting.
    /// </summary>
    private Vector3 afterMoveShootVector = Vector3.zero;

    /// <summary>
    /// Trail object created at shot start and destroyed when the stop is applied.
    /// </summary>
    GameObject moveLocus;

    /// <summary>
    /// Public flag cleared on every turn change.
    /// </summary>
    public bool contacted;
    /// <summary>
    /// Once-per-turn guards for Shoot, TapStop and StopMoving; OnChangeTurn resets all three.
    /// </summary>
    bool shooted;
    bool tapStopped;
    bool stopped;

    /// <summary>
    /// Child object whose CircleCollider2D collides with walls and other units; its layer decides
    /// what it may pass through.
    /// </summary>
    [SerializeField]
    GameObject forWallCollision;

    /// <summary>
    /// Visual root that effects, knock-back tweens and the faint marker attach to.
    /// </summary>
    [SerializeField]
    private GameObject unitView;
    /// <summary>
    /// Object whose SpriteRenderer gets the faint, retreat and normal colours.
    /// </summary>
    [SerializeField]
    private GameObject unitSprite;

    [SerializeField]
    SpecialSkillSetting mSpecialSkillSkill;
    [SerializeField]
    SkillBehaviour mComboSkill;
    [SerializeField]
    SkillBehaviour mSmash;

    /// <summary>
    /// Source for the combo and smash start and end notifications exposed through
    /// unitControllerEvent.
    /// </summary>
    private Subject<EventEnum> unitControllerEventSubject = new Subject<EventEnum>();

    /// <summary>
    /// Set once the first non-step-start faint has dropped its rewards, so later faints drop
    /// nothing; restored from saved progress data.
    /// </summary>
    [SerializeField]
    bool mIsFainted=false;

    /// <summary>
    /// Gimmicks this unit has placed; each is told OwnerDead when the unit faints or retreats.
    /// </summary>
    private List<GimmickController> _createdGimmickList = new List<GimmickController>();

    /// <summary>
    /// Opposing units hit during the own side's turn in score-attack events, each listed once by
    /// AddDamagedUnit.
    /// </summary>
    [HideInInspector]
    public List<UnitController> damagedUnitList;

    bool _isAiming = false;

    /// <summary>
    /// Move budget at shot start; CheckAdjustMoveDistance compares it with remainingMoveDistance to
    /// tell whether the unit has moved yet.
    /// </summary>
    float reserveMoveDistance;
    /// <summary>
    /// Velocity at shot start; its y sign decides in CheckAdjustMoveDistance whether a castle hit
    /// cuts the move budget.
    /// </summary>
    Vector2 reserveVelocity;
    /// <summary>
    /// Distance since the last gimmick was placed by a move-gimmick skill; FixedUpdate resets it on
    /// each placement.
    /// </summary>
    float totalMoveDistance;

    /// <summary>
    /// World position at the end of the last physics step; FixedUpdate measures travel from it and
    /// KnockBackAction uses it for the push direction.
    /// </summary>
    [ReadOnlyField]
    public Vector3 previousFramePosition;

    CircleCollider2D triggerCollider;
    /// <summary>
    /// Gates FixedUpdate until Initialize has set up unit, colliders and activity.
    /// </summary>
    bool isInitialized = false;
    /// <summary>
    /// Wall-collider material from Initialize, put back when a stop is applied after a shot swapped
    /// in a fresh material.
    /// </summary>
    PhysicsMaterial2D cachedUnitPhysicsMaterial;

    /// <summary>
    /// Stun marker effect, replaced on each faint and destroyed on revive.
    /// </summary>
    private GameObject faintEffect;
    /// <summary>
    /// Lazily created skill-standby particle effect, kept and started or stopped by
    /// SetSkillMoveEffectActive.
    /// </summary>
    private GameObject skillMoveEffect;

    /// <summary>
    /// Backing value of isPenetrable; only the focused unit can hold true.
    /// </summary>
    private bool mPenetrate;
    /// <summary>
    /// Preview object for sector, box and circle skill areas while aiming.
    /// </summary>
    private GameObject areaSprite;
    /// <summary>
    /// True once the preview has been built, so later ShowingSpecialSkillArea calls only rotate it.
    /// </summary>
    private bool isRendering;
    private SpriteRenderer skillSprite;

    /// <summary>
    /// Area controller of the preview; its inAreaUnits gives the targets of pick-up skills in
    /// TryEmitShotSpecialSkill, so it must still be set when the skill fires.
    /// </summary>
    private SpecialSkillAreaController areaController;

    /// <summary>
    /// Preview copy of the skill's gimmick prefab, stripped of its behaviour components.
    /// </summary>
    private GameObject willPlaceGimmick;

    /// <summary>
    /// Keeps UnitBlinkColorChange looping while true.
    /// </summary>
    public bool inSkillArea = false;
    /// <summary>
    /// Units chosen from the preview area when a pick-up or health-and-damage shot skill fires.
    /// </summary>
    public UnitController[] willHitUnits;

    /// <summary>
    /// Colliders already handled by OnTriggerStay2D; an entry leaves on trigger exit so a later
    /// overlap is handled again.
    /// </summary>
    List<Collider2D> triggerHitList = new List<Collider2D>();

    public Unit unit
    {
        get { return _unit; }
        private set { _unit = value; }
    }

    /// <summary>
    /// True when the unit's state counts as silent; IsSilentAllUnits combines it over a whole
    /// array.
    /// </summary>
    public bool isSilent
    {
        get { return unit.status.state.IsSilent(); }
    }

    public UnitIntelligence intelligence { get; private set; }

    public UnitHealthController healthController { get; private set; }

    public IObservable<EventEnum> unitControllerEvent { get { return unitControllerEventSubject; } }

    public UnitActivity activity { get; private set; }

    public List<GimmickController> createdGimmickList
    {
        get { return _createdGimmickList; }
        private set { _createdGimmickList = value; }
    }

    /// <summary>
    /// Reads and writes the side kept in unit.status, so unit must be assigned before this is set.
    /// </summary>
    public bool isLatter
    {
        get { return unit.status.side == Battle.Side.Latter; }
        private set
        {
            if (value) unit.status.side = Battle.Side.Latter;
            else unit.status.side = Battle.Side.Former;
        }
    }

    /// <summary>
    /// Compares this unit's side with the side the local player controls, so the same unit is an
    /// enemy on one device and not on the other.
    /// </summary>
    public bool isEnemy { get { return !(unit.status.side == SingletonMonoBehaviour<BattleController>.Instance.battle.setting.ownSide); } }

    //スキル発動可能な（チャージ可能な）ターンに入っているかどうか
    public bool isEmittableSkillTurn { get { return unit.isSpecialSkillAvailable; } }

    public Battle.Side side { get { return unit.status.side; } }

    public Battle.Side antiSide { get { return Battle.GetAntiSide(side); } }

    /// <summary>
    /// Looks the leader skill master row up on every access.
    /// </summary>
    public MstLeaderSkill mstLeaderSkill { get { return MstLeaderSkillData.GetMstLeaderSkill(unit.leaderSkillID); } }

    public bool isAiming
    {
        get
        {
            return _isAiming;
        }

        set
        {
            _isAiming = value;
        }
    }

    public bool isFainted
    {
        get
        {
            return mIsFainted;
        }

        set
        {
            mIsFainted = value;
        }
    }

    /// <summary>
    /// Setters of the three skill properties also make this controller the skill's owner when a
    /// skill is given.
    /// </summary>
    public SpecialSkillSetting specialSkill
    {
        get { return mSpecialSkillSkill; }
        set
        {
            mSpecialSkillSkill = value;
            if (mSpecialSkillSkill != null) mSpecialSkillSkill.owner = this;
        }
    }

    public SkillBehaviour comboSkill
    {
        get { return mComboSkill; }
        set
        {
            mComboSkill = value;
            if (mComboSkill != null) mComboSkill.owner = this;
        }
    }

    public SkillBehaviour smash
    {
        get { return mSmash; }
        set
        {
            mSmash = value;
            if (mSmash != null) mSmash.owner = this;
        }
    }

    /// <summary>
    /// Distance left in the current shot; FixedUpdate subtracts actual travel, collisions scale it,
    /// and tap, retreat and first-hit touch skills set it to zero.
    /// </summary>
    public float remainingMoveDistance { get; private set; }

    /// <summary>
    /// Calls GetComponent on each access; null when the component is absent.
    /// </summary>
    public UnitSpriteDirector director { get { return GetComponent<UnitSpriteDirector>(); } }

    /// <summary>
    /// Write-only; passes the callback to both the special skill and the smash, so both must be
    /// set.
    /// </summary>
    public Action<UnitController> onUnitSkillHit
    {
        set
        {
            specialSkill.onUnitSkillHit = value;
            smash.onUnitSkillHit = value;
        }
    }
    /// <summary>
    /// True when boss BGM change is enabled (rate above 0) and HP has dropped under that percentage
    /// of buffered max HP; for a rate of 30 and max HP 1000 the limit is CeilToInt(300) = 300, so
    /// HP 299 returns true.
    /// </summary>
    public bool IsBossHPLower()
    {
        var per = Mst.Instance.mstConstants[0].bgm_change_boss_hp_decrease_rate;
        if (per > 0)
        {
            var limitHP = Mathf.CeilToInt(unit.bufferedMaxHp * (per * 0.01f));
            if(unit.hp < limitHP)
            {
                return true;
            }
            return false;
        }
        return false;
    }
    /// <returns>なければnull</returns>
    public UnitController GetTauntedUnit()
    {
        // Returns the taunter of the first taunt health entry found, or null when there is none.
        UnitController result = null;
        UnitHealth[] healths = healthController.healths;
        foreach (UnitHealth health in healths)
        {
            if (health.ailmentKind == UnitHealth.AilmentKind.Taunt)
            {
                result = health.taunterUnit;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Looks the collider up on every access; SetWallCollider and the shot code all use the same
    /// child collider.
    /// </summary>
    public CircleCollider2D wallCollider
    {
        get
        {
            return forWallCollision.GetComponent<CircleCollider2D>();
        }
    }

    public GameObject characterAura { get; private set; }
    public void SetCharacterAura(GameObject aura) { this.characterAura = aura; }

    // 壁抜け
    public bool isPenetrable
    {
        get
        {
            return this.mPenetrate;
        }
        set
        {
            if (SingletonMonoBehaviour<BattleController>.Instance.focusedUnit != this)
            {
                this.mPenetrate = false;
            }
            else
            {
                this.mPenetrate = value;
            }
            SetWallCollider();
        }
    }

    /// <summary>
    /// True when the move budget is used up, the body sleeps or velocity is exactly zero;
    /// FixedUpdate then runs OverlapCheck.
    /// </summary>
    bool isUnitMoveStop
    {
        get
        {
            return remainingMoveDistance <= 0 || rigidbody2D.IsSleeping() || rigidbody2D.velocity == Vector2.zero;
        }
    }

    #region Initialize
    /// <summary>
    /// Order matters: unit before isLatter (its setter writes unit.status.side), isLatter before
    /// the layer choice and SetWallCollider, and the physics material is cached before any shot
    /// replaces it.
    /// </summary>
    public void Initialize(Unit unit, bool isLatter)
    {
        this.unit = unit;
        this.isLatter = isLatter;

        intelligence = GetComponent<UnitIntelligence>();
        intelligence.Initialize();

        healthController = GetComponent<UnitHealthController>();
        healthController.Initialize();

        triggerCollider = GetComponent<CircleCollider2D>();
        // The body's own circle only detects other units as a trigger; physical contact goes
        // through the wall-collision child.
        this.triggerCollider.isTrigger = true;

        if (isLatter) gameObject.layer = (int)Def.Layer.LatterTrigger;
        else gameObject.layer = (int)Def.Layer.FormerTrigger;

        SetWallCollider();

        // Kinematic until a shot starts, so the unit is not pushed around while idle.
        rigidbody2D.isKinematic = true;
        cachedUnitPhysicsMaterial = wallCollider.sharedMaterial;
        activity = new UnitActivity(this);

        isInitialized = true;
    }

    /// <summary>
    /// Penetrable units use the shared wall layer; otherwise the side-specific wall layer is
    /// chosen.
    /// </summary>
    private void SetWallCollider()
    {
        CircleCollider2D wallCollider = forWallCollision.GetComponent<CircleCollider2D>();
        if (isPenetrable)
        {
            wallCollider.gameObject.layer = (int)Def.Layer.WallCollision;
        }
        else
        {
            if (isLatter) wallCollider.gameObject.layer = (int)Def.Layer.LatterWallCollision;
            else wallCollider.gameObject.layer = (int)Def.Layer.FormerWallCollision;
        }
    }

    /// <summary>
    /// Needs Initialize first, since combo setup uses activity and the charge turn is written to
    /// unit.
    /// </summary>
    public void SetSkill(SpecialSkillSetting specialSkill, SkillBehaviour comboSkill, SkillBehaviour smash)
    {
        this.specialSkill = specialSkill;
        this.comboSkill = comboSkill;
        this.smash = smash;

        if (mSpecialSkillSkill != null)
        {
            specialSkillArea = mSpecialSkillSkill.GetSpecialSkillArea();
            // The skill's charge turn becomes the unit's required turn count.
            unit.skillRequireTurn = mSpecialSkillSkill.chargeTurn;
        }
        if (comboSkill != null)
            activity.SetupComboSkillControll(comboSkill.contactCount);
    }
    #endregion

    /// <summary>
    /// Per physics step while attacking: charges travel against the move budget, places gimmicks by
    /// distance, brakes, checks for a stop and faces the velocity.
    /// </summary>
    void FixedUpdate()
    {
        if (!isInitialized) return;

        // Units that are not attacking are held still.
        if (unit.status.state.IsNotAttack())
        {
            if (!rigidbody2D.IsSleeping())
            {
                rigidbody2D.velocity = Vector2.zero;
            }
            return;
        }

        // Travel since last step, e.g. moving from (0,0) to (0.3,0.4) takes 0.5 off
        // remainingMoveDistance and adds 0.5 to totalMoveDistance.
        var diff = Mathf.Abs((transform.position - previousFramePosition).magnitude);
        remainingMoveDistance -= diff;
        totalMoveDistance += diff;

        // Move-gimmick skills in standby put a gimmick each time the distance since the last one
        // reaches the skill's spacing.
        if (specialSkill.isOnMoveGimmickPutType
            && isSkillStandby
            && totalMoveDistance >= specialSkill.GetGimmickPutDistance())
        {
            totalMoveDistance = 0f;
            specialSkill.PutGimmick();
        }

        // Velocity is slowed according to the distance left, through GameParameter.
        rigidbody2D.velocity = SingletonMonoBehaviour<GameParameter>.Instance.CalcBrakingVelocity(rigidbody2D.velocity, remainingMoveDistance);
        if (isUnitMoveStop)
        {
            // A stopped unit either gets pushed off an overlapped unit or ends its move.
            OverlapCheck();
        }

        // Stored only after the stop check, so the next step measures from here.
        previousFramePosition = transform.position;

        // Rotates the unit toward its velocity; MovingEffectRotateFix then undoes this on previews
        // and hit effects.
        Quaternion cachedRotation = VectorUtil2D.LoockAt2D(rigidbody2D.velocity, 0);
        transform.localRotation = cachedRotation;

        MovingEffectRotateFix();
    }

    /// <summary>
    /// 移動予告・設置予告の回転補正
    /// </summary>
    private void MovingEffectRotateFix()
    {
        // 移動予告・設置予告の回転補正
        if (willPlaceGimmick != null)
        {
            // Keeps the gimmick preview and every SkillHit child at world rotation zero while the
            // parent turns.
            willPlaceGimmick.transform.eulerAngles = Vector3.zero;
        }
        SkillHit[] childrenSkillHitEffect = transform.GetComponentsInChildren<SkillHit>();
        foreach (SkillHit skillHit in childrenSkillHitEffect)
        {
            if (skillHit != null)
            {
                skillHit.transform.eulerAngles = Vector3.zero;
            }
        }
    }

    #region Target Specification Of Skill
    /// <summary>
    /// スキル発動範囲を回転に応じて表示する
    /// </summary>
    public void ShowingSpecialSkillArea(Vector3 draggingDeg)
    {
        // Preview already built: only owner-angle skills follow the drag.
        if (isRendering)
        {
            if (specialSkill.IsOwnerAngleSkill())
            {
                skillAngle = draggingDeg;
                //スキルの表示角度を修正する処理
                skillAngle.z += ANTI_DEG;
                specialSkill.transform.localEulerAngles = skillAngle;
            }
            return;
        }

        var width = 0f;
        var height = 0f;

        //namekkaGimmick
        if (specialSkill.GetJinGimmickPrefab() != null)
        {
            // The gimmick preview is a copy of the prefab parented to the skill, with controllers
            // and animators removed so it only shows.
            willPlaceGimmick = (GameObject)Instantiate(specialSkill.GetJinGimmickPrefab().gameObject, transform.position, Quaternion.identity);
            willPlaceGimmick.transform.parent = specialSkill.transform;

            var jinController = willPlaceGimmick.GetComponent<GimmickJinController>();
            if (jinController != null)
            {
                UnityEngine.Object.Destroy(jinController);
            }

            var defaultGimmickController = willPlaceGimmick.GetComponent<GimmickController>();
            if (defaultGimmickController != null)
            {
                UnityEngine.Object.Destroy(defaultGimmickController);
            }

            var allRenderers = willPlaceGimmick.GetComponentsInChildren<SpriteRenderer>();
            if (allRenderers != null && allRenderers.Length > 0)
            {
                foreach (SpriteRenderer renderer in allRenderers)
                {
                    renderer.gameObject.SetActive(true);
                    // Child sprites named with "flag" stay hidden and those named with "pre" are
                    // made fully opaque.
                    if (renderer.gameObject.name.Contains("flag"))
                    {
                        renderer.gameObject.SetActive(false);
                    }
                    if (renderer.gameObject.name.Contains("pre"))
                    {
                        var col = renderer.color;
                        col.a = 1;
                        renderer.color = col;
                    }
                }
            }

            var jinRenderer = willPlaceGimmick.GetComponentInChildren<GimmickJinRendererController>();
            if (jinRenderer != null)
            {
                var allAnimators = jinRenderer.GetComponents<Animator>();
                if (allAnimators != null && allAnimators.Length > 0)
                {
                    foreach (Animator animator in allAnimators)
                    {
                        UnityEngine.Object.Destroy(animator);
                    }
                }
            }

            // The object holding the mesh renderer is hidden in the preview.
            var collideRenderer = willPlaceGimmick.GetComponentInChildren<MeshRenderer>();
            if (collideRenderer != null)
            {
                collideRenderer.gameObject.SetActive(false);
            }
        }

        //sector
        else if (specialSkillArea.primitive == SkillArea.ColliderPrimitive.Sector)
        {
            // Sector preview is placed forward by the skill range in the skill's local space.
            areaSprite = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.InstantiateSkillArea_Sector(transform);
            areaSprite.transform.parent = specialSkill.transform;

            var sector = areaSprite.GetComponent<SectorDrawing>();
            if (sector != null)
            {
                sector.Initialize(specialSkill.GetSkillArea(), specialSkill.GetSkillAreaColor());
            }

            Vector3 moveSelf = areaSprite.transform.localPosition;
            moveSelf.y += specialSkill.GetSKillRange();
            areaSprite.transform.localPosition = moveSelf;
            areaController = areaSprite.GetComponent<SpecialSkillAreaController>();
            if (areaController != null) areaController.skillOwner = this;
        }

        //other
        else
        {
            if (specialSkillArea.primitive == SkillArea.ColliderPrimitive.Box)
            {
                areaSprite = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.InstantiateSkillArea_Square(transform);
                specialSkill.SkillAreaParentSetting(areaSprite);
                skillSprite = areaSprite.GetComponentInChildren<SpriteRenderer>();

                // Field-wide skills cover the whole camera field rect from the world origin.
                if (specialSkill.IsOverFieldSkill())
                {
                    skillSprite.transform.position = Vector3.zero;
                    var fieldRect = SingletonMonoBehaviour<BattleController>.Instance.GetBattleCamera().fieldRect;
                    width = fieldRect.xMax - fieldRect.xMin;
                    height = fieldRect.yMax - fieldRect.yMin;
                }
                else if (specialSkill.IsOwnDefenceAreaSkill())
                {
                    DefenseArea defenseArea = null;
                    if (isLatter)
                    {
                        defenseArea = SingletonMonoBehaviour<BattleController>.Instance.currentMapInfo.latterDefenseArea;
                    }
                    else
                    {
                        defenseArea = SingletonMonoBehaviour<BattleController>.Instance.currentMapInfo.formerDefenseArea;
                    }
                    if (defenseArea == null)
                    {
                        return;
                    }
                    skillSprite.transform.position = defenseArea.transform.position;
                    width = defenseArea.transform.lossyScale.x;
                    height = defenseArea.transform.lossyScale.y;
                }
                else if (specialSkill.IsEnemyDefenceAreaSkill())
                {
                    DefenseArea defenseArea = null;
                    if (isLatter)
                    {
                        defenseArea = SingletonMonoBehaviour<BattleController>.Instance.currentMapInfo.formerDefenseArea;
                    }
                    else
                    {
                        defenseArea = SingletonMonoBehaviour<BattleController>.Instance.currentMapInfo.latterDefenseArea;
                    }
                    if (defenseArea == null)
                    {
                        return;
                    }
                    skillSprite.transform.position = defenseArea.transform.position;
                    width = defenseArea.transform.lossyScale.x;
                    height = defenseArea.transform.lossyScale.y;
                }
                else
                {
                    // Other boxes use the skill area size as width and height.
                    width = specialSkillArea.sizeX;
                    height = specialSkillArea.sizeY;
                }
            }
            else if (specialSkillArea.primitive == SkillArea.ColliderPrimitive.Circle)
            {
                areaSprite = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.InstantiateSkillArea_Circle(transform);
                specialSkill.SkillAreaParentSetting(areaSprite);
                skillSprite = areaSprite.GetComponentInChildren<SpriteRenderer>();

                // Circles use sizeX for both axes.
                width = specialSkillArea.sizeX;
                height = specialSkillArea.sizeX;
            }

            skillSprite.transform.localScale = new Vector2(width, height);
            skillSprite.color = specialSkill.GetSkillAreaColor();

            // Laser skills keep the sprite centred; others move it forward by the skill range.
            if (!specialSkill.isOnLaserType)
            {
                Vector3 moveSelf = skillSprite.transform.localPosition;
                moveSelf.y += specialSkill.GetSKillRange();
                // For side-fixed angles the offset is flipped: in player-versus-player with the
                // local player on Latter, for own-side units; otherwise for anti-side units.
                if (specialSkill.getAngleMode() == SkillBehaviour.AngleMode.FixedAngleBySide)
                {
                    if (!SingletonMonoBehaviour<BattleController>.Instance.IsVsCPU() && SingletonMonoBehaviour<BattleController>.Instance.battle.setting.ownSide == Battle.Side.Latter)
                    {
                        if (side == SingletonMonoBehaviour<BattleController>.Instance.battle.setting.ownSide)
                        {
                            moveSelf.y *= -1;
                        }
                    }
                    else
                    {
                        if (side == SingletonMonoBehaviour<BattleController>.Instance.battle.setting.antiSide)
                        {
                            moveSelf.y *= -1;
                        }
                    }
                }
                skillSprite.transform.localPosition = moveSelf;
            }

            areaController = skillSprite.GetComponent<SpecialSkillAreaController>();
            if (areaController != null) areaController.skillOwner = this;
        }

        // Marks the preview as built for the following drag updates.
        isRendering = true;
    }

    /// <summary>
    /// スキル発動範囲を非表示の処理にする
    /// </summary>
    public void HideSpecialSkillArea()
    {
        if (areaSprite != null)
        {
            Destroy(areaSprite);
            areaSprite = null;
        }
        if (willPlaceGimmick != null)
        {
            Destroy(willPlaceGimmick);
            willPlaceGimmick = null;
        }
        isRendering = false;
        areaController = null;

        SingletonMonoBehaviour<BattleController>.Instance.UnitOutSkillArea();
    }
    #endregion

    /// <summary>
    /// Removes any running position tween before the normal stop path.
    /// </summary>
    public void StopMovingFromOutside()
    {
        #region Generater
        TweenPosition t = gameObject.GetComponent<TweenPosition>();
        if (t != null)
        {
            UnityEngine.Object.Destroy(t);
        }
        #endregion

        StopMoving();
    }

    /// <summary>
    /// 移動停止する親データを送るオブジェクトを発行する
    /// </summary>
    private void StopMoving()
    {
        LiveBattleReporter rep = SingletonMonoBehaviour<BattleController>.Instance.liveBattleReporter;
        if (rep.IsResponsibleForThisTurn())
        {
            if (stopped) return;

            stopped = true;
            rep.BroadcastStopMoving(this.transform.localPosition, this.transform.localEulerAngles.z);
        }
        else
        {
            if (!unit.status.state.IsWillStun() && !unit.status.state.IsWillRetreat()) unit.status.ToFakeIdle();
        }
    }

    /// <summary>
    /// Applies an agreed stop: fires a pending tap skill, waits for the tap skill to end, then
    /// settles state, position, rotation, physics material and effects.
    /// </summary>
    public IEnumerator ApplyStopMoving(Vector2 position, float localEulerAngleZ)
    {
        // タップ中は操作不能
        if (hasTapSpecialSkill && isSkillStandby && isTapSkillEnd)
        {
            TryEmitTapSpecialSkill(true);
        }

        // Waits one frame at a time until the tap skill's onSkillEnd sets isTapSkillEnd.
        while (!isTapSkillEnd)
        {
            yield return 0;
        }

        #region Moving Stop
        TweenPosition t = gameObject.GetComponent<TweenPosition>();
        if (t != null)
        {
            UnityEngine.Object.Destroy(t);
        }
        #endregion

        // Standby additional-damage skills start their extra damage at the stop.
        if (isSkillStandby && specialSkill.IsAdditionalDamageSkill())
            StartCoroutine(specialSkill.EmitAdditionalDamage());

        // Idle only when no stun or retreat is current or pending; otherwise the current state is
        // kept through TransitToStateWhileShooting.
        if ((unit.status.state.IsNotStun() && !unit.status.state.IsWillStun())
            && (unit.status.state.IsNotRetreat() && !unit.status.state.IsWillRetreat()))
        {
            unit.status.ToIdle();
        }

        if (unit.status.state.IsStun() || unit.status.state.IsWillStun() || unit.status.state.IsRetreat() || unit.status.state.IsWillRetreat())
        {
            TransitToStateWhileShooting(unit.status.state);
        }
        else
        {
            TransitToStateWhileShooting(Unit.Status.State.Idle);
        }

        transform.localPosition = position;

        Vector3 angle = transform.localEulerAngles;
        angle.z = localEulerAngleZ;
        transform.localEulerAngles = angle;

        rigidbody2D.velocity = Vector2.zero;

        // Resets the shared damage number style to normal.
        numberType = NumberView.NumberType.Damage_Normal;

        // Clears the tilt from the shot and the skill's own rotation for owner-angle skills.
        if (transform.localEulerAngles.z != 0)
        {
            Vector3 adjustAngle = transform.localEulerAngles;
            adjustAngle.z = 0;
            transform.localEulerAngles = adjustAngle;
            if (specialSkill.IsOwnerAngleSkill())
            {
                specialSkill.transform.localEulerAngles = Vector3.zero;
            }
        }
        MovingEffectRotateFix();
        // An open aim preview moves the shooter state to idle in BattleController.
        if (areaSprite != null || willPlaceGimmick != null)
        {
            SingletonMonoBehaviour<BattleController>.Instance.ShooterStateToIdol();
        }

        // Puts back the material cached in Initialize; disabling and enabling the collider makes
        // the change take effect at once.
        wallCollider.sharedMaterial = cachedUnitPhysicsMaterial;
        // 即時反映
        wallCollider.enabled = false;
        wallCollider.enabled = true;

        if (moveLocus != null)
        {
            Destroy(moveLocus);
            moveLocus = null;
        }
        SetSkillMoveEffectActive(false);
    }

    public void TransiteToIdleCalledFromOutside()
    {
        TransitToStateWhileShooting(Unit.Status.State.Idle);
    }

    /// <summary>
    /// 射出中だけに許可される状態遷移
    /// </summary>
    void TransitToStateWhileShooting(Unit.Status.State state)
    {
        if (unit.status.state != state)
        {
            unit.status.state = state;
        }

        rigidbody2D.isKinematic = true;
    }

    //轢かれた状態での移動を補正する処理。
    void OverlapCheck()
    {
        UnitController overLapedUnit = SingletonMonoBehaviour<BattleController>.Instance.OverlapCheck(this);
        if (overLapedUnit != null)
        {
            //轢かれてるユニットに接触した時に停止処理を行わない場合の分岐。
            if (!OverlapBreak(overLapedUnit))
            {
                StopMoving();
            }
            else
            {
                return;
            }
        }
        else
        {
            StopMoving();
        }
    }

    /// <summary>
    /// Looks for a free spot next to the overlapped unit and tweens there; e.g. radii 0.5 and 0.5
    /// give an offset of 1.1 away from the other unit, tried at 90, -90, 45, -45 and 0 degrees.
    /// </summary>
    private bool OverlapBreak(UnitController overlappedUnit)
    {

        float radius = wallCollider.radius;
        UnityEngine.Vector3 diffUnitPos = (transform.position - overlappedUnit.transform.position);
        diffUnitPos.Normalize();
        diffUnitPos *= ((radius) + (overlappedUnit.wallCollider.radius) + overlapMargin);
        foreach (float positionSerchAngle in positionSerchAngles)
        {
            Quaternion quat = Quaternion.Euler(0, 0, positionSerchAngle);
            Matrix4x4 mat = Matrix4x4.TRS(Vector3.zero, quat, Vector3.one);

            var nextPos = mat.MultiplyVector(diffUnitPos);
            // The candidate spot is probed with a circle of this unit's radius.
            Collider2D[] col2Ds = Physics2D.OverlapCircleAll(transform.position + nextPos, radius, collisionFilter);
            if (CheckOverlappedColliders(col2Ds))
            {
                // In friend and player matches with the local side Latter, the offset is negated
                // before being applied to the local position.
                if (SingletonMonoBehaviour<BattleController>.Instance.battle.setting.multiPlayMode == MultiPlayController.Mode.VsFriend || SingletonMonoBehaviour<BattleController>.Instance.battle.setting.multiPlayMode == MultiPlayController.Mode.VsPlayers)
                {
                    if (SingletonMonoBehaviour<BattleController>.Instance.battle.setting.ownSide == Battle.Side.Latter)
                    {
                        nextPos *= -1;
                    }
                }
                // Physics is stopped and any previous tween replaced so only this tween moves the
                // unit.
                rigidbody2D.isKinematic = true;
                rigidbody2D.velocity = Vector2.zero;
                var t = gameObject.GetComponent<TweenPosition>();
                if (t != null)
                {
                    UnityEngine.Object.Destroy(t);
                }

                t = gameObject.AddComponent<TweenPosition>();
                t.from = transform.localPosition;
                t.to = transform.localPosition + nextPos;
                t.duration = OVERLAP_BREAK_DURATION;
                t.ignoreTimeScale = false;
                // The one-shot finish callback ends the move once the unit is in place.
                EventDelegate.Add(t.onFinished, OnOverlapBreakTweenEnd, true);
                t.PlayForward();
                // WillIdle marks the pending stop that OnOverlapBreakTweenEnd checks.
                unit.status.ToWillIdle();
                return true;
            }
        }
        //停止するかどうかの判定。
        return false;
    }

    /// <summary>
    /// False when the probe touches anything on the unit layers or another unit's wall collider;
    /// this unit's own wall collider and all other layers are ignored, so an empty array gives
    /// true.
    /// </summary>
    private bool CheckOverlappedColliders(Collider2D[] colliders)
    {
        foreach (Collider2D collider2D in colliders)
        {
            switch (collider2D.gameObject.layer)
            {
                //検索したコライダーにユニットがいた時の判定処理。
                case (int)Def.Layer.Unit0:
                case (int)Def.Layer.Unit1:
                case (int)Def.Layer.Unit2:
                case (int)Def.Layer.UnitBoth0:
                case (int)Def.Layer.UnitBoth1:
                case (int)Def.Layer.UnitBoth2:
                    return false;

                //コライダーに壁がいた場合の判定処理。
                case (int)Def.Layer.FormerWallCollision:
                case (int)Def.Layer.LatterWallCollision:
                case (int)Def.Layer.WallCollision:
                    var unitController = collider2D.transform.parent.GetComponent<UnitController>();
                    if (unitController != this)
                        return false;
                    break;
            }
        }
        return true;
    }

    /// <summary>
    /// Only stops when the state is still WillIdle, so a state change during the tween cancels the
    /// stop.
    /// </summary>
    private void OnOverlapBreakTweenEnd()
    {
        if (!unit.status.IsWillIdle) { return; }
        StopMoving();
    }

    /// <summary>
    /// 射出することを父に送り、ネットワーク対戦の時に他のデバイスで自分のユニットを射出されないようにするもの。
    /// </summary>
    public void Shoot(Vector3 vector)
    {
        if (shooted) { return; }
        shooted = true;
        if (SingletonMonoBehaviour<BattleController>.Instance.liveBattleReporter.IsResponsibleForThisTurn())
        {
            if(!SingletonMonoBehaviour<BattleController>.Instance.isScoreAttackEvent)
                randomNumber = UnityEngine.Random.Range(0, 4);

            SingletonMonoBehaviour<BattleController>.Instance.liveBattleReporter.BroadcastShoot(ShootSync.Create(SingletonMonoBehaviour<GameController>.Instance.user, vector, SingletonMonoBehaviour<RandomForDamage>.Instance.CalcDamageRange(), randomNumber));
        }

    }

    /// <summary>
    /// ネットワーク対戦中に実際に射出されるメソッド。
    /// </summary>
    public void ExecuteShoot(Vector3 startShootVector)
    {
        if (!unit.status.isIdle) { return; }
        specialSkill.ResetFirstHIt();
        previousFramePosition = transform.position;

        if (SingletonMonoBehaviour<GameParameter>.Instance.turnLogRecord)
        {
            SingletonMonoBehaviour<BattleDebugLogger>.Instance.OnShot(startShootVector, isSkillStandby);
        }

        #region SKILL METHOD
        //射出系スキルの処理分岐。
        if (hasShotSpecialSkill || hasMoveAfterShotSpecialSkill)
        {
            if (isSkillStandby)
            {
                //射出後に移動しなければならないスキル処理だった場合は、射出時の射出ベクトルを保持しておいて後から呼ばれる処理で射出する。
                if (hasMoveAfterShotSpecialSkill)
                {
                    afterMoveShootVector = startShootVector;
                }

                StartCoroutine(TryEmitShotSpecialSkill());
                return;
            }
        }

        //射出中に発動するリアルタイム系スキルの処理。
        if (hasLaserSpecialSkill)
        {
            if (isSkillStandby)
            {
                TryEmitLaserSpecialSkill();
                return;
            }
        }
        #endregion

        specialSkill.transform.localEulerAngles = Vector3.zero;
        //左右傾き
        if (!SingletonMonoBehaviour<BattleController>.Instance.IsVsCPU() && side == Battle.Side.Latter)
        {
            Vector3 reserveAngle = specialSkill.transform.localEulerAngles;
            reserveAngle.z += 180;
            specialSkill.transform.localEulerAngles = reserveAngle;
        }

        // Both values start equal so CheckAdjustMoveDistance can tell no distance has been used
        // yet.
        remainingMoveDistance = CalcMaxMoveDistance();
        reserveMoveDistance = CalcMaxMoveDistance();
        rigidbody2D.isKinematic = false;

        moveLocus = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.InstantiateCharacterLocus(this.gameObject.transform, unit.rarity, isEnemy);
        // A new material instance per shot; ApplyStopMoving restores the cached one.
        wallCollider.sharedMaterial = new PhysicsMaterial2D("ShootUnitPhysicsMaterial(Instance)");
        // 即時反映
        wallCollider.enabled = false;
        wallCollider.enabled = true;
        unit.status.ToAttack();
        rigidbody2D.velocity = Vector2.zero;

        //挑発状態の処理。
        if (healthController.HasTauntAilment())
        {
            UnitController taunter = GetTauntedUnit();
            rigidbody2D.velocity = (Vector2)(taunter.transform.position - transform.position);
        }
        else
        {
            rigidbody2D.velocity = startShootVector;
        }

        reserveVelocity = rigidbody2D.velocity;

        SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("shot", unitView.transform);
    }

    /// <summary>
    /// Buffered move scaled by a percentage coefficient plus a constant; e.g. move 100, coefficient
    /// 20, constant 5 gives 100 × 1.2 + 5 = 125.
    /// </summary>
    public float CalcMaxMoveDistance()
    {
        MstConstant mc = Mst.Instance.mstConstants[0];
        return ((unit.bufferedMove) * (1.0f + mc.character_move_coefficient * 0.01f) + mc.character_move_constant);
    }

    /// <summary>
    /// <para>スキル発射後の移動処理を開始します。</para>
    /// <para>射出スキルの移動開始時に呼び出します。</para>
    /// </summary>
    public void MoveAfterSkillEmitting()
    {
        //自身の移動開始処理を開始。
        remainingMoveDistance = CalcMaxMoveDistance();
        reserveMoveDistance = CalcMaxMoveDistance();
        rigidbody2D.isKinematic = false;

        moveLocus = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.InstantiateCharacterLocus(this.transform, unit.rarity, isEnemy);
        wallCollider.sharedMaterial = new PhysicsMaterial2D("ShootUnitPhysicsMaterial(Instance)");
        // 即時反映
        wallCollider.enabled = false;
        wallCollider.enabled = true;


        unit.status.ToAttack();
        rigidbody2D.velocity = Vector2.zero;

        //挑発状態の処理。
        if (healthController.HasTauntAilment())
        {
            UnitController taunter = GetTauntedUnit();
            rigidbody2D.velocity = (Vector2)(taunter.transform.position - transform.position);
        }
        else
        {
            rigidbody2D.velocity = afterMoveShootVector;
        }

        reserveVelocity = rigidbody2D.velocity;

        SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("shot", unitView.transform);
    }

    /// <summary>
    /// タップ操作で撃ち方を実行したという事情を親へ送る処理。
    /// </summary>
    public void TapStop()
    {
        if (!unit.status.isAttack || tapStopped) { return; }

        tapStopped = true;
        if (SingletonMonoBehaviour<BattleController>.Instance.liveBattleReporter.IsResponsibleForThisTurn())
        {
            SingletonMonoBehaviour<BattleController>.Instance.liveBattleReporter.BroadcastTapStop(this.transform.localPosition, this.transform.localEulerAngles.z);
        }
    }

    /// <summary>
    /// ユニットのタップ停止を呼び出して、挙動を初期化する処理。
    /// 親から呼び出して
    /// </summary>
    public void ApplyTapStop(Vector2 position, float localEulerAngleZ)
    {
        if (SingletonMonoBehaviour<GameParameter>.Instance.turnLogRecord)
        {
            SingletonMonoBehaviour<BattleDebugLogger>.Instance.OnSmash();
        }

        rigidbody2D.isKinematic = true;
        rigidbody2D.velocity = Vector2.zero;
        transform.localPosition = position;

        Vector3 angle = transform.localEulerAngles;
        angle.z = localEulerAngleZ;
        transform.localEulerAngles = angle;

        if (hasTapSpecialSkill && isSkillStandby)
        {
            TryEmitTapSpecialSkill(false);
        }
        else
        {
            TryEmitSmash();
            SingletonMonoBehaviour<BattleActionDispController>.Instance.OnSmash(side);
        }

        remainingMoveDistance = 0f;

        SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("tap", unitView.transform);
        // With the budget at zero, OverlapCheck either pushes the unit off an overlap or calls
        // StopMoving.
        OverlapCheck();
    }

    /// <summary>
    /// 固定ダメージを親に送る処理。
    /// ユニット同士のみの当たり判定に特化したもの。
    /// </summary>
    public int DealFixedDamage(int baseDamage, bool invalidMetal=false, bool invalidInvincible=false, bool nonRewardDamage=false)
    {
        if (unit.hp <= 0) return 0;

        baseDamage = ApplyAilmentEffectToDamage(baseDamage,false,invalidMetal,invalidInvincible);
        this.ApplyDamage(baseDamage,nonRewardDamage);

        return baseDamage;
    }
    /// <summary>計算後の状態異常によるダメージ緩和処理をする事を、親に送る処理。</summary>
    /// <param name="invalidMetal"> 硬直無効</param>
    /// <param name="invalidInvincible">無敵無効</param>
    public int ApplyAilmentEffectToDamage(int baseDamage, bool isLog, bool invalidMetal=false,bool invalidInvincible=false)
    {
        //ダメージ計算後の状態異常の緩和処理
        if (!invalidInvincible && healthController.HasInvincibleAilment())
        {
            if (!isLog)
            {
                SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("invincibleShield", transform.position, Quaternion.identity);
            }
            baseDamage = 0;
        }
        else if (!invalidMetal && healthController.HasMetalizedAilment())
        {
            baseDamage = 1;
        }
        return baseDamage;
    }
    /// <summary>
    /// Applies damage to the unit found by side and index in the match, with rewards enabled.
    /// </summary>
    public static void ApplyDamage(int damage, SideAndUnitIndex sideAndUnitIndex)
    {
        SingletonMonoBehaviour<BattleController>.Instance.battle.match.GetRawUnit(sideAndUnitIndex).ApplyDamage(damage, false, false);
    }
    /// <summary>渡された値をダメージType</summary>
    public void SetNumberType(NumberView.NumberType type)
    {
        numberType = type;
    }
    /// <summary> 衝突したユニット同士でダメージを与え合う。</summary>
    /// <param name="healthDamage">HPに一定の割合でダメージを与えるスキルの処理</param>
    public void ApplyDamage(int baseDamage, bool nonRewardDamage=false, bool healthDamage=false)
    {
        unit.hp -= baseDamage;

        // Boss enemies switch BGM once under the HP threshold and ChangeBGMCheck agrees.
        if (isEnemy && unit.character.enemyBoss && IsBossHPLower() && ChangeBGMCheck())
        {
            SingletonMonoBehaviour<BattleController>.Instance.ChangeBGM_BossHPLower();
        }

        //ダメージを受けた時の処理
        if (unit.hp <= 0)
        {
            //リザルトの獲得報酬を取得する処理。
            if (unit.character.isEnemyModel && !nonRewardDamage)
            {
                // The index in the latter party's rawUnits is recorded for the destroyed-enemy
                // reward; IndexOf yields -1 when this unit is not in that list.
                int enemyModelIndex = SingletonMonoBehaviour<BattleController>.Instance.battle.match.latter.rawUnits.ToList().IndexOf(this);
                SingletonMonoBehaviour<BattleController>.Instance.battle.battleDestoryData.SetDestroyEnemyIndex(enemyModelIndex);
            }
            DealHPEmpty(false, nonRewardDamage);
            SingletonMonoBehaviour<BattleLogController>.Instance.OnUnitDown(this);
        }

        if (onDamaged != null) { onDamaged(this, baseDamage, numberType); }

    }


    /// <summary>
    /// HPが0になった時の、ステータス遷移を行う親に送る処理。
    /// 撤退と戦闘不能によって、変化を起こす。
    /// </summary>
    /// <param name="isStepStart">撤退・無敵が一ステップ目に起こる挙動かどうかを判定する処理。</param>
    void DealHPEmpty(bool isStepStart, bool nonRewardDamage=false)
    {
        WinCondition WC = null;

        if (side == Battle.Side.Former)
        {
            WC = SingletonMonoBehaviour<BattleController>.Instance.currentMapInfo.latterWinCondition;
        }
        else
        {
            WC = SingletonMonoBehaviour<BattleController>.Instance.currentMapInfo.formerWinCondition;
        }
        var winConds = Enum.GetNames(typeof(WinCondition.State));

        foreach (var winCond in winConds)
        {
            var target = (WinCondition.State)Enum.Parse(typeof(WinCondition.State), winCond);
            if (WC.IsActive(target))
            {
                switch (target)
                {
                    case WinCondition.State.KillCastle:
                        Faint(isStepStart, nonRewardDamage);
                        break;
                    case WinCondition.State.KillUnitAll:
                        Retreat(isStepStart, nonRewardDamage);
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// バトルの内、ボス敵のHPが一定値以下になったかを確認する処理。
    /// </summary>
    private bool ChangeBGMCheck()
    {
        if (unit.hp <= 0)
        {
            if (SingletonMonoBehaviour<BattleController>.Instance.currentMapInfo.formerWinCondition.IsActive(WinCondition.State.KillUnitAll))
            {
                if (!AllRetreatCheck())
                {
                    return true;
                }
                else return false;
            }
            else return false;
        }
        else
        {
            if (SingletonMonoBehaviour<BattleController>.Instance.currentMapInfo.formerWinCondition.IsActive(WinCondition.State.KillUnitAll))
            {
                return true;
            }
            else return false;
        }
    }

    /// <summary>
    /// True when every other non-null unit of the anti party has retreated, including when there
    /// are none.
    /// </summary>
    private bool AllRetreatCheck()
    {
        var allunits = SingletonMonoBehaviour<BattleController>.Instance.battle.match.GetAntiParty().rawUnits.ToArray();
        var allretreat = true;
        foreach (var unit in allunits)
        {
            if (unit == this || unit == null) continue;
            if (!unit.unit.status.isRetreat)
                allretreat = false;
        }

        return allretreat;
    }

    /// <summary>
    /// Preview of contact damage against this unit, using fixed attacker and defender type
    /// Jitsuzai, which yields zero affinity.
    /// </summary>
    public int SimurateDealDamage(int attackerBaseDamage, float attackerMoved, float attackerBuffRate)
    {
        int num = CalcDamage_Unit(attackerBaseDamage, attackerMoved, attackerBuffRate, unit.bufferedDefense, unit.bufferedReceiveDamageDecrease, SingletonMonoBehaviour<GameParameter>.Instance.AttackAttenuationDistance, SingletonMonoBehaviour<GameParameter>.Instance.AttackAttenuationLowerLimitRate, this.unit.isStayAntiDefenceArea, this.unit.isStayOwnDefenceArea, CharacterType.Jitsuzai, CharacterType.Jitsuzai,false);
        return num;
    }

    public int SimulateSkillDamage(float bufferdAttack ,float skillVal, CharacterType type)
    {
        int num = CalcDamage_Skill(bufferdAttack, unit.bufferedDefense, skillVal, unit.isStayAntiDefenceArea, unit.isStayOwnDefenceArea, type, unit.type,isLatter);
        return num;
    }

    /// <summary>回復量を生成するメソッド</summary>
    /// <param name="num">数値</param>
    /// <param name="type">固定HP回復か、MaxHPから割合を計算して回復するか</param>
    public int SimulateDealHeal(int num, SkillHitResult.HpCureType type)
    {
        if (unit.status.isStun || unit.status.isRetreat) return 0;

        int result = 0;
        if (type == SkillHitResult.HpCureType.Rate)
        {
            result = (int)(unit.bufferedMaxHp * num * 0.01f);
        }
        else if (type == SkillHitResult.HpCureType.Point)
        {
            result = num;
        }

        return Mathf.Clamp(result, 0, unit.bufferedMaxHp - unit.hp);
    }

    /// <summary>蘇生可能かのシュミレート</summary>
    public int SimulateDealRevive()
    {
        if (!unit.status.isStun) return 0;

        return (int)(unit.bufferedMaxHp * 0.01f);
    }

    /// <summary>
    /// バフ量をシュミレートするメソッド
    /// </summary>
    /// <param name="num">ステータスへの加算値</param>
    /// <param name="kind">シュミレート対象のベース値の種類</param>
    public int SimulateBuff(int num, UnitHealth.BufferKind kind)
    {
        int baseStatus = 0;

        switch (kind)
        {
            case UnitHealth.BufferKind.Attack:
                {
                    baseStatus = unit.bufferedAttack;
                    break;
                }

            case UnitHealth.BufferKind.CastleAttack:
                {
                    baseStatus = unit.bufferedCastleAttack;
                    break;
                }

            case UnitHealth.BufferKind.Defense:
                {
                    baseStatus = unit.bufferedDefense;
                    break;
                }

            case UnitHealth.BufferKind.Move:
                {
                    baseStatus = unit.bufferedMove;
                    break;
                }
        }

        int result = Mathf.Clamp(num, -baseStatus, int.MaxValue);

        return result;
    }

    /// <summary>
    /// バフ量をシュミレートするメソッド。
    /// HP最大値計算と同じようにバフ量乗算値は％値でstatusのrateに反映されてる事を前提で行う。
    /// 0.3倍なら-100%加算なので0.3のstatusRateは引く-30%として扱う。
    /// </summary>
    /// <param name="rate">ステータスへの加算値</param>
    /// <param name="kind">シュミレート対象のベース値の種類</param>
    public int SimulateBuff(float rate, UnitHealth.BufferKind kind)
    {
        int num = 0;

        switch (kind)
        {
            case UnitHealth.BufferKind.Attack:
                {
                    // statusRateが0の場合は変化無し
                    num = (int)(unit.bufferedAttack * rate);
                    break;
                }

            case UnitHealth.BufferKind.CastleAttack:
                {
                    num = (int)(unit.bufferedCastleAttack * rate);
                    break;
                }

            case UnitHealth.BufferKind.Defense:
                {
                    num = (int)(unit.bufferedDefense * rate);
                    break;
                }

            case UnitHealth.BufferKind.Move:
                {
                    num = (int)(unit.bufferedMove * rate);
                    break;
                }
        }

        return SimulateBuff(num, kind); ;
    }


    /// <summary>
    /// Contact damage against this unit with its defence, damage decrease and defence-area flags,
    /// capped at 999999.
    /// </summary>
    public int CalcDamage(int attackerBaseDamage, float attackerMoved, float attackerBuffRate, CharacterType attackerType, bool latter)
    {

        int retInt = 0;

        retInt = CalcDamage_Unit(attackerBaseDamage, attackerMoved, attackerBuffRate, unit.bufferedDefense, unit.bufferedReceiveDamageDecrease, SingletonMonoBehaviour<GameParameter>.Instance.AttackAttenuationDistance, SingletonMonoBehaviour<GameParameter>.Instance.AttackAttenuationLowerLimitRate, this.unit.isStayAntiDefenceArea, this.unit.isStayOwnDefenceArea, attackerType, unit.type,latter);
        retInt = (int)Mathf.Clamp(retInt, 0f, 999999f);

        return retInt;
    }

    /// <summary>
    /// <para>定常イベントでの回復処理</para>
    /// </summary>
    public void HealByRegulerEvent(int heal)
    {
        if (heal > 0)
            SingletonMonoBehaviour<BattleActionDispController>.Instance.OnHealInOwnArea(side);

        HealByLiveEvent(heal, false);
    }

    public void HealByLeaderSkill(int heal)
    {
        if (heal > 0)
            SingletonMonoBehaviour<BattleActionDispController>.Instance.OnHealByLeaderSkill(side);
        HealByLiveEvent(heal, false);
    }

    /// <summary>
    /// Heals of zero or less are ignored.
    /// </summary>
    public void HealByLiveEvent(int heal,bool isCombo)
    {
        if (heal <= 0) { return; }

        ApplyHeal(heal, false, isCombo);
    }

    /// <summary>
    /// 自身の回復処理だけをする
    /// </summary>
    public void ApplyHeal(int heal, bool vitality, bool isCombo)
    {
        if (unit.status.isStun || unit.status.isRetreat)
        {
            return;
        }

        // 回復しない場合がある エフェクトは出さない
        if (!isCombo)
        {
            if (vitality)
            {
                SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("vitality", unitView.transform);
            }
            else
            {
                SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("autocure", unitView.transform);
            }
        }

        unit.hp += heal;

        if (onHeal != null) { onHeal(this, heal); }
    }

    /// <summary>
    /// ユニットが戦闘不能なった時の処理。
    /// </summary>
    /// <param name="isStepStart">撤退と無敵が一ステップ目に起こるかどうかを返す処理。</param>
    void Faint(bool isStepStart, bool nonRewardDamage)
    {
        // Kept to know whether the unit was moving when it fainted.
        Unit.Status.State prev = unit.status.state;

        if (isStepStart) { unit.status.ToStun(); }
        else { unit.status.ToWillStun(); }

        ExitOtherDefenceArea();
        ExitOwnDefenceArea();

        if (areaSprite != null || willPlaceGimmick != null)
        {
            SingletonMonoBehaviour<BattleController>.Instance.ShooterStateToIdol();
        }

        unitSprite.GetComponent<SpriteRenderer>().color = SingletonMonoBehaviour<GameParameter>.Instance.unitFaintColor;

        // Rewards drop once per unit because isFainted stays set after the first drop.
        if (!isStepStart && !isFainted)
        {
            if (!nonRewardDamage)
            {
                TreasureBox.DropZeni(unit.character.zeni, transform);
                if (unit.character.battleTreasureBox != null)
                {
                    TreasureBox box = new TreasureBox(unit.character.battleTreasureBox);
                    box.DropBox(this.transform);
                }
            }
            isFainted = true;
        }

        characterAura.gameObject.SetActive(false);

        if (!isStepStart)
        {
            SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("death", unitView.transform);
        }

        if (faintEffect != null)
        {
            UnityEngine.Object.Destroy(faintEffect);
        }
        // The faint marker sits 0.4 above the unit view.
        faintEffect = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("piyo", unitView.transform);
        faintEffect.transform.parent = unitView.transform;
        faintEffect.transform.localPosition = new Vector3(0f, 0.4f, 0f);

        foreach (var item in createdGimmickList)
        {
            item.OwnerDead();
        }

        // true tells the health controller this is a faint, not a retreat.
        healthController.RemoveHealthByEmptyHP(true);

        forWallCollision.SetActive(false);

        rigidbody2D.isKinematic = true;

        // リザレクション即時処理
        if (!isStepStart)
        {
            ResurveRevive();
        }

        // A unit knocked out while attacking still ends its shot.
        if (prev == Unit.Status.State.Attack)
        {
            StopMoving();
        }
    }

    /// <summary>
    /// ユニットが撤退した時の処理。
    /// </summary>
    /// <param name="isStepStart">撤退と無敵が一ステップ目に起こるかどうかを返す処理。</param>
    void Retreat(bool isStepStart, bool nonRewardDamage)
    {
        if (isStepStart) { unit.status.ToRetreat(); }
        else { unit.status.ToWillRetreat(); }

        ExitOtherDefenceArea();
        ExitOwnDefenceArea();

        remainingMoveDistance = 0f;
        if (!isStepStart && !nonRewardDamage)
        {
            TreasureBox.DropZeni(unit.character.zeni, transform);
            if (unit.character.battleTreasureBox != null)
            {
                TreasureBox box = new TreasureBox(unit.character.battleTreasureBox);
                box.DropBox(this.transform);
            }
        }

        if (areaSprite != null || willPlaceGimmick != null)
        {
            SingletonMonoBehaviour<BattleController>.Instance.ShooterStateToIdol();
        }

        unitSprite.GetComponent<SpriteRenderer>().color = Color.gray;

        if (!isStepStart)
        {
            SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("death", unitView.transform);
        }

        for (int i = 0; i < createdGimmickList.Count; ++i)
        {
            createdGimmickList[i].OwnerDead();
        }

        healthController.RemoveHealthByEmptyHP(false);

        forWallCollision.SetActive(false);
        triggerCollider.enabled = false;

        rigidbody2D.isKinematic = true;

        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Resets the respawn countdown; the curse turn count is read before the curse is applied and
    /// shown only if the curse took effect.
    /// </summary>
    void ResurveRevive()
    {
        unit.ResetRespawnTurn();

        int num = healthController.GetCurseAilmentTurn();
        if (healthController.ApplyCurseAilmentHealthEffect()) ShowStunTurnLabel(num);
    }

    public void ShowStunTurnLabel(int turn)
    {
        StartCoroutine(statusView.ShowAddStunTrunLabel(turn));
    }

    /// <summary>
    /// 戦闘不能から再度戦線に参加できる状態になる処理。
    /// ユニットの最大HP
    /// </summary>
    public void Revive(bool skill, bool resetPos = true, int hpValue = 0, bool sync = false)
    {
        if (sync)
        {
            gameObject.SetActive(true);
        }

        unit.status.ToIdle();

        if (hpValue == 0) { unit.ResetHP(); }
        else { unit.hp = hpValue; }

        forWallCollision.SetActive(true);

        triggerCollider.enabled = true;

        characterAura.gameObject.SetActive(true);

        if (resetPos)
        {
            this.transform.localPosition = Vector3.zero;
            if (director != null) { director.ClearDirection(); }
        }

        if (skill)
        {
            SingletonMonoBehaviour<BattleLogController>.Instance.OnResurrectSuccess();
        }

        unitSprite.GetComponent<SpriteRenderer>().color = Color.white;

        if (faintEffect != null) { UnityEngine.Object.Destroy(faintEffect); }

        if (!sync)
        {
            SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("revive", unitView.transform);
        }
    }


    /// <summary>
    /// 蘇生数学を作動させた時に、HPを指定の割合に回復された時の処理。
    /// </summary>
    public void ReviveOnAdvanceStep(float hpRate)
    {
        unit.status.ToIdle();
        int calculatedHp = (int)(unit.bufferedMaxHp * hpRate);
        int hpValue = calculatedHp <= 0 ? 1                 : calculatedHp;
        unit.hp = hpValue;
    }

    /// <summary>
    /// Adds a share of buffered max HP, e.g. 1000 × 0.2 = 200.
    /// </summary>
    public void HealOnAdvanceStep(float healRate)
    {
        int healed = (int)(unit.bufferedMaxHp * healRate);
        unit.hp += healed;
    }

    /// <summary>
    /// At a step start, units at 0 HP or below go straight to stun or retreat, and a zero respawn
    /// count is reset.
    /// </summary>
    public void SetStateOnStepStart()
    {
        if (unit.hp <= 0)
        {
            DealHPEmpty(true, false);
            if (unit.status.respawnRemainTurn == 0) { unit.ResetRespawnTurn(); }
        }
    }

    /// <summary>
    /// 撤退状態及び戦闘不能状態のユニットが線上復帰する処理。
    /// </summary>
    public void Continue()
    {
        if (unit.status.isStun)
        {
            Revive(false, true);
            if (onHeal != null) { onHeal(this, unit.bufferedMaxHp); }
            unit.status.respawnRemainTurn = 0;
        }
        else if (unit.status.isRetreat)
        {
            gameObject.SetActive(true);
            Revive(false, true);

            if (onHeal != null) { onHeal(this, unit.bufferedMaxHp); }
            unitSprite.GetComponent<SpriteRenderer>().color = Color.white;
        }
        else { HealByRegulerEvent(unit.bufferedMaxHp); }
    }

    /// <summary>
    /// Only for stunned units; compulsion revives in place, and otherwise the respawn wait shrinks
    /// by turn with a floor of 0, e.g. 3 - 5 gives 0.
    /// </summary>
    public void SkillRevive(int turn, float healRate, bool compulsion)
    {
        if (unit.status.isNotStun) { return; }

        if (compulsion)
        {
            Revive(true, false);

            // The hp is set to 1 and reported as a 1-point heal only when onHeal has a listener.
            if (onHeal != null)
            {
                unit.hp = 1;
                onHeal(this, 1);
            }
            unit.status.respawnRemainTurn = 0;
        }
        else
        {
            unit.status.respawnRemainTurn -= turn;
            if (unit.status.respawnRemainTurn <= 0) { unit.status.respawnRemainTurn = 0; }
        }
    }

    /// <summary>攻撃対象を切り替えるアビリティ「挑発」を受けたユニットを、何度か色変えして元に戻す処理。</summary>
    public void TauntColorChangeCheck()
    {
        if (SingletonMonoBehaviour<BattleController>.Instance.focusedUnit != this) return;
        if (!healthController.HasTauntAilment()) return;
        StartCoroutine(TauntColorChange());
    }

    /// <summary>
    /// Pulses green and blue eight steps down then eight up every 0.05 s while this unit stays
    /// focused, then resets to white.
    /// </summary>
    IEnumerator TauntColorChange()
    {
        SpriteRenderer unitSpriteRenderer = GetComponentInChildren<SpriteRenderer>();
        if (unitSpriteRenderer == null) yield break;
        Color32 spriteColor = unitSpriteRenderer.color;

        bool colorTop = false;
        int count = 0;

        while (SingletonMonoBehaviour<BattleController>.Instance.focusedUnit == this)
        {
            count++;
            if (colorTop)
            {
                spriteColor.g += COLOR_DIV_TAUNT;
                spriteColor.b += COLOR_DIV_TAUNT;
            }
            else
            {
                spriteColor.g -= COLOR_DIV_TAUNT;
                spriteColor.b -= COLOR_DIV_TAUNT;
            }

            unitSpriteRenderer.color = spriteColor;

            if (count >= 8)
            {
                count = 0;
                if (colorTop) colorTop = false;
                else colorTop = true;
            }
            yield return new WaitForSeconds(COLOR_CHANGE_TIME_DIV);
        }
        unitSpriteRenderer.color = Color.white;
        yield break;
    }

    /// <summary>ユニットの色を変える処理。どの攻撃で対象として選ばれているか判別する時に使われる。</summary>
    public bool UnitInSkillAreaCheck(UnitController skillOwner)
    {
        if (skillOwner == null) return false;
        if (unit.status.isRetreat) return false;

        bool result = false;
        if (side == skillOwner.side || skillOwner == this)
        {
            if (skillOwner.specialSkill.CanHitOwnUnitSkill())
            {
                if (skillOwner.specialSkill.IsStunUnitHitSkill())
                {
                    if (!unit.status.isStun) return false;
                }
                else
                {
                    if (unit.status.isStun) return false;
                }
                inSkillArea = true;
                StartCoroutine(UnitBlinkColorChange(false));
                result = true;
            }
        }
        else
        {
            if (unit.status.isStun) return false;
            if (skillOwner.specialSkill.CanHitAntiUnitSkill())
            {
                inSkillArea = true;
                StartCoroutine(UnitBlinkColorChange(true));
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Steps the colour every 0.05 s while inSkillArea is true, eight steps one way and eight back,
    /// then restores the faint colour or white.
    /// </summary>
    IEnumerator UnitBlinkColorChange(bool isRed)
    {
        SpriteRenderer unitSpriteRenderer = GetComponentInChildren<SpriteRenderer>();
        if (unitSpriteRenderer == null) yield break;
        Color32 spriteColor = unitSpriteRenderer.color;
        // Stunned own-side targets keep their original alpha through the blink.
        byte alpha = spriteColor.a;

        bool colorTop = false;
        int count = 0;

        while (inSkillArea)
        {
            count++;
            if (colorTop)
            {
                if (isRed)
                {
                    spriteColor.g += COLOR_DIV_BLINK;
                    spriteColor.b += COLOR_DIV_BLINK;
                }
                else if (unit.status.isStun)
                {
                    spriteColor.r += (byte)COLOR_DIV_BLINK_STUN_RED_FORMER;
                    spriteColor.g -= (byte)COLOR_DIV_BLINK_STUN_GREEN_FORMER;
                    spriteColor.b -= (byte)COLOR_DIV_BLINK_STUN_BLUE_FORMER;
                    spriteColor.a = alpha;
                }
                else
                {
                    spriteColor.r += COLOR_DIV_BLINK;
                }
            }
            else
            {
                if (isRed)
                {
                    spriteColor.g -= COLOR_DIV_BLINK;
                    spriteColor.b -= COLOR_DIV_BLINK;
                }
                else if (unit.status.isStun)
                {
                    spriteColor.r -= (byte)COLOR_DIV_BLINK_STUN_RED_FORMER;
                    spriteColor.g += (byte)COLOR_DIV_BLINK_STUN_GREEN_FORMER;
                    spriteColor.b += (byte)COLOR_DIV_BLINK_STUN_BLUE_FORMER;
                    spriteColor.a = alpha;
                }
                else
                {
                    spriteColor.r -= COLOR_DIV_BLINK;
                }
            }

            unitSpriteRenderer.color = spriteColor;

            if (count >= 8)
            {
                count = 0;
                if (colorTop) colorTop = false;
                else colorTop = true;
            }
            yield return new WaitForSeconds(COLOR_CHANGE_TIME_DIV);
        }
        if (unit.status.isStun)
        {
            unitSpriteRenderer.color = SingletonMonoBehaviour<GameParameter>.Instance.unitFaintColor;
        }
        else
        {
            unitSpriteRenderer.color = Color.white;
        }
        yield break;
    }

    /// <summary>ユニットをターン切り替えに合わせて次にやる$動作へ移行する。</summary>
    public void OnChangeTurn()
    {
        if (specialSkill != null)
            specialSkill.ResetEmitCount();
        activity.ResetComboSkillCount();
        healthController.ProgressTurn();
        isPenetrable = false;

        contacted = false;

        // A skill left in standby has its charge reset.
        if (isSkillStandby)
        {
            unit.ResetSkillTurn();
            SetSkillMoveEffectActive(false);
        }

        // Skill charge counts down only when the unit is not sealed, stunned or retreated.
        if (unit.status.skillRemainTurn > 0 && !healthController.hasSealingAilment() && !unit.status.isStun && !unit.status.isRetreat) { unit.status.skillRemainTurn--; }
        if (unit.status.isStun && unit.status.respawnRemainTurn > 0) { unit.status.respawnRemainTurn--; }

        shooted = false;
        tapStopped = false;
        stopped = false;
    }

    #region COLLISION
    /// <summary>
    /// Handles each overlapping trigger once until it exits.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        if (!triggerHitList.Contains(other))
        {
            OnTriggerSome(other);
            triggerHitList.Add(other);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (triggerHitList.Contains(other))
        {
            triggerHitList.Remove(other);
        }
    }

    void OnCollisionEnter2D(Collision2D otherCollision)
    {
        Collider2D otherCollider = otherCollision.collider;
        if (otherCollider != null)
        {
            OnCollisionSome(otherCollider, otherCollision.contacts);
        }
    }

    /// <summary>城に当たった時に移動距離を補正するかどうか。</summary>
    private bool CheckAdjustMoveDistance(Collider2D collider)
    {
        int layer = collider.gameObject.layer;
        if (layer == (int)Def.Layer.Unit1 || layer == (int)Def.Layer.Unit2)
        {
            if (remainingMoveDistance >= reserveMoveDistance)
            {
                if (SingletonMonoBehaviour<BattleController>.Instance.IsVsCPU())
                {
                    if ((layer == (int)Def.Layer.Unit1 && reserveVelocity.y >= 0f) || (layer == (int)Def.Layer.Unit2 && reserveVelocity.y < 0f))
                    {
                        return false;
                    }
                }
                else if (SingletonMonoBehaviour<BattleController>.Instance.battle.setting.ownSide == Battle.Side.Latter)
                {
                    if ((layer == (int)Def.Layer.Unit2 && reserveVelocity.y >= 0f) || (layer == (int)Def.Layer.Unit1 && reserveVelocity.y < 0f))
                    {
                        return false;
                    }
                }
                else if ((layer == (int)Def.Layer.Unit1 && reserveVelocity.y >= 0f) || (layer == (int)Def.Layer.Unit2 && reserveVelocity.y < 0f))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Scales the move budget by collision rates, then sends wall, unit and castle contacts to
    /// their handlers, and finally tries a touch skill.
    /// </summary>
    void OnCollisionSome(Collider2D otherCollider, ContactPoint2D[] contacts)
    {
        if (otherCollider.sharedMaterial != null)
        {
            UnitController otherUnit = otherCollider.gameObject.GetComponentInParent<UnitController>();
            if (otherCollider.sharedMaterial.name.Equals("Unit") && otherUnit != null)
            {
                if (unit.status.isAttack || unit.status.isSkillEmit)
                {
                    // Hitting a unit while attacking or emitting a skill sets the distance rate
                    // from that unit's move coefficient.
                    SingletonMonoBehaviour<BattleController>.Instance.SetUnitMoveDistanceRate(otherUnit.unit.move_coefficient);
                }
            }

            if (CheckAdjustMoveDistance(otherCollider))
            {
                remainingMoveDistance *= SingletonMonoBehaviour<BattleController>.Instance.GetMoveDistanceRate(otherCollider);
            }
        }

        switch (otherCollider.gameObject.layer)
        {
            // Unit0 contacts show the wall hit effect at the first contact point and return before
            // the touch skill; the angle is atan2(-nx, ny), so normal (0,1) gives 0 degrees and
            // (1,0) gives -90.
            case (int)Def.Layer.Unit0:
                if (contacts != null)
                {
                    Vector3 hitPosition = new Vector3(contacts[0].point.x, contacts[0].point.y, 0f);
                    Quaternion hitRotation = new Quaternion();
                    float hitAngle = Mathf.Atan2(contacts[0].normal.x * -1f, contacts[0].normal.y);
                    hitRotation.eulerAngles = new Vector3(0f, 0f, hitAngle * Mathf.Rad2Deg);
                    SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("wallHit", hitPosition, hitRotation);
                }
                return;

            case (int)Def.Layer.FormerWallCollision:
            case (int)Def.Layer.LatterWallCollision:
                UnitController collidedUnit = otherCollider.GetComponentInParent<UnitController>();
                OnUnitCollision(collidedUnit);
                break;

            case (int)Def.Layer.Unit1:
            case (int)Def.Layer.Unit2:
                OnCastleCollision(otherCollider);
                break;
        }

        TryEmitTouchSpecialSkill(otherCollider.gameObject);
    }

    /// <summary>
    /// Trigger contacts with either side's trigger layer count as unit collisions and may fire the
    /// touch skill.
    /// </summary>
    void OnTriggerSome(Collider2D otherCollider)
    {
        switch (otherCollider.gameObject.layer)
        {
            case (int)Def.Layer.FormerTrigger:
            case (int)Def.Layer.LatterTrigger:
                UnitController triggeredUnit = otherCollider.GetComponent<UnitController>();
                OnUnitCollision(triggeredUnit);
                TryEmitTouchSpecialSkill(otherCollider.gameObject);
                break;
        }
    }

    /// <summary>
    /// Damages only the opposing, undestroyed castle while attacking, using castle attack and the
    /// distance left.
    /// </summary>
    void OnCastleCollision(Collider2D otherCollider)
    {
        CastleController castle = otherCollider.gameObject.GetComponentInParent<CastleController>();
        if (castle == null) return;

        if (unit.status.isAttack && unit.status.side == castle.antiSide && !castle.isDestroyed)
        {
            SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("castleDamage", castle.transform.position, Quaternion.identity);
            castle.DealDamage(unit.bufferedCastleAttack, remainingMoveDistance);
            SingletonMonoBehaviour<BattleLogController>.Instance.OnCastleDamage(castle);
        }
    }

    /// <summary>
    /// Hits on frozen opposing units deal ice damage only; hits on opposing non-stunned units deal
    /// contact damage unless a touch skill is in standby; own idle units may fire a combo.
    /// </summary>
    void OnUnitCollision(UnitController otherUnit)
    {
        if (otherUnit == null) return;

        AddDamagedUnit(otherUnit);

        if (IsAvailableStopHit(otherUnit))
        {
            StartCoroutine(StopHitAction(otherUnit));
        }

        //凍結状態の相手ユニットに当たった時の処理。
        if (!otherUnit.unit.status.isAttack && otherUnit.unit.status.side != unit.status.side && otherUnit.healthController.hasIceFreezingAilment())
        {
            if (onCollision != null) { onCollision(this, otherUnit); }
            int iceDamage = otherUnit.healthController.ApplyIceFreezingAilmentHealthEffect();
            SingletonMonoBehaviour<BattleLogController>.Instance.OnTouch();
            SendDamageMessageToLogger(otherUnit, iceDamage, unit.type, otherUnit.unit.type);
            return;
        }

        if (unit.status.isAttack && unit.status.side == otherUnit.antiSide && !otherUnit.unit.status.isStun)
        {
            if (isPenetrable)
            {
                SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("penetrateHit", otherUnit.transform.position, Quaternion.identity);
            }
            else
            {
                SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("normalHit", otherUnit.transform.position, Quaternion.identity);
            }

            if (onCollision != null) { onCollision(this, otherUnit); }
            SingletonMonoBehaviour<BattleLogController>.Instance.OnTouch();

            if (!isSkillStandby || (isSkillStandby && !hasTouchSpecialSkill))
            {
                // Damage uses attack, distance left, damage increase and types against the
                // target's defence.
                int damage = otherUnit.CalcDamage(unit.bufferedAttack, remainingMoveDistance, unit.bufferedCauseDamageIncrease, unit.type, otherUnit.isLatter);
                SendDamageMessageToLogger(otherUnit, damage, unit.type, otherUnit.unit.type);
                AddTotalDamagePoint(damage);
                otherUnit.DealFixedDamage(damage, false, false, false);
            }

            // A standby first-hit touch skill ends the movement at the first hit.
            if (isSkillStandby && specialSkill.IsFirstHit_Touch())
            {
                remainingMoveDistance = 0f;
            }
        }
        else if (SingletonMonoBehaviour<BattleController>.Instance.state == Battle.State.Shooting
            && SingletonMonoBehaviour<BattleController>.Instance.side == otherUnit.unit.status.side
            && otherUnit.unit.status.isIdle
            && otherUnit.unit.status.side == unit.status.side
            && !otherUnit.unit.status.isStun)
        {
            SingletonMonoBehaviour<BattleLogController>.Instance.OnTouch();
            if (onPartyHit != null) { onPartyHit(this, otherUnit); }
            otherUnit.TryEmitComboSkill(this);
        }
    }

    /// <summary>
    /// Also updates the shared numberType through the affinity check; positive affinity is logged
    /// as an advantage hit.
    /// </summary>
    void SendDamageMessageToLogger(UnitController damagedUnit, int damage, CharacterType atackerType, CharacterType defenderType)
    {
        float affinity = CharacterAffinityCheck(atackerType, defenderType);
        SingletonMonoBehaviour<BattleLogController>.Instance.OnUnitDamage(damagedUnit, damage, affinity > 0f, false, false);
    }

    /// <summary>
    /// Knock-back shows only when enabled, while attacking, and against the other side.
    /// </summary>
    bool IsAvailableStopHit(UnitController otherUnit)
    {
        return SingletonMonoBehaviour<GameParameter>.Instance.hitStopKnockBackVisible && unit.status.isAttack && !(otherUnit.unit.status.side == unit.status.side);
    }

    IEnumerator StopHitAction(UnitController otherUnit)
    {
        KnockBackAction(otherUnit);
        yield return 0;
    }

    /// <summary>当たった相手ユニットの表示を弾かれた方向へ一時的にずらす処理。</summary>
    void KnockBackAction(UnitController otherUnit)
    {
        Vector2 ownPosition = new Vector2(previousFramePosition.x, previousFramePosition.y);
        Vector2 otherPosition = new Vector2(otherUnit.previousFramePosition.x, otherUnit.previousFramePosition.y);
        float diffX = otherPosition.x - ownPosition.x;
        float diffY = otherPosition.y - ownPosition.y;
        int signX = diffX >= 0f ? 1 : -1;
        int signY = diffY >= 0f ? 1 : -1;
        diffX = Math.Abs(diffX);
        diffY = Math.Abs(diffY);
        float distance = Convert.ToSingle(Math.Sqrt(diffX * diffX + diffY * diffY));
        float knockBackDistance = SingletonMonoBehaviour<GameParameter>.Instance.knockBackMovingDistance;
        float knockBackX = knockBackDistance / Convert.ToSingle(Math.Sqrt(2d));
        float knockBackY = signX;
        if (distance != 0f)
        {
            knockBackX = diffX * knockBackDistance / distance;
            knockBackY = diffY * knockBackDistance / distance;
        }
        knockBackX *= signX;
        knockBackY *= signY;
        Vector3 knockBack = new Vector3(knockBackX, knockBackY, 0f);

        // Half the millisecond timing goes out and half back, e.g. 200 ms gives 0.1 s each.
        float knockBackTimeStep = SingletonMonoBehaviour<GameParameter>.Instance.knockBackMoveTiming / SECOND_BY_MILLISECOND / 2f;
        // Only the view and aura move, not the physics body.
        TweenPosition.Begin(otherUnit.unitView, knockBackTimeStep, knockBack);
        TweenPosition.Begin(otherUnit.characterAura, knockBackTimeStep, knockBack);
        StartCoroutine(WaitAndCall(knockBackTimeStep, () =>
        {
            TweenPosition.Begin(otherUnit.unitView, knockBackTimeStep, Vector3.zero);
            TweenPosition.Begin(otherUnit.characterAura, knockBackTimeStep, Vector3.zero);
        }));
    }

    IEnumerator WaitAndCall(float waitingTime, Action callback = null)
    {
        yield return new WaitForSeconds(waitingTime);
        if (callback != null) { callback(); }
    }

    /// <summary>
    /// Records opposing units hit by the own side during its turn in score-attack events, each
    /// once.
    /// </summary>
    public void AddDamagedUnit(UnitController damagedUnit)
    {
        if (SingletonMonoBehaviour<BattleController>.Instance.isScoreAttackEvent
            && SingletonMonoBehaviour<BattleController>.Instance.battlePointController != null
            && SingletonMonoBehaviour<BattleController>.Instance.battle.side == SingletonMonoBehaviour<BattleController>.Instance.battle.setting.ownSide
            && damagedUnit.side != SingletonMonoBehaviour<BattleController>.Instance.battle.setting.ownSide
            && !damagedUnitList.Contains(damagedUnit))
        {
            damagedUnitList.Add(damagedUnit);
        }
    }

    /// <summary>
    /// Adds contact damage to the score-attack total during the own side's turn.
    /// </summary>
    public void AddTotalDamagePoint(int damage)
    {
        if (SingletonMonoBehaviour<BattleController>.Instance.isScoreAttackEvent
            && SingletonMonoBehaviour<BattleController>.Instance.battlePointController != null
            && SingletonMonoBehaviour<BattleController>.Instance.battle.side == SingletonMonoBehaviour<BattleController>.Instance.battle.setting.ownSide)
        {
            SingletonMonoBehaviour<BattleController>.Instance.battlePointController.totalDamage += damage;
        }
    }
    #endregion

    #region SKILL&ACTIVITY
    /// <summary>
    /// The hasX properties are false when no special skill is set, otherwise they report the
    /// skill's trigger type.
    /// </summary>
    public bool hasTouchSpecialSkill
    {
        get
        {
            if (specialSkill == null)
            {
                return false;
            }
            return specialSkill.isOnTouchType;
        }
    }

    public bool hasTapSpecialSkill
    {
        get
        {
            if (specialSkill == null)
            {
                return false;
            }
            return specialSkill.isOnTapType;
        }
    }

    public bool hasShotSpecialSkill
    {
        get
        {
            if (specialSkill == null)
            {
                return false;
            }
            return specialSkill.isOnShotType;
        }
    }

    public bool hasLaserSpecialSkill
    {
        get
        {
            if (specialSkill == null)
            {
                return false;
            }
            return specialSkill.isOnLaserType;
        }
    }

    public bool hasMoveAfterShotSpecialSkill
    {
        get
        {
            if (specialSkill == null)
            {
                return false;
            }
            return specialSkill.isOnMoveAfterShotType;
        }
    }

    public bool isSkillStandby
    {
        get { return unit.status.isSkillStandby; }
    }

    /// <summary>ユニットがスキル使えるかをトグル操作する処理。先行入力の文法が含まれる。</summary>
    public void ToggleSkillStandby()
    {
        LiveBattleReporter rep = SingletonMonoBehaviour<BattleController>.Instance.liveBattleReporter;
        if (!rep.IsResponsibleForThisTurn()) return;
        if (isSkillStandby)
        {
            rep.BroadcastToggleSkillStandbyToBe(false);
        }
        else
        {
            rep.BroadcastToggleSkillStandbyToBe(true);
        }
    }

    /// <summary>
    /// Applies a standby value agreed over the network.
    /// </summary>
    public void SetSkillStandbyToBe(bool standby)
    {
        if (standby)
        {
            SetSkillStandbyToBeTrue();
        }
        else
        {
            SetSkillStandbyToBeFalse();
        }
    }

    /// <summary>このユニットのスキルが発動可能になった時に梗概に表示する処理。</summary>
    private void SetSkillStandbyToBeTrue()
    {
        // スキル発動可能なターンじゃなければ発動待機にできない
        if (!isEmittableSkillTurn) { return; }
        // 封印中、挑発中は発動待機にできない
        if (healthController.hasSealingAilment() || healthController.HasTauntAilment()) { return; }
        // スキルのチャージ条件が未達成なのに、スキル発動状態にはできない
        if (specialSkill.HasSkillUseCondition())
        {
            var skillConditionBase = specialSkill.GetSkillUseConditionValueBase();
            var skillConditionValue = specialSkill.GetSkillUseConditionValue();

            if(!IsUnitCanUseSkills(skillConditionBase, skillConditionValue))
            {
                return;
            }
        }

        unit.status.isSkillStandby = true;
        SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("skillstandby", unitView.transform);
        SetSkillMoveEffectActive(true);
    }

    /// <summary>
    /// HP conditions compare against a rounded-up percentage, e.g. 50% of 999 is 500; castle
    /// conditions use this unit's own castle; the retreat condition needs any retreated unit in the
    /// own party (the anti party for enemies); other bases always pass.
    /// </summary>
    private bool IsUnitCanUseSkills(SpecialSkillSetting.SkillConditionBase valueBase, float value)
    {
        int checkValue = 0;
        switch (valueBase)
        {
            case SpecialSkillSetting.SkillConditionBase.SelfHpHigher:
                checkValue = Mathf.CeilToInt(unit.bufferedMaxHp * (value * 0.01f));
                return unit.hp >= checkValue;
            case SpecialSkillSetting.SkillConditionBase.SelfHpLower:
                checkValue = Mathf.CeilToInt(unit.bufferedMaxHp * (value * 0.01f));
                return unit.hp <= checkValue;
            case SpecialSkillSetting.SkillConditionBase.PartyUnitRetreated:
                var units = new List<UnitController>();
                if (isEnemy)
                {
                    units = SingletonMonoBehaviour<BattleController>.Instance.battle.match.GetAntiParty().unitParty.rawUnits;
                }
                else
                {
                    units = SingletonMonoBehaviour<BattleController>.Instance.battle.match.GetOwnParty().unitParty.rawUnits;
                }

                var isExist = false;
                foreach (var item in units)
                {
                    if (item != null)
                    {
                        if(item.unit.status.isRetreat)
                        {
                            isExist = true;
                            break;
                        }
                    }
                }

                if(isExist)
                {
                    return true;
                }
                return false;
            case SpecialSkillSetting.SkillConditionBase.OwnCastleHpHigher:
                if (isLatter)
                {
                    checkValue = Mathf.CeilToInt(SingletonMonoBehaviour<BattleController>.Instance.battle.latterCastle.castle.maxHp * (value * 0.01f));
                    return SingletonMonoBehaviour<BattleController>.Instance.battle.latterCastle.hp >= checkValue;
                }
                else
                {
                    checkValue = Mathf.CeilToInt(SingletonMonoBehaviour<BattleController>.Instance.battle.formerCastle.castle.maxHp * (value * 0.01f));
                    return SingletonMonoBehaviour<BattleController>.Instance.battle.formerCastle.hp >= checkValue;
                }
            case SpecialSkillSetting.SkillConditionBase.OwnCastleHpLower:
                if (isLatter)
                {
                    checkValue = Mathf.CeilToInt(SingletonMonoBehaviour<BattleController>.Instance.battle.latterCastle.castle.maxHp * (value * 0.01f));
                    return SingletonMonoBehaviour<BattleController>.Instance.battle.latterCastle.hp <= checkValue;
                }
                else
                {
                    checkValue = Mathf.CeilToInt(SingletonMonoBehaviour<BattleController>.Instance.battle.formerCastle.castle.maxHp * (value * 0.01f));
                    return SingletonMonoBehaviour<BattleController>.Instance.battle.formerCastle.hp <= checkValue;
                }
            default:
                return true;
        }
    }

    /// <summary>このユニットのスキルが発動可能ではなくなった時に梗概に表示する処理。</summary>
    private void SetSkillStandbyToBeFalse()
    {
        unit.status.isSkillStandby = false;
        SetSkillMoveEffectActive(false);
    }

    /// <summary>
    /// Creates the particle effect only once, parented to the unit; later calls replay or stop the
    /// existing one.
    /// </summary>
    void SetSkillMoveEffectActive(bool enable)
    {
        if (enable)
        {
            if (skillMoveEffect == null)
            {
                skillMoveEffect = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("skillmove", unitView.transform);
                skillMoveEffect.transform.parent = transform;
            }

            ParticleSystem[] particleSystems = skillMoveEffect.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem particleSystem in particleSystems)
            {
                particleSystem.Play();
                // Set after Play so the particles do not restart on their own when reactivated.
                particleSystem.playOnAwake = false;
            }
        }
        else
        {
            if (skillMoveEffect == null) return;
            ParticleSystem[] particleSystems = skillMoveEffect.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem particleSystem in particleSystems)
            {
                particleSystem.Stop();
            }
        }
    }
    /// <summary>
    /// 射出時に発動するスキルの処理。
    /// </summary>

    IEnumerator TryEmitShotSpecialSkill()
    {
        if (specialSkill == null)
        {
            yield break;
        }
        if (!hasShotSpecialSkill && !hasMoveAfterShotSpecialSkill)
        {
            yield break;
        }
        if (!IsSkillTurnReadyAndStandByIdle())
        {
            yield break;
        }

        unit.status.ToSkillEmit();

        ShowSkillEffect();

        // Field-wide skills pick targets and idle the shooter before the wait; others do so after
        // it.
        if (specialSkill.IsOverFieldSkill())
        {
            if (specialSkill.IsHitUnitPickUpSkill() || specialSkill.IsHealthAndDamageSkill())
            {
                Debug.Log("Field PickUP!!");
                willHitUnits = specialSkill.GetWillHitUnit(areaController.inAreaUnits);
            }
            SingletonMonoBehaviour<BattleController>.Instance.ShooterStateToIdol();
        }

        yield return new WaitForSeconds(specialSkill.fieldEffectWaitSec);

        if (!specialSkill.IsOverFieldSkill())
        {
            if (specialSkill.IsHitUnitPickUpSkill() || specialSkill.IsHealthAndDamageSkill())
            {
                Debug.Log("NonField PickUP!!");
                willHitUnits = specialSkill.GetWillHitUnit(areaController.inAreaUnits);
            }
            SingletonMonoBehaviour<BattleController>.Instance.ShooterStateToIdol();
        }

        // On end, shot skills return to idle and notify, while move-after-shot skills launch the
        // unit; stunned or retreated units do neither.
        specialSkill.onSkillEnd = (() =>
        {
            if (!unit.status.isStun && !unit.status.isRetreat)
            {
                if (hasShotSpecialSkill)
                {

                    SetSkillMoveEffectActive(false);

                    unit.status.ToIdle();

                    if (onSpecialSkillEnd != null)
                    {
                        onSpecialSkillEnd(this);
                    }
                }
                else if (hasMoveAfterShotSpecialSkill)
                {
                    MoveAfterSkillEmitting();
                }
            }
        });

        specialSkill.Emit(null);
    }

    /// <summary>
    /// スキルが発動した時のエフェクトを表示する処理。
    /// </summary>
    void ShowSkillEffect()
    {
        GameObject appearEffectTarget = null;
        if (specialSkill.HasSkillFieldEffectPrefab())
        {
            appearEffectTarget = specialSkill.GetSkillFieldEffectPrefab();
            if (appearEffectTarget != null)
            {
                Vector3 mainCameraPosition = SingletonMonoBehaviour<BattleController>.Instance.GetBattleCamera().transform.position;
                mainCameraPosition.z = 0;
                SingletonMonoBehaviour<BattleController>.Instance.ShowSkillFieldEffect(appearEffectTarget, mainCameraPosition);
            }
        }
        if (specialSkill.HasSkillCenterEffectPrefab())
        {
            appearEffectTarget = specialSkill.GetSkillCenterEffectPrefab();
            if (appearEffectTarget != null)
            {
                Vector3 genericFiledPosition = specialSkill.GetSkillCenterPosition();

                if (specialSkill.getAngleMode() == SkillBehaviour.AngleMode.FixedAngleBySide)
                {
                    if (!SingletonMonoBehaviour<BattleController>.Instance.IsVsCPU() && SingletonMonoBehaviour<BattleController>.Instance.battle.setting.ownSide == Battle.Side.Latter)
                    {
                        if (side == SingletonMonoBehaviour<BattleController>.Instance.battle.setting.ownSide)
                        {
                            genericFiledPosition.y *= -1;
                        }
                    }
                    else
                    {
                        if (side == SingletonMonoBehaviour<BattleController>.Instance.battle.setting.antiSide)
                        {
                            genericFiledPosition.y *= -1;
                        }
                    }
                }

                Vector3 setPosition = genericFiledPosition + this.transform.position;
                SkillArea area = specialSkill.GetSkillArea();
                Vector3 effectRotation = specialSkill.transform.eulerAngles;

                if (specialSkill.getAngleMode() == SkillBehaviour.AngleMode.FixedAngle)
                {
                    effectRotation = Vector3.zero;
                }
                else if (specialSkill.getAngleMode() == SkillBehaviour.AngleMode.FixedAngleBySide)
                {
                    if (side == SingletonMonoBehaviour<BattleController>.Instance.battle.setting.antiSide)
                    {
                        effectRotation = new Vector3(0, 0, 180);
                    }
                    else
                    {
                        effectRotation = Vector3.zero;
                    }
                }

                SingletonMonoBehaviour<BattleController>.Instance.ShowSkillCenterEffect(appearEffectTarget, setPosition, area, effectRotation);
            }
        }
        if (specialSkill.HasSkillCameraEffectPrefab())
        {
            appearEffectTarget = specialSkill.GetSkillCameraEffectPrefab();
            if (appearEffectTarget != null)
            {
                Vector3 mainCameraPosition = SingletonMonoBehaviour<BattleController>.Instance.GetBattleCamera().transform.position;
                mainCameraPosition.z = 0;
                SingletonMonoBehaviour<BattleController>.Instance.ShowSkillCameraEffect(appearEffectTarget, mainCameraPosition);
            }
        }
    }

    /// <summary>
    /// Laser skills fire from idle standby and return to idle when they end.
    /// </summary>
    void TryEmitLaserSpecialSkill()
    {
        if (specialSkill == null)
        {
            return;
        }
        if (!hasLaserSpecialSkill)
        {
            return;
        }
        if (!IsSkillTurnReadyAndStandByIdle())
        {
            return;
        }

        unit.status.ToSkillEmit();

        specialSkill.onSkillEnd = (() =>
        {
            SetSkillMoveEffectActive(false);

            unit.status.ToIdle();

            if (onSpecialSkillEnd != null)
            {
                onSpecialSkillEnd(this);
            }
        });

        specialSkill.Emit(null);
    }

    /// <summary>
    /// False while a tap skill runs; ApplyStopMoving waits on it.
    /// </summary>
    bool isTapSkillEnd = true;

    /// <summary>
    /// isMovingStop skips the attack and standby check used for a live tap.
    /// </summary>
    void TryEmitTapSpecialSkill(bool isMovingStop)
    {
        if (specialSkill == null)
        {
            return;
        }
        if (!hasTapSpecialSkill)
        {
            return;
        }
        // 停止の場合の発動可能条件
        if (!isMovingStop && !IsSkillTurnReadyAndStandByAttack())
        {
            return;
        }

        SingletonMonoBehaviour<BattleController>.Instance.ShooterStateToIdol();
        unit.status.ToSkillEmit();
        isTapSkillEnd = false;

        // On end the unit idles, its tilt is cleared and the stop wait is released.
        specialSkill.onSkillEnd = (() =>
        {
            SetSkillMoveEffectActive(false);

            unit.status.ToIdle();
            if (transform.localEulerAngles.z != 0)
            {
                Vector3 adjustAngle = transform.localEulerAngles;
                adjustAngle.z = 0;
                transform.localEulerAngles = adjustAngle;
                if (specialSkill.IsOwnerAngleSkill())
                {
                    specialSkill.transform.localEulerAngles = Vector3.zero;
                }
            }
            isTapSkillEnd = true;
        });

        specialSkill.Emit(null);
    }

    /// <summary>
    /// Touch skills fire on contact only while attacking in standby on an emittable turn.
    /// </summary>
    void TryEmitTouchSpecialSkill(GameObject touched)
    {
        if (!hasTouchSpecialSkill)
        {
            return;
        }
        // 接触は通常の判断基準
        if (IsSkillTurnReadyAndStandByAttack())
        {
            specialSkill.Emit(touched);
        }
    }

    #region CONDITION CHECK
    bool IsSkillTurnReadyAndStandByIdle()
    {
        return isEmittableSkillTurn && unit.status.isIdle && isSkillStandby;
    }

    bool IsSkillTurnReadyAndStandByAttack()
    {
        return isEmittableSkillTurn && unit.status.isAttack && isSkillStandby;
    }

    /// <summary>
    /// Runs on the touched unit: the touching unit must be attacking and activity must allow
    /// another combo.
    /// </summary>
    void TryEmitComboSkill(UnitController touching)
    {
        if (comboSkill == null)
        {
            return;
        }
        if (touching.unit.status.state.IsNotAttack())
        {
            return;
        }
        if (!activity.IsComboSkillEmittable())
        {
            return;
        }

        EmitComboSkill(touching);
    }

    /// <summary>攻撃側・防御側それぞれで、コンボ攻撃を行った事を周知する処理</summary>
    public void EmitComboSkill(UnitController touching)
    {
        unitControllerEventSubject.OnNext(EventEnum.ComboSkillEmitted);
        comboSkill.OnSkillEndAsObservable().Take(1).Subscribe(_ =>
        {
            unitControllerEventSubject.OnNext(EventEnum.ComboSkillEnd);
        });
        comboSkill.Emit(touching.gameObject);
    }

    /// <summary>
    /// スマッシュ（固定ダメージを与えるカットイン）があるユニットはブロック蠢いて発動する処理。
    /// </summary>
    void TryEmitSmash()
    {
        if (smash != null)
        {
            SeManager.instance.PlaySound(SeManager.SeType.se_attack_smash_skill);

            unitControllerEventSubject.OnNext(EventEnum.SmashEmitted);
            smash.OnSkillEndAsObservable().Take(1).Subscribe(_ =>
            {
                unitControllerEventSubject.OnNext(EventEnum.SmashEnd);
            });
            smash.Emit();
        }
    }
    #endregion
    #endregion

    #region METHODS ABOUT CASTLE

    //敵城用の防御範囲に入ったら発動する処理
    public void EnterOtherDefenceArea() { unit.isStayAntiDefenceArea = true; }

    //防御範囲から外れたときに発動する処理。
    public void ExitOtherDefenceArea() { unit.isStayAntiDefenceArea = false; }

    //味方城用の防御範囲に入った時に発動する処理。
    public void EnterOwnDefenceArea() { unit.isStayOwnDefenceArea = true; }

    //防御範囲から外れた場合に発動する処理。
    public void ExitOwnDefenceArea() { unit.isStayOwnDefenceArea = false; }
    #endregion

    /// <summary>
    /// <para>バトル途中再開を行った時のステータスへ変更する処理</para>
    /// 
    /// </summary>
    public void AdjustStatusToProgressData(UnitDataForSerialize data)
    {
        transform.localPosition = new Vector3(data.posX, data.posY, data.posZ);
        transform.localEulerAngles = new Vector3(data.rotX, data.rotY, data.rotZ);
        isFainted = data.isFainted;

        var prevHp = unit.hp;

        unit.AdjustStatusToProgressData(data);

        if (prevHp > 0 && unit.hp <= 0)
        {
            DealHPEmpty(true);
        }
        else if (prevHp <= 0 && unit.hp > 0)
        {
            // Revives with the restored HP and sync, so the object is reactivated without the
            // revive effect.
            Revive(false, false, unit.hp, true);
        }
    }

    #region STATIC METHODS
    /// <summary>
    /// Distance falloff; e.g. max 10, lower limit 0.2 gives x = 12, so distance 6 yields 0.5 and
    /// distance 12 is clamped to 0.2.
    /// </summary>
    public static float CalcAttenuationDistance(float max, float lowerLimit, float actualDistance)
    {
        float range = max * lowerLimit;
        float x = max + range;
        float result = (x - actualDistance) / x;

        return Mathf.Clamp(result, lowerLimit, 1.0f);
    }

    /// <summary>
    /// (attack × coefficient - defence × coefficient) clamped to 0..999999, times the affinity and
    /// god coefficients and a random factor; truncated with a minimum of 1.
    /// </summary>
    public static int CalcDamage(float attackerBaseDamage, float attackerMoveDistance, float defenderBaseDefense, float attenuationDistance, float lowerLimit,
                                    bool isStayAntiDefenceArea, bool isStayOwnDefenceArea)
    {
        var mc = Mst.Instance.mstConstants[0];

        var effectDistanceValue = 1f;
        var comboValue = 1f;
        var damageImage = attackerBaseDamage * mc.character_attack_coefficient - defenderBaseDefense * mc.character_defense_coefficient;

        damageImage = Mathf.Clamp(damageImage, 0, 999999);

        if (SingletonMonoBehaviour<BattleController>.Instance != null && SingletonMonoBehaviour<GameParameter>.Instance != null)
        {
            float correcter = (1 + mc.character_affinity_coefficient) * mc.character_god_coefficient * effectDistanceValue * comboValue;
            damageImage *= correcter * mc.getRandomNumber(true);
        }

        int intDamage = (int)damageImage;
        return intDamage <= 0 ? 1 : intDamage;
    }
    #endregion

    /// <summary>
    /// Contact damage: the base is scaled by affinity, combo correction, random factor and (1 +
    /// buff difference + area modifier), truncated with a minimum of 1.
    /// </summary>
    public static int CalcDamage_Unit(float attackerBaseDamage, float attackerMoveDistance, float attackerBuffRate,
        float defenderBaseDefense, float defenderBuffRate, float attenuationDistance,
        float lowerLimit, bool isStayAntiDefenceArea, bool isStayOwnDefenceArea, CharacterType attackerType, CharacterType defenderType,bool latter)
    {
        var stage = SingletonMonoBehaviour<BattleController>.Instance.currentMstStageStep;
        var affinityValue = CharacterAffinityCheck(attackerType, defenderType);
        var mc = Mst.Instance.mstConstants[0];

        float effectDistanceValue = 1f;
        float comboValue = 0f;
        // Combo correction index: combo above 20 uses entry 20, 1 to 20 use combo - 1, else entry
        // 0; e.g. combo 5 gives 1 - array[4].
        if (SingletonMonoBehaviour<BattleController>.Instance.combo > 20)
            comboValue = 1f - SingletonMonoBehaviour<BattleController>.Instance.battle.comboDamageCorrectArray[20];
        else if (SingletonMonoBehaviour<BattleController>.Instance.combo >= 1)
            comboValue = 1f - SingletonMonoBehaviour<BattleController>.Instance.battle.comboDamageCorrectArray[SingletonMonoBehaviour<BattleController>.Instance.combo - 1];
        else
            comboValue = 1f - SingletonMonoBehaviour<BattleController>.Instance.battle.comboDamageCorrectArray[0];
        var buffRate = attackerBuffRate - defenderBuffRate;

        float effectAreaValue = 0;
        float currsorVal = 0f;
        // Standing in the opposing defence area adds a percentage and in the own area subtracts
        // one; latter picks the enemy stage rates, otherwise the user ones.
        if (isStayAntiDefenceArea)
        {
            if(latter)
            {
                currsorVal = stage.enemy_opponent_area_character_damage_hp_rate * 0.01f;
            }
            else
            {
                currsorVal = stage.user_opponent_area_character_damage_hp_rate * 0.01f;
            }
        }
        if (isStayOwnDefenceArea)
        {
            if(latter)
            {
                effectAreaValue = - (stage.enemy_own_area_character_damage_hp_rate * 0.01f);
            }
            else
            {
                effectAreaValue = -(stage.user_own_area_character_damage_hp_rate * 0.01f);
            }
        }
        var effectCompare = effectAreaValue + currsorVal;

        float damageImage = attackerBaseDamage * mc.character_attack_coefficient - defenderBaseDefense * mc.character_defense_coefficient;

        damageImage = Mathf.Clamp(damageImage, 0, 999999);

        if (SingletonMonoBehaviour<BattleController>.Instance != null && SingletonMonoBehaviour<GameParameter>.Instance != null)
        {
            float correcter = (1 + affinityValue) * mc.character_god_coefficient * effectDistanceValue * comboValue;
            damageImage *= correcter * mc.getRandomNumber(true) * (1 + buffRate + effectCompare);
        }

        int intDamage = (int)damageImage;
        return intDamage <= 0 ? 1 : intDamage;
    }

    /// <summary>
    /// Castle damage: attack × coefficient plus a constant, scaled by god coefficient, combo
    /// correction, random factor and a wipe-out percentage, where own-side wipe-out takes
    /// precedence.
    /// </summary>
    public static int CalcDamage_Castle(float attackerBaseDamage, float attackerMoveDistance, float attenuationDistance, float lowerLimit, 
        bool isStayAntiDefenceArea ,bool isStayOwnDefenceArea)
    {
        var mstStage = SingletonMonoBehaviour<BattleController>.Instance.currentMstStageStep;
        var mc = Mst.Instance.mstConstants[0];

        float effectDistanceValue = 1f;

        float comboValue = 0f;
        if (SingletonMonoBehaviour<BattleController>.Instance.combo > 20)
            comboValue = 1f - SingletonMonoBehaviour<BattleController>.Instance.battle.comboDamageCorrectArray[20];
        else if (SingletonMonoBehaviour<BattleController>.Instance.combo >= 1)
            comboValue = 1f - SingletonMonoBehaviour<BattleController>.Instance.battle.comboDamageCorrectArray[SingletonMonoBehaviour<BattleController>.Instance.combo - 1];
        else
            comboValue = 1f - SingletonMonoBehaviour<BattleController>.Instance.battle.comboDamageCorrectArray[0];

        float effect = 0;

        if (SingletonMonoBehaviour<BattleController>.Instance.isOwnSideUnitWipeOut)
        {
            effect += (float)mstStage.user_wipe_out_castle_damage_hp_coefficient;
        }
        else if (SingletonMonoBehaviour<BattleController>.Instance.isAntiSideUnitWipeOut)
        {
            effect += (float)mstStage.enemy_wipe_out_castle_damage_hp_coefficient;
        }


        float damageImage = attackerBaseDamage * mc.castle_attack1_coefficient + mc.castle_attack2_coefficient;

        damageImage = Mathf.Clamp(damageImage, 0, 999999);

        if (SingletonMonoBehaviour<BattleController>.Instance != null && SingletonMonoBehaviour<GameParameter>.Instance != null)
        {
            float correcter = mc.castle_god_coefficient * effectDistanceValue * comboValue;
            damageImage *= correcter * mc.getRandomNumber(false) * (1 + effect * 0.01f);
        }

        int intDamage = (int)damageImage;
        return intDamage <= 0 ? 1 : intDamage;
    }

    //スキルダメージ
    /// <param name="attackerBaseDamage">スキルを発射したユニットの基礎攻撃力</param>
    /// <param name="defenderBaseDefense">スキルが爆風などで当たった場合に攻撃を受けたユニットの基礎防御力</param>
    /// <param name="skillDamageRate">攻撃したスキル事態の倍率</param>
    public static int CalcDamage_Skill(float attackerBaseDamage, float defenderBaseDefense, float skillDamageRate,
        bool isStayAntiDefenceArea, bool isStayOwnDefenceArea, CharacterType attackerType, CharacterType defenderType,bool latter)
    {
        var mstStage = SingletonMonoBehaviour<BattleController>.Instance.currentMstStageStep;
        var affinityValue = CharacterAffinityCheck(attackerType, defenderType);
        var mc = Mst.Instance.mstConstants[0];

        float effectAreaValue = 0;
        float currsorVal = 0f;
        if (isStayAntiDefenceArea)
        {
            if (latter)
            {
                currsorVal = mstStage.enemy_opponent_area_character_damage_hp_rate * 0.01f;
            }
            else
            {
                currsorVal = mstStage.user_opponent_area_character_damage_hp_rate * 0.01f;
            }
        }
        if (isStayOwnDefenceArea)
        {
            if (latter)
            {
                effectAreaValue = -(mstStage.enemy_own_area_character_damage_hp_rate * 0.01f);
            }
            else
            {
                effectAreaValue = -(mstStage.user_own_area_character_damage_hp_rate * 0.01f);
            }
        }
        var effectCompare = effectAreaValue + currsorVal;


        float damageImage = attackerBaseDamage * mc.character_attack_coefficient - defenderBaseDefense * mc.character_defense_coefficient;

        damageImage = Mathf.Clamp(damageImage, 0, 999999);
        
        if (SingletonMonoBehaviour<BattleController>.Instance != null && SingletonMonoBehaviour<GameParameter>.Instance != null)
        {
            float correcter = (1 + affinityValue) * mc.character_god_coefficient;
            damageImage *= correcter * mc.getRandomNumber(true) * (1 + effectCompare) * (1 + (skillDamageRate * 0.01f));
        }

        int intDamage = (int)damageImage;

        //計算結果防止
        intDamage = (int)Mathf.Clamp(intDamage, 0f, 999999f);
        return intDamage <= 0 ? 1 : intDamage;
    }

    /// <param name="attackerBaseDamage">スキルを発射したユニットの基礎攻撃力</param>
    ///<param name="skillDamageRate">攻撃したスキル事態の倍率</param>
    public static int CalcDamage_CastleSkill(float attackerBaseDamage, float attackerMoveDistance, 
        float skillDamageRate,  float attenuationDistance, float lowerLimit , bool isStayAntiDefenceArea, bool isStayOwnDefenceArea)
    {
        var mstStage = SingletonMonoBehaviour<BattleController>.Instance.currentMstStageStep;
        var mc = Mst.Instance.mstConstants[0];

        float effectDistanceValue = 1f;

        float effect = 0;

        if (SingletonMonoBehaviour<BattleController>.Instance.isOwnSideUnitWipeOut)
        {
            effect += (float)mstStage.user_wipe_out_castle_damage_hp_coefficient;
        }
        else if (SingletonMonoBehaviour<BattleController>.Instance.isAntiSideUnitWipeOut)
        {
            effect += (float)mstStage.enemy_wipe_out_castle_damage_hp_coefficient;
        }


        float damageImage = attackerBaseDamage * mc.castle_attack1_coefficient + mc.castle_attack2_coefficient;

        damageImage = Mathf.Clamp(damageImage, 0, 999999);

        if (SingletonMonoBehaviour<BattleController>.Instance != null && SingletonMonoBehaviour<GameParameter>.Instance != null)
        {
            float correcter = mc.castle_god_coefficient * effectDistanceValue;
            damageImage *= correcter * mc.getRandomNumber(false) * (1 + effect * 0.01f) * (1 + (skillDamageRate * 0.01f));
        }

        int intDamage = (int)damageImage;
        return intDamage <= 0 ? 1 : intDamage;
    }

    /// <summary>
    /// E.g. max HP 5000, rate 0.1 and offset 0.5 give 250; results below 1 become 1.
    /// </summary>
    public static int CalcDamage_CastleOnDying(int maxHP, float damageRate, float offsetRate)
    {
        float damageImage = maxHP * damageRate * offsetRate;
        int intDamage = (int)damageImage;
        return intDamage <= 0 ? 1 : intDamage;
    }

    /// <summary>
    /// Jitsuzai beats Tokusan, Tokusan beats Shinpi and Shinpi beats Jitsuzai; it also sets the
    /// shared numberType, left unchanged for other attacker types.
    /// </summary>
    public static float CharacterAffinityCheck(CharacterType attackerType, CharacterType defenderType)
    {
        var val = 0f;
        var mc = Mst.Instance.mstConstants[0];

        switch (attackerType)
        {
            case CharacterType.Jitsuzai:
                switch (defenderType)
                {
                    case CharacterType.Tokusan:
                        val = mc.character_favorable_affinity_coefficient;
                        numberType = NumberView.NumberType.Damage_Advantage;
                        break;
                    case CharacterType.Shinpi:
                        val = -mc.character_unfavorable_affinity_coefficient;
                        numberType = NumberView.NumberType.Damage_DisAdvantage;
                        break;
                    default:
                        numberType = NumberView.NumberType.Damage_Normal;
                        break;
                }
                break;
            case CharacterType.Tokusan:
                switch (defenderType)
                {
                    case CharacterType.Shinpi:
                        val = mc.character_favorable_affinity_coefficient;
                        numberType = NumberView.NumberType.Damage_Advantage;
                        break;
                    case CharacterType.Jitsuzai:
                        val = -mc.character_unfavorable_affinity_coefficient;
                        numberType = NumberView.NumberType.Damage_DisAdvantage;
                        break;
                    default:
                        numberType = NumberView.NumberType.Damage_Normal;
                        break;
                }
                break;
            case CharacterType.Shinpi:
                switch (defenderType)
                {
                    case CharacterType.Jitsuzai:
                        val = mc.character_favorable_affinity_coefficient;
                        numberType = NumberView.NumberType.Damage_Advantage;
                        break;
                    case CharacterType.Tokusan:
                        val = -mc.character_unfavorable_affinity_coefficient;
                        numberType = NumberView.NumberType.Damage_DisAdvantage;
                        break;
                    default:
                        numberType = NumberView.NumberType.Damage_Normal;
                        break;
                }
                break;
            default:
                break;
        }
        return val;
    }

    #region 城

    /// <summary>
    /// Warps only when the unit's own defence area is active: warp_in effect, one second wait, move
    /// to local zero, warp_out effect.
    /// </summary>
    public IEnumerator WarpDefenceArea()
    {
        var map = SingletonMonoBehaviour<BattleController>.Instance.currentMapInfo;
        if (!map.latterDefenseArea.gameObject.activeSelf && !map.formerDefenseArea.gameObject.activeSelf)
        {
            yield break;
        }
        if (side == Battle.Side.Latter && !map.latterDefenseArea.gameObject.activeSelf)
        {
            yield break;
        }
        if (side == Battle.Side.Former && !map.formerDefenseArea.gameObject.activeSelf)
        {
            yield break;
        }

        SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("warp_in"  , this.transform.position, Quaternion.identity);
        yield return new WaitForSeconds(WARP_WAIT_TIME);
        this.gameObject.transform.localPosition = Vector3.zero;
        SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("warp_out" , this.transform.position, Quaternion.identity);
    }
    #endregion

    /// <summary>
    /// Returns null when no controller holds the unit.
    /// </summary>
    public static UnitController Find(UnitController[] unitControllers, Unit unit)
    {
        return Array.Find(unitControllers, uc => uc.unit == unit);
    }

    /// <summary>
    /// <para>バトル終了後、次のステップ移行時に</para>
    /// <para>ユニットが上からステップに押し出されてくるかのような表現を作成する処理。</para>
    /// </summary>
    public void NextStepMovingStart()
    {
        // Reuses an existing position tween so only one runs.
        TweenPosition tweenPosition = gameObject.GetComponent<TweenPosition>();
        if (tweenPosition == null) { tweenPosition = gameObject.AddComponent<TweenPosition>(); }
        tweenPosition.from = transform.localPosition;
        Vector3 to = tweenPosition.from;
        to.y += STEP_MOVING_DIRECTION;
        tweenPosition.to = to;
        tweenPosition.duration = STEP_MOVING_DURATION;
        tweenPosition.PlayForward();
    }

    #region CALCURATION FOR REWARDING
    /// <summary>
    /// Alive units only; 0 when total max HP is 0; e.g. max 1000 and 500 with HP 400 and 500 gives
    /// 0.6.
    /// </summary>
    public static float GetUnitsTotalHpRate(Party party)
    {
        float maxhp = GetUnitsTotalMaxHp(party);
        float currenthp = GetUnitsTotalHp(party);

        if (Mathf.Approximately(maxhp, 0f)) return 0f;
        return currenthp / maxhp;
    }

    public static int GetUnitsTotalMaxHp(Party party)
    {
        int result = 0;
        foreach (UnitController uc in party.GetAliveUnits())
        {
            result += uc.unit.bufferedMaxHp;
        }
        return result;
    }

    public static int GetUnitsTotalHp(Party party)
    {
        int result = 0;
        foreach (UnitController uc in party.GetAliveUnits())
        {
            result += uc.unit.hp;
        }
        return result;
    }

    /// <summary>
    /// Counts alive units whose HP rate is at or under the threshold.
    /// </summary>
    public static int GetNearDeathUnitsNum(Party party, float belowHpRate)
    {
        int result = 0;
        foreach (UnitController uc in party.GetAliveUnits())
        {
            if (uc.unit.hpRate <= belowHpRate) { result++; }
        }
        return result;
    }
    #endregion

    public enum EventEnum
    {
        ComboSkillEmitted,
        ComboSkillEnd,
        SmashEmitted,
        SmashEnd,
    }

    /// <summary>
    /// True for an empty array.
    /// </summary>
    public static bool IsSilentAllUnits(UnitController[] units)
    {
        foreach (var unit in units)
        {
            if (!unit.isSilent) return false;
        }
        return true;
    }

    /// <summary>
    /// Sets the final stun state.
    /// </summary>
    public void OnEndStunCutin()
    {
        unit.status.ToStun();
    }

    public void OnEndRetreatCutin()
    {
        unit.status.ToRetreat();
    }

    /// <summary>
    /// Wind turns the velocity but keeps its speed, and changes the budget by a tenth of the speed
    /// change; e.g. speed 10 becoming 12 multiplies it by 1.02.
    /// </summary>
    public void OnHitWind(Vector2 windVelocity)
    {
        float beforeCol = rigidbody2D.velocity.magnitude;
        Vector2 newVelocity = rigidbody2D.velocity + Time.fixedDeltaTime * windVelocity;
        remainingMoveDistance *= (1f + (newVelocity.magnitude / beforeCol - 1f) * overlapMargin);
        rigidbody2D.velocity = newVelocity.normalized * beforeCol;
    }


    /// <summary>
    /// Static, so one style is shared by every unit; affinity checks and SetNumberType write it,
    /// ApplyStopMoving resets it, and ApplyDamage reports it.
    /// </summary>
    private static NumberView.NumberType numberType = NumberView.NumberType.Damage_Normal;
}
