using System;
using System.IO;
using System.Linq;
using GamePlayer;
using GameServerStub;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The title's and the tutorial's jobs, and the other menu's small ones, as a player taps them.
[Collection("Engine")]
public class TitleJobTests : IDisposable
{
	readonly PlayerSession session = new PlayerSession();
	readonly string otherDevice = Path.Combine(Path.GetTempPath(), "other-device-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		session.Dispose();
		try { Directory.Delete(otherDevice, true); } catch (IOException) { }
	}

	Store Store { get { return (Store)session.server.Services.GetService(typeof(Store)); } }

	Account Me { get { return Store.Accounts.Values.Single(a => a.vendor_id == BundleInfo.Udid); } }

	static T Shown<T>() where T : Object { return Object.FindObjectOfType<T>(); }

	static void Type(string typeDotFieldIsText)
	{
		Keyboard.Type(typeDotFieldIsText);
		Assert.True(Player.RunUntilIdle(), Player.Busy());
	}

	[Fact]
	public void MainTutorialRunsFromTheAgreementToTheMenuAndItsLaterStepsShowOnce()
	{
		Player.Start();
		Assert.True(Player.RunUntilIdle(), Player.Busy());
		PlayerSession.Tap("TitleMainView.OnClickOnlineStartButton", "AgreementDialog.OnClickAgreeButton", "TutorialSlideShowView.OnClickNextButton",
			"TutorialAreaSelectView.OnClickKantoButton", "TutorialPrefectureButton.OnClickPrefectureButton", "TutorialLeaderSelectView.OnClickOKButton",
			"TutorialLeaderConfirmView.OnClickYesButton");
		Assert.Equal(10, Me.tutorial_status_id);

		// The selection's end hands the tutorial battle its party and the tutorial's helper.
		Player.Tap("TutorialSlideShowView.OnClickNextButton");
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Load", 3000), Player.Screen());
		var setting = GameController.Instance.battleSetting;
		Assert.Equal(Me.parties[0].user_character1_id, setting.formerPartyModel.user_character1_id);
		Assert.Equal(Mst.Instance.mstTutorials[0].helper_mst_character_id, setting.formerHelper.leader_character.mst_character_id);

		// From the battle's end (check point 20): the tutorial gacha, then the name.
		Store.TutorialStep(Me, new System.Collections.Generic.Dictionary<string, Microsoft.Extensions.Primitives.StringValues> { ["check_point"] = "20" });
		EngineHost.Reset();
		Player.Start();
		Assert.True(Player.RunUntilIdle(), Player.Busy());
		PlayerSession.Tap("TitleMainView.OnClickOnlineStartButton", "TutorialSlideShowView.OnClickNextButton", "TutorialGachaItemView.OnClickDrawButton");
		Assert.Equal(30, Me.tutorial_status_id);
		Assert.Equal("Gacha: 0_UnitGetView(Clone)", Player.Screen());
		PlayerSession.Tap("UnitGetView.OnUnitTap", "CharacterDetailView.OnClickBackButton", "TutorialNameInputView.OnClickOKButton");
		Assert.Contains(Shown<TutorialNameInputView>().GetComponentsInChildren<UILabel>(), l => l.text == Localization.Format(LocalizationKey.TutorialPlayerNameEmpty));
		Assert.Equal(30, Me.tutorial_status_id);
		Type("TutorialNameInputView.playerNameInput=Taro");
		PlayerSession.Tap("TutorialNameInputView.OnClickOKButton");
		Assert.Equal(40, Me.tutorial_status_id);
		Assert.Equal("Taro", Me.name);
		Assert.StartsWith("Menu: 0_MenuHomeView(Clone)", Player.Screen());

		// The later steps: each screen's description shows the first time it opens.
		PlayerSession.CloseDayDialogs();
		PlayerSession.Tap("FooterView.onClickCharacterButton", "CharacterMainView.OnCharacterPartyEditButtonClick", "TutorialDescriptionDialog.OnClickOKButton",
			"PartyEditView.OnClickPositionEditButton", "TutorialDescriptionDialog.OnClickOKButton",
			"FooterView.onClickCharacterButton", "CharacterMainView.OnCharacterCompositionButtonClick", "TutorialDescriptionDialog.OnClickOKButton",
			"FooterView.onClickCharacterButton", "CharacterMainView.OnCharacterEvolutionButtonClick", "TutorialDescriptionDialog.OnClickOKButton");
		Assert.True(Me.tutorial_party_status && Me.tutorial_position_status && Me.tutorial_composition_status && Me.tutorial_evolution_status);
		PlayerSession.Tap("FooterView.onClickCharacterButton", "CharacterMainView.OnCharacterPartyEditButtonClick");
		Assert.Null(Shown<TutorialDescriptionDialog>());
	}
}
