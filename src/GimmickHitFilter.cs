/*
 * Decides whether a gimmick on one side may hit a unit, checking side first and then character
 * type through SkillHitFilter.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GimmickHitFilter {
	public UnitFilter unitFilter;

	public bool canHitOwnSide = true;
	public bool canHitAntiSide = true;

	/// <summary>
	/// サイドによるフィルター機能
	/// </summary>
	public static bool FilterBySide(Battle.Side otherSide, GimmickHitFilter hitFilter, Battle.Side ownSide) {
		
		if (ownSide == Battle.Side.Neutral) {
			// 中立陣営ならどっちにも当たる
			return true;
		} 
			
		// For a side-bound gimmick each flag opens one side; e.g. with only canHitAntiSide, a
		// Former gimmick hits units on Battle.GetAntiSide(Former) only.
		if (hitFilter.canHitOwnSide) {
			if (ownSide == otherSide) {
				return true;
			}
		}
			
		if (hitFilter.canHitAntiSide) {
			if (Battle.GetAntiSide(ownSide) == otherSide) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// このギミックはこのユニットに当たるか
	/// </summary>
	/// <param name="target">ターゲット</param>
	/// <param name="filter">フィルタ設定</param>
	/// <returns>当たるならtrue</returns>
	public static bool CanHitUnit(UnitController target, GimmickHitFilter filter, Battle.Side ownSide) {

		//サイドにより攻撃できるかチェック
		if(!FilterBySide(target.side, filter, ownSide)) {
			return false;
		}

		//キャラクタータイプにより攻撃できるかチェック
		if (!SkillHitFilter.FilterByCharacterType(filter.unitFilter, target)) {
			return false;
		}

		return true;
	}
}
