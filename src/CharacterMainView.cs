/*
 * Acts as the character menu hub. Each button plays the confirm sound, sets
 * guiController.onTransitionView to the target view's show method, and calls ChangeView with a
 * setup callback and a teardown callback. Initialize only refreshes the campaign balloon for the
 * composition great-success campaign. The party edit flow also keeps the last viewed full party
 * index in PlayerPrefs under LastViewedActiveParty, and resets non-full parties when that view
 * closes.
 */
using System;
using UnityEngine;
using ZaldeTia;

public class CharacterMainView : MenuNavigationView
{
	public MenuSceneGUIController guiController;

	[SerializeField]
	CampaignBalloonController campaignBalloon;

	public void Initialize ()
	{
		CampaignUtil.UpdateBalloonVisualForCommon (campaignBalloon, CampaignUtil.CampaignKind.CompositionGreatSuccess, true);
	}

	/// <summary>
	/// Opens party edit view
	/// </summary>
	public void OnCharacterPartyEditButtonClick ()
	{
		SeManager.instance.PlaySound (SeManager.SeType.se_ui_yes);

		guiController.onTransitionView = guiController.ShowPartyEditView;
		guiController.ChangeView(n => {
			PartyEditView view = n as PartyEditView;
			// Reopens on the stored party index, or 0 when nothing was stored yet.
			int lastActiveParty = PlayerPrefs.GetInt ("LastViewedActiveParty", 0);
			view.ScrollToSpecifiedParty (lastActiveParty, false);
		}, n => {

			// Save last viewed active party number to player prefs
			PartyEditView view = n as PartyEditView;
			int showPartyNum = view.showPartyWidgetNum;
			// Only an index inside the user's parties array is handled; with 5 parties, that is 0
			// through 4.
			if (0 <= showPartyNum && showPartyNum <= SingletonMonoBehaviour<GameController>.Instance.user.parties.Length - 1) {

				// Store view number to player pref if the party is full
				UserPartyModel party = SingletonMonoBehaviour<GameController>.Instance.user.parties [showPartyNum];
				if (party != null) {

					// A full party becomes the stored index. A non-full party that was the stored
					// one resets it to 0, so the next open does not land on it.
					if (party.isFull) {
						UnityEngine.PlayerPrefs.SetInt ("LastViewedActiveParty", showPartyNum);
					} else if (showPartyNum == UnityEngine.PlayerPrefs.GetInt ("LastViewedActiveParty", 0)) {
						UnityEngine.PlayerPrefs.SetInt ("LastViewedActiveParty", 0);
					}
				}

				// Reset parties that are not full
				foreach (UserPartyModel partyModel in SingletonMonoBehaviour<GameController>.Instance.user.parties) {
					if (partyModel != null && !partyModel.isFull) {
						partyModel.Reset ();
					}
				}
			}

			// The view is destroyed in every case, whether or not the index was in range.
			UnityEngine.Object.Destroy(n.gameObject);
		}, false);
	}
	
	/// <summary>
	/// Opens composition edit view
	/// </summary>
	public void OnCharacterCompositionButtonClick ()
	{
		SeManager.instance.PlaySound (SeManager.SeType.se_ui_yes);
		guiController.onTransitionView = guiController.ShowUnitCompositionView;
		guiController.ChangeView (
			n => {
				// The composition and evolution views each show their tutorial description dialog
				// on entry, and both are destroyed on exit.
				UnitCompositionView ucv = n as UnitCompositionView;
				ucv.ShowTutorialDescriptionDialog();
			},
			n => {
				UnityEngine.Object.Destroy(n.gameObject);
			},
			false
		);
	}

	
	/// <summary>
	/// Open evolution edit view
	/// </summary>
	public void OnCharacterEvolutionButtonClick ()
	{
		SeManager.instance.PlaySound (SeManager.SeType.se_ui_yes);
        guiController.onTransitionView = guiController.ShowUnitEvolutionView;
		guiController.ChangeView (
			n => {
				UnitEvolutionView uev = n as UnitEvolutionView;
				uev.ShowTutorialDescriptionDialog();
			},
			n => {
				UnityEngine.Object.Destroy(n.gameObject);
			},
			false
		);
	}

	/// <summary>
	/// Opens character sale edit view
	/// </summary>
	public void OnCharacterSaleButtonClick ()
	{
		SeManager.instance.PlaySound (SeManager.SeType.se_ui_yes);
        guiController.onTransitionView = guiController.ShowUnitSaleView;
        // No setup callback is passed for the sale and list views; UnitSaleView, for one,
        // initializes itself from Start.
        guiController.ChangeView(null, n => {
			UnityEngine.Object.Destroy (n.gameObject);
		}, false);
	}

	/// <summary>
	/// Opens character list
	/// </summary>
	public void OnCharacterListButtonClick ()
	{
		SeManager.instance.PlaySound (SeManager.SeType.se_ui_yes);
        guiController.onTransitionView = guiController.ShowCharacterListView;
        guiController.ChangeView(null, n => {
			UnityEngine.Object.Destroy (n.gameObject);
		}, false);
	}
}
