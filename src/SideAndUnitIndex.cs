/*
 * Pairs a battle side with a unit index. Side Neutral with index -1 means "no unit", and
 * NullSideAndUnitIndex is a shared instance carrying that value.
 */
using UnityEngine;

[System.Serializable]
public class SideAndUnitIndex  {
    public Battle.Side side;
    public int index;
    public SideAndUnitIndex(Battle.Side side, int index)
    {
        this.side = side;
        this.index = index;
    }

    public virtual bool isNull()
    {
        // Any instance holding Neutral and -1 counts as null, not only the Default instance.
        return this.side == Battle.Side.Neutral && this.index == -1;
    }

    public override string ToString()
    {
        return "[SideAndUnitIndex] side: " + side.ToString() + " index: " + index.ToString();
    }
}

public class NullSideAndUnitIndex : SideAndUnitIndex
{
    /// <summary>
    /// The private constructor makes Default the only instance.
    /// </summary>
    public static NullSideAndUnitIndex Default = new NullSideAndUnitIndex();
    private NullSideAndUnitIndex() : base(Battle.Side.Neutral, -1) { }
    public override bool isNull() { return true; }
}
