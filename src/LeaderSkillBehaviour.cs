/*
 * Wraps one configured leader skill on a unit and decides, on each battle event, whether to
 * activate or deactivate it. One of the Initialize* methods must run first. Each sets the shared
 * state (controller, side, timings, conditions, optional hit filter) through the private
 * Initialize, then builds the matching LeaderSkill object. Event handlers such as OnStartStep and
 * OnHit all funnel into SwitchLeaderSkill. It compares the event's timing with the configured
 * active and deactive timings and checks the battle conditions. The skillActive flag carries state
 * between events.
 */
using System;
using UnityEngine;

public class LeaderSkillBehaviour : MonoBehaviour
{
	/// <summary>
	/// Concrete skill built by an Initialize* method; it is null until one runs, and every handler
	/// and behaviourKind dereference it.
	/// </summary>
	LeaderSkill leaderSkill;
	#region class variables
	/// <summary>
	/// A fresh 32-digit hex id (Guid format "N", no hyphens) is assigned on each Initialize.
	/// </summary>
	[ReadOnlyField]
	public string guidStr;

	Battle.Side _ownSide;
	/// <summary>
	/// Side of the owning unit, set once in Initialize; it filters hits and own turns and is passed
	/// to every condition check.
	/// </summary>
	public Battle.Side ownSide  		{
		get { return this._ownSide; }
		private set { this._ownSide = value; }
	}

	public LeaderSkill.MainBehaviour behaviourKind	{
		get { return this.leaderSkill.behaviourKind; }
	}
	/// <summary>
	/// SwitchLeaderSkill sets this true when its active branch matches and false when it
	/// deactivates; the direct AcitveLeaderSkill and DeactiveLeaderSkill calls leave it unchanged.
	/// </summary>
	[ReadOnlyField]
	public bool skillActive = false;
	/// <summary>
	/// Assigned by LeaderSkillSetting from the manager's running skillIndex counter.
	/// </summary>
	[ReadOnlyField]
	public int index;
	[ReadOnlyField]
	public int deactiveCount;

	#endregion class variables

	#region LeaderSkill variables
	[SerializeField]
	LeaderSkillSetting.LeaderSkillGimmick _leaderSkillGimmick;
	/// <summary>
	/// Only InitializeGimmickValueChange sets this; other kinds keep the serialized value.
	/// </summary>
	public LeaderSkillSetting.LeaderSkillGimmick leaderSkillGimmick 	{
		get { return this._leaderSkillGimmick; }
		private set { this._leaderSkillGimmick = value; }
	}

	bool _gimmickActive;
	public bool gimmickActive	{
		get { return this._gimmickActive; }
		set { this._gimmickActive = value; }
	}

	bool _guideActive;
	public bool guideActive	{
		get { return this._guideActive; }
		set { this._guideActive = value; }
	}

	#endregion LeaderSkill variables

	#region timing, condition
	/// <summary>
	/// When true, an event at the active timing whose condition fails deactivates the skill instead
	/// of leaving it as it is.
	/// </summary>
	bool notActiveEqualDeactive;
	public SkillHitFilter hitFilter;
	LeaderSkillSetting.SwitchingTiming activeTiming;
	LeaderSkillSetting.SwitchingTiming deactiveTiming;
	public BattleAnalyzer.BattleCondition activeCondition;
	BattleAnalyzer.BattleCondition deactiveCondition;
	BattleController battleController;
	#endregion timing

	/// <summary>
	/// Shared setup for every Initialize* entry point. A null condition returns right after the
	/// side is stored, so both timings stay None, the conditions keep their current values and no
	/// hit filter is built. A null activeCondition lets the skill activate on timing alone.
	/// </summary>
	void Initialize(UnitController owner, LeaderSkillSetting.LeaderSkillCondition condition = null, LeaderSkillSetting.LeaderSkillHitFilter skillHitFilter = null)
	{
		this.battleController = SingletonMonoBehaviour<BattleController>.Instance;
		this.guidStr = System.Guid.NewGuid().ToString("N");
		this.ownSide = owner.side;
		if(condition == null)	return;
		this.activeTiming = condition.activeTiming;
		this.deactiveTiming = condition.deactiveTiming;
		this.notActiveEqualDeactive = condition.notActiveEqualDeactive;
		if(condition.activeCondition != null)	this.activeCondition = condition.activeCondition;
		if(condition.deactiveCondition != null)	this.deactiveCondition = condition.deactiveCondition;

		// Without filter settings, hitFilter keeps whatever it already holds; the guide kind
		// passes none.
		if(skillHitFilter != null)	this.hitFilter = InstantiateHitFilter(skillHitFilter);

	}

