/*
 * Shades a turn-wait slot's icon while its unit is stunned, after an optional delay, and can add a
 * faint effect under the slot.
 */
using UnityEngine;
using System;
using System.Collections;

public class TurnWaitSlot : ViewController {
	[SerializeField]
	Prefab faintViewPrefab;

	public void UpdateFaintStatus(UnitController unitController, float waitTime = 0f)
	{
		// The icon is looked up only when the delay ends, so a slot that has no icon by then is
		// skipped.
		StartCoroutine(WaitAndCall(waitTime, () => {
			CharacterIconSlot characterIconSlot = this.GetComponentInChildren<CharacterIconSlot>();
			if (characterIconSlot == null)
			{
				return;
			}

			characterIconSlot.isShaded = unitController.unit.status.isStun;
		}));
	}

	public void ShowFaintView()
	{
		NGUITools.AddChild(gameObject, faintViewPrefab.gameObject);
	}

	private IEnumerator WaitAndCall (float t, Action callback = null)
	{
		yield return new WaitForSeconds(t);
		if (callback != null) {
			callback ();
		}
	}
}
