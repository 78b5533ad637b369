/*
 * Holds battle loot counts and the list of dropped treasure boxes, which starts empty.
 */
using System.Collections.Generic;

public class BattleTreasure
{
    public int goldNum;
    public int silverNum;
    public int woodNum;
    public int zeniCount;

    public List<TreasureBox> dropList = new List<TreasureBox>();

    public BattleTreasure()
    {
    }
}
