/*
 * Shows up to three character icons for a stage's character events and dims each one the player
 * has not cleared. Initialize looks up the player's record for the stage, using the event lookup
 * for event stages. It builds one icon slot per parent widget, on the first call only. It then
 * fills slots 0 to 2 from the stage's three event ids and hides any slot whose id is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventCharactersWidget : ViewController {

	[SerializeField]
	private UIWidget[] iconSlotParents;
	
	[SerializeField]
	private Prefab characterIconSlotPrefab;

	private MstStage mstStage;

	private UserStagesModel userStage;
	
	private bool isInitialized;

	private List<CharacterIconSlot> characterIconSlots = new List<CharacterIconSlot>();

	public void Initialize(MstStage mstStage) {
		this.mstStage = mstStage;
		// Event stages and normal stages use different finders. Either finder may return null, and
		// UpdateVisual treats a null record as nothing cleared, so every shown icon is shaded.
		if (mstStage.mst_stage_event_id.HasValue) {
			this.userStage = UserStagesModel.FindByMstStageID_Event(mstStage.id);
		} else {
			this.userStage = UserStagesModel.FindByMstStageID(mstStage.id);
		}
		SetUpIcons();
		UpdateVisual();
	}

	private void SetUpIcons() {
		// Slots are created once, so a repeated Initialize call reuses the same icons and only
		// refreshes them.
		if (!this.isInitialized) {
			int i = 0;
			foreach(UIWidget parent in this.iconSlotParents) {
				CharacterIconSlot icon = InstantiateView(parent.gameObject, this.characterIconSlotPrefab.gameObject) as CharacterIconSlot;
				// Prefixing the index, e.g. "0_", gives each instance a distinct name.
				icon.gameObject.name = i.ToString() + "_" + icon.gameObject.name;
				ViewController.SetAnchorsToWidget(this.iconSlotParents[i], icon.gameObject, 0, 0, 0, 0);
				this.characterIconSlots.Add(icon);
				i++;
			}
		}
		this.isInitialized = true;
	}

	private void UpdateVisual() {
		// Slot indexes 0 to 2 require at least three entries in iconSlotParents.
		if (this.mstStage.mst_stage_character_event1_id.HasValue) {
			UpdateCharaIcon(this.characterIconSlots[0], this.mstStage.mst_stage_character_event1_id, this.userStage == null || !this.userStage.character_event1_cleared);
		} else {
			UpdateCharaIcon(this.characterIconSlots[0], null);
		}
		if (this.mstStage.mst_stage_character_event2_id.HasValue) {
			UpdateCharaIcon(this.characterIconSlots[1], this.mstStage.mst_stage_character_event2_id, this.userStage == null || !this.userStage.character_event2_cleared);
		} else {
			UpdateCharaIcon(this.characterIconSlots[1], null);
		}
		if (this.mstStage.mst_stage_character_event3_id.HasValue) {
			UpdateCharaIcon(this.characterIconSlots[2], this.mstStage.mst_stage_character_event3_id, this.userStage == null || !this.userStage.character_event3_cleared);
		} else {
			UpdateCharaIcon(this.characterIconSlots[2], null);
		}
	}

	private void UpdateCharaIcon(CharacterIconSlot icon, int? eventID, bool shaded = true) {
		if (!eventID.HasValue) {
			icon.gameObject.SetActive(false);
			return;
		}
		icon.gameObject.SetActive(true);
		MstStageCharacterEvent mstEvent = MstStageCharacterEvent.FindByID(eventID.Value);
		// The group id must have a value here, and only the first character of the group is shown.
		MstCharacter[] mstCharacter = MstCharacter.FindByGroupID(mstEvent.mst_character_group_id.Value);
		icon.character = new Character(mstCharacter[0]);
		icon.isShaded = shaded;
	}

}
