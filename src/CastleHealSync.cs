/*
 * Battle sync data for a heal amount on one side, tagged with the timing it applies at (turn or
 * step change) and whether to show an effect.
 */
using UnityEngine;

public class CastleHealSync : BattleSync.Data
{
    public enum Timing { TurnChanging, StepChanging }

    public int amount;
    public Battle.Side side;
    public Timing timing;
    public bool showEffect;

    public CastleHealSync(int amount, Battle.Side side, Timing timing, bool showEffect)
    {
        this.amount = amount;
        this.side = side;
        this.timing = timing;
        this.showEffect = showEffect;
    }
}
