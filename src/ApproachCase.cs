/*
 * Describes one candidate action for a unit and scores it: the acting unit, a target (a unit, a
 * castle or a plain position), a TacticsPlan intent and a behaviour (shoot or special skill). The
 * constructors snapshot the positions from the transforms, and direction is taken from those
 * snapshots. DamageSimulate must run first to store the intent-specific score in reviewDamage.
 * AdjustReviewDamage then multiplies and adds the character table's corrections to that score and
 * records each rate. The route checks in CalcBlockerCorrect and CheckCanApproach share
 * GetControllersOnRoute, which gathers gimmicks and units from three parallel linecasts. Party
 * lookups go through the BattleController singleton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ApproachCase {

	/// <summary>
	/// 距離判定等のレイキャストで使用するマスク
	/// </summary>
	private const int RayCastMask = 29671424;

	public enum Behaviour {
		Shoot,		// 通常攻撃
		SpecialSkill,	// 必殺技
	}

	public int id { get; private set; }

	/// <summary>
	/// 現在の作戦の意図（戦術全盛）
	/// </summary>
	public TacticsPlan intent { get; private set; }

	/// <summary>
	/// ケースに基づく挙動
	/// </summary>
	public Behaviour behaviour { get; private set; }

	/// <summary>
	/// The constructors set at most one of _toUnit and _toCastle, and the position-only constructor
	/// leaves both null. This is why CheckCanKill, ToString and GetCollidersOnRoute test each one
	/// for null before using it.
	/// </summary>
	private UnitController _toUnit;
	private UnitController _fromUnit;
	private CastleController _toCastle;

	/// <summary>
	/// 攻撃地点のキャラクタ
	/// </summary>
	public UnitController toUnit {
		get {
			return _toUnit;
		}
		// Besides storing the unit, the setter copies the target's current transform position into
		// _toPosition. toPosition therefore stays fixed if the unit moves later. The value must be
		// non-null because its transform is read.
		private set {
			_toUnit = value;
			_toPosition = toUnit.transform.position;
		}
	}

	/// <summary>
	/// 攻撃地点の城
	/// </summary>
	private CastleController toCastle {
		get {
			return _toCastle;
		}
		// Like the toUnit setter, this snapshots the castle's transform position into _toPosition,
		// so the castle reference must be non-null.
		set {
			_toCastle = value;
			_toPosition = toCastle.transform.position;
		}
	}

	/// <summary>
	/// 攻撃アクションを取るキャラクタ
	/// </summary>
	public UnitController fromUnit {
		get {
			return _fromUnit;
		}
		// Fills _fromPosition from the attacker's transform at assignment time, and every
		// constructor except the copy constructor relies on this. A null unit cannot be assigned
		// because its transform is read.
		private set {
			_fromUnit = value;
			_fromPosition = fromUnit.transform.position;
		}
	}

	private Vector2 _toPosition;

	/// <summary>
	/// Unitの最終到達位置
	/// </summary>
	public Vector2 toPosition {
		get {
			return _toPosition;
		}
		private set {
			_toPosition = value;
		}
	}

	private Vector2 _fromPosition;

	/// <summary>
	/// 攻撃アクションを取る位置
	/// </summary>
	public Vector2 fromPosition {
		get {
			return _fromPosition;
		}
		private set {
			_fromPosition = value;
		}
	}

	/// <summary>
	/// The vector from fromPosition to toPosition, fixed once by the constructors. Its magnitude is
	/// distance, and the sign of its y feeds IsEnemyDirection. Example: from (0,1) to (3,5) gives
	/// (3,4), so distance is 5.
	/// </summary>
	private Vector2 direction;

	/// <summary>
	/// 攻撃方向と攻撃対象の距離
	/// </summary>
	public float distance { get { return direction.magnitude; } }

	/// <summary>
	/// DamageSimulate で計算された値
	/// </summary>
	public float reviewDamage { get; private set; }

	/// <summary>
	/// キャラクタが実際に与えるダメージ（Adjust反映前）
	/// </summary>
	public float rawDamage {
		get;
		set;
	}

	/// <summary>
	/// These rates are written by AdjustReviewDamage, and inside this class they are read only by
	/// the copy constructor and ToString. killAdjustRate, skillAdjustRate and blockerAdjustRate are
	/// set only when their branch runs; otherwise they keep their earlier value (0 for a new case,
	/// the copied value for a copy).
	/// </summary>
	public float characterAdjustRate {
		get;
		set;
	}

	public float killAdjustRate {
		get;
		set;
	}

	public float skillAdjustRate {
		get;
		set;
	}

	public float distanceAdjustRate {
		get;
		set;
	}

	public float blockerAdjustRate {
		get;
		set;
	}

	private bool canApproach;

	/// <summary>
	/// Copies the backing fields directly instead of going through the setters. The copy therefore
	/// keeps the original position snapshots rather than re-reading the units' transforms, and it
	/// refers to the same unit and castle objects.
	/// </summary>
	public ApproachCase (ApproachCase ac) {
		id = ac.id;
		intent = ac.intent;
		behaviour = ac.behaviour;
		reviewDamage = ac.reviewDamage;
		_toUnit = ac._toUnit;
		_fromUnit = ac._fromUnit;
		_toCastle = ac._toCastle;
		_toPosition = ac._toPosition;
		_fromPosition = ac._fromPosition;
		direction = ac.direction;
		canApproach = ac.canApproach;
		rawDamage = ac.rawDamage;
		characterAdjustRate = ac.characterAdjustRate;
		killAdjustRate = ac.killAdjustRate;
		skillAdjustRate = ac.skillAdjustRate;
		distanceAdjustRate = ac.distanceAdjustRate;
		blockerAdjustRate = ac.blockerAdjustRate;
	}

	/// <summary>
	/// 基礎となる値を設定する
	/// </summary>
	public ApproachCase (int id, Vector3 toPosition, UnitController from, TacticsPlan intent, Behaviour behaviour) {
		this.id = id;
		// The Vector3 argument is narrowed to Vector2 here, so its z component is dropped.
		this.toPosition = toPosition;
		this.fromUnit = from;
		this.intent = intent;
		this.behaviour = behaviour;
		// This must come after fromUnit is assigned, because that setter is what fills
		// fromPosition.
		this.direction = this.toPosition - fromPosition;
	}

	/// <summary>
	/// The toUnit setter fills toPosition from the target unit's transform, so direction points at
	/// where the target stood when the case was built.
	/// </summary>
	public ApproachCase (int id, UnitController to, UnitController from, TacticsPlan intent, Behaviour behaviour) {
		this.id = id;
		this.toUnit = to;
		this.fromUnit = from;
		this.intent = intent;
		this.behaviour = behaviour;
		this.direction = toPosition - fromPosition;
	}

	/// <summary>
	/// The castle's transform position becomes toPosition, so castle cases measure distance to the
	/// castle's pivot.
	/// </summary>
	public ApproachCase (int id, CastleController to, UnitController from, TacticsPlan intent, Behaviour behaviour) {
		this.id = id;
		this.toCastle = to;
		this.fromUnit = from;
		this.intent = intent;
		this.behaviour = behaviour;
		this.direction = toPosition - fromPosition;
	}

	/// <summary>
	/// Call this only after DamageSimulate, because it starts from reviewDamage and saves that
	/// value as rawDamage. It then scales by the character column for the intent, adds the skill
	/// and kill bonuses, and scales by direction, distance and blocker. Example: 100 × 1.2 = 120,
	/// +10 skill = 130, +20 kill = 150, ×1 direction, ×0.5 distance = 75, ×1 blocker = 75.
	/// </summary>
	public void AdjustReviewDamage (MstTacticsCharacter table) {
		// 何のAdjustも加味していない、「ダメージを与える」アクションで、期待できる値
		rawDamage = reviewDamage;

		// 攻撃対象
		bool isAttack = false;
		// Starting from 0 means an intent with no case in the switch below multiplies reviewDamage
		// down to 0.
		float adjust = 0;
		// 主な攻撃対象により、特殊値を加味する
		switch (intent) {
		case TacticsPlan.AttackToUnitByDamage:
			adjust = table.GetAdjust(MstTacticsCharacter.Culumn.AttackToUnitByDamage);
			// isAttack is set only for the unit-attack intents, and it is what allows the kill
			// bonus further down.
			isAttack = true;
			break;
		case TacticsPlan.AttackToUnitByHP:
			adjust = table.GetAdjust(MstTacticsCharacter.Culumn.AttackToUnitByHP);
			isAttack = true;
			break;
		case TacticsPlan.AttackToUnitByDefence:
			adjust = table.GetAdjust(MstTacticsCharacter.Culumn.AttackToUnitByDefence);
			isAttack = true;
			break;
		case TacticsPlan.AttackToUnitByNearAce:
			adjust = table.GetAdjust(MstTacticsCharacter.Culumn.AttackToUnitByNearAce);
			isAttack = true;
			break;
		case TacticsPlan.AttackToHealUnit:
			adjust = table.GetAdjust(MstTacticsCharacter.Culumn.AttackToHealUnit);
			isAttack = true;
			break;
		case TacticsPlan.AttackToSupportUnit:
			adjust = table.GetAdjust(MstTacticsCharacter.Culumn.AttackToSupportUnit);
			isAttack = true;
			break;
		case TacticsPlan.AttackToAttackerUnit:
			adjust = table.GetAdjust(MstTacticsCharacter.Culumn.AttackToAttackerUnit);
			isAttack = true;
			break;
		case TacticsPlan.AttackToCastle:
			adjust = table.GetAdjust(MstTacticsCharacter.Culumn.AttackToCastle);
			// 城は isAttack にしない
			break;
		case TacticsPlan.DefenseToCastle:
			adjust = table.GetAdjust(MstTacticsCharacter.Culumn.DefenseToCastle);
			break;
		case TacticsPlan.ActiveDefenseToCastle:
			adjust = table.GetAdjust(MstTacticsCharacter.Culumn.ActiveDefenceToCastle);
			break;
		case TacticsPlan.HealUnit:
			adjust = table.GetAdjust(MstTacticsCharacter.Culumn.HealUnit);
			break;
		case TacticsPlan.HealAceUnit:
			adjust = table.GetAdjust(MstTacticsCharacter.Culumn.HealAceUnit);
			break;
		case TacticsPlan.ReviveUnit:
			adjust = table.GetAdjust(MstTacticsCharacter.Culumn.ReviveUnit);
			break;
		case TacticsPlan.ReviveAceUnit:
			adjust = table.GetAdjust(MstTacticsCharacter.Culumn.ReviveAceUnit);
			break;
		case TacticsPlan.BuffUnit:
			adjust = table.GetAdjust(MstTacticsCharacter.Culumn.BuffUnit);
			break;
		case TacticsPlan.BuffAceUnit:
			adjust = table.GetAdjust(MstTacticsCharacter.Culumn.BuffAceUnit);
			break;
		case TacticsPlan.DebuffUnit:
			adjust = table.GetAdjust(MstTacticsCharacter.Culumn.DebuffUnit);
			break;
		}
		characterAdjustRate = adjust;
		reviewDamage *= adjust;

		// 必殺技を使用する場合、必殺技使用を推奨する補正
		if (reviewDamage > 0 && behaviour == ApproachCase.Behaviour.SpecialSkill) {
			// The bonus is added, not multiplied, and only when the score is still positive after
			// the character rate. It comes from the MstTacticsCharacterData singleton, not from
			// the table passed in.
			skillAdjustRate = MstTacticsCharacterData.instance.SkillCorrect;
			// 必殺技が連続で使用されないように　必ず＋される補正値 * 敵の残り人数は DistanceCorrect での制御に伴い削除
			reviewDamage += MstTacticsCharacterData.instance.SkillCorrect;
		}

		// 撃破できる場合、撃破を推奨する補正
		if (reviewDamage > 0 && isAttack) {
			// CheckCanKill recomputes damage from the attacker's raw stats, so the kill decision
			// does not depend on the adjusted reviewDamage.
			if (CheckCanKill (this)) {
				killAdjustRate = table.GetAdjust (MstTacticsCharacter.Culumn.KillCorrect);
				reviewDamage += table.GetAdjust (MstTacticsCharacter.Culumn.KillCorrect);
			}
		}

		// 敵の向いている方向に攻撃をする
		if (IsEnemyDirection ()) {
			// 敵を攻撃した時
			reviewDamage *= table.GetAdjust (MstTacticsCharacter.Culumn.DirectionAdjustEnemy);
		} else {
			// 味方を攻撃した時
			reviewDamage *= table.GetAdjust (MstTacticsCharacter.Culumn.DirectionAdjustOwn);
		}

		// 距離
		adjust = CalcDistanceCorrect (this, table);
		// The direction multiplier above is applied without any positivity check. The distance
		// rate is 1 for non-moving skills or when the target is within move range; otherwise it is
		// the table's DistanceCorrect.
		distanceAdjustRate = adjust;
		reviewDamage *= adjust;

		// 移動阻害
		if (reviewDamage > 0) {
			// Only positive scores get the blocker rate. Because CalcBlockerCorrect can return 0
			// for blocked Touch or Tap skills, such a case ends with a score of 0.
			adjust = CalcBlockerCorrect (this, table);
			blockerAdjustRate = adjust;
			reviewDamage *= adjust;
		}

	}

	/// <summary>
	/// 毒気１で自城にいるキャラクタ？
	/// </summary>
	/// <returns>true:自城にいて最もIDが小さい / false:相手 || 自分以外</returns>
	private static bool IsNearyToOwnCastle (ApproachCase ac) {
		// 味方と、その城を取る
		Party ownParty = GetPartyAtSideOf (ac.fromUnit.side);	// 味方パーティ
		// GetNearyUnit is given the party on fromUnit's side and the castle of
		// fromUnit's side. The result is true only when fromUnit is the unit it returns.
		UnitController neary = null;
		// A side other than Former or Latter leaves neary null, so for a non-null fromUnit the
		// method returns false.
		switch (ac.fromUnit.side) {
		case Battle.Side.Former:
			neary = BattleController.GetNearyUnit (ownParty, SingletonMonoBehaviour<BattleController>.Instance.battle.formerCastle);
			break;
		case Battle.Side.Latter:
			neary = BattleController.GetNearyUnit (ownParty, SingletonMonoBehaviour<BattleController>.Instance.battle.latterCastle);
			break;
		}

		return ac.fromUnit == neary;
	}

	/// <summary>
	/// 毒気２で自陣で最も攻撃力の高いキャラクタ？
	/// </summary>
	/// <returns>true:自陣で最も攻撃力が高い / false:相手 || 自分以外</returns>
	private static bool IsHighestAttackUnit (ApproachCase ac) {
		// 敵味方と、最大値を取る
		Party ownParty = GetPartyAtSideOf (ac.fromUnit.side);	// 味方パーティ

		// The scan runs over the alive units of fromUnit's side, comparing baseCastleAttack. On
		// a tie the first unit found wins. With no alive units, rich stays null and the result is
		// false for any non-null fromUnit.
		int maxAttack = int.MinValue;
		UnitController rich = null;

		var aliveUnits = ownParty.GetAliveUnits();
		foreach (var item in aliveUnits) {
			if (item.unit.baseCastleAttack > maxAttack) {
				maxAttack = item.unit.baseCastleAttack;
				rich = item;
			}
		}

		return rich == ac.fromUnit;
	}

	/// <summary>
	/// 相手の前にいるか、自分の後ろにいるか
	/// </summary>
	/// <returns><c>true</c>, if enemy direction was ised, <c>false</c> otherwise.</returns>
	private bool IsEnemyDirection () {
		// 自分が立っているべき前方である
		if (direction.y > 0) {
			// Former treats positive y as toward the enemy and Latter treats negative y that way.
			// Example: direction (0,-3) for a Latter unit returns true at the next check.
			return fromUnit.side == Battle.Side.Former;
		}
		// 自分が立っているべき後方である
		if (direction.y < 0) {
			return fromUnit.side == Battle.Side.Latter;
		}

		// A direction with y equal to 0 (horizontal or zero length) counts as the enemy direction
		// for both sides.
		return true;
	}

	/// <summary>
	/// This public entry stores the int score as a float in reviewDamage, and AdjustReviewDamage
	/// reads it from there.
	/// </summary>
	public void DamageSimulate () {
		reviewDamage = DamageSimulate (this);
	}

	/// <summary>
	/// AIの基準に基づく評価スコア
	/// </summary>
	static int DamageSimulate (ApproachCase ac) {
		// Without an attacker there is nothing to score. Later branches dereference toUnit or
		// toCastle, so the target kind has to match the intent.
		if (ac.fromUnit == null) {
			return 0;
		}

		int damage = 0;
		float toEnemyTotalDistance = ac.direction.magnitude;
		Party toEnemyParty = GetPartyAtOppositeSideOf (ac.fromUnit.side);

		// Looks up the tactics row keyed by the attacker's character; the HP, defence, ace,
		// defence and revive/buff corrections below are all read from it.
		MstTacticsCharacter character = MstTacticsCharacterData.GetTable (ac.fromUnit.unit.character.tacticsCharacter);

		// ally party から Enemyキャラ探索
		UnitController enemyAceUnit = null;
		// Scans fromUnit's own alive units and keeps the last one whose enemyAce flag is set, or
		// null if there is none. Only the NearAce intent reads it.
		var aliveUnits = GetPartyAtSideOf (ac.fromUnit.side).GetAliveUnits ();
		foreach (var unit in aliveUnits) {
			if (unit.unit.character.enemyAce) {
				enemyAceUnit = unit;
			}
		}

		// Each intent gets its own score, and any intent not listed, or a behaviour other than
		// Shoot or SpecialSkill, leaves damage at 0.
		switch (ac.intent) {
		case TacticsPlan.AttackToUnitByDamage:
		case TacticsPlan.AttackToHealUnit:
		case TacticsPlan.AttackToSupportUnit:
		case TacticsPlan.AttackToAttackerUnit:
			// 主な行動を取る
			if (ac.behaviour == ApproachCase.Behaviour.Shoot) {
				damage = ac.toUnit.SimurateDealDamage (ac.fromUnit.unit.bufferedAttack, toEnemyTotalDistance, ac.fromUnit.unit.bufferedCauseDamageIncrease);
			} else if (ac.behaviour == ApproachCase.Behaviour.SpecialSkill) {
				// スキルは本体の攻撃力から算出
				damage = CalcReviewDamageOfDamageSkill (ac, character);
			}
			break;
		// For a shot, the score is AttackCorrectOfHP minus the target's HP, so weaker targets
		// score higher. Example: 1000 − 300 = 700. The result can be negative.
		case TacticsPlan.AttackToUnitByHP:
			// 主な行動を取る
			if (ac.behaviour == ApproachCase.Behaviour.Shoot) {
				// 与ダメ計算
				damage = (int)character.GetAdjust (MstTacticsCharacter.Culumn.AttackCorrectOfHP) - ac.toUnit.unit.hp;
			} else if (ac.behaviour == ApproachCase.Behaviour.SpecialSkill) {
				// スキルは本体の攻撃力から算出
				damage = CalcReviewDamageOfDamageSkill (ac, character);
			}
			break;
		// Same pattern with defence: AttackCorrectOfDeffence minus the target's baseDefense, each
		// truncated to int.
		case TacticsPlan.AttackToUnitByDefence:
			// 主な行動を取る
			if (ac.behaviour == ApproachCase.Behaviour.Shoot) {
				// 与ダメ計算
				damage = (int)character.GetAdjust (MstTacticsCharacter.Culumn.AttackCorrectOfDeffence) - (int)ac.toUnit.unit.baseDefense;
			} else if (ac.behaviour == ApproachCase.Behaviour.SpecialSkill) {
				// スキルは本体の攻撃力から算出
				damage = CalcReviewDamageOfDamageSkill (ac, character);
			}
			break;
		// The score is AttackCorrectOfAceDistance minus 100 times the distance from the ace to the
		// nearest opposing unit. Example: 500 − (2.5 × 100) = 250. Closer threats give lower
		// scores.
		case TacticsPlan.AttackToUnitByNearAce:
			if (enemyAceUnit == null) {
				damage = 0;
				break;
			}

			// 攻撃対象への最も近い攻撃相手を算出
			UnitController neary = BattleController.GetNearyUnit (toEnemyParty, enemyAceUnit);
			// 与ダメ計算
			damage = (int)character.GetAdjust (MstTacticsCharacter.Culumn.AttackCorrectOfAceDistance) - (int)((neary.transform.position - enemyAceUnit.transform.position).magnitude * 100);
			break;
		// Castle scores use the attacker's castle attack rather than its unit attack. The skill
		// form also passes the skill hit value.
		case TacticsPlan.AttackToCastle:
			// 主な行動を取る
			if (ac.behaviour == ApproachCase.Behaviour.Shoot) {
				damage = ac.toCastle.SimurateDealDamage (ac.fromUnit.unit.bufferedCastleAttack, toEnemyTotalDistance);
			} else if (ac.behaviour == ApproachCase.Behaviour.SpecialSkill) {
				damage = ac.toCastle.SimurateSkilDamage (ac.fromUnit.unit.bufferedCastleAttack, toEnemyTotalDistance, ac.fromUnit.specialSkill.GetSkillHitResult ().val);
			}
			break;
		// A fixed score taken straight from the table, truncated to int, regardless of target or
		// behaviour.
		case TacticsPlan.DefenseToCastle:
			// 決め値を取る
			damage = (int)character.GetAdjust (MstTacticsCharacter.Culumn.DefenceCastleCorrect);
			break;
		// Adds up independent bonuses rather than simulating damage.
		case TacticsPlan.ActiveDefenseToCastle:
			// 加点方式で積み上げる
			damage = CalcReviewDamageOfActiveDifence (ac, character);
			break;
		case TacticsPlan.HealUnit:
		case TacticsPlan.HealAceUnit:
			// スキルヘルで算出
			damage = CalcReviewDamageOfHealSkill (ac);
			break;
		case TacticsPlan.ReviveUnit:
		case TacticsPlan.ReviveAceUnit:
			damage = CalcReviewDamageOfReviveSkill (ac, character);
			break;
		case TacticsPlan.BuffUnit:
		case TacticsPlan.BuffAceUnit:
			damage = CalcReviewDamageOfBufSkill (ac, character);
			break;
		case TacticsPlan.DebuffUnit:
			damage = CalcReviewDamageOfDebufSkill (ac, character);
			break;
		}

		return damage;
	}

	/// <summary>
	/// ダメージ系スキルの発動判定
	/// </summary>
	static int CalcReviewDamageOfDamageSkill (ApproachCase ac, MstTacticsCharacter tacticsTable) {
		// Sums one contribution per alive enemy inside the skill area, so each extra target adds
		// to the score. Intents outside the three case groups contribute nothing, and an empty
		// area gives 0.
		int damage = 0;

		// 攻撃対象エリア内の敵に対して、それぞれ判定
		foreach (var unit in GetUnitsOnSkillArea (ac, GetPartyAtOppositeSideOf (ac.fromUnit.side).GetAliveUnits().ToArray ())) {
			switch (ac.intent) {
			case TacticsPlan.AttackToUnitByDamage:
			case TacticsPlan.AttackToHealUnit:
			case TacticsPlan.AttackToSupportUnit:
			case TacticsPlan.AttackToAttackerUnit:
				damage += unit.SimulateSkillDamage (ac.fromUnit.unit.bufferedAttack, ac.fromUnit.specialSkill.GetSkillHitResult ().val, ac.fromUnit.unit.type);
				break;
			case TacticsPlan.AttackToUnitByHP:
				damage += (int)tacticsTable.GetAdjust (MstTacticsCharacter.Culumn.AttackCorrectOfHP) - unit.unit.hp;
				break;
			case TacticsPlan.AttackToUnitByDefence:
				damage += (int)tacticsTable.GetAdjust (MstTacticsCharacter.Culumn.AttackCorrectOfDeffence) - unit.unit.baseDefense;
				break;
			}
		}

		return damage;
	}

	/// <summary>
	/// ヒール系スキルの発動判定
	/// </summary>
	static int CalcReviewDamageOfHealSkill (ApproachCase ac) {
		// Adds the simulated heal of every alive ally inside the skill area, using the skill's hit
		// value truncated to int and its HP cure type.
		UnitController[] allyParty = GetPartyAtSideOf (ac.fromUnit.side).GetAliveUnits().ToArray ();

		int damage = 0;
		var hit = ac.fromUnit.specialSkill.GetSkillHitResult ();

		// 攻撃対象エリア内の味方に対して、それぞれ判定
		foreach (var unit in GetUnitsOnSkillArea (ac, allyParty)) {
			damage += unit.SimulateDealHeal ((int)hit.val, hit.hpCureType);
		}

		return damage;
	}

	/// <summary>
	/// 蘇生系スキルの発動判定
	/// </summary>
	static int CalcReviewDamageOfReviveSkill (ApproachCase ac, MstTacticsCharacter tacticsTable) {
		// Sums SimulateDealRevive over the allies in the area and then adds ReviveCorrect, so the
		// constant is added even when the area is empty.
		UnitController[] allyParty = GetPartyAtSideOf (ac.fromUnit.side).GetAliveUnits().ToArray ();

		int damage = 0;

		// 攻撃対象エリア内の味方に対して、それぞれ判定
		foreach (var unit in GetUnitsOnSkillArea (ac, allyParty)) {
			damage += unit.SimulateDealRevive ();
		}

		damage += (int)tacticsTable.GetAdjust (MstTacticsCharacter.Culumn.ReviveCorrect);

		return damage;
	}

	/// <summary>
	/// スキルHP、CT系スキルの発動判定
	/// </summary>
	static int CalcReviewDamageOfBufSkill (ApproachCase ac, MstTacticsCharacter tacticsTable) {
		var allyParty = GetPartyAtSideOf (ac.fromUnit.side).GetAliveUnits();

		// Starts from BufCorrectCon and adds BufCorrectMul for each ally whose simulated buff is
		// positive. Example: 10 + 3 × 5 = 25. A Value bias passes the hit value truncated to int,
		// and any other bias type adds nothing.
		int damage = (int)tacticsTable.GetAdjust (MstTacticsCharacter.Culumn.BufCorrectCon);
		var hit = ac.fromUnit.specialSkill.GetSkillHitResult ();

		// 攻撃対象エリア内の味方に対して、それぞれ判定
		foreach (var unit in GetUnitsOnSkillArea (ac, allyParty.ToArray ())) {
			if (hit.health.biasType == UnitHealth.BiasType.Rate) {
				if (0 < unit.SimulateBuff (hit.val, hit.health.bufferKind)) {
					damage += (int)tacticsTable.GetAdjust (MstTacticsCharacter.Culumn.BufCorrectMul);
				}
			} else if (hit.health.biasType == UnitHealth.BiasType.Value) {
				if (0 < unit.SimulateBuff ((int)hit.val, hit.health.bufferKind)) {
					damage += (int)tacticsTable.GetAdjust (MstTacticsCharacter.Culumn.BufCorrectMul);
				}
			}
		}

		return damage;
	}

	/// <summary>
	/// スキルHP、CT系スキルの発動判定
	/// </summary>
	static int CalcReviewDamageOfDebufSkill (ApproachCase ac, MstTacticsCharacter tacticsTable) {
		var toEnemyParty = GetPartyAtOppositeSideOf (ac.fromUnit.side).GetAliveUnits();

		// Mirrors the buff scoring, but counts enemies whose simulated change is negative, each
		// adding DebufCorrectMul on top of DebufCorrectCon.
		int damage = (int)tacticsTable.GetAdjust (MstTacticsCharacter.Culumn.DebufCorrectCon);
		var hit = ac.fromUnit.specialSkill.GetSkillHitResult ();

		// 攻撃対象エリア内の敵に対して、それぞれ判定
		foreach (var unit in GetUnitsOnSkillArea (ac, toEnemyParty.ToArray ())) {
			if (hit.health.biasType == UnitHealth.BiasType.Rate) {
				if (0 > unit.SimulateBuff (hit.val, hit.health.bufferKind)) {
					damage += (int)tacticsTable.GetAdjust (MstTacticsCharacter.Culumn.DebufCorrectMul);
				}
			} else if (hit.health.biasType == UnitHealth.BiasType.Value) {
				if (0 > unit.SimulateBuff ((int)hit.val, hit.health.bufferKind)) {
					damage += (int)tacticsTable.GetAdjust (MstTacticsCharacter.Culumn.DebufCorrectMul);
				}
			}
		}

		return damage;
	}

	/// <summary>
	/// 現在の攻撃が成立すれば、攻略済みと見受ける
	/// </summary>
	private static int CalcReviewDamageOfActiveDifence (ApproachCase ac, MstTacticsCharacter tacticsTable) {
		// Each of the three bonuses is added independently, so a case can collect any subset of
		// them. ac.toUnit is dereferenced, so a unit target is required.
		int damage = 0;

		// 自城の隣に移動して行う攻撃
		if (IsNearyToOwnCastle (ac)) {
			damage += (int)tacticsTable.GetAdjust (MstTacticsCharacter.Culumn.ActiveDefenceCastleCorrectNear);
		}

		// 最も高い攻撃力のキャラクタが行う攻撃
		if (IsHighestAttackUnit (ac)) {
			damage += (int)tacticsTable.GetAdjust (MstTacticsCharacter.Culumn.ActiveDefenceCastleCorrectAttack);
		}

		// 妨害エリアに入る攻撃
		if (ac.toUnit.unit.isStayAntiDefenceArea) {
			damage += (int)tacticsTable.GetAdjust (MstTacticsCharacter.Culumn.ActiveDefenceCastleCorrectArea);
		}

		return damage;
	}

	/// <summary>
	/// Laser and Shot skills are centred on the attacker and other trigger types on the target.
	/// Facing is fixed per side for FixedAngleBySide (up for Former, down for Latter) or runs from
	/// attacker to target for owner or target angle. Other angle modes keep Vector2.up.
	/// </summary>
	static UnitController[] GetUnitsOnSkillArea (ApproachCase ac, UnitController[] units) {
		SpecialSkillSetting skill = ac.fromUnit.specialSkill;

		// エリアの発動位置決定
		Vector2 skillPosition = Vector2.zero;
		if (skill.triggerType == SkillBehaviour.TriggerType.Laser || skill.triggerType == SkillBehaviour.TriggerType.Shot) {
			skillPosition = ac.fromPosition;
		} else {
			skillPosition = ac.toPosition;
		}

		// エリアの発動角度
		Vector2 skillForward = Vector2.up;
		switch (skill.getAngleMode ()) {
		case SkillBehaviour.AngleMode.FixedAngleBySide:
			switch (ac.fromUnit.side) {
			case Battle.Side.Former:
				skillForward = Vector2.up;
				break;
			case Battle.Side.Latter:
				skillForward = -Vector2.up;
				break;
			}
			break;
		case SkillBehaviour.AngleMode.OwnerAngle:
		case SkillBehaviour.AngleMode.TargetAngle:
			skillForward = ac.toPosition - ac.fromPosition;
			break;
		}

		// 配置判定
		return SkillUtility.GetUnitsOnSkillArea (ac.fromUnit, skillPosition, skillForward, units);
	}

	/// <summary>
	/// この攻撃で対象を戦闘不能状態にできるか
	/// </summary>
	public static bool CheckCanKill (ApproachCase ac) {
		// Compares simulated damage with the target's current HP, and equality counts as a kill
		// (HP 80 against 80 damage is true). A unit target is checked before a castle, and with
		// neither the result is false.
		float distance = ac.direction.magnitude;

		// 対象がキャラクタ
		if (ac.toUnit != null) {
			if (ac.behaviour == ApproachCase.Behaviour.Shoot) {
				int val = ac.toUnit.SimurateDealDamage (ac.fromUnit.unit.bufferedAttack, distance, ac.fromUnit.unit.bufferedCauseDamageIncrease);
				return ac.toUnit.unit.hp <= val;
			} else if (ac.behaviour == ApproachCase.Behaviour.SpecialSkill) {
				int val = ac.toUnit.SimulateSkillDamage (ac.fromUnit.unit.bufferedAttack, ac.fromUnit.specialSkill.GetSkillHitResult ().val, ac.fromUnit.unit.type);
				return ac.toUnit.unit.hp <= val;
			}
		}
		// 対象が城
		if (ac.toCastle != null) {
			if (ac.behaviour == ApproachCase.Behaviour.Shoot) {
				int val = ac.toCastle.SimurateDealDamage (ac.fromUnit.unit.bufferedCastleAttack, distance);
				return ac.toCastle.castle.hp <= val;
			} else if (ac.behaviour == ApproachCase.Behaviour.SpecialSkill) {
				int val = ac.toCastle.SimurateSkilDamage (ac.fromUnit.unit.bufferedCastleAttack, distance, ac.fromUnit.specialSkill.GetSkillHitResult ().val);
				return ac.toCastle.castle.hp <= val;
			}
		}
		return false;
	}

	/// <summary>
	/// Laser and Shot special skills fire without moving, so the distance and blocker corrections
	/// treat them as unaffected and return 1.
	/// </summary>
	static bool IsNoMoveSkill (ApproachCase ac) {
		// 移動しない必殺技である
		if (ac.behaviour == ApproachCase.Behaviour.SpecialSkill) {
			SpecialSkillSetting skill = ac.fromUnit.specialSkill;
			if (skill.triggerType == SkillBehaviour.TriggerType.Laser || skill.triggerType == SkillBehaviour.TriggerType.Shot) {
				return true;
			}
		}
		return false;
	}

	public static float CalcDistanceCorrect (ApproachCase ac, MstTacticsCharacter table) {
		// 移動しない必殺技である
		if (IsNoMoveSkill (ac)) {
			return 1f;
		}

		// Example: with a maximum move of 3 and a distance of 4, the case gets the table's
		// DistanceCorrect instead of 1.
		float maxMoveDistance = ac.fromUnit.CalcMaxMoveDistance ();
		return (maxMoveDistance >= ac.distance) ? 1f : table.GetAdjust (MstTacticsCharacter.Culumn.DistanceCorrect);
	}

	/// <summary>
	/// 自陣攻撃地点との間に存在する
	/// </summary>
	public static float CalcBlockerCorrect (ApproachCase ac, MstTacticsCharacter table) {
		// 移動しない必殺技である
		if (IsNoMoveSkill (ac)) {
			return 1f;
		}

		// Starts at 1 and subtracts each penalty at most once: solid wall, damaging gimmick, and
		// non-own unit. Example: 1 − 0.3 − 0.2 = 0.5. Nothing here clamps the result.
		float adjust = 1f;

		List<GimmickController> gimmickList = new List<GimmickController> ();
		List<UnitController> unitList = new List<UnitController> ();
		GetControllersOnRoute (ac, ref unitList, ref gimmickList);

		bool hasCollisionGimmick = false;
		bool isBlock = false;
		foreach (var target in gimmickList) {
			// A wall collider that is not a trigger counts as solid, and one such collider is
			// enough for the penalty.
			foreach (var col in target.wallColliders) {
				if (!col.isTrigger) {
					hasCollisionGimmick = true;
					isBlock = true;
					break;
				}
			}
			if (hasCollisionGimmick) {
				adjust -= table.GetAdjust (MstTacticsCharacter.Culumn.CollisionGimmickCorrect);
				break;
			}
		}

		bool hasDamageGimmick = false;
		foreach (var target in gimmickList) {
			// HPダメージ発生する
			foreach (var result in target.hitResultList) {
				// Only HP damage, whether fixed or by rate, marks a gimmick as damaging here.
				if (result.valueTarget == GimmickHitResult.ValueTarget.HpDamage
					|| result.valueTarget == GimmickHitResult.ValueTarget.HpDamageAtRate) {
					hasDamageGimmick = true;
					isBlock = true;
					break;
				}
			}
			if (hasDamageGimmick) {
				adjust -= table.GetAdjust (MstTacticsCharacter.Culumn.DamageGimmickCorrect);
				break;
			}
		}

		// 味方以外のキャラがいる
		foreach (var target in unitList) {
			// Any unit on the route from a different side applies the penalty once, however many
			// there are.
			if (target.side != ac.fromUnit.side) {
				adjust -= table.GetAdjust (MstTacticsCharacter.Culumn.OtherEnemyCorrect);
				isBlock = true;
				break;
			}
		}

		// 近接必殺技のみの判定になる　遠距離/過去始動技のみ阻害の影響を受けない
		if (ac.behaviour == ApproachCase.Behaviour.SpecialSkill) {
			SpecialSkillSetting skill = ac.fromUnit.specialSkill;
			// For Touch and Tap skills, any blocker at all returns 0, overriding the subtracted
			// value.
			if (skill.triggerType == SkillBehaviour.TriggerType.Touch || skill.triggerType == SkillBehaviour.TriggerType.Tap) {
				if (isBlock) {
					return 0;	// 戦闘に突入するため、他の補正値無関係で = 0
				}
			}
		}

		return adjust;
	}

	/// <summary>
	/// A collider carrying both a GimmickController and a UnitController is added to both lists.
	/// The lists passed in are only appended to.
	/// </summary>
	static void GetControllersOnRoute (ApproachCase ac, ref List<UnitController> unitList, ref List<GimmickController> gimmickList) {
		Collider2D[] wideCollidersOnRoute = GetCollidersOnRoute (ac);
		foreach (var collider in wideCollidersOnRoute) {
			// 含んだギミックの数を数える
			GimmickController g = collider.GetComponent<GimmickController> ();
			if (g != null) {
				gimmickList.Add (g);
			}
			// 含んだキャラの数を数える
			UnitController u = collider.GetComponent<UnitController> ();
			if (u != null) {
				unitList.Add (u);
			}
		}
	}

	/// <summary>
	/// 攻撃者と攻撃先の間にあるColliderを取得
	/// </summary>
	static Collider2D[] GetCollidersOnRoute (ApproachCase ac) {
		// Crossing the route with the forward axis gives a perpendicular in the plane, which is
		// scaled to the attacker's circle radius. Example: line (0,4) gives cross (4,0,0),
		// normalized and scaled by 0.5 to (0.5,0). The three casts (centre and both edges) cover a
		// band as wide as the attacker. Its collider must be a CircleCollider2D for the cast.
		var line = ac.toPosition - ac.fromPosition;
		Vector3 cross = Vector3.Cross (line, Vector3.forward);
		float colliderRadius = ((CircleCollider2D)ac.fromUnit.collider2D).radius; // D1440.コライダー半径に応じて探索範囲を変動する
		Vector2 distanceFromCenter = cross.normalized * colliderRadius;
		List<Collider2D> collidersOnRoute = new List<Collider2D> ();

		// The global trigger setting is saved, then turned on so the casts also hit trigger
		// colliders such as gimmick areas. It is restored after the three casts.
		var raycastsHitTriggers = Physics2D.raycastsHitTriggers;
		{
			Physics2D.raycastsHitTriggers = true;
			// With a unit target, the target's own object is excluded so it does not count as a
			// blocker on its own route.
			if (ac.toUnit == null) {
				LineCast (ref collidersOnRoute, ac.fromUnit.gameObject, null, ac.fromPosition + distanceFromCenter, ac.toPosition + distanceFromCenter);
				LineCast (ref collidersOnRoute, ac.fromUnit.gameObject, null, ac.fromPosition, ac.toPosition);
				LineCast (ref collidersOnRoute, ac.fromUnit.gameObject, null, ac.fromPosition - distanceFromCenter, ac.toPosition - distanceFromCenter);
			} else {
				LineCast (ref collidersOnRoute, ac.fromUnit.gameObject, ac.toUnit.gameObject, ac.fromPosition + distanceFromCenter, ac.toPosition + distanceFromCenter);
				LineCast (ref collidersOnRoute, ac.fromUnit.gameObject, ac.toUnit.gameObject, ac.fromPosition, ac.toPosition);
				LineCast (ref collidersOnRoute, ac.fromUnit.gameObject, ac.toUnit.gameObject, ac.fromPosition - distanceFromCenter, ac.toPosition - distanceFromCenter);
			}
			Physics2D.raycastsHitTriggers = raycastsHitTriggers;
		}
		return collidersOnRoute.ToArray ();
	}

	/// <summary>
	/// Hits on the attacker or the target object are skipped, and Contains keeps each collider once
	/// across the three casts.
	/// </summary>
	static void LineCast (ref List<Collider2D> colliderList, GameObject fromObject, GameObject toObject, Vector2 start, Vector2 end) {
		RaycastHit2D[] hits = Physics2D.LinecastAll (start, end, RayCastMask);
		foreach (var hit in hits) {
			// fromとto を除外
			if (fromObject != null && hit.collider.gameObject == fromObject) {
				continue;
			}
			if (toObject != null && hit.collider.gameObject == toObject) {
				continue;
			}
			if (colliderList.Contains (hit.collider)) {
				continue;
			}
			colliderList.Add (hit.collider);
		}
	}

	/// <summary>
	/// 攻撃位置に到達できるか
	/// </summary>
	public bool CheckCanApproach () {
		// 移動しない必殺技である
		if (behaviour == ApproachCase.Behaviour.SpecialSkill) {
			// Same test as IsNoMoveSkill: Laser and Shot skills count as reachable from any
			// distance.
			SpecialSkillSetting skill = fromUnit.specialSkill;
			if (skill.triggerType == SkillBehaviour.TriggerType.Laser || skill.triggerType == SkillBehaviour.TriggerType.Shot) {
				return true;
			}
		}

		// 移動力
		if (distance > fromUnit.CalcMaxMoveDistance ()) {
			return false;
		}

		// Runs the same three route tests as CalcBlockerCorrect, but returns false on the first
		// hit instead of subtracting a penalty, and applies them to Touch, Tap and Shoot alike.
		List<GimmickController> gimmickList = new List<GimmickController> ();
		List<UnitController> unitList = new List<UnitController> ();
		GetControllersOnRoute (this, ref unitList, ref gimmickList);

		foreach (var target in gimmickList) {
			foreach (var col in target.wallColliders) {
				if (!col.isTrigger) {
					return false;
				}
			}
		}
		foreach (var target in gimmickList) {
			foreach (var result in target.hitResultList) {
				if (result.valueTarget == GimmickHitResult.ValueTarget.HpDamage
					|| result.valueTarget == GimmickHitResult.ValueTarget.HpDamageAtRate) {
					return false;
				}
			}
		}
		foreach (var target in unitList) {
			if (target.side != fromUnit.side) {
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// A side other than Former or Latter falls back to the latter party.
	/// </summary>
	private static Party GetPartyAtSideOf (Battle.Side side) {
		switch (side) {
		case Battle.Side.Former:
			return SingletonMonoBehaviour<BattleController>.Instance.battle.match.former;
		case Battle.Side.Latter:
			return SingletonMonoBehaviour<BattleController>.Instance.battle.match.latter;
		}
		return SingletonMonoBehaviour<BattleController>.Instance.battle.match.latter;
	}

	/// <summary>
	/// The reverse of GetPartyAtSideOf: an unlisted side falls back to the former party.
	/// </summary>
	private static Party GetPartyAtOppositeSideOf (Battle.Side side) {
		switch (side) {
		case Battle.Side.Former:
			return SingletonMonoBehaviour<BattleController>.Instance.battle.match.latter;
		case Battle.Side.Latter:
			return SingletonMonoBehaviour<BattleController>.Instance.battle.match.former;
		}
		return SingletonMonoBehaviour<BattleController>.Instance.battle.match.former;
	}

	/// <summary>
	/// A castle target replaces the unit name with "Castle", and a missing attacker or target
	/// prints "(null)".
	/// </summary>
	public override string ToString () {
		string fromName = "(null)";
		if (fromUnit != null) {
			fromName = fromUnit.name;
			fromName += "(" + fromUnit.unit.character.tacticsCharacter + ")";
		}
		string toName = "(null)";
		if (toUnit != null) {
			toName = toUnit.name;
		}
		if (toCastle != null) {
			toName = "Castle";
		}
		string actionPairName = string.Format ("{0}=>{1}", fromName, toName);
		return string.Format ("[Case{0}: intent={1}, behaviour={2}, {3}, reviewDamage={4}, rawDamage={5}, charRate={6}, killRate={7}, skillRate={8}, distanceRate={9}, blockerRate={10}]", id, intent, behaviour, actionPairName, reviewDamage, rawDamage, characterAdjustRate, killAdjustRate, skillAdjustRate, distanceAdjustRate, blockerAdjustRate);
	}
}
