/*
 * Level-up master rows, each giving the experience needed at one level within a group, plus
 * helpers that turn those rows into totals. LevelNeedExp sums need_exp over a group up to a level.
 * LevelGetExp and LevelUpNeedExp build on it to give the experience earned inside the current
 * level and the size of that level's step. LevelWillGrowth counts how many rows an amount of
 * experience can pay for, in array order.
 */
using UnityEngine;

#region Plugin Classes

[System.Serializable]
public class MstCharacterLevelUp : BaseModel
{
	public int group_id;		// キャラグループID	
	public int level;			// レベル
	public int need_exp;		// 必要経験値
		
	public MstCharacterLevelUp()
	{

	}

	
	public static MstCharacterLevelUp FindByID(int id)
	{
		return System.Array.Find(Mst.Instance.mstCharacterLevelUps, lu => lu.id == id);
	}

	public static MstCharacterLevelUp[] FindByGroupID(int groupID)
	{
		return System.Array.FindAll(Mst.Instance.mstCharacterLevelUps, lu => lu.group_id == groupID);
	}

	/// <summary>
	/// Ignores group_id, so when several groups exist it returns the first row at that level from
	/// any group.
	/// </summary>
	public static MstCharacterLevelUp FindByLevel(int level)
	{
		return System.Array.Find(Mst.Instance.mstCharacterLevelUps, lu => lu.level == level);
	}

	// レベルアップデータがあるか
	public static bool IsLevelUpData(int group_id, int level)
	{
		MstCharacterLevelUp[] lus = FindByGroupID(group_id);
		int index = System.Array.FindIndex(lus, lu => lu.level == level);

		return index > -1;
	}



	// レベルに必要な経験値
	static public int LevelNeedExp(int group_id, int level)
	{
		int exp = 0;
		MstCharacterLevelUp[] lus = MstCharacterLevelUp.FindByGroupID(group_id);
		
		// Cumulative and independent of row order: it adds every row in the group whose level is
		// at or below the argument. Example: rows at levels 1, 2 and 3 needing 0, 100 and 150 give
		// 250 for level 3.
		foreach (MstCharacterLevelUp lu in lus)
		{
			if (lu.level <= level)
			{
				exp += lu.need_exp;
			}
		}

		return exp;
	}

	// レベルの残り経験値
	static public int LevelGetExp(UserCharacterModel userCharacter)
	{
		if( userCharacter == null )
		{
			throw new UnityException("LevelGetExp Method need UserCharacter");
		}

		if( userCharacter.mstCharacter == null )
		{
			throw new UnityException("LevelGetExp Method need UserCharacter.mstCharacter");
		}

		if( !userCharacter.mstCharacter.mstLevelUpGroupID.HasValue )
		{
			return 0;
		}

		if( !userCharacter.mstCharacter.mstLevelUpGroupID.HasValue )
		{
			return 0;
		}

		int level = userCharacter.level;
		// At max level the previous level's total is used as the baseline, so the result measures
		// progress within the last step rather than past it.
		if( userCharacter.IsMaxLevel  )
		{
			level--; 
		}
		
		return userCharacter.exp-LevelNeedExp(userCharacter.mstCharacter.mstLevelUpGroupID.Value, level );
	}
	
	// レベルまでの必要経験値
	static public int LevelUpNeedExp(UserCharacterModel userCharacter)
	{
		if( !userCharacter.mstCharacter.mstLevelUpGroupID.HasValue )
		{
			return 0;
		}

		int level = userCharacter.level;
		if( userCharacter.IsMaxLevel  )
		{
			level--; 
		}
		int now     = LevelNeedExp(userCharacter.mstCharacter.mstLevelUpGroupID.Value, level);
		// The step is the difference of two cumulative totals. With the rows above and level 2,
		// this is 250 - 100 = 150.
		int nextlvl = LevelNeedExp(userCharacter.mstCharacter.mstLevelUpGroupID.Value, level+1);
		return nextlvl - now;
	}
	
	// レベルへ必要な経験値から成長Lvn
	static public int LevelWillGrowth(int group_id, int exp)
	{
		int lvn = 0;
		int ilvn = exp;
		MstCharacterLevelUp[] lus = MstCharacterLevelUp.FindByGroupID(group_id);
			
		foreach (MstCharacterLevelUp lu in lus)
		{
			// Rows are used in array order, not sorted by level, and counting stops at the first
			// row the remaining experience cannot cover. Example: with rows of 0, 100 and 150 and
			// exp 120, the first row leaves 120, the second leaves 20, then the loop stops, giving
			// 2.
			if (ilvn >= lu.need_exp)
			{
				lvn++;
				ilvn -= lu.need_exp;
			}
			else
			{
				break;
			}
		}
			
		return lvn;
	}
}

#endregion
