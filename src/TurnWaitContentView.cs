/*
 * Shows one unit in the turn-wait list as a coloured plate with the unit's face, which the player
 * can drag left to interrupt. Initialize binds the battle and the unit, and
 * UpdateViewOnTurnChanged sets greying, drag permission and focus each turn. While the object is
 * not pressed it eases back toward its origin every frame, and after every frame its x is clamped
 * between minus triggerDestance and zero. A release near the left limit fires OnDragTrigger.
 */
using UnityEngine;
using System;

public class TurnWaitContentView : ViewController {
	[SerializeField]
	UISprite plate;
	[SerializeField]
	UnitIcon faceIcon;

	[SerializeField]
	Transform dragObject;
	[SerializeField]
	float triggerDestance;

	private Battle battle;
	public UnitController unitController;
	private Animator animator;

	private bool dragging;

	public Action<TurnWaitContentView> OnDragTrigger;
	public Action OnDragEnter;
	public Action OnDragExit;

	private void Awake(){
		animator = plate.gameObject.GetComponent<Animator>();
	}

	private void Update(){
		if (dragObject == null) {
			return;
		}

		if (!dragging) {
			// Eases back at a rate of deltaTime times 8, so at 60 fps about 13% of the remaining
			// distance is covered each frame.
			dragObject.localPosition = Vector3.Lerp(dragObject.localPosition, Vector3.zero, Time.deltaTime * 8f);
		}
	}

	private void LateUpdate(){
		if (dragObject == null) {
			return;
		}

		var pos = dragObject.localPosition;
		// Only leftward movement up to triggerDestance is allowed; e.g. with 100 the x stays
		// within -100 to 0.
		pos.x = Mathf.Clamp(pos.x, -1f * triggerDestance, 0f);
		dragObject.localPosition = pos;
	}

	public void Initialize(  Battle battle, UnitController uc) {
		this.battle = battle;
		unitController = uc;

		// Units on the player's own side get a blue plate, others a red one.
		if (unitController.unit.status.side == battle.setting.ownSide) {
			plate.color = Color.blue;
		} else {
			plate.color = Color.red;
		}

		faceIcon.mstUnitID = unitController.unit.assetID;
	}
	
	public void UpdateViewOnTurnChanged() {
		if (unitController.unit.status.isStun) {
			faceIcon.color = Color.gray;
		} else {
			faceIcon.color = Color.white;
		}

		// Drag is allowed only for a unit that is not stunned, belongs to the acting side and is
		// not the focused unit.
		if (unitController.unit.status.isStun || battle.side != unitController.side || battle.turnFocus.focusedUnit == unitController) {
			DragActive(false);
		} else {
			DragActive(true);
		}
		
		
		SwitchFocus(battle.turnFocus.focusedUnit == unitController);
	}
	
	public void SwitchFocus(bool flag) {
		animator.SetBool("IsActiveTrigger", flag);
	}

	void DragActive(bool flag){
		dragObject.GetComponent<UIDragObject> ().enabled = flag;
	}

	public void OnPress(){
		dragging = true;

		if(OnDragEnter != null){
			OnDragEnter();
		}
	}

	public void OnRelease(){
		dragging = false;

		// Fires within 10 units of the left limit; with triggerDestance 100, any x below -90
		// triggers.
		if (dragObject.localPosition.x < -1f * triggerDestance + 10f) {
			if(OnDragTrigger != null){
				OnDragTrigger(this);
			}
		}

		if(OnDragExit != null){
			OnDragExit();
		}
	}
}
