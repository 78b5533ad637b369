/*
 * Chooses one approach case for the focused unit on each CalcApproach call. It first tries
 * pre-conditions: a shot at the last living enemy or at the enemy castle, depending on the active
 * win condition, when both CheckCanKill and CheckCanApproach pass, or a gimmick-placing special
 * skill. Any of these is returned at once. Otherwise it builds candidate cases over enemy units,
 * own units and castles, runs each case's damage simulation, applies the focused unit's
 * tactics-character adjust table, and returns the case with the highest reviewDamage. The static
 * prevLog is rebuilt on every call and keeps copies of the intermediate arrays and the final
 * choice.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 戦闘指揮官 - 力
/// </summary>
public class TacticsIntelligence
{
	/// <summary>
	/// Replaced by a new Log at the start of every CalcApproach call, so it only ever describes the
	/// most recent decision.
	/// </summary>
	public static Log prevLog;

	public TacticsIntelligence()
	{
	}

	/// <summary>
	/// ポインティングレベルイベントアプローチ
	/// </summary>
	public static ApproachCase CalcApproach(BattleController bc)
	{
		// Reset before any early return, so a finalSelected from an earlier call never survives
		// into a pre-condition result.
		prevLog = new Log();

		//AIの戦術に関わらず、
		//倒せる対象は倒す！
		//占領できるなら占領(城に攻撃)!
		ApproachCase preCondition = null;
		preCondition = CalcApproachOnPreCondition(bc);
		// A pre-condition case skips collection, simulation and adjustment entirely, so rawCases
		// and characterAdjustedCases stay null in prevLog for this call.
		if (preCondition != null) {
			Debug.Log("PreCondition : " + preCondition.ToString());
			prevLog.finalSelected = preCondition;
			return preCondition;
		}
			
		//生き残っているユニットに対して、
		//各戦術に沿ってそれぞれケースを用意する
		ApproachCase[] cases = CollectApproachCases(bc.battle);

		//各プランごとにダメージ算出
		//かつ、アプローチ結果が良いものを抜粋する
		cases = ReviewApproachCaces(cases);
		// The Log setter stores copies, so the AdjustReviewDamage calls that follow, which change
		// these same instances in place, do not alter what is logged here.
		prevLog.rawCases = cases;

		//ユニットキャラクターによる補正を行う
		cases = AdjustReviewDamageByUnitCharacter(cases, bc.battle.turnFocus.focusedUnit);
		prevLog.characterAdjustedCases = cases;

		//ダメージの最も良い結果を取得する
		ApproachCase result = GetApproachTopDamage(cases);

		prevLog.finalSelected = result;

		//おしまい
		Debug.Log(result.ToString());
		return result;
	}

	/// <summary>
	/// スキルが使用可能な状況か.
	/// </summary>
	/// <param name="fromUnit">From unit.</param>
	static bool IsSkillEmittable(UnitController fromUnit)
	{
		// Both parts must hold: a unit whose tactics character is AutoPlay never gets skill cases,
		// whatever its turn state.
		return 
			fromUnit.unit.character.tacticsCharacter != TacticsCharacter.AutoPlay &&	//AIならダメ絶対！
			fromUnit.isEmittableSkillTurn;
	}

	/// <summary>
	/// アプローチケースを計算します.
	/// </summary>
	/// <returns>The approach.</returns>
	static ApproachCase CalcApproachOnPreCondition(BattleController bc)
	{
		// The checks run in order and the first passing case wins: the kill-all condition, else
		// the kill-castle condition, then a gimmick skill. Only one of the first two branches is
		// tried, even if both conditions are active.
		UnitController fromUnit = bc.battle.turnFocus.focusedUnit;
		Battle.Side fromSide = fromUnit.side;
		List<UnitController> antiUnits = bc.battle.match.GetPartyAtOppositeSideOf(fromSide).GetAliveUnits();

		if (IsActiveWinCondition(WinCondition.State.KillUnitAll, fromSide))
		{
			// Only a lone surviving enemy is tried here; with two or more alive, this branch adds
			// nothing and the normal scoring path decides.
			if (antiUnits.Count == 1)
			{
				// Id 0 is enough because a pre-condition case is returned on its own and is never
				// mixed with the numbered candidates.
				ApproachCase a = new ApproachCase(0, antiUnits[0], fromUnit, TacticsPlan.AttackToUnitByDamage, ApproachCase.Behaviour.Shoot);
				if (ApproachCase.CheckCanKill(a) && a.CheckCanApproach()) return a;
			}
		}
		else if (IsActiveWinCondition(WinCondition.State.KillCastle, fromSide))
		{
			ApproachCase b = new ApproachCase(0, bc.battle.GetCastle(Battle.GetAntiSide(fromSide)), fromUnit, TacticsPlan.AttackToCastle, ApproachCase.Behaviour.Shoot);
			if (ApproachCase.CheckCanKill(b) && b.CheckCanApproach()) return b;
		}

		if (IsSkillEmittable(fromUnit))
		{
			SkillHitResult skillHitResult = fromUnit.specialSkill.GetSkillHitResult();

			// Only the Gimmick value target is handled; every other skill falls through to the
			// null return, so the full case scoring runs.
			switch (skillHitResult.valueTarget)
			{
			case SkillHitResult.ValueTarget.Gimmick:
				// The target point is the unit's own position shifted one unit up or down, not the
				// position of any enemy.
				Vector3 toPosition =  fromUnit.transform.position + CalcSetGimmickOffset(fromUnit);
				return new ApproachCase(0, toPosition, fromUnit, TacticsPlan.AttackToCastle, ApproachCase.Behaviour.SpecialSkill);
			}
		}

		return null;
	}

	/// <summary>
	/// ギミックを設置できるオフセット座標を合わせます.
	/// </summary>
	/// <returns>The set gimmick offset.</returns>
	/// <param name="unitController">Unit controller.</param>
	private static Vector3 CalcSetGimmickOffset(UnitController unitController)
	{
		//ギミックを設置可能な距離(角度とか考えない)
		MstTacticsCharacter mstTacticsCharacter = MstTacticsCharacterData.GetTable(unitController.unit.character.tacticsCharacter);

		// Any positive SetGimmickDirection adjust counts as upper, and zero or negative as lower.
		// The Latter side mirrors it: a positive value gives Vector3.up for Former and
		// Vector3.down for Latter.
		bool isUpperToSetGimmick = mstTacticsCharacter.GetAdjust(MstTacticsCharacter.Culumn.SetGimmickDirection) > 0.0f;
		if (unitController.side == Battle.Side.Former)
		{
			if (isUpperToSetGimmick)
				return Vector3.up;
			else
				return Vector3.down;
		}
		else if (unitController.side == Battle.Side.Latter)
		{
			if (isUpperToSetGimmick)
				return Vector3.down;
			else
				return Vector3.up;
		}
		// A side that is neither Former nor Latter gets zero, so the gimmick point stays at the
		// unit's own position.
		return Vector3.zero;
	}

	/// <summary>
	/// 攻撃可能対象を収集し、無差別に攻撃アプローチ可能なケースを生成する
	/// </summary>
	/// <returns>The veluable cases.</returns>
	/// <param name="battle">Battle.</param>
	static ApproachCase[] CollectApproachCases(Battle battle)
	{
		// Passed by ref into CreateAttackUnitCase, so ids stay unique and increasing across every
		// case made in this call.
		int myApproachCasesId = 0;//不測の事態に備え、使える可能性のある全てのケースにIDを割り当てておく
		Battle.Side mySide = battle.side;
		var mySideUnits = battle.match.GetPartyAtSide(mySide).units;
		var antySideUnits = battle.match.GetPartyAtOppositeSideOf(mySide).units;
		UnitController fromUnit = battle.turnFocus.focusedUnit;//今アプローチを考えようとしているユニット
		List<ApproachCase> cases = new List<ApproachCase>();
		SpecialSkillSetting fromUnitSpecialSkill = fromUnit.specialSkill;
		SkillHitFilter filter = fromUnitSpecialSkill.GetSkillHitFilter();
		SkillHitResult result = fromUnitSpecialSkill.GetSkillHitResult();

		//相手方収集
		foreach (var unitController in antySideUnits)
		{
			// Stunned or retreated enemies produce no cases at all, including castle-defence and
			// skill cases.
			if (unitController.unit.status.isStun || 
				unitController.unit.status.isRetreat) continue;

			//攻撃系ケースを増やす
			CreateAttackUnitCase(fromUnit, unitController, ref cases, ref myApproachCasesId, ApproachCase.Behaviour.Shoot);

			//拠点攻撃狙い
			if (IsActiveWinCondition(WinCondition.State.KillCastle, fromUnit.antiSide))
			{
				// Added when the enemy side's KillCastle condition is active; each remaining enemy
				// unit becomes an ActiveDefenseToCastle shot target.
				ApproachCase acCastleShoot = new ApproachCase(myApproachCasesId++, unitController, fromUnit, TacticsPlan.ActiveDefenseToCastle, ApproachCase.Behaviour.Shoot);
				cases.Add(acCastleShoot);
			}

			if (IsSkillEmittable(fromUnit))
			{
				// Ends work on this enemy only; since the skill cases are its last step, the shot
				// cases added above are kept.
				if (!filter.canHitUnit || !filter.canHitAntiSide) continue;

				// HpDamage skills repeat the full attack-plan set with SpecialSkill behaviour,
				// Health skills add one DebuffUnit case, and any other target adds nothing for
				// enemies.
				switch (result.valueTarget)
				{
				case SkillHitResult.ValueTarget.HpDamage:
					CreateAttackUnitCase(fromUnit, unitController, ref cases, ref myApproachCasesId, ApproachCase.Behaviour.SpecialSkill);
					break;
				case SkillHitResult.ValueTarget.Health:
					//デバフを生成
					ApproachCase ac = new ApproachCase(myApproachCasesId++, unitController, fromUnit, TacticsPlan.DebuffUnit, ApproachCase.Behaviour.SpecialSkill);
					cases.Add(ac);
					break;
				}
			}
		}

		//我が方収集
		foreach (var unitController in mySideUnits)
		{
			if (unitController == fromUnit) continue;//自分は無し

			// Own-side cases come only from special skills; without an emittable skill this loop
			// adds nothing.
			if (IsSkillEmittable(fromUnit))
			{
				//スキル生成
				if (!filter.canHitUnit || !filter.canHitOwnSide) continue;
			
				//撤退状態のものは行動できない
				if (unitController.unit.status.isRetreat) continue;

				// A stunned ally can only get a Revive case, and a non-stunned ally only a Heal or
				// Buff case.
				if (unitController.unit.status.isStun)
				{
					//硬直中の場合は、蘇生ケースを生成する
					switch (result.valueTarget)
					{
					case SkillHitResult.ValueTarget.Revive:
						ApproachCase acRevive = new ApproachCase(myApproachCasesId++, unitController, fromUnit, TacticsPlan.ReviveUnit, ApproachCase.Behaviour.SpecialSkill);
						cases.Add(acRevive);
						break;
					}
				}
				else
				{
					//エースにたいしては挙動OR(or?)が分かれる
					bool isEnemyAce = unitController.unit.character.enemyAce;

					switch (result.valueTarget)
					{
					case SkillHitResult.ValueTarget.HpCure:
						ApproachCase heal = new ApproachCase(myApproachCasesId++, unitController, fromUnit, TacticsPlan.HealUnit, ApproachCase.Behaviour.SpecialSkill);
						// For an ally flagged enemyAce, the case built above is dropped and
						// replaced by the Ace plan, which uses one more id, so the ids skip a
						// value.
						if (isEnemyAce)
						{
							//エースは挙動が違うかもしれないのでとりあえず生成だけしとく
							heal = new ApproachCase(myApproachCasesId++, unitController, fromUnit, TacticsPlan.HealAceUnit, ApproachCase.Behaviour.SpecialSkill);
						}
						cases.Add(heal);
						break;
					case SkillHitResult.ValueTarget.Health:
						//バフを生成
						ApproachCase ac = new ApproachCase(myApproachCasesId++, unitController, fromUnit, TacticsPlan.BuffUnit, ApproachCase.Behaviour.SpecialSkill);
						// Same replacement as for healing: the BuffUnit case is dropped for an
						// enemyAce ally, and its id is left unused.
						if (isEnemyAce)
						{
							//エースは挙動が違うかもしれないのでとりあえず生成だけしとく
							ac = new ApproachCase(myApproachCasesId++, unitController, fromUnit, TacticsPlan.BuffAceUnit, ApproachCase.Behaviour.SpecialSkill);
						}
						cases.Add(ac);
						break;
					}
				}
			}
		}

		//拠点攻撃用のケースを生成
		if (IsActiveWinCondition(WinCondition.State.KillCastle, fromUnit.side))
		{
			//攻撃可能:攻撃済みなら攻撃できないことをわすれずに
			ApproachCase acCastle = new ApproachCase(myApproachCasesId++, battle.GetCastle(Battle.GetAntiSide(mySide)), fromUnit, TacticsPlan.AttackToCastle, ApproachCase.Behaviour.Shoot);
			cases.Add(acCastle);

			if (IsSkillEmittable(fromUnit) && filter.canHitCastle && filter.canHitAntiSide)
			{
				ApproachCase specialCastleShoot = new ApproachCase(myApproachCasesId++, battle.GetCastle(Battle.GetAntiSide(mySide)), fromUnit, TacticsPlan.AttackToCastle, ApproachCase.Behaviour.SpecialSkill);
				cases.Add(specialCastleShoot);
			}
		}
		// When the enemy's condition is KillCastle, a DefenseToCastle shot case is added that
		// targets our own castle.
		if (IsActiveWinCondition(WinCondition.State.KillCastle, fromUnit.antiSide))
		{
			//布陣:基本あり得ないが防衛でないときは無し
			ApproachCase acDefCastleShoot = new ApproachCase(myApproachCasesId++, battle.GetCastle(mySide), fromUnit, TacticsPlan.DefenseToCastle, ApproachCase.Behaviour.Shoot);
			cases.Add(acDefCastleShoot);
		}

		return cases.ToArray();
	}

	/// <summary>
	/// 攻撃型のケースを生成する
	/// </summary>
	/// <returns>The unit case.</returns>
	/// <param name="fromUnit">From unit.</param>
	/// <param name="enemyUnit">Enemy unit.</param>
	/// <param name="caseList">Case list.</param>
	/// <param name="idCount">Identifier count.</param>
	/// <param name="behaviour">Behaviour.</param>
	static void CreateAttackUnitCase(UnitController fromUnit, UnitController enemyUnit, ref List<ApproachCase> caseList, ref int idCount, ApproachCase.Behaviour behaviour)
	{
		// Each call adds four generic attack plans plus at most one role plan. For example, with
		// idCount 10 and a Healer target, ids 10 to 14 are used and idCount ends at 15.
		ApproachCase prof;

		//重みや死亡向けの確度のために生成。攻撃や
		prof = new ApproachCase(idCount++, enemyUnit, fromUnit, TacticsPlan.AttackToUnitByDamage, behaviour);
		caseList.Add(prof);

		prof = new ApproachCase(idCount++, enemyUnit, fromUnit, TacticsPlan.AttackToUnitByHP, behaviour);
		caseList.Add(prof);

		prof = new ApproachCase(idCount++, enemyUnit, fromUnit, TacticsPlan.AttackToUnitByDefence, behaviour);
		caseList.Add(prof);

		prof = new ApproachCase(idCount++, enemyUnit, fromUnit, TacticsPlan.AttackToUnitByNearAce, behaviour);
		caseList.Add(prof);

		//型ケース(特化型しか登録されないので、特化型にのせると高ダメージになりやすい)
		switch (enemyUnit.unit.character.characterRole)
		{
		case CharacterRole.Attacker:
			prof = new ApproachCase(idCount++, enemyUnit, fromUnit, TacticsPlan.AttackToAttackerUnit, behaviour);
			caseList.Add(prof);
			break;
		case CharacterRole.Healer:
			prof = new ApproachCase(idCount++, enemyUnit, fromUnit, TacticsPlan.AttackToHealUnit, behaviour);
			caseList.Add(prof);
			break;
		case CharacterRole.Supporter:
			prof = new ApproachCase(idCount++, enemyUnit, fromUnit, TacticsPlan.AttackToSupportUnit, behaviour);
			caseList.Add(prof);
			break;
		}
	}

	/// <summary>
	/// 射撃アプローチのケースを絞ることで、ダメージを計算量を減らし負荷を軽減する
	/// </summary>
	/// <returns>The fire approach cases data.</returns>
	/// <param name="cases">Cases.</param>
	static ApproachCase[] ReviewApproachCaces(ApproachCase[] cases)
	{
		// No case is dropped, so the result has the same length and order as the input.
		List<ApproachCase> allCase = new List<ApproachCase>();
		foreach (var item in cases)
		{
			item.DamageSimulate();
			allCase.Add(item);
		}

		return allCase.ToArray();
	}

	/// <summary>
	/// ダメージの計算結果を自身の戦術キャラクターによって補正をかける
	/// </summary>
	/// <returns>The review damage by unit character.</returns>
	/// <param name="cases">Cases.</param>
	/// <param name="currentUnit">Current unit.</param>
	static ApproachCase[] AdjustReviewDamageByUnitCharacter(ApproachCase[] cases, UnitController currentUnit)
	{
		// One adjust table, chosen by the focused unit's tactics character, is applied to every
		// case, changing each case in place.
		TacticsCharacter chara = currentUnit.unit.character.tacticsCharacter;
		MstTacticsCharacter adjustTable = MstTacticsCharacterData.GetTable(chara);

		List<ApproachCase> adjustedCases = new List<ApproachCase>(); 
		foreach (ApproachCase ac in cases)
		{
			ac.AdjustReviewDamage(adjustTable);
			adjustedCases.Add(ac);
		}
		return adjustedCases.ToArray();
	}

	/// <summary>
	/// 最も優れているダメージのケースを取得する
	/// </summary>
	/// <returns>The approach top damage.</returns>
	/// <param name="cases">Cases.</param>
	static ApproachCase GetApproachTopDamage(ApproachCase[] cases)
	{
		ApproachCase max = null;
		foreach (ApproachCase ac in cases)
		{
			// Strict less-than keeps the earliest case on ties; for reviewDamage values 5, 8, 8
			// the first 8 is chosen. An empty array yields null.
			if ((max == null) || (max.reviewDamage < ac.reviewDamage))
			{
				max = ac;
			}
		}

		return max;
	}

	/// <summary>
	/// 勝利条件が現在アクティブか
	/// </summary>
	/// <param name="state"></param>
	/// <param name="side"></param>
	/// <returns></returns>
	static bool IsActiveWinCondition(WinCondition.State state, Battle.Side side)
	{
		// Win conditions are read from the BattleController singleton; any side other than Former
		// reads latterWinCondition.
		WinCondition winCondition = null;
		if (side == Battle.Side.Former)
			winCondition = SingletonMonoBehaviour<BattleController>.Instance.currentMapInfo.formerWinCondition;
		else
			winCondition = SingletonMonoBehaviour<BattleController>.Instance.currentMapInfo.latterWinCondition;
		return winCondition.IsActive(state);
	}

	/// <summary>
	/// Each setter stores fresh ApproachCase copies of the array it is given, so later in-place
	/// changes to the originals do not show. The getters return the stored arrays themselves.
	/// </summary>
	public class Log
	{
		ApproachCase[] _rawCases;
		ApproachCase[] _tacticsAdjustedCases;
		ApproachCase[] _characterAdjustedCases;
		/// <summary>
		/// Unlike the arrays, finalSelected is stored by reference.
		/// </summary>
		public ApproachCase finalSelected;

		//Must Copy Instanse
		public ApproachCase[] rawCases
		{
			get { return _rawCases; }
			set {
				List<ApproachCase> list = new List<ApproachCase>();
				foreach (var v in value) list.Add(new ApproachCase(v));
				_rawCases = list.ToArray();
			}
		}
		public ApproachCase[] tacticsAdjustedCases
		{
			get { return _tacticsAdjustedCases; }
			set {
				List<ApproachCase> list = new List<ApproachCase>();
				foreach (var v in value) list.Add(new ApproachCase(v));
				_tacticsAdjustedCases = list.ToArray();
			}
		}
		public ApproachCase[] characterAdjustedCases
		{
			get { return _characterAdjustedCases; }
			set {
				List<ApproachCase> list = new List<ApproachCase>();
				foreach (var v in value) list.Add(new ApproachCase(v));
				_characterAdjustedCases = list.ToArray();
			}
		}
	}
}
