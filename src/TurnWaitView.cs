/*
 * Drives the turn-order strip in battle, a row of slots that each hold a footer icon for a unit in
 * turn order. Initialize copies the battle's sorted unit list and builds the displayed list from
 * units that have not retreated; UpdateSlotDisp rebuilds that list. StartTurnChange starts
 * staggered moves. The move callbacks then shift icons one slot left, send the front icon to the
 * last displayed slot, rotate the unit list and call the stored finish callback. Long-pressing an
 * icon opens a unit sub-window that can request an interrupt through OnUnitInterrupt.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TurnWaitView : ViewController {
	/// <summary>
	/// Per-slot stagger delays, in seconds, for the left move, the up move and the move-in
	/// animation.
	/// </summary>
	const float FOOTER_CHARACTER_ANIMATION_MOVE_LEFT = 0.04f;
	const float FOOTER_CHARACTER_ANIMATION_MOVE_UP = 0.05f;
	const float FOOTER_CHARACTER_ANIMATION_MOVE_IN = 0.1f;

	[SerializeField]
	Transform rootView;
	[SerializeField]
	Transform parentView;

	[SerializeField]
	Prefab footerIconSlotPrefab;
	[SerializeField]
	Color deadColor;
	[SerializeField]
	Color formerColor;
	[SerializeField]
	Color latterColor;
	/// <summary>
	/// This collider is shown only while a turn-wait content is being dragged.
	/// </summary>
	[SerializeField]
	GameObject dragKillColldier;

	[SerializeField]
	Transform[] slots;

	private Battle battle;
	private BattleSceneGUIController battleSceneGUIController;

	private Animator animator;
	public Action<TurnWaitView, UnitController> OnUnitInterrupt;
	public Action OnShowSubWindow;
	/// <summary>
	/// Turn order, rotated in place by OnMoveInAction; dispUnitList is the subset that has not
	/// retreated, in the same order.
	/// </summary>
	private List<UnitController>units;
	private List<UnitController> dispUnitList;
	private Action onFinishedTurnChange;

	void Awake(){
		animator = rootView.gameObject.GetComponent<Animator>();
	}

	void Start(){
		dragKillColldier.SetActive(false);
	}

	public void Initialize(Battle battle, BattleSceneGUIController battleSceneGUIController) {
		this.battle = battle;
		this.battleSceneGUIController = battleSceneGUIController;

		// A copy is made so that the rotation in OnMoveInAction does not change the battle's own
		// list.
		units = new List<UnitController> (battle.turnFocus.sortedUnitList);
		CreateDisprayUnitList();

		// Existing icons are destroyed first so that running Initialize again does not stack
		// duplicate icons in a slot.
		foreach (var slot in slots) {
			FooterIconSlotController[] fisc = slot.GetComponentsInChildren<FooterIconSlotController> ();
			foreach (FooterIconSlotController f in fisc) {
				Destroy(f.gameObject);
			}
		}

		// One icon is created per unit, but only the first dispUnitList.Count icons get a
		// character; the rest keep their character icon hidden. Slot names are 1-based, so
		// slots[0] holds IconSlot1.
		for (int i = 0; i < units.Count; i++) {
			int slotNum = i + 1;

			GameObject baseObj = slots [i].gameObject;

			GameObject newSlot = NGUITools.AddChild (baseObj, footerIconSlotPrefab.gameObject);
			newSlot.name = ("IconSlot" + slotNum);

			UnitController uc = null;
			if (i < dispUnitList.Count) {
				uc = dispUnitList [i];
			}

			FooterIconSlotController fic = newSlot.GetComponent<FooterIconSlotController> ();
			fic.Initialize (this, slotNum);

			CharacterIconSlot cis = newSlot.GetComponentInChildren<CharacterIconSlot> ();

			if (uc != null) {
				UpdateCharacterIcon (uc, cis);
			} else {
				cis.gameObject.SetActive (false);
			}
		}
	}

	private void UpdateCharacterIcon(UnitController unitController, CharacterIconSlot characterIconSlot) {
		// Own units get the former frame and enemies get the latter frame.
		characterIconSlot.iconSlotMode = CharacterIconSlot.IconSlotMode.Battle;
		characterIconSlot.unitController = unitController;
		characterIconSlot.isShaded = unitController.unit.status.isStun;
		characterIconSlot.isShowPrefectureNameUI = true;
		characterIconSlot.isShowLatterFrame = unitController.isEnemy;
		characterIconSlot.isShowFormerFrame = !unitController.isEnemy;
		// A tap toggles skill standby only for the unit in focus; taps on other icons do nothing.
		characterIconSlot.onTap = (CharacterIconSlot slot) => {
			if (slot.unitController == SingletonMonoBehaviour<BattleController>.Instance.focusedUnit) {
				slot.unitController.ToggleSkillStandby();
			}
		};
		characterIconSlot.onLongPress = (CharacterIconSlot slot) => {
			ShowCharacterSubWindow(slot.unitController);
		};

		// The receiver is added at most once, because UpdateSlotDisp calls this again for the same
		// icon.
		if (characterIconSlot.GetComponent<BattleControllerRaycastReceiver> () == null){
			characterIconSlot.gameObject.AddComponent<BattleControllerRaycastReceiver> ();
		}
	}

	public void MoveCharacterList(bool isUp, Action onFinishedAnimation = null) {
		for (int i = 0; i < slots.Length; i++) {
			FooterIconSlotController fisc = slots[i].GetComponentInChildren<FooterIconSlotController> ();
			if(fisc != null && dispUnitList.Count > i)
			{
				// Each displayed icon starts 0.05 s after the one before it.
				fisc.UpdateViewByAppearingAnimation(isUp, i * FOOTER_CHARACTER_ANIMATION_MOVE_UP);
			}
		}

		if (onFinishedAnimation != null) {
			// Waits for the longer of the total stagger time and the footer fade length; e.g. 6
			// units give 0.3 s unless the fade is longer.
			float wait = dispUnitList.Count * FOOTER_CHARACTER_ANIMATION_MOVE_UP;
			float waitTime = wait > BattleBottomMenuView.FOOTER_ANIMATION_FADE_TIME_LENGTH ? wait : BattleBottomMenuView.FOOTER_ANIMATION_FADE_TIME_LENGTH;
			StartCoroutine(WaitAndCall(waitTime, () => {
				onFinishedAnimation();
			}));
		}
	}

	/// <summary>
	/// Positions are 1-based: the icon at position p sits in slots[p-1] and moves to slots[p-2].
	/// For example, position 3 moves from slots[2] to slots[1] and becomes position 2. Position 1
	/// and positions past the last slot are ignored, because the front icon leaves through
	/// OnMoveOutAction instead.
	/// </summary>
	public void OnMoveLeftAction(int position) {
		int newPos = position -1;

		if (newPos < 1) {
			return;
		}
		if (newPos >= slots.Length) {
			return;
		}

		FooterIconSlotController fisc =  slots[newPos].GetComponentInChildren<FooterIconSlotController> ();
		fisc.transform.parent = slots[newPos - 1].gameObject.transform;
		fisc.transform.localPosition = Vector3.zero;
		fisc.transform.localScale = Vector3.one;
		fisc.UpdatePosition (newPos);
	}
	
	public void OnMoveOutAction(GameObject currentCharacterObject) {
		// The front icon is reparented to the last displayed slot and then animated in.
		currentCharacterObject.transform.parent =  slots[dispUnitList.Count - 1];
		currentCharacterObject.GetComponent<FooterIconSlotController>().UpdateViewByMovingAnimation(true, FOOTER_CHARACTER_ANIMATION_MOVE_IN);
	}
	
	public void OnMoveInAction(GameObject currentCharacterObject) {
		// The arrived icon gets the last 1-based position, matching the slot it was moved to.
		currentCharacterObject.GetComponent<FooterIconSlotController>().UpdatePosition(dispUnitList.Count);

		// Moves the front unit to the back, repeating until a unit that has not retreated is at
		// the front; the loop ends only once such a unit is there.
		do {
			UnitController uc = units [0];
			units.RemoveAt (0);
			units.Add (uc);
		} while(units[0].unit.status.isRetreat);

		// The callback stored by StartTurnChange runs after the rotation is done.
		if(onFinishedTurnChange != null){
			onFinishedTurnChange();
		}
	}

	public void SwitchFocus(bool flag) {
		animator.SetBool("IsShowTrigger", flag);
	}

	/// <summary>
	/// The strip is shown only while the battle is in the Selecting state.
	/// </summary>
	public void UpdateViewOnStateChanged() {
		SwitchFocus(battle.state == Battle.State.Selecting);
	}

	public void UpdateSlotDisp(){
		CreateDisprayUnitList ();

		for (int i = 0; i < slots.Length; i++) {
			FooterIconSlotController fisc = slots[i].GetComponentInChildren<FooterIconSlotController> ();
			if(fisc != null)
			{
				CharacterIconSlot cis = slots[i].GetComponentInChildren<CharacterIconSlot>();
				// Slots past the displayed count have their icon hidden.
				if(i < dispUnitList.Count){
					cis.gameObject.SetActive(true);	
					UpdateCharacterIcon(dispUnitList [i], cis);
				}else if( cis != null){
					cis.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// This only stores the finish callback; it is invoked later from OnMoveInAction, not when
	/// these animations end.
	/// </summary>
	public void StartTurnChange(Action OnFinishedTurnChange = null){
		for (int i = 0; i < slots.Length; i++) {
			FooterIconSlotController fisc = slots[i].GetComponentInChildren<FooterIconSlotController> ();
			if(fisc != null && i < dispUnitList.Count)
			{
				fisc.UpdateViewByMovingAnimation(false, i * FOOTER_CHARACTER_ANIMATION_MOVE_LEFT);
			}
		}

		this.onFinishedTurnChange = OnFinishedTurnChange;

	}
	
	private void CreateDisprayUnitList(){
		dispUnitList = new List<UnitController> ();
		
		foreach(UnitController uc in units)
		{
			if(!uc.unit.status.isRetreat){
				dispUnitList.Add(uc);
			}
		}
	}
	
	public void UpdateFaintStatusView(UnitController unitController, float waitTime = 0f)
	{
		// Does nothing when the unit has retreated or is not in the list.
		TurnWaitSlot turnWaitSlot = GetTurnWaitSlot(unitController);
		if (turnWaitSlot != null)
		{
			turnWaitSlot.UpdateFaintStatus(unitController, waitTime);
		}
	}

	public void UpdateFaintLabel(UnitController unitController){
		// Always uses the front slot, whatever unit is passed in.
		TurnWaitSlot turnWaitSlot = slots[0].gameObject.GetComponent<TurnWaitSlot> ();
		turnWaitSlot.ShowFaintView ();
	}

	private TurnWaitSlot GetTurnWaitSlot(UnitController unitController)
	{
		// A unit is matched by side and by character entity id, so equal ids on opposite sides
		// stay distinct.
		int index = units.FindAll( (UnitController uc) => !uc.unit.status.isRetreat ).FindIndex( (UnitController uc) => {
			return uc.side == unitController.side && uc.unit.character.entityId == unitController.unit.character.entityId;
		});

		if (index < 0)
		{
			return null;
		}
		
		// Indexes slots by position among the visible units, retreated units left out.
		return slots[index].gameObject.GetComponent<TurnWaitSlot>();
	}

	private void OnDragTrigger(TurnWaitContentView contentViewController){
		if(OnUnitInterrupt != null){
			OnUnitInterrupt(this, contentViewController.unitController);
		}
	}

	private void OnDragEnter(){
		dragKillColldier.SetActive (true);
	}

	private void OnDragExit(){
		dragKillColldier.SetActive (false);
	}

	private void ShowCharacterSubWindow(UnitController unitController) {
		// Ignored outside the Selecting and WaitOtherPlayer states.
		if (battle.state != Battle.State.Selecting && battle.state != Battle.State.WaitOtherPlayer)
		{
			return;
		}

		if(OnShowSubWindow != null){
			OnShowSubWindow();
		}

		bool isInterruptButtonVisible = true;
		// No interrupt is offered for the unit already in focus or for a unit of the side that is
		// not acting.
		if(battle.turnFocus.focusedUnit == unitController || battle.side != unitController.side)
		{
			isInterruptButtonVisible = false;
		}
		
		// The sub-window callback maps its unit back to a controller before raising
		// OnUnitInterrupt.
		battleSceneGUIController.ShowUnitSubWindow(unitController, isInterruptButtonVisible, (UIUnitSubWindowController viewController) => {
			if(OnUnitInterrupt != null){
				OnUnitInterrupt(this, battle.GetUnitController(viewController.unit));
			}
		});
	}

	private IEnumerator WaitAndCall (float t, Action callback = null)
	{
		yield return new WaitForSeconds(t);
		if (callback != null) {
			callback ();
		}
	}
}
