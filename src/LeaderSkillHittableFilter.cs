/*
 * Filter prefab component whose SetHittableFilter copies its unit and gimmick filters onto a
 * SkillHitFilter, replacing any held there.
 */
using UnityEngine;

public class LeaderSkillHittableFilter : MonoBehaviour
{
	public UnitFilter unitFilter;
	public GimmickFilter gimmickFilter;

	public void SetHittableFilter(SkillHitFilter hitFilter)
	{
		hitFilter.unitFilter = this.unitFilter;
		hitFilter.gimmickFilter = this.gimmickFilter;
	}
}