	public void InitializeAddHealth(UnitController owner, LeaderSkillSetting.LeaderSkillAddHealth addHealth)
	{
		Initialize(owner, addHealth.leaderSkillCondition, addHealth.hitFilter);
		// The skill object is built after Initialize, so side, timings and hit filter are already
		// in place when it receives this behaviour.
		this.leaderSkill = new HealthLeaderSkill(this, addHealth);
	}

	public void InitializeHitResult(UnitController owner, LeaderSkillSetting.LeaderSkillHitResult hitResult)
	{
		Initialize(owner, hitResult.leaderSkillCondition, hitResult.hitFilter);
		this.leaderSkill = new HitResultLeaderSkill(this, hitResult);
	}

	public void InitializeHpCure(UnitController owner, LeaderSkillSetting.LeaderSkillCure cure)
	{
		Initialize(owner, cure.leaderSkillCondition, cure.hitFilter);
		this.leaderSkill = new HpCureLeaderSkill(cure);
	}

	public void InitializeShowGuide(UnitController owner, LeaderSkillSetting.LeaderSkillGuide guide)
	{
		Initialize(owner, guide.leaderSkillCondition);
		// Guide skills get only their deactive count and no hit filter.
		this.leaderSkill = new GuideLeaderSkill(guide.deactiveCount);
	}

	public void InitializeGimmickValueChange(UnitController owner, LeaderSkillSetting.LeaderSkillGimmick gimmick)
	{
		Initialize(owner, gimmick.leaderSkillCondition, gimmick.hitFilter);
		this.leaderSkill = new GimmickValueChangeLeaderSkill();
		// The gimmick setting is kept on the behaviour itself, while the other kinds hand their
		// settings to the skill object.
		this.leaderSkillGimmick = gimmick;
	}

	public void InitializeCastleHp(UnitController owner, LeaderSkillSetting.LeaderSkillCastleHp castleHp)
	{
		Initialize(owner, castleHp.leaderSkillCondition, castleHp.hitFilter);
		this.leaderSkill = new CastleHpLeaderSkill(castleHp.hpRate);
	}

	#region check side, can hit filter

	/// <summary>
	/// Instantiates up to two filter prefabs under this transform and lets each copy its values
	/// into one new SkillHitFilter. Returns null when both are absent. When only one is present,
	/// the fields the other would set keep SkillHitFilter's defaults.
	/// </summary>
	public SkillHitFilter InstantiateHitFilter(LeaderSkillSetting.LeaderSkillHitFilter leaderSkillHitFilter)
	{
		if(leaderSkillHitFilter.canHitFilter.gameObject == null && leaderSkillHitFilter.hittableFilter.gameObject == null) return null;
		SkillHitFilter resultHitFilter = new SkillHitFilter();
		if(leaderSkillHitFilter.canHitFilter.gameObject != null)
		{
			// The instantiated prefab must carry a LeaderSkillCanHitFilter, because the next line
			// uses its component directly.
			GameObject canHitObject = Util.InstantiateTo(transform, leaderSkillHitFilter.canHitFilter);
			LeaderSkillCanHitFilter canHitFilter = canHitObject.GetComponent<LeaderSkillCanHitFilter>();
			canHitFilter.SetSkillCanHit(resultHitFilter);
		}
		if(leaderSkillHitFilter.hittableFilter.gameObject != null)
		{
			GameObject hittableObject = Util.InstantiateTo(transform, leaderSkillHitFilter.hittableFilter);
			LeaderSkillHittableFilter hittableFilter = hittableObject.GetComponent<LeaderSkillHittableFilter>();
			hittableFilter.SetHittableFilter(resultHitFilter);
		}
		return resultHitFilter;
	}
	#endregion

