using System.Collections.Generic;

/// <summary>
/// 勝利条件. One per side of a map (MapInfo.formerWinCondition / latterWinCondition); it may hold
/// more than one state, and the side wins when any active state is met.
/// </summary>
public class WinCondition
{
	public enum State
	{
		KillCastle,
		KillUnitAll,
	}

	/// <summary>
	/// ステップのクリア条件: which side has to take what, read from the step type.
	/// </summary>
	public enum ClearCondition
	{
		Invalid,
		KillUnitAllEachOther,	// 戦場: both sides wipe out the other's units
		AttackLatterCastle,		// 戦場→敵の城: former takes the castle, latter defends by wiping out
		DefendFormerCastle,		// 戦場→自分の城: latter takes the castle, former defends by wiping out
		KillCastleEachOther,	// 昇降機: both sides take the other's castle
	}

	private readonly List<State> states = new List<State>();

	public WinCondition(params State[] states)
	{
		this.states.AddRange(states);
	}

	public bool IsActive(State state)
	{
		return states.Contains(state);
	}

	public static ClearCondition StepTypeToClearCondition(MstStageStep.StepType stepType)
	{
		switch (stepType)
		{
		case MstStageStep.StepType.Senmetsu: return ClearCondition.KillUnitAllEachOther;
		case MstStageStep.StepType.Koujou: return ClearCondition.AttackLatterCastle;
		case MstStageStep.StepType.Boujou: return ClearCondition.DefendFormerCastle;
		case MstStageStep.StepType.Rakujou: return ClearCondition.KillCastleEachOther;
		}
		return ClearCondition.Invalid;
	}

	public static WinCondition ClearConditionToWinCondition(ClearCondition clearCondition, bool isFormer)
	{
		switch (clearCondition)
		{
		case ClearCondition.KillUnitAllEachOther:
			return new WinCondition(State.KillUnitAll);
		case ClearCondition.AttackLatterCastle:
			return new WinCondition(isFormer ? State.KillCastle : State.KillUnitAll);
		case ClearCondition.DefendFormerCastle:
			return new WinCondition(isFormer ? State.KillUnitAll : State.KillCastle);
		case ClearCondition.KillCastleEachOther:
			return new WinCondition(State.KillCastle);
		}
		// An unknown step keeps the castle as the goal, as the versus ring does.
		return new WinCondition(State.KillCastle);
	}
}
