/*
 * Shows and edits one party's member slots in a menu screen. Initialize copies the given party,
 * builds an icon slot under each PartyMemberController and draws the labels; UpdateWidget later
 * redraws from a fresh copy. Taps pick a party slot and a candidate character: when both are
 * chosen the member is replaced after a cost check, and tapping a second party slot while one is
 * selected swaps the two. Each edit goes through UpdatePartyModel, which sends the party with
 * UserPartyModel.UpdateParty in a coroutine, stores the returned copy in the user's parties and
 * redraws.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using ZaldeTia;

public class PartyMembersWidget : ViewController {

	/// <summary>
	/// Sentinel for selectPartyMemberIndex meaning no party slot is selected; selectPartyMember
	/// returns null for it.
	/// </summary>
	const int notSelectedIndex = -1;
	[SerializeField] UILabel partyNumberLabel;
	[SerializeField] UILabel leaderSkillNameLabel;
	[SerializeField] UILabel leaderSkillDetailLabel;
	[SerializeField] UIButton resetButton;
	[SerializeField] UIButton leaderSkillDetailButton;
	[SerializeField] PartyMemberController[] partyMembers;
	[SerializeField] Prefab characterIconSlotPrefab;
	[SerializeField] Prefab leaderSkillDetailPrefab;
	MenuSceneGUIController guiController;
	/// <summary>
	/// Index shared by party.partyMembers and the partyMembers controllers for the tapped party
	/// slot, or notSelectedIndex.
	/// </summary>
	int selectPartyMemberIndex = notSelectedIndex;
	PartyEditView partyEditView;
	/// <summary>
	/// Candidate chosen outside this widget through SelectCandidateIconSlot; a member change runs
	/// only once this and selectPartyMemberIndex are both set.
	/// </summary>
	CharacterIconSlot selectCandidateCharaIcon;
	System.Action onTapPartyIcon;
	System.Action<CharacterIconSlot> onLongPressPartyIcon;

	public UserPartyModel party {
		get;
		private set;
	}

	public UserCharacterModel selectPartyMember {
		get {
			if (selectPartyMemberIndex == notSelectedIndex) {
				return null;
			}
			// The member in the selected slot, which can itself be null when that slot is empty.
			return party.partyMembers[selectPartyMemberIndex];
		}
	}

	public void UpdateWidget(UserPartyModel party) {
		// Unity overloads == so a destroyed component compares equal to null; this returns early
		// when the widget was destroyed before the call arrives.
		if (this == null) {
			return;
		}
		// Working on a copy keeps local edits out of the caller's model until the server returns
		// an updated party.
		this.party = UserPartyModel.MakeCopy(party);
		UpdatePartyMemberWidget();
		UpdateVisual();
	}

	public void Initialize(
		UserPartyModel party,
		System.Action onTapPartyIcon,
		System.Action<CharacterIconSlot> onLongPressPartyIcon,
		MenuSceneGUIController guiController
	) {
		this.party = UserPartyModel.MakeCopy(party);
		this.onTapPartyIcon = onTapPartyIcon;
		this.onLongPressPartyIcon = onLongPressPartyIcon;
		this.guiController = guiController;
		// ChangeIconSlotDisplay reads statusSortMode from this parent view, so Initialize throws
		// before creating any slots if none is found.
		partyEditView = GetComponentInParent<PartyEditView>();
		if (partyEditView == null) {
			throw new UnityException("PartyEditView is Null");
		}
		InstantiateIconSlot();
		UpdateVisual();
	}

	void UpdateVisual() {
		// Party number 1 never gets an enabled reset button; other parties get one only when they
		// hold at least one member.
		if (party.party_number == 1) {
			resetButton.isEnabled = false;
		} else {
			resetButton.isEnabled = !party.isEmpty;
		}
		
		if (party.leader == null) {
			leaderSkillDetailButton.isEnabled = false;
		} else {
			leaderSkillDetailButton.isEnabled = true;
		}

		partyNumberLabel.text = party.party_number.ToString();
		
		if (party.leader == null ||
			party.leader.mstCharacter.mstCharacterLeaderSkill == null) {
			leaderSkillNameLabel.text = Localization.Format (LocalizationKey.LeaderSkillNotHaveName);
			leaderSkillDetailLabel.gameObject.SetActive (false);
		} else {
			leaderSkillNameLabel.text = party.leader.mstCharacter.mstCharacterLeaderSkill.name;
			leaderSkillDetailLabel.gameObject.SetActive (true);
			string convertString = party.leader.mstCharacter.mstCharacterLeaderSkill.description;
			// Descriptions of 21 or more characters are cut to the first 20 plus "...", so a
			// 25-character text shows as 23 characters; 20 or fewer show unchanged.
			if (convertString.Length >= 21) {
				convertString = convertString.Substring (0, 20) + "...";
			}
			leaderSkillDetailLabel.text = convertString;
		}
	}

	/// <summary>
	/// Runs once from Initialize: each controller gets a new icon slot anchored with zero margins
	/// to its game object, the current sort display, and a PartyMember for slot i with tap and
	/// long-press handlers bound back to this widget.
	/// </summary>
	void InstantiateIconSlot() {
		for (int i = 0; i < partyMembers.Length; i++) {
			CharacterIconSlot iconSlot = InstantiateView(partyMembers[i].gameObject, characterIconSlotPrefab.gameObject) as CharacterIconSlot;
			ViewController.SetAnchorsToWidget(iconSlot.GetComponent<UIWidget>(), partyMembers[i].gameObject, 0, 0, 0, 0);
			ChangeIconSlotDisplay(iconSlot);

			// Slots past the party's array or holding null get a PartyMember with no character,
			// still carrying index i so taps map to the right slot.
			if (party.partyMembers.Length <= i || party.partyMembers[i] == null) {
				partyMembers[i].Initialize(
					iconSlot, new PartyMember(false, false, i),
					p => { SelectPartyIconSlot(p); },
					p => { LongPressIconSlot(p); }
				);
			} else {
				partyMembers[i].Initialize(
					iconSlot, new PartyMember(
						party.IsLeader(party.partyMembers[i]), false,
						new Character(party.partyMembers[i]), i
					),
					p => { SelectPartyIconSlot(p); },
					p => { LongPressIconSlot(p); }
				);
			}
		}
	}

	/// <summary>
	/// Returns false to skip the server request. With both selections set, the total cost with the
	/// candidate in that slot must be between 0 and the user's cost_max, else a cost-over dialog is
	/// shown and nothing changes. A party is then sent only if full or completely empty, so a
	/// partly filled party stays local.
	/// </summary>
	bool TryPartyUpdate() {
		if (selectCandidateCharaIcon != null && selectPartyMemberIndex != notSelectedIndex) {
			var actual_cost = party.CalculateTotalCostOnChangeMember(selectPartyMemberIndex, selectCandidateCharaIcon.character.userCharacterModel);
			if (actual_cost < 0 || actual_cost > SingletonMonoBehaviour<GameController>.Instance.user.cost_max) {
				ConfirmDialog.Generate(guiController.navigationController, Localization.Format (LocalizationKey.ErrorMessagePartyCostOver), ConfirmDialog.ButtonStyle.Ok);
				return false;
			}

			party.ChangeMember(selectPartyMemberIndex, selectCandidateCharaIcon.character.userCharacterModel);
		}

		if (!party.isFull && !party.isEmpty) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Called after either kind of selection; once both are chosen it runs the update and then
	/// clears both selections whatever the update's outcome.
	/// </summary>
	void ChangeMember() {
		if (selectCandidateCharaIcon == null) {
			return;
		}

		if (selectPartyMemberIndex == notSelectedIndex) {
			return;
		}

		UpdatePartyModel();
		ResetSelectionPartyIcon();
		ResetSelectionCharacterIcon();
	}

	/// <summary>
	/// Tapping the selected slot itself is a no-op; when either slot is empty it returns without
	/// clearing the selection.
	/// </summary>
	void SwapMember(int swapSlot) {
		if (swapSlot == selectPartyMemberIndex) {
			return;
		}

		if (swapSlot < 0) {
			throw new UnityException("PartyMember.memberIndex out of range:" + swapSlot);
		}

		// The selected member is held in target so it survives the first ChangeMember overwriting
		// its slot.
		UserCharacterModel target = party.partyMembers[selectPartyMemberIndex];
		if (target == null) {
			return;
		}

		if (party.partyMembers[swapSlot] == null) {
			return;
		}
		party.ChangeMember(selectPartyMemberIndex, party.partyMembers[swapSlot]);
		party.ChangeMember(swapSlot, target);
		UpdatePartyModel();
		ResetSelectionPartyIcon();
	}

	/// <summary>
	/// A rejected update only redraws from the local party without contacting the server. With
	/// isBackButtonChangeLeader set no request is sent here either; BackButtonChangeLeader runs the
	/// same request as a coroutine that can be waited on.
	/// </summary>
	void UpdatePartyModel(bool isBackButtonChangeLeader = false) {
		if (TryPartyUpdate() == false) {
			UpdatePartyMemberWidget();
			UpdateVisual();
			return;
		}
		if (isBackButtonChangeLeader) {
			UpdatePartyMemberWidget();
			UpdateVisual();
		} else {
			StartCoroutine(UpdatePartyModelRequest());
		}
	}

	public IEnumerator BackButtonChangeLeader() {
		yield return StartCoroutine(UpdatePartyModelRequest());
	}

	public IEnumerator UpdatePartyModelRequest() {
		// The operation lock is held from before the request until a result arrives and released
		// before the result is applied.
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(gameObject);

		var isFinished = false;
		UserPartyModel updatedParty = null;
		HTTP error = null;
		UserPartyModel.UpdateParty(party,
			updateParty => {
				isFinished = true;
				updatedParty = updateParty;
				return true;
			},
			http => {
				// Only a 400 response ends the wait with an error; for any other failure the
				// handler returns true with isFinished still false, so the loop keeps waiting.
				if (http != null && http.response.StatusCode == 400) {
					isFinished = true;
					error = http;
					return false;
				}
				return true;
			});
		while (!isFinished) {
			yield return null;
		}

		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);

		if (updatedParty != null) {
			party = UserPartyModel.MakeCopy(updatedParty);
			var models = new List<UserPartyModel>();
			models.AddRange(SingletonMonoBehaviour<GameController>.Instance.user.parties);
			// party_number is 1-based, so party 3 replaces element 2 of a copied list, and the
			// user's parties array is replaced as a whole.
			models[party.party_number - 1] = party;
			SingletonMonoBehaviour<GameController>.Instance.user.parties = models.ToArray();
		} else if (error != null) {
			// The 400 body is parsed as HTTP.Error JSON and its message shown in an Ok dialog; the
			// local party keeps the edits that were not saved.
			var e = JsonConvert.DeserializeObject<HTTP.Error>(error.response.DataAsText);
			var message = e.error.message;
			ConfirmDialog.Generate(guiController.navigationController, message, ConfirmDialog.ButtonStyle.Ok);
		}

		UpdatePartyMemberWidget();
		UpdateVisual();
	}

	void LongPressIconSlot(PartyMemberController obj) {
		onLongPressPartyIcon(obj.characterIconSlot);
	}

	/// <summary>
	/// With a slot already selected, tapping it again deselects and tapping another swaps.
	/// Otherwise the tapped slot becomes selected, a pending candidate is applied, and
	/// onTapPartyIcon is invoked.
	/// </summary>
	void SelectPartyIconSlot(PartyMemberController partyMemberController) {
		if (selectPartyMemberIndex != notSelectedIndex) {
			if (selectPartyMemberIndex == partyMemberController.partyMember.memberIndex) {
				ResetSelectionPartyIcon();
			} else {
				SwapMember(partyMemberController.partyMember.memberIndex);
			}
			return;
		}

		ResetSelectionPartyIcon();

		selectPartyMemberIndex = partyMemberController.partyMember.memberIndex;
		partyMemberController.characterIconSlot.isSelected = true;
		ChangeMember();
		onTapPartyIcon();
	}

	/// <summary>
	/// Tapping the current candidate again deselects it; a new candidate replaces the old one and
	/// can complete a change if a party slot is already selected.
	/// </summary>
	public void SelectCandidateIconSlot(CharacterIconSlot iconSlot) {
		if (selectCandidateCharaIcon == iconSlot) {
			ResetSelectionCharacterIcon();
			return;
		}

		ResetSelectionCharacterIcon();

		selectCandidateCharaIcon = iconSlot;
		selectCandidateCharaIcon.isSelected = true;

		ChangeMember();
	}

	/// <summary>
	/// Refreshes each controller's PartyMember from the current party, reusing the icon slots made
	/// by InstantiateIconSlot.
	/// </summary>
	void UpdatePartyMemberWidget() {
		for (int i = 0; i < partyMembers.Length; i++) {
			// Slots beyond the party's member array, or with no member, get an empty entry so
			// every controller is redrawn.
			if (party.partyMembers.Length <= i || party.partyMembers[i] == null) {
				partyMembers[i].Initialize(new PartyMember(false, false, i));
				continue;
			}
			partyMembers[i].Initialize(
				new PartyMember(party.IsLeader(party.partyMembers[i]), false, new Character(party.partyMembers[i]), i)
			);
		}
	}

	/// <summary>
	/// ChangeIconSlotDisplay only turns one display flag on and never turns others off.
	/// </summary>
	public void UpdatePartyIconSlotLabel() {
		foreach (var iconController in partyMembers) {
			ChangeIconSlotDisplay(iconController.characterIconSlot);
		}
	}

	public void ChangeLeader(bool isBackButtonChangeLeader) {
		// A leader change is only made on a full party.
		if (!party.isFull) {
			return;
		}
		party.ChangeLeader();
		UpdatePartyModel(isBackButtonChangeLeader);
	}

	public void ResetSelectionPartyIcon() {
		if (selectPartyMemberIndex == notSelectedIndex) {
			return;
		}

		// Clears the highlight on the controller at the selected index before forgetting the
		// index.
		partyMembers[selectPartyMemberIndex].characterIconSlot.isSelected = false;
		selectPartyMemberIndex = notSelectedIndex;
	}

	public void ResetSelectionCharacterIcon() {
		if (selectCandidateCharaIcon == null) {
			return;
		}
		selectCandidateCharaIcon.isSelected = false;
		selectCandidateCharaIcon = null;
	}

	public void OnClickPartyResetButton() {
		// Party id 1 cannot be reset; after Reset the update is sent because an empty party passes
		// the full-or-empty check.
		if (party.id == 1) { return; }

		//全部リセットする
		party.Reset();
		UpdatePartyModel();
	}

	public void OnClickLeaderSkillDetailButton() {
		if (party.leader == null) { return; }
		// The dialog is created on the navigation controller and given the leader model to show.
		var leaderSkillDetailDialog = guiController.navigationController.InstantiateView(leaderSkillDetailPrefab) as MenuLeaderSkillDialog;
		leaderSkillDetailDialog.Initalize(party.leader);
		leaderSkillDetailDialog.Show();
	}

	public void ChangeIconSlotDisplay(CharacterIconSlot iconSlot) {
		// Four sort modes share the level display; any other mode leaves the slot unchanged.
		switch (partyEditView.statusSortMode) {
			case StatusSortMode.Type:
			case StatusSortMode.Prefectures:
			case StatusSortMode.Level:
			case StatusSortMode.GetOrder:
				iconSlot.isShowLevel = true;
				break;
			case StatusSortMode.Hp:
				iconSlot.isShowHp = true;
				break;
			case StatusSortMode.Attack:
				iconSlot.isShowAttack = true;
				break;
			case StatusSortMode.Defence:
				iconSlot.isShowDefence = true;
				break;
			case StatusSortMode.Move:
				iconSlot.isShowMove = true;
				break;
			case StatusSortMode.Rarity:
				iconSlot.isShowRarityIcon = true;
				break;
			case StatusSortMode.Cost:
				iconSlot.isShowCost = true;
				break;
			default:
				break;

		}
	}
}
