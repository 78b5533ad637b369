/*
 * Drives the game as a player would, through PlayerSession taps named "View.Method" against a
 * local game server, and checks both the screens shown and the accounts the server stores. Each
 * test gets its own session, which is disposed afterwards, and Me looks up the store's account for
 * this device's Udid. Opened captures the URLs the game opens by listening to the log. The tests
 * cover the main tutorial with its check points, the takeover keyword, contact mails, coupon codes
 * and the other menu's help pages.
 */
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

	public void Dispose() { session.Dispose(); }

	/// <summary>
	/// Single throws unless exactly one stored account belongs to this device, so every use of Me
	/// also asserts that.
	/// </summary>
	Account Me { get { return session.Store.Accounts.Values.Single(a => a.vendor_id == BundleInfo.Udid); } }

	/// <summary>
	/// Returns null when no such object exists, which the Assert.Null checks rely on.
	/// </summary>
	static T Shown<T>() where T : Object { return Object.FindObjectOfType<T>(); }

	[Fact]
	public void MainTutorialRunsFromTheAgreementToTheMenuAndItsLaterStepsShowOnce()
	{
		Player.Start();
		Assert.True(Player.RunUntilIdle(), Player.Busy());
		// With no server listening the sign-in's error dialog offers a retry, which carries the sign-in on.
		session.server.StopAsync().GetAwaiter().GetResult();
		Player.Tap("TitleMainView.OnClickOnlineStartButton");
		Assert.True(EngineHost.RunUntil(() => Shown<ErrorMessageDialog>() != null, 3000), Player.Screen());
		// Builds a new server on the stopped one's first URL, so the retry from the error dialog
		// reaches the same address.
		session.server = GameServer.Build(new[] { "--urls", session.server.Urls.First() });
		session.server.StartAsync().GetAwaiter().GetResult();
		PlayerSession.Tap("ErrorMessageDialog.OnClickRetryButton", "AgreementDialog.OnClickAgreeButton", "TutorialSlideShowView.OnClickNextButton",
			"TutorialAreaSelectView.OnClickKantoButton", "TutorialPrefectureButton.OnClickPrefectureButton", "TutorialLeaderSelectView.OnClickOKButton",
			"TutorialLeaderConfirmView.OnClickYesButton");
		// Confirming the leader leaves the account at check point 10.
		Assert.Equal(10, Me.tutorial_status_id);
		// Kanto's first prefecture and its first character, as the server stores them.
		Assert.Equal((int)Prefecture.Tokyo, Me.mst_prefecture_id);
		// The leader's character comes from the prefecture that was picked.
		Assert.Equal(Me.mst_prefecture_id, MstCharacter.FindByID(session.Store.Leader(Me).mst_character_id).mst_prefecture_id);

		// The selection's end hands the tutorial battle its party and the tutorial's helper; the computer plays it (auto battle).
		PlayerPrefs.SetInt("BattleAutoEnable", 1);
		PlayerSession.Tap("TutorialSlideShowView.OnClickNextButton");
		// Player.Screen gives the loaded level, then its open views in order, numbered from 0.
		Assert.Equal("Battle: 0_TutorialDescriptionDialog(Clone)", Player.Screen());
		var setting = GameController.Instance.battleSetting;
		Assert.Equal(Me.parties[0].user_character1_id, setting.formerPartyModel.user_character1_id);
		Assert.Equal(Mst.Instance.mstTutorials[0].helper_mst_character_id, setting.formerHelper.leader_character.mst_character_id);
		Assert.Equal(3, setting.stageSetting.mapSettings.Length);
		// It starts when its description dialog is closed, and the player waits for it to play itself to its result.
		Assert.Equal(Battle.State.StartStep, BattleController.Instance.state);
		PlayerSession.Tap("TutorialDescriptionDialog.OnClickOKButton");

		// The battle's end is check point 20, and it leaves no battle to resume; from its result the menu offers the tutorial gacha, then the name.
		Assert.Equal("Result: 0_QuestResultView(Clone) > 1_LevelupResultDialog(Clone)", Player.Screen());
		Assert.Equal(20, Me.tutorial_status_id);
		Assert.False(File.Exists(Application.persistentDataPath + "/progress.dat"));
		PlayerSession.Tap("LevelupResultDialog.OnTapView", "QuestResultView.OnTapView");
		Assert.Equal("Menu: 0_MenuHomeView(Clone) > 1_TutorialSlideShowView(Clone)", Player.Screen());
		PlayerSession.Tap("TutorialSlideShowView.OnClickNextButton", "TutorialGachaItemView.OnClickDrawButton");
		// Drawing the tutorial gacha moves the account to check point 30.
		Assert.Equal(30, Me.tutorial_status_id);
		Assert.Equal("Gacha: 0_UnitGetView(Clone)", Player.Screen());
		PlayerSession.Tap("UnitGetView.OnUnitTap", "CharacterDetailView.OnClickBackButton", "TutorialNameInputView.OnClickOKButton");
		// Pressing OK with no name shows the empty-name message, and the check point stays at 30.
		Assert.Contains(Shown<TutorialNameInputView>().GetComponentsInChildren<UILabel>(), l => l.text == Localization.Format(LocalizationKey.TutorialPlayerNameEmpty));
		Assert.Equal(30, Me.tutorial_status_id);
		// A tap with "=" sets the named input to the text after it before the next tap.
		PlayerSession.Tap("TutorialNameInputView.playerNameInput=Taro", "TutorialNameInputView.OnClickOKButton");
		Assert.Equal(40, Me.tutorial_status_id);
		Assert.Equal("Taro", Me.name);
		Assert.StartsWith("Menu: 0_MenuHomeView(Clone)", Player.Screen());

		// The later steps: each screen's description shows the first time it opens.
		PlayerSession.CloseDayDialogs();
		PlayerSession.Tap("FooterView.onClickCharacterButton", "CharacterMainView.OnCharacterPartyEditButtonClick", "TutorialDescriptionDialog.OnClickOKButton",
			"PartyEditView.OnClickPositionEditButton", "TutorialDescriptionDialog.OnClickOKButton");
		// Dismissing the party-edit and position-edit descriptions sets both of the account's
		// flags.
		Assert.True(Me.tutorial_party_status && Me.tutorial_position_status);
		PlayerSession.Tap("FooterView.onClickCharacterButton", "CharacterMainView.OnCharacterPartyEditButtonClick");
		// On the second visit no description opens, because the flag is already set.
		Assert.Null(Shown<TutorialDescriptionDialog>());
	}

	// Every URL the game hands to the device's browser or mailer while the action runs.
	static string[] Opened(Action action)
	{
		var urls = new System.Collections.Generic.List<string>();
		// The game's OpenURL appears as a log line, and Substring(21) cuts off the 21 characters
		// of "Application.OpenURL: ", leaving only the URL.
		Application.LogCallback log = (text, stack, type) => { if (text.StartsWith("Application.OpenURL: ")) urls.Add(text.Substring(21)); };
		Application.logMessageReceived += log;
		// The handler is removed in finally, so a failing action leaves no listener behind for
		// later tests.
		try { action(); }
		finally { Application.logMessageReceived -= log; }
		return urls.ToArray();
	}

	[Fact]
	public void TakeoverKeywordMadeInTheMenuSignsANewInstallInToTheFirstAccount()
	{
		session.StartAtHome("npc-1001");
		// first keeps the store's own Account object, so the later asserts see the server's
		// changes to it.
		var first = Me;
		PlayerSession.Tap("FooterView.onClickOtherButton", "OtherMenuDialog.OnClickPhoneChangeButton");
		// With no keyword yet the dialog opens to make one, with no error.
		Assert.Null(Shown<ErrorMessageDialog>());
		PlayerSession.Tap("DataTakeoverDialog.passwordInput=secret1", "DataTakeoverDialog.InputComplete", "DataTakeoverDialog.OnClickSendButton", "ConfirmDialog.OnClickOkButton");
		Assert.Equal("secret1", first.takeoverWord);
		// A second send with a keyword already set changes it instead of making a new one.
		PlayerSession.Tap("DataTakeoverDialog.passwordInput=secret2", "DataTakeoverDialog.OnClickSendButton");
		Assert.Equal(Localization.Format(LocalizationKey.TakeoverKeyChangeComplete), Shown<ConfirmDialog>().content);
		Assert.Equal("secret2", first.takeoverWord);

		// A new install: its title's takeover with the code and a wrong, then the right keyword.
		EngineHost.Reset();
		// Deleting the stored device id makes the next start a new install with its own Udid.
		File.Delete(Path.Combine(Environment.GetEnvironmentVariable("GAME_DATA_DIR"), "device-id.txt"));
		Player.Start();
		Assert.True(Player.RunUntilIdle(), Player.Busy());
		PlayerSession.Tap("TitleMainView.OnClickDataTakeoverButton");
		PlayerSession.Tap("DataTakeoverDialog.passcodeInput=" + first.code);
		PlayerSession.Tap("DataTakeoverDialog.passwordInput=secret1", "DataTakeoverDialog.InputComplete", "DataTakeoverDialog.OnClickSendButton");
		// The old keyword is refused, and the account stays with its original vendor_id.
		Assert.Equal(Localization.Format(LocalizationKey.TakeoverConflict), Shown<ConfirmDialog>().content);
		Assert.Equal("npc-1001", first.vendor_id);
		PlayerSession.Tap("ConfirmDialog.OnClickOkButton");
		PlayerSession.Tap("DataTakeoverDialog.passwordInput=secret2", "DataTakeoverDialog.OnClickSendButton");
		Assert.Equal(Localization.Format(LocalizationKey.TakeoverComplete), Shown<ConfirmDialog>().content);
		// The right keyword moves the account to this install's Udid.
		Assert.Equal(BundleInfo.Udid, first.vendor_id);
		PlayerSession.Tap("ConfirmDialog.OnClickOkButton", "TitleMainView.OnClickOnlineStartButton");
		// Starting online now signs in as the taken-over account and reaches the menu.
		Assert.Equal(first.id, GameController.Instance.user.id);
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void ContactMailCarriesTheUsersCodeFromTheTitleAndTheMenu()
	{
		session.StartAtTitle("npc-1001");
		PlayerSession.Tap("TitleMainView.OnClickContactButton");
		// Single also asserts that the tap opened exactly one URL.
		var mail = Opened(() => PlayerSession.Tap("MailLinkDialog.OnClickOtherButton")).Single();
		Assert.StartsWith("mailto:support@mail.example?subject=", mail);
		// The body holds the ID label followed by the user's code and a line break. The raw URL
		// has no line break, so the body is percent-encoded.
		Assert.Contains(Localization.Format(LocalizationKey.UserInfo_ID) + Me.code + "\n", Uri.UnescapeDataString(mail));
		Assert.DoesNotContain("\n", mail);

		PlayerSession.Tap("TitleMainView.OnClickOnlineStartButton");
		PlayerSession.CloseDayDialogs();
		PlayerSession.Tap("FooterView.onClickOtherButton", "OtherMenuDialog.OnClickInquiryButton");
		mail = Opened(() => PlayerSession.Tap("MailLinkMainView.OnClickDiamondInformButton")).Single();
		Assert.StartsWith("mailto:support@inquiry.example?subject=", mail);
		// The menu's mail carries the code readably even without unescaping.
		Assert.Contains(Me.code, mail);
		Assert.DoesNotContain("\n", mail);
	}

	[Fact]
	public void CouponCodeCreditsItsRewardAndAnUnknownOneGetsTheServersMessage()
	{
		session.StartAtHome("npc-1001");
		// Both diamond kinds are summed, so the reward counts whichever one it is credited to.
		int diamonds = Me.diamond + Me.free_diamond;
		PlayerSession.Tap("FooterView.onClickOtherButton", "OtherMenuDialog.OnClickCodeInputButton");
		PlayerSession.Tap("CodeInputView.codeInput=NOPE", "CodeInputView.OnClickCodeSendButton");
		// An unknown code shows the server's message text as it is.
		Assert.Equal("This coupon code is not valid.", Shown<ConfirmDialog>().content);
		PlayerSession.Tap("ConfirmDialog.OnClickOkButton");
		PlayerSession.Tap("CodeInputView.codeInput=WELCOME2026", "CodeInputView.OnClickCodeSendButton");
		Assert.Equal(Localization.Format(LocalizationKey.SuccessInputCodeSend), Shown<ConfirmDialog>().content);
		Assert.Equal(diamonds + 10, Me.diamond + Me.free_diamond);

		// In closed-beta mode the other menu offers no code input.
		PlayerSession.Tap("ConfirmDialog.OnClickOkButton", "FooterView.onClickOtherButton");
		// The button is active before the flag changes, so the later false comes from closed-beta
		// mode alone.
		Assert.True(Shown<OtherMenuDialog>().transform.Find("codeInputButton").gameObject.activeSelf);
		ServerConfig.ClosedBetaMode = true;
		try
		{
			// The menu is closed and reopened so that it reads the flag again.
			PlayerSession.Tap("OtherMenuDialog.OnClickCloseButton", "FooterView.onClickOtherButton");
			Assert.False(Shown<OtherMenuDialog>().transform.Find("codeInputButton").gameObject.activeSelf);
		}
		finally { ServerConfig.ClosedBetaMode = false; }
	}

	[Fact]
	public void AreaIntroductionHelpAndCreditsOpen()
	{
		session.StartAtHome("npc-1001");
		PlayerSession.Tap("FooterView.onClickOtherButton", "OtherMenuDialog.OnClickAreaIntroduceButton", "AreaIntroduceDialog.DetailButtonTapped");
		Assert.NotNull(Shown<AreaIntroduceDetailDialog>());
		PlayerSession.Tap("AreaIntroduceDetailDialog.CloseButtonTapped", "AreaIntroduceDialog.CloseButtonTapped");
		Assert.Null(Shown<AreaIntroduceDialog>());

		PlayerSession.Tap("FooterView.onClickOtherButton", "OtherMenuDialog.OnClickCreditButton");
		// The credits page opens in the web view at the server's base URL.
		Assert.Equal(ServerConfig.ServerBaseUrl + "/top/credit", Shown<WebViewObject>().url);
		PlayerSession.Tap("WebViewDialog.OnClickCloseButton", "FooterView.onClickOtherButton", "OtherMenuDialog.OnClickPhoneChangeButton", "DataTakeoverDialog.OnClickHelpButton");
		Assert.Equal(ServerConfig.ServerBaseUrl + "/top/help#data_transfer", Shown<WebViewObject>().url);
	}
}
