/*
 * Holds one row per bond level: the experience it needs and its stat coefficients. FindLevel
 * returns the first row with that level, or null.
 */
using System;

public class MstBondLevelUp : BaseModel
{
	public int level;
    public int need_exp;
    public float hp_coefficient;
    public float attack_coefficient;
    public float castle_attack_coefficient;
    public float defense_coefficient;
    public float move_coefficient;

    public static MstBondLevelUp FindLevel(int level) 
    {
        return Array.Find(Mst.Instance.mstBondLevelUps, (bond) => { return bond.level == level; });
    }
}