	/// <summary>
	/// One timing can match both the active and the deactive setting, and the active block runs
	/// first. Example: both timings are OnShoot with no conditions; the skill activates,
	/// skillActive becomes true, then it deactivates and ends false.
	/// </summary>
	void SwitchLeaderSkill(LeaderSkillSetting.SwitchingTiming timing)
	{
		if(timing == this.activeTiming)
		{
			if(this.activeCondition == null || this.activeCondition.IsMatch(battleController, this.ownSide))
			{
				// On OnChangeCastleHp an already active skill is not activated again on each HP
				// change, though skillActive is still set. For every other timing, activation
				// repeats on each matching event.
				if(!this.skillActive || timing != LeaderSkillSetting.SwitchingTiming.OnChangeCastleHp)
				{
					this.leaderSkill.ActivateLeaderSkill(this, timing);
				}
				this.skillActive = true;
			}
			else if(this.notActiveEqualDeactive)
			{
				this.leaderSkill.DeactivateLeaderSkill(this);
				this.skillActive = false;
			}
		}
		if(timing == this.deactiveTiming)
		{
			if(this.deactiveCondition == null || this.deactiveCondition.IsMatch(battleController, this.ownSide))
			{
				this.skillActive = false;
				this.leaderSkill.DeactivateLeaderSkill(this);
			}
		}	
	}


	/// <summary>
	/// Forces activation with timing None, skipping the conditions.
	/// </summary>
	public void AcitveLeaderSkill()
	{
		this.leaderSkill.ActivateLeaderSkill(this, LeaderSkillSetting.SwitchingTiming.None);
	}

	public void DeactiveLeaderSkill()
	{
		this.leaderSkill.DeactivateLeaderSkill(this);
	}

	#region SwitchingTiming
	///<summary>
	///ステージ開始
	///</summary>
	public void OnStartStage()
	{
		this.SwitchLeaderSkill(LeaderSkillSetting.SwitchingTiming.OnStartStage);
	}
	///<summary>
	///STEP開始
	///</summary>
	public void OnStartStep()
	{
		// When this skill's side differs from the side in the battle setting, every step after the
		// first also replays the OnStartStage timing first. Then the step and castle-HP timings
		// are evaluated, in that order.
		if(SingletonMonoBehaviour<BattleController>.Instance.battle.setting.ownSide != this.ownSide && !SingletonMonoBehaviour<BattleController>.Instance.battle.IsFirstStep())
		{
			SwitchLeaderSkill(LeaderSkillSetting.SwitchingTiming.OnStartStage);
		}
		this.SwitchLeaderSkill(LeaderSkillSetting.SwitchingTiming.OnStartStep);
		// The castle-HP timing is also checked at each step start, not only when an HP change
		// event arrives.
		this.SwitchLeaderSkill(LeaderSkillSetting.SwitchingTiming.OnChangeCastleHp);
	}
	///<summary>
	///射出
	///</summary>
	public void OnShoot()
	{
		this.SwitchLeaderSkill(LeaderSkillSetting.SwitchingTiming.OnShoot);
	}
	///<summary>
	///ターン交代
	///</summary>
	public void OnChangeTurn(Battle.Side side)
	{
		this.SwitchLeaderSkill(LeaderSkillSetting.SwitchingTiming.OnChangeTurn);
		// OnChangeTurn is evaluated on every turn change; OnStartOwnTurn only when the new turn
		// belongs to this skill's side.
		if(side == this.ownSide)
		{
			this.SwitchLeaderSkill(LeaderSkillSetting.SwitchingTiming.OnStartOwnTurn);
		}
	}
	///<summary>
	///何かしらにヒット
	///</summary>
	public void OnHit(UnitController moveUnit, UnitController otherUnit)
	{
		// Hits by other sides are ignored entirely. For own-side hits, switching runs before
		// ExecuteHit, so ExecuteHit sees the state after this hit's switching.
		if(moveUnit.side == this.ownSide)
		{
			this.SwitchLeaderSkill(LeaderSkillSetting.SwitchingTiming.OnHit);

			this.leaderSkill.ExecuteHit(this, moveUnit, otherUnit);
		}
	}
	///<summary>
	///コンボ数変更
	///</summary>
	public void OnComboChange()
	{
		this.SwitchLeaderSkill(LeaderSkillSetting.SwitchingTiming.OnComboChange);
	}
	///<summary>
	///ダメージを受けたか
	///</summary>
	public void OnDamage()
	{
		this.SwitchLeaderSkill(LeaderSkillSetting.SwitchingTiming.OnDamage);
	}
	///<summary>
	///城のHPが変わったら
	///</summary>
	public void OnChangeCastleHp()
	{
		this.SwitchLeaderSkill(LeaderSkillSetting.SwitchingTiming.OnChangeCastleHp);
	}

	public void OnChangeGimmickCount()
	{
		this.SwitchLeaderSkill(LeaderSkillSetting.SwitchingTiming.OnChangeGimmickCount);
	}

	#endregion SwitchingTiming
}
