/*
 * Holds one level row with the experience it needs and the stat gains it grants, and derives
 * experience totals by scanning every row of Mst.Instance.mstUserLevelUps.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MstUserLevelUp : BaseModel {
	public int		level;
	public int		need_exp;
	public int		action_point_up;
	public int		friend_up;
	public int		cost_up;
	public int		castle_hp_up;

	public static MstUserLevelUp FindByID(int id)
	{
		return Array.Find(Mst.Instance.mstUserLevelUps, delegate(MstUserLevelUp lu) {
			return lu.id == id;
		});
	}

	public static MstUserLevelUp FindByLevel(int level)
	{
		return Array.Find(Mst.Instance.mstUserLevelUps, delegate(MstUserLevelUp lu) {
			return lu.level == level;
		});
	}

	public static bool IsLevelUpData(int level)
	{
		int index = Array.FindIndex(Mst.Instance.mstUserLevelUps, delegate (MstUserLevelUp lu) {
			return lu.level == level;
		});
		return index > -1 ;
	}

	// 次の状態に行くために、全部で使う経験値
	public static int LevelNeedExp(int level)
	{
		// Sums need_exp over each row whose level is at most the argument, duplicates included.
		// Rows 1:0, 2:100, 3:150 give 100 for level 2 and 250 for level 3.
		int exp = 0;
		foreach (MstUserLevelUp lu in Mst.Instance.mstUserLevelUps) {
			if (lu.level > level){
				continue;
			}
			exp += lu.need_exp;
		}
		return exp;
	}

	public static int LevelGetExp(UserModel userModel)
	{
		int currentLevel = userModel.level;
		if (!IsLevelUpData(currentLevel+1)) {
			currentLevel = currentLevel - 1;
		}
		return userModel.exp - LevelNeedExp(currentLevel);
	}

	public static int LevelUpNeedExp(int level)
	{
		// With no row for the next level, level drops by one, so at top level 3 the result is 250
		// − 100 = 150.
		if (!IsLevelUpData(level+1)) {
			level = level - 1;
		}
		int currentNeedExp = LevelNeedExp(level);
		int afterNeedExp = LevelNeedExp(level + 1);
		return afterNeedExp - currentNeedExp;
	}
}
