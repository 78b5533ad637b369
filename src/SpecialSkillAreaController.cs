/*
 * Keeps a list of the units inside this trigger that pass the owner's UnitInSkillAreaCheck;
 * leaving removes them and clears their inSkillArea flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialSkillAreaController : MonoBehaviour {

	// コライダで判定されている間フレームに追加されていく
	[HideInInspector]
	public List<UnitController> inAreaUnits = new List<UnitController>();

	[HideInInspector]
	public UnitController skillOwner;

	void OnTriggerEnter2D(Collider2D coll)
	{
		// Only a collider on the object carrying the UnitController counts, not a child collider.
		var close = coll.gameObject.GetComponent<UnitController>();
		if (close != null && close.UnitInSkillAreaCheck(skillOwner))
		{
			inAreaUnits.Add(close);
		}
	}

	void OnTriggerExit2D(Collider2D coll)
	{
		var close = coll.gameObject.GetComponent<UnitController>();
		if (close != null)
		{
			close.inSkillArea = false;
			inAreaUnits.Remove(close);
		}
	}
}
