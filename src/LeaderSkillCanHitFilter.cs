/*
 * Holds filter flags set in the inspector on a filter prefab. SetSkillCanHit copies all six onto a
 * SkillHitFilter, replacing its unit, castle, gimmick and side permissions.
 */
using UnityEngine;

public class LeaderSkillCanHitFilter : MonoBehaviour
{
	public bool canHitUnit;
	public bool canHitCastle;
	public bool canHitGimmick;
	public bool canHitOwnSide;
	public bool canHitAntiSide;
	public bool canHitNeutralSide;

	public void SetSkillCanHit(SkillHitFilter hitFilter)
	{
		hitFilter.canHitUnit = this.canHitUnit;
		hitFilter.canHitCastle = this.canHitCastle;
		hitFilter.canHitGimmick = this.canHitGimmick;
		hitFilter.canHitOwnSide = this.canHitOwnSide;
		hitFilter.canHitAntiSide = this.canHitAntiSide;
		hitFilter.canHitNeutralSide = this.canHitNeutralSide;
	}
}
