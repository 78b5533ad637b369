/*
 * Runs one battlefield gimmick: it takes contact from units, uses the hit filter to decide whether
 * a unit is affected, applies the configured hit results (damage, healing, health effects) to that
 * unit, and tracks the gimmick's own hit points or turn limit until it breaks. Initialize must run
 * before play; Initialize_Skill overwrites toughness, side, filter and hit results and then calls
 * it. Contact flows from OnCollisionEnter2D or OnTriggerStay2D into OnCollideUnit, which either
 * hands the unit to the interval, jin or wind helper found in Awake or calls OnUnitHit directly;
 * the interval and jin helpers call back into OnUnitHit. Breaking fires onBreaked once and
 * deactivates the object, and AdvanceTurn clears per-turn contact state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GimmickController : MonoBehaviour {
	/// <summary>
	/// Holds the HP, turn limit, side, type and value modifiers that all logic here reads and
	/// writes; it is used without null checks.
	/// </summary>
	public Gimmick gimmick;

	private PrefabLink gimmickLink;

	/// <summary>
	/// Decides which units this gimmick can hit; it is also passed to the jin renderer to choose
	/// its colors.
	/// </summary>
	public GimmickHitFilter gimmickHitFilter;

	/// <summary>
	/// Filled by SetColliderLayer with the active colliders on this object and its children.
	/// </summary>
	[SerializeField, ReadOnlyField]
	private Collider2D[] _wallColliders;

	/// <summary>
	/// Effect spawned on breaking; ApplyDamage falls back to the normalHit effect when its guid is
	/// empty or the prefab is not loaded.
	/// </summary>
	[SerializeField]
	private PrefabLink breakEffectPrefab;

	/// <summary>
	/// Invoked by BreakGimmick and then cleared, so handlers run once; the jin helper adds its
	/// cleanup here, and AdjustStatusToProgressData sets it again when a gimmick is revived.
	/// </summary>
	public Action<GimmickController> onBreaked;

	[ReadOnlyField]
	public GimmickStatusView statusView;

	/// <summary>
	/// Effects applied to each hit unit by OnUnitHit; InitializeHitResultList rescales these values
	/// in place.
	/// </summary>
	public List<GimmickHitResult> hitResultList = new List<GimmickHitResult>();

	/// <summary>
	/// For hit-only-once gimmicks, set by the first accepted contact and cleared in AdvanceTurn,
	/// limiting the gimmick to one hit per turn.
	/// </summary>
	private bool isAlreadyHit = false;

	/// <summary>
	/// Sized from the colliders in SetColliderLayer and shared with the particle clippers.
	/// </summary>
	protected GimmickArea _gimmickArea = new GimmickArea();

	[SerializeField]
	private string description = "(Description for Development)";

	/// <summary>
	/// Optional helpers fetched in Awake; when present they change how a contact turns into hits.
	/// </summary>
	private GimmickIntervalHitController intervalHitController = null;
	private GimmickJinController jinController = null;
	private GimmickWindController windController = null;

	/// <summary>
	/// Trigger colliders already accepted this turn, so OnTriggerStay2D, which fires every physics
	/// step, hits each one once; AdvanceTurn runs exit handling for each and clears it.
	/// </summary>
	private List<Collider2D> triggerHitList = new List<Collider2D>();

	public GimmickArea gimmickArea {
		get {
			return _gimmickArea;
		}
		protected set {
			_gimmickArea = value;
		}
	}

	public Collider2D[] wallColliders {
		get {
			return _wallColliders;
		}
		private set {
			_wallColliders = value;
		}
	}

	/// <summary>
	/// Returns null rather than an empty string when no break effect guid is set.
	/// </summary>
	public string GetEffectGuid() {
		if (!string.IsNullOrEmpty(breakEffectPrefab.guid)) {
			return breakEffectPrefab.guid;
		}
		return null;
	}

	/// <summary>
	/// Damage is reported only when a listener exists and max HP is above 1; with maxHp 1 this is
	/// false whatever gimmick.isShowDamage says.
	/// </summary>
	private bool isShowDamage {
		get {
			if (onDamaged == null) {
				return false;
			}

			if (this.gimmick.maxHp <= 1) {
                return false;
            }

			return gimmick.isShowDamage;
		}
	}

	public bool isDestroyed {
		get {
			return gimmick.isDestroyed;
		}
	}

	public Action<GimmickController, int> onDamaged;

	/// <summary>
	/// Marks this gimmick as the owner of health effects it puts on units; Initialize generates one
	/// only when empty, so a value set by the factory from the spawner is kept.
	/// </summary>
	public string guidStr;

	private int _instanceID;
	/// <summary>
	/// Sequential number given by GimmickFactory when the gimmick is created.
	/// </summary>
	public int instanceID {
		get {
			return this._instanceID;
		}
		set {
			this._instanceID = value;
		}
	}

	/// <summary>
	/// Helpers are fetched here so they exist before Initialize wires their callbacks.
	/// </summary>
	void Awake() {
		intervalHitController = this.GetComponent<GimmickIntervalHitController>();
		jinController = this.GetComponent<GimmickJinController>();
		windController = this.GetComponent<GimmickWindController>();
	}

	/// <summary>
	/// Reapplies the hit result setup in the editor whenever serialized values change.
	/// </summary>
	void OnValidate() {
		this.InitializeHitResultList();
	}

	///<summary>
	/// ギミック本体の読み込みをしておく
	///</summary>
	private void LoadGimmickObject() {
		GameObject prefabObj = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.GetLoadedPrefabFromGUID(gimmickLink.guid);

		if (prefabObj == null) {
			Debug.LogError("instance Error!:" + gimmickLink.path + " : " + gimmickLink.guid);
			return;
		}

		GameObject obj = UnityEngine.Object.Instantiate(prefabObj, this.transform.position, this.transform.rotation) as GameObject;
		obj.transform.parent = this.transform;
	}

	/// <summary>
	/// Break, Mine, Treasure and Grass gimmicks use hit points; Initialize_Skill treats every other
	/// type as turn-limited.
	/// </summary>
	public bool IsHpTypeGimmick() {
		if (this.gimmick.gimmickType == Gimmick.GimmickType.Break ||
			this.gimmick.gimmickType == Gimmick.GimmickType.Mine ||
			this.gimmick.gimmickType == Gimmick.GimmickType.Treasure ||
			this.gimmick.gimmickType == Gimmick.GimmickType.Grass) {
			return true;
		}
		return false;
	}

	///<summary>
	/// ギミックを初期化
	///
	/// スキル用のパラメータを先に設定
	///
	///</summary>
	public void Initialize_Skill(GimmickValueChange[] gimmickValues,int _toughness, List<GimmickHitResult> _hitResult, Battle.Side side, int mstID, GimmickHitFilter filter,int resourcesID) {
		// Toughness becomes max HP for HP-type gimmicks and the turn limit otherwise; e.g. a Break
		// gimmick with toughness 3 gets maxHp 3.
		if (this.IsHpTypeGimmick()) {
			this.gimmick.maxHp = _toughness;
		}
		else {
			this.gimmick.limitTurn = _toughness;
		}

		this.gimmick.side = side;
		this.gimmickHitFilter = filter;

		// Copies are made because InitializeHitResultList rewrites val and health in place, which
		// would otherwise change the caller's list.
		this.hitResultList = new List<GimmickHitResult>();
		foreach (GimmickHitResult gimmickHitResult in _hitResult) {
			this.hitResultList.Add(new GimmickHitResult(gimmickHitResult));
		}

		this.gimmick.mstGimmick = MstGimmick.FindByID(mstID);
		this.gimmick.resourcesGimmickId = resourcesID;

		// Runs last so the HP, turn and hit value resets use the values just set.
		this.Initialize(gimmickValues);
	}

	///<summary>
	/// ギミックを初期化
	///</summary>
	public void Initialize(GimmickValueChange[] gimmickValues) {
		if (string.IsNullOrEmpty(guidStr)) {
			// The N format gives 32 hex digits without hyphens.
			guidStr = System.Guid.NewGuid().ToString("N");
		}

		this.gimmick.gimmickValues = gimmickValues;

		this.gimmick.InitializeBreakbleFlag();
		this.gimmick.FullRecoveryHp();
		this.gimmick.FullRecoveryRemaingTurn();
		this.InitializeHitResultList();

		// Layers and the area are set up before the view update.
		this.SetColliderLayer();
		this.UpdateGimmickView();

		// The interval and jin helpers report hits back through OnUnitHit, so their hits get the
		// same effects and self-damage as direct contact.
		if (intervalHitController != null) {
			intervalHitController.onHitGimmick = OnUnitHit;
		}

		if (jinController != null) {
			jinController.Initialize(OnUnitHit);
		}
	}

	/// <summary>
	/// Resets each result's health to full turns and tags it with this gimmick's GUID, then scales
	/// damage values with the DAMAGE_RATE modifier and health changes with BUFFER_RATE; other
	/// targets keep their values.
	/// </summary>
	private void InitializeHitResultList() {
		foreach (var item in this.hitResultList) {

			item.health.currentTurn = item.health.maxTurn;
			item.health.ownerGUID = this.guidStr;

			switch (item.valueTarget) {
			case GimmickHitResult.ValueTarget.HpDamage:
			case GimmickHitResult.ValueTarget.HpDamageAtRate:
				item.val = this.gimmick.GetChangeValue(GimmickValueChange.TargetValue.DAMAGE_RATE, item.val);
				break;
			case GimmickHitResult.ValueTarget.Health:
				item.health.valueChange = this.gimmick.GetChangeValue(GimmickValueChange.TargetValue.BUFFER_RATE, item.health.valueChange);
				break;
			}
		}
	}

	/// <summary>
	/// Puts each collider on a layer chosen by side and by whether it is a trigger, then sets the
	/// trigger type and sizes the area.
	/// </summary>
	private void SetColliderLayer() {
		var onlyPassed = false;

		wallColliders = this.GetComponentsInChildren<Collider2D>();
		foreach (var collider in wallColliders) {
			switch (gimmick.side) {
			case Battle.Side.Former:
				if (collider.isTrigger) {
					collider.gameObject.layer = 22;
				} else {
					collider.gameObject.layer = 19;
				}
				break;
			case Battle.Side.Latter:
				if (collider.isTrigger) {
					collider.gameObject.layer = 23;
				} else {
					collider.gameObject.layer = 20;
				}
				break;
			case Battle.Side.Neutral:
				if (collider.isTrigger) {
					collider.gameObject.layer = 24;
				} else {
					collider.gameObject.layer = 21;
				}
				break;
			}

			// One solid collider is enough for Touch; e.g. one trigger plus one solid collider
			// gives Touch, and only triggers give Passing.
			if (collider.isTrigger == false) {
				onlyPassed = true;
			}
		}

		if (onlyPassed) {
			this.gimmick.triggerType = Gimmick.TriggerType.Touch;
		}
		else {
			this.gimmick.triggerType = Gimmick.TriggerType.Passing;
		}

		// The area is sized from this object's colliders and handed to each particle clipper,
		// which culls particles emitted outside it.
		this.gimmickArea.SetColliderSize(this.gameObject);

		//パーティクルの範囲外処理
		var particleChecker = GetComponentsInChildren<GimmickParticleClipper>();
		if(particleChecker != null) {
			foreach(var particle in particleChecker) {
				particle.Initialize(gimmickArea);
			}
		}
	}
		
	/// <summary>
	/// Refreshes the status view, re-sorts Gimmick-type sorting attachers and recolors any jin
	/// renderer; called on initialization and after restoring progress.
	/// </summary>
	private void UpdateGimmickView() {
		if (this.statusView != null) {
			this.statusView.Initialize(this.gimmick);
		}

		var attachers = this.GetComponentsInChildren<SortingAttacher>();
		if (attachers != null) {
			foreach (var attacher in attachers) {
				if (attacher.type != SortingAttacher.Type.Gimmick) {
					continue;
				}
				attacher.UpdateSortingOrderByType();
			}
		}

		var jinView = this.GetComponentInChildren<GimmickJinRendererController>();
		if (jinView != null) {
			jinView.Initialize(gimmick.side, gimmickHitFilter);
		}
	}

	/// <summary>
	/// Only gimmicks broken by hit points take damage; ApplyDamage skips this check.
	/// </summary>
	public void DealDamage(int baseDamage, UnitController unit) {
		if (!this.gimmick.isBreakHitPoint) {
			return;
		}
		this.ApplyDamage(baseDamage, unit);
	}

	/// <summary>
	/// The effect depends on whether the hit leaves HP above zero; e.g. hp 3 and damage 1 give 2, a
	/// normal or penetrate hit, while hp 1 and damage 1 give 0, the break branch.
	/// </summary>
	public void ApplyDamage(int baseDamage, UnitController unit) {
		//貫通攻撃かどうか判定し演出を変える
		if (this.gimmick.hp - baseDamage > 0) {
			//通常攻撃
			if (unit.isPenetrable) {
				SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect(
					"penetrateHit",
					this.transform.position,
					Quaternion.identity
				);
			}
			else {
				SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect(
					"normalHit",
					this.transform.position,
					Quaternion.identity
				);
			}
		}
		//壊れ攻撃
		else {
			if (unit.isPenetrable) {
				SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect(
					"penetrateHit",
					this.transform.position,
					Quaternion.identity
				);
			}

			if (breakEffectPrefab != null && !string.IsNullOrEmpty(breakEffectPrefab.guid)) {
				var prefabObj = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.GetLoadedPrefabFromGUID(breakEffectPrefab.guid);
				if (prefabObj != null) {
					UnityEngine.Object.Instantiate(prefabObj, this.transform.position, Quaternion.identity);
				}
				else {
					SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect(
						"normalHit",
						this.transform.position,
						Quaternion.identity
					);
				}
			}
			else {
				SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect(
					"normalHit",
					this.transform.position,
					Quaternion.identity
				);
			}
		}

		// onDamaged fires before the HP change, with the incoming damage value.
		if (this.isShowDamage) {
			this.onDamaged(this, baseDamage);
		}

		// HP changes only after the effects are chosen, and the break check below reads the
		// result.
		this.gimmick.Damage(baseDamage);
		if (this.statusView != null) {
			this.statusView.UpdateView();
		}

		if (this.isDestroyed) {
			// The attacking unit is passed on so a non-enemy breaker gets the drops.
			BreakGimmick(unit);
		}
	}

	/// <summary>
	/// Ignored for gimmicks not broken by hit points or already destroyed; ApplyHeal skips both
	/// checks.
	/// </summary>
	public void Heal(int heal) {
		if (!this.gimmick.isBreakHitPoint) {
			return;
		}

		if (this.isDestroyed) {
			return;
		}

		this.ApplyHeal(heal);
	}

	public void ApplyHeal(int heal) {
		this.gimmick.Heal(heal);
	}

	/// <summary>
	/// Runs exit handling for each unit still inside a trigger, so helpers stop and jin health
	/// effects are removed, then allows new hits. Turn-limited gimmicks count down and break with
	/// no unit, so nothing drops.
	/// </summary>
	public void AdvanceTurn() {
		foreach (var item in triggerHitList) {
			var unit = item.gameObject.GetComponent< UnitController >();
			OnCollideExitUnit(unit);
		}

		// Cleared so units still standing in a trigger are hit again through OnTriggerStay2D.
		triggerHitList.Clear();

		if (gimmick.isHitOnlyOnce) {
			isAlreadyHit = false;
		}
			
		if (jinController != null) {
			jinController.OnChangeTurn();
		}

		if (!this.gimmick.isBreakTurnCount) {
			return;
		}

		this.gimmick.AdvanceTurnCount();

		if (this.isDestroyed) {
			BreakGimmick();
		}
	}

	/// <summary>
	/// Breaks only gimmicks flagged to vanish with their owner, passing no unit so nothing drops.
	/// </summary>
	public void OwnerDead() {
		if(!this.gimmick.isDestroyOwnerDead) {
			return;
		}

		BreakGimmick();
	}

	void OnCollisionEnter2D(Collision2D otherCollision) {
		Collider2D other = otherCollision.collider;

		if (other == null) {
			return;
		}

		switch (other.gameObject.layer) {
		case 12:
		case 13:
			// The unit is looked up on a parent because the colliding collider can sit on a child
			// object.
			UnitController unitController = other.gameObject.GetComponentInParent<UnitController>();
			OnCollideUnit(unitController);
			break;
		}
	}

	/// <summary>
	/// A collider is recorded only when OnCollideUnit accepts it, so a unit rejected now, e.g. not
	/// attacking, is tried again on later steps.
	/// </summary>
	void OnTriggerStay2D(Collider2D other) {
		if (this.triggerHitList.Contains(other)) {
			return;
		}

		switch (other.gameObject.layer) {
		case 14:
		case 15:
			UnitController unitController = other.gameObject.GetComponent<UnitController>();

			if (unitController == null) {
				return;
			}

			if (OnCollideUnit(unitController)) {
				triggerHitList.Add(other);
			}

			break;
		}
	}

	/// <summary>
	/// Exit handling runs only for colliders that were recorded as hits, so rejected units that
	/// leave trigger nothing.
	/// </summary>
	void OnTriggerExit2D(Collider2D other) {
		switch (other.gameObject.layer) {
		case 14:
		case 15:
			if (!triggerHitList.Contains(other)) {
				return;
			}
			triggerHitList.Remove(other);

			var otherUnit = other.gameObject.GetComponent<UnitController>();
			OnCollideExitUnit(otherUnit);
			
			break;
		}
	}

	/// <summary>
	/// ギミックからユニットが離れたら呼ばれる
	/// </summary>
	void OnCollideExitUnit(UnitController unitController) {
		if (intervalHitController != null) {
			intervalHitController.OnCollideExit();
		}

		if (jinController != null) {
			jinController.OnCollideExit(unitController);
		}

		if ( windController != null ) 
		{
			windController.OnCollideExit();
		}
	}

	/// <summary>
	/// ギミックとユニットが衝突したら呼ばれる
	/// 戻り値はダメージを受ける予定か
	/// </summary>
	public bool OnCollideUnit(UnitController unitController) {

		if (isDestroyed) {
			return false;
		}

		if (unitController == null) {
			return false;
		}

		if (!GimmickHitFilter.CanHitUnit(unitController, gimmickHitFilter, this.gimmick.side)) {
			return false;
		}

		if (gimmick.isHitOnlyOnce) {
			if (isAlreadyHit) {
				return false;
			}
			isAlreadyHit = true;
		}

		if (jinController != null) {
			jinController.OnCollideEnter(unitController);
			return true;
		}
		
		if (!unitController.unit.status.isAttack) {
			return false;
		}

		//SE
		if (gimmick.gimmickType == Gimmick.GimmickType.Pillar) {
			SeManager.instance.PlaySound(SeManager.SeType.se_gimmick_touch_pillar);
		}

		if (intervalHitController != null)  {
			SeManager.instance.PlaySound(SeManager.SeType.se_gimmick_touch_fire);
			intervalHitController.OnCollideEnter(unitController);
		} else if ( windController != null ) {
			SeManager.instance.PlaySound(SeManager.SeType.se_gimmick_touch_wind);
			windController.OnCollideEnter( unitController );
		}
		else {
			OnUnitHit(unitController);
		}

		return true;
	}

	///<summary>
	/// ギミックを破壊するだけ以外の効果を適用
	///</summary>
	private void OnUnitHit(UnitController contactedUnit) {
		// 最後の攻撃で破壊した場合、
		// ユニットの攻撃前のアクションが挟まり表示がおかしくなるため、
		// プロセスを通す
		if (contactedUnit != null) {
			// With hp at or below 1, the point of self-damage at the end brings hp to 0 or less.
			if (this.gimmick.isBreakHitPoint && this.gimmick.hp <=1 ) {
				SingletonMonoBehaviour<BattleActionDispController>.Instance.OnDestroyGimmick(this, contactedUnit.side);
			}
		} 

		foreach (GimmickHitResult hitResult in hitResultList) {
			switch (hitResult.valueTarget) {
			case GimmickHitResult.ValueTarget.HpDamage:
				SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("normalHit",contactedUnit.transform.position, Quaternion.identity);
				contactedUnit.SetNumberType(NumberView.NumberType.Damage_Normal);
				SingletonMonoBehaviour<BattleActionDispController>.Instance.OnDamageByGimmick(contactedUnit.side);
				contactedUnit.DealFixedDamage((int)hitResult.val);
				break;
			case GimmickHitResult.ValueTarget.HpDamageAtRate:
				SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("normalHit", contactedUnit.transform.position, Quaternion.identity);
				float hpDamageValue = CalcRateToHp(contactedUnit.unit.bufferedMaxHp, hitResult.val);
				SingletonMonoBehaviour<BattleActionDispController>.Instance.OnDamageByGimmick(contactedUnit.side);
				// Rate damage is clamped and raised to at least 1; e.g. rate 0.1 on 300 max HP
				// gives 0.3, truncated to 0, so 1 is dealt.
				int damageValue = (int)Mathf.Clamp(hpDamageValue, 0, 999999f);
				contactedUnit.SetNumberType(NumberView.NumberType.Damage_Normal);
				contactedUnit.DealFixedDamage(damageValue <= 0 ? 1 : damageValue);
				break;
			case GimmickHitResult.ValueTarget.HpCure:
				SingletonMonoBehaviour<BattleActionDispController>.Instance.OnHealByGimmick(contactedUnit.side);
				contactedUnit.HealByLiveEvent((int)hitResult.val, false);
				break;
			case GimmickHitResult.ValueTarget.HpCureAtRate:
				SingletonMonoBehaviour<BattleActionDispController>.Instance.OnHealByGimmick(contactedUnit.side);
				float hpHealValue = CalcRateToHp(contactedUnit.unit.bufferedMaxHp, hitResult.val);
				// Rate healing is clamped the same way but can stay 0.
				int healValue = (int)Mathf.Clamp(hpHealValue, 0, 999999f);
				contactedUnit.HealByLiveEvent(healValue, false);
				break;
			case GimmickHitResult.ValueTarget.Health:
				// Each unit receives its own new UnitHealth built from the stored one.
				contactedUnit.healthController.SetUnitHealthFromOtherTiming(new UnitHealth(hitResult.health), null);
				break;
			}
		}

		if (this.gimmick.isBreakHitPoint) {
			this.DealDamage(1, contactedUnit);
		}
	}

	/// <summary>
	/// Drops, the destruction record and the battle log entry happen only when a non-enemy unit
	/// broke it. onBreaked is then invoked and cleared, and the object is deactivated rather than
	/// destroyed, so AdjustStatusToProgressData can revive it.
	/// </summary>
	private void BreakGimmick(UnitController unit = null) {
		if ( unit != null && !unit.isEnemy) {

			if (this.gimmick.treasureBox != null) {
				this.gimmick.treasureBox.DropBox(this.transform);
			}

			TreasureBox.DropZeni(this.gimmick.zeni, this.transform);

			// 地形破壊の祈りの効果がターンをまたいで残るように、
			// battleController のデータに処理を保存
			SingletonMonoBehaviour<BattleController>.Instance.battle.battleDestoryData.SetDestroyGimmickIndex( gimmick.positionIndex );

			// BattleLog用に「破壊したギミック」を収集。
			if(gimmick.mstGimmick != null) {
				SingletonMonoBehaviour<BattleLogController>.Instance.OnDestroyGimmick( gimmick.mstGimmick.id );
			}
			
		}
		// 下の onBreaked に、「ギミック破壊時に必要な処理」を登録している
		if (onBreaked != null) {
			onBreaked(this);
		}

		onBreaked = null;

		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Rate is a percent: 500 HP at rate 20 gives 100.
	/// </summary>
	public static float CalcRateToHp(int targetHp, float rate) {
		return targetHp * (rate * .01f);
	}

	/// <summary>
	/// Hides an already destroyed gimmick without break effects or callbacks.
	/// </summary>
	public void CheckBreakingOnStepStart() {
		if(this.isDestroyed) {
			//すでに破壊された場合にはすぐKill
			this.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Restores position, rotation and HP from saved data. A destroyed gimmick is hidden; one going
	/// from hp 0 or less to above 0, e.g. 0 to 5, is reactivated and its onBreaked is set to the
	/// battle controller's handler, replacing any earlier ones.
	/// </summary>
	public void AdjustStatusToProgressData(GimmickDataForSerialize data) {
		this.transform.localPosition = new Vector3(
			data.posX,
			data.posY,
			data.posZ
		);
		this.transform.eulerAngles = new Vector3(
			data.rotX,
			data.rotY,
			data.rotZ
		);
		int beforeHP = gimmick.hp;
		this.gimmick.hp = data.remainHP;
		if (isDestroyed) {
			this.gameObject.SetActive(false);
		} else if ( beforeHP <= 0 && this.gimmick.hp > 0 ) {
			this.gameObject.SetActive(true);
			this.onBreaked = SingletonMonoBehaviour< BattleController >.Instance.OnFieldObjectBreak;
		}

		UpdateGimmickView();
	}
}
