/*
 * A side-owned trigger zone that tells units on layers 14 and 15 when they enter or leave it. A
 * unit gets the own-area handlers when its side matches the area's side, and the other-area
 * handlers otherwise. triggerHitList records colliders already reported, so entry fires once per
 * stay and exit fires only after an entry. Initialize sets the side and spawns the area visual,
 * tinted blue for the player's own side and red for the other.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DefenseArea : MonoBehaviour
{
	public Battle.Side side = Battle.Side.Neutral;

	private List<Collider2D> triggerHitList = new List<Collider2D>();

	public DefenseArea()
	{
	}

	public void Initialize(Battle.Side side)
	{
		this.side = side;
		GameObject gameObject = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.InstantiateDefenseArea(base.transform);
		SpriteRenderer componentInChildren = gameObject.GetComponentInChildren<SpriteRenderer>();
		if (side == SingletonMonoBehaviour<BattleController>.Instance.battle.setting.ownSide)
		{
			componentInChildren.color = SingletonMonoBehaviour<GameParameter>.Instance.BlueDefenseAreaColor;
		}
		else
		{
			componentInChildren.color = SingletonMonoBehaviour<GameParameter>.Instance.RedDefenseAreaColor;
		}
	}

	private void OnTriggerStay2D(Collider2D other)
	{
		// Entry is detected through the stay callback, and the list check stops it from repeating
		// on every physics step.
		if (this.triggerHitList.Contains(other))
		{
			return;
		}
		switch (other.gameObject.layer)
		{
		case 14:
		case 15:
		{
			UnitController component = other.gameObject.GetComponent<UnitController>();
			if (component == null)
			{
				// Returning here skips the Add below, so such a collider is checked again on the
				// next stay event.
				return;
			}
			if (component.side == this.side)
			{
				component.EnterOwnDefenceArea();
			}
			else
			{
				component.EnterOtherDefenceArea();
			}
			break;
		}
		}
		// Colliders on other layers are recorded too, so they are not re-examined while they
		// remain inside.
		this.triggerHitList.Add(other);
	}

	private void OnTriggerExit2D(Collider2D other)
	{
		if (!this.triggerHitList.Contains(other))
		{
			return;
		}
		switch (other.gameObject.layer)
		{
		case 14:
		case 15:
		{
			UnitController component = other.gameObject.GetComponent<UnitController>();
			if (component == null)
			{
				return;
			}
			if (component.side == this.side)
			{
				component.ExitOwnDefenceArea();
			}
			else
			{
				component.ExitOtherDefenceArea();
			}
			break;
		}
		}
		// Removing the collider lets a later stay report it as a fresh entry.
		this.triggerHitList.Remove(other);
	}

	private void OnDrawGizmos()
	{
		Gizmos.matrix = base.transform.localToWorldMatrix;
		Gizmos.color = new Color(1f, 1f, 1f, 0.2f);
		// In the editor gizmo, the former side's area is drawn blue, the latter side's red, and
		// any other area white.
		MapInfo componentInParent = base.GetComponentInParent<MapInfo>();
		if (componentInParent != null)
		{
			if (componentInParent.formerDefenseArea == this)
			{
				Gizmos.color = new Color(0f, 0f, 1f, 0.2f);
			}
			else if (componentInParent.latterDefenseArea == this)
			{
				Gizmos.color = new Color(1f, 0f, 0f, 0.2f);
			}
		}
		Gizmos.DrawCube(Vector3.zero, new Vector3(1f, 1f));
	}
}
