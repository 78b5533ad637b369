/*
 * Picks a TacticsState for the current side by summing per-subject scores. Each
 * TacticsStateSubject reads one battle fact: a win-condition flag, a percentage or a count. Its
 * MstTacticsState table turns that fact into a score for every TacticsState. A flag picks the
 * range max or min, while a number is normalised into 0..1 against the table's fact range and then
 * interpolated. The per-subject dictionaries are added into one total, the state with the highest
 * sum is returned, and prevLog keeps each subject's contribution and the total from the last
 * Analyze call.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 戦闘指揮官 : 知
/// 戦場の状況から、現状の戦闘状態に適した戦術状態(TacticsState)を出力する
/// </summary>
public class TacticsStateAnalyzer
{
	/// <summary>
	/// Replaced by a new Log at every Analyze call.
	/// </summary>
	public static Log prevLog;

	public TacticsStateAnalyzer()
	{
	}

	public static TacticsState Analyze(BattleController bc)
	{
		var battle = bc.battle;
		prevLog = new Log();

		//ビッグスコア辞書
		var bigScore = new Dictionary<TacticsState, float>();
		// Every state starts at zero, so MargeDictionary can add to it without missing-key checks.
		foreach (var tacticsKey in Enum.GetNames(typeof(TacticsState)))
		{
			bigScore.Add((TacticsState)Enum.Parse(typeof(TacticsState), tacticsKey), 0.0f);
		}

		//共通状態
		Battle.Side antiSide = Battle.GetAntiSide(battle.side);
		WinCondition winCondition = bc.currentMapInfo.GetWinCondition(battle.side);
		CastleController antiCastle = battle.GetCastle(antiSide);
		CastleController ownCastle = battle.GetCastle(battle.side);
		Party ownParty = battle.match.GetPartyAtSide(battle.side);
		Party antiParty = battle.match.GetPartyAtSide(antiSide);
		int gimmickNum = 0;
		float ownTotalHpRate = UnitController.GetUnitsTotalHpRate(ownParty);
		float antiTotalHpRate = UnitController.GetUnitsTotalHpRate(antiParty);
		int ownNearDeathUnitsNum = UnitController.GetNearDeathUnitsNum(ownParty, 10.0f);
		int antiNearDeathUnitsNum = UnitController.GetNearDeathUnitsNum(antiParty, 10.0f);

		//状況スコアを織り込む
		foreach (var key in Enum.GetNames(typeof(TacticsStateSubject)))//TrueFlase判定
		{
			TacticsStateSubject tacticsStateSubject = (TacticsStateSubject)Enum.Parse(typeof(TacticsStateSubject), key);
			MstTacticsState mstData = MstTacticsStateData.GetTable(tacticsStateSubject);
			var smallScore = new Dictionary<TacticsState, float>();

			// Bool subjects use the flag overload. The others use the float overload, with rates
			// multiplied by 100 before being placed into the table's fact range. A subject missing
			// from this switch leaves smallScore empty, and the merge below then throws
			// KeyNotFoundException.
			switch (tacticsStateSubject)
			{
			case TacticsStateSubject.WinCondition_KillAllUnit:
				smallScore = CalcScore(mstData, winCondition.IsActive(WinCondition.State.KillUnitAll));
				break;
			case TacticsStateSubject.WinCondition_KillCastle:
				smallScore = CalcScore(mstData, winCondition.IsActive(WinCondition.State.KillCastle));
				break;
			case TacticsStateSubject.RemainTurnPercent:
				smallScore = CalcScore(mstData, bc.remainTurnRate * 100.0f);
				break;
			case TacticsStateSubject.GimmickNum:
				smallScore = CalcScore(mstData, gimmickNum);
				break;
			case TacticsStateSubject.RemainCastleHpPercent_Own:
				smallScore = CalcScore(mstData, ownCastle.castle.CalcHpRate() * 100.0f);
				break;
			case TacticsStateSubject.RemainCastleHpPercent_Anti:
				smallScore = CalcScore(mstData, antiCastle.castle.CalcHpRate() * 100.0f);
				break;
			case TacticsStateSubject.RemainUnitsTotalHpPercent_Own:
				smallScore = CalcScore(mstData, ownTotalHpRate * 100.0f);
				break;
			case TacticsStateSubject.RemainUnitsTotalHpPercent_Anti:
				smallScore = CalcScore(mstData, antiTotalHpRate * 100.0f);
				break;
			case TacticsStateSubject.RemainNearDeathUnitsNum_Own:
				smallScore = CalcScore(mstData, ownNearDeathUnitsNum);
				break;
			case TacticsStateSubject.RemainNearDeathUnitsNum_Anti:
				smallScore = CalcScore(mstData, antiNearDeathUnitsNum);
				break;
			case TacticsStateSubject.HavingGimmickSkillUnitNum_Own:
				smallScore = CalcScore(mstData, 0.0f);
				break;
			case TacticsStateSubject.HavingGimmickSkillUnitNum_Anti:
				smallScore = CalcScore(mstData, 0.0f);
				break;
			}

			// The indexer assignment replaces any earlier entry, so each subject holds exactly one
			// line.
			prevLog.lineList[tacticsStateSubject] = new Log.SubjectLine();
			prevLog.lineList[tacticsStateSubject].scoreAdd = smallScore;
			MargeDictionary(bigScore, smallScore);
		}

		prevLog.scoreTotal = bigScore;

		return GetTopScoreState(bigScore);
	}


	/// <summary>
	/// 加算マージ
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="add">Add.</param>
	public static void MargeDictionary(Dictionary<TacticsState, float> target, Dictionary<TacticsState, float> add)
	{
		var tacticsKeys = Enum.GetNames(typeof(TacticsState));
		foreach (string key in tacticsKeys)
		{
			TacticsState tacticsState = (TacticsState)Enum.Parse(typeof(TacticsState), key);
			// Both dictionaries must contain every TacticsState key; a missing key throws
			// KeyNotFoundException.
			target[tacticsState] = target[tacticsState] + add[tacticsState];
		}
	}

	/// <summary>
	/// MstTacticsStateの値を全ての戦術状態スコアにして辞書で返す
	/// </summary>
	/// <returns>The score.</returns>
	/// <param name="mstTacticsState">Mst tactics state.</param>
	/// <param name="flag">Flag.</param>
	public static Dictionary<TacticsState, float> CalcScore(MstTacticsState mstTacticsState, bool flag)
	{
		var result = new Dictionary<TacticsState, float>();
		var tacticsKeys = Enum.GetNames(typeof(TacticsState));
		foreach (string key in tacticsKeys)
		{
			var state = (TacticsState)Enum.Parse(typeof(TacticsState), key);
			// True gives the state's range max and false its min.
			result[state] = _CalcScore(mstTacticsState.GetAdjust(state), flag);
		}
		return result;
	}

	/// <summary>
	/// MstTacticsStateの値を全ての戦術状態スコアにして辞書で返す
	/// </summary>
	/// <returns>The score.</returns>
	/// <param name="mstTacticsState">Mst tactics state.</param>
	/// <param name="current">Current.</param>
	public static Dictionary<TacticsState, float> CalcScore(MstTacticsState mstTacticsState, float current)
	{
		var result = new Dictionary<TacticsState, float>();

		//レート値
		float rate = _CalcRangeRate(mstTacticsState.fact.min, mstTacticsState.fact.max, current);

		var tacticsKeys = Enum.GetNames(typeof(TacticsState));
		foreach (string key in tacticsKeys)
		{
			var state = (TacticsState)Enum.Parse(typeof(TacticsState), key);
			result[state] = _CalcScore(mstTacticsState.GetAdjust(state), rate);
		}
		return result;
	}

	/// <summary>
	/// 引数のStateRangeが指し示すboolスコアを返す.
	/// Adjust用のスコアを返す
	/// </summary>
	/// <returns>The score.</returns>
	/// <param name="range">Range.</param>
	/// <param name="flag">If set to <c>true</c> flag.</param>
	public static float _CalcScore(StateRange range, bool flag)
	{
		return (flag) ? range.max : range.min;
	}

	/// <summary>
	/// 適応レートをスコア(float)に変換
	/// </summary>
	/// <returns>The score.</returns>
	/// <param name="range">Range.</param>
	/// <param name="currentRate">Current rate.</param>
	public static float _CalcScore(StateRange range, float currentRate)
	{
		return Mathf.Lerp(range.min, range.max, currentRate);
	}

	/// <summary>
	/// 現在の割合をレートに変換
	/// </summary>
	/// <returns>The fact rate.</returns>
	/// <param name="left">Left.</param>
	/// <param name="right">Right.</param>
	/// <param name="actual">Actual.</param>
	public static float _CalcRangeRate(float left, float right, float actual)
	{
		// Values outside left..right end at 0 or 1; for example, actual 90 with range 20..80 gives
		// 1.
		float result = Mathf.InverseLerp(left, right, actual);
		return Mathf.Clamp01(result);
	}

	/// <summary>
	/// 辞書中から最も高いスコアのStateを返す
	/// </summary>
	/// <returns>The top score state.</returns>
	/// <param name="scores">Scores.</param>
	public static TacticsState GetTopScoreState(Dictionary<TacticsState, float> scores)
	{
		// Strict comparison keeps the first maximum in the dictionary's enumeration order, and an
		// empty dictionary returns Normal.
		TacticsState result = TacticsState.Normal;
		float topScore = float.MinValue;
		foreach (KeyValuePair<TacticsState, float> tacticsKeyValue in scores)
		{
			if (topScore < tacticsKeyValue.Value)
			{
				topScore = tacticsKeyValue.Value;
				result = tacticsKeyValue.Key;
			}
		}
		return result;
	}

	public class Log
	{
		public Dictionary<TacticsStateSubject, SubjectLine> lineList;
		public Dictionary<TacticsState, float> scoreTotal;

		public Log()
		{
			lineList = new Dictionary<TacticsStateSubject, SubjectLine>();
		}

		/// <summary>
		/// Builds a tab-separated table: a header row of state names, one row per subject followed
		/// by its name in brackets, a divider, then the totals row. Every subject is read from
		/// lineList and scoreTotal is required, so this needs a completed Analyze; on a fresh Log
		/// it throws.
		/// </summary>
		public override string ToString ()
		{
			string str = string.Empty;
			string[] tacticsKeys = Enum.GetNames(typeof(TacticsState));
			foreach (string tacticsKey in tacticsKeys)
			{
				str += tacticsKey + "\t\t";
			}
			str += Environment.NewLine;

			string[] keys = Enum.GetNames(typeof(TacticsStateSubject));
			foreach (string key in keys)
			{
				TacticsStateSubject subject = (TacticsStateSubject)Enum.Parse(typeof(TacticsStateSubject), key);
				str += lineList[subject].ToString();
				str += string.Format("[{0}]", key);
				str += Environment.NewLine;
			}
			str += "--------------------------------------------";
			str += Environment.NewLine;

			tacticsKeys = Enum.GetNames(typeof(TacticsState));
			foreach (string tacticsKey in tacticsKeys)
			{
				TacticsState tacticsState = (TacticsState)Enum.Parse(typeof(TacticsState), tacticsKey);
				str += this.scoreTotal[tacticsState].ToString("0.00") + "\t";
			}
			return str;
		}

		public class SubjectLine
		{
			public Dictionary<TacticsState, float> scoreAdd;

			public SubjectLine()
			{
			}

			public override string ToString ()
			{
				string str = string.Empty;
				string[] tacticsKeys = Enum.GetNames(typeof(TacticsState));
				foreach (string tacticsKey in tacticsKeys)
				{
					TacticsState tacticsState = (TacticsState)Enum.Parse(typeof(TacticsState), tacticsKey);
					// Each subject's additions are printed with two decimals, in enum order to
					// line up under the header.
					str += this.scoreAdd[tacticsState].ToString("0.00") + "\t";
				}
				return str;
			}
		}
	}
}
