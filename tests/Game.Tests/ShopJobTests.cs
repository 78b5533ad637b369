using System;
using System.Linq;
using System.Reflection;
using GamePlayer;
using Xunit;
using Object = UnityEngine.Object;

// The shop's jobs from the menu's header, as a player past the tutorial taps them.
[Collection("Engine")]
public class ShopJobTests : IDisposable
{
	readonly PlayerSession session = new PlayerSession();
	readonly GameServerStub.Account me;

	public ShopJobTests()
	{
		var store = session.Store;
		me = store.Accounts.Values.Single(a => a.vendor_id == "npc-1001");
	}

	public void Dispose()
	{
		GoogleIAB.TestPurchaseSucceeds = false;
		Environment.SetEnvironmentVariable("GAME_STORE_KEY", null);
		session.Dispose();
	}

	[Fact]
	public void RecoveriesAndTheBoxExtensionSpendDiamonds()
	{
		// Points spent just now, a box over its limit and diamonds for three uses (the day's login bonus already had).
		me.action_point = me.battle_point = 0;
		me.logged_in_at = DateTime.UtcNow;
		me.action_point_updated_at = me.battle_point_updated_at = DateTime.Now;
		me.character_max = me.characters.Count - 1;
		me.diamond = 0;
		me.free_diamond = 15;
		session.StartAtHome("npc-1001");
		PlayerSession.Tap("HeaderView.OnClickAddDiamondButton", "ShopMainView.OnClickRecoverActionPointButton", "ConfirmDialog.OnClickYesButton",
			"ConfirmDialog.OnClickOkButton", "ShopMainView.OnClickRecoverBattlePointButton", "ConfirmDialog.OnClickYesButton", "ConfirmDialog.OnClickOkButton");
		Assert.Equal(me.action_point_max, GameController.Instance.user.NowActionPoint());
		Assert.Equal(me.battle_point_max, GameController.Instance.user.NowBattlePoint());
		// A recovery the server refuses (the points are full) shows its error alone.
		PlayerSession.Tap("ShopMainView.OnClickRecoverBattlePointButton", "ConfirmDialog.OnClickYesButton");
		Assert.Equal(Localization.Format(LocalizationKey.ShopApiErrorDetail), Object.FindObjectsOfType<ConfirmDialog>().Single().content);
		PlayerSession.Tap("ConfirmDialog.OnClickOkButton");

		// A draw with the box over its limit offers the extension.
		PlayerSession.Tap("FooterView.onClickGachaButton", "GachaItemView.OnClickSingleDrawButton", "CharacterHaveLimitDialog.OnClickLimitExtention",
			"ConfirmDialog.OnClickYesButton", "ConfirmDialog.OnClickOkButton");
		Assert.Equal(me.characters.Count + 4, me.character_max);
		Assert.Equal(0, me.diamond + me.free_diamond);

		// With no diamonds left the shop's own message says so, and the server is not asked.
		PlayerSession.Tap("HeaderView.OnClickAddDiamondButton", "ShopMainView.OnClickCharacterSpaceUpButton", "ConfirmDialog.OnClickYesButton");
		Assert.Equal(Localization.Get(LocalizationKey.ShortageDiamondDetail), Object.FindObjectOfType<ConfirmDialog>().content);
		Assert.Equal(me.characters.Count + 4, me.character_max);
	}

	[Fact]
	public void DiamondPurchaseIsRefusedUnpaidAndCreditedWhenTheStorePays()
	{
		session.StartAtHome("npc-1001");
		int diamonds = me.diamond + me.free_diamond;
		PlayerSession.Tap("HeaderView.OnClickDiamondPurchaseButton", "DiamondPurchaseButton.OnClickPurchase");
		Assert.Equal(Localization.Format(LocalizationKey.DiamondPurchaseCansel), Object.FindObjectOfType<ConfirmDialog>().content);
		Assert.Equal(diamonds, me.diamond + me.free_diamond);

		GoogleIAB.TestPurchaseSucceeds = true;
		Environment.SetEnvironmentVariable("GAME_STORE_KEY", "test-store-key");
		PlayerSession.Tap("ConfirmDialog.OnClickOkButton", "DiamondPurchaseButton.OnClickPurchase");
		Assert.Equal(Localization.Format(LocalizationKey.DiamondPurchaseComplete), Object.FindObjectOfType<ConfirmDialog>().content);
		Assert.Equal(diamonds + 10, me.diamond + me.free_diamond);
		var header = Object.FindObjectOfType<HeaderView>();
		var label = (UILabel)typeof(HeaderView).GetField("diamondLabel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(header);
		Assert.Equal((diamonds + 10).ToString(), label.text);
	}
}
