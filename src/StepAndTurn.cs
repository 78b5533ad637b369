/// <summary>
/// Identifies a point in a battle by step and turn number. IsSame compares by value, and NextTurn
/// returns a new object one turn later without changing this one. StepAndTurnAndContinue adds
/// freshStartCount, so the same step and turn reached again after a fresh start compares as
/// different.
/// </summary>
public class StepAndTurn
{
    public int step;
    public int turn;

    public StepAndTurn (int step, int turn)
    {
        this.step = step;
        this.turn = turn;
    }

    public bool IsSame(StepAndTurn another)
    {
        return step == another.step && turn == another.turn;
    }

    public StepAndTurn NextTurn()
    {
        return new StepAndTurn(step, turn+1);
    }

    public override string ToString()
    {
        return "[step=" + step + ", turn=" + turn + "]";
    }
}

// StepAndTurnだけでは、ステージをコンティニューして再挑戦したとき、turn0からリスタートしてしまう

public class StepAndTurnAndContinue
{
    public StepAndTurn stepAndTurn;

    /// <summary> Initialおよびcontinueが呼ばれた回数 </summary>
    public int freshStartCount;

    public StepAndTurnAndContinue(StepAndTurn stepAndTurn, int freshStartCount)
    {
        this.stepAndTurn = stepAndTurn;
        this.freshStartCount = freshStartCount;
    }

    public int step {
        get {
            return stepAndTurn.step;
        }
    }

    /// <summary>
    /// Example: step 2, turn 0 with fresh start counts 1 and 2 are not the same.
    /// </summary>
    public bool IsSame(StepAndTurnAndContinue another)
    {
        return stepAndTurn.IsSame(another.stepAndTurn) && freshStartCount == another.freshStartCount;
    }

    public override string ToString()
    {
        return string.Format("[step={0}, turn={1}, continueCount={2}]", stepAndTurn.step, stepAndTurn.turn, freshStartCount);
    }
}
