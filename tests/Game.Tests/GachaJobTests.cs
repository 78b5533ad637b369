using System;
using System.Linq;
using GamePlayer;
using Xunit;
using Object = UnityEngine.Object;

// The gacha job from the menu's footer, as a player past the tutorial taps it.
[Collection("Engine")]
public class GachaJobTests : IDisposable
{
	readonly PlayerSession session = new PlayerSession();

	public void Dispose() { session.Dispose(); }

	[Fact]
	public void DrawsShowTheCharactersAndResonanceAndSpendTheCost()
	{
		var store = session.Store;
		var me = store.Accounts.Values.Single(a => a.vendor_id == "npc-1001");
		session.StartAtHome("npc-1001");
		int diamonds = me.diamond + me.free_diamond, characters = me.characters.Count;
		PlayerSession.Tap("FooterView.onClickGachaButton", "GachaItemView.OnClickRareRateButton");
		Assert.NotNull(Object.FindObjectOfType<GachaRateDialog>());

		// The diamond gacha: one new character, shown by the unit-get view and its detail.
		PlayerSession.Tap("GachaRateDialog.OnClickCloseButton", "GachaItemView.OnClickSingleDrawButton", "GachaConfirmDialog.OnClickYesButton");
		Assert.Equal("Gacha: 0_UnitGetView(Clone)", Player.Screen());
		PlayerSession.Tap("UnitGetView.OnUnitTap", "CharacterDetailView.OnClickBackButton");
		Assert.Equal("Menu: 0_GachaMainView(Clone)", Player.Screen());
		Assert.Equal(characters + 1, me.characters.Count);
		Assert.Contains(GameController.Instance.user.characters, c => c.id == me.characters.Last().id);

		// The limited gacha draws three characters the account holds: each resonates, then the results show.
		PlayerSession.Tap("GachaMainView.OnClickRightArrowButton", "GachaItemView.OnClickSingleDrawButton", "GachaConfirmDialog.OnClickYesButton");
		for (int i = 0; i < 3; i++)
			PlayerSession.Tap("UnitGetView.OnUnitTap", "SoulResonanceAnimationView.OnTapView", "CharacterChangingResultView.OnTapBackgroundView");
		PlayerSession.Tap("GachaResultView.Remove");
		Assert.Equal("Menu: 0_GachaMainView(Clone)", Player.Screen());
		Assert.Equal(characters + 1, me.characters.Count);
		Assert.Equal(3, GameController.Instance.user.characters.Sum(c => c.level_max_plus));
		Assert.Equal(diamonds - 5 - 12, GameController.Instance.user.totalDiamond);

		// The friend gacha: the account's friend points pay for a draw.
		int friendPoints = me.friend_point;
		PlayerSession.Tap("GachaMainView.OnClickRightArrowButton", "GachaItemView.OnClickSingleDrawButton", "GachaConfirmDialog.OnClickYesButton");
		Assert.Equal("Gacha: 0_UnitGetView(Clone)", Player.Screen());
		Assert.Equal(characters + 2, me.characters.Count);
		Assert.Equal(friendPoints - 200, me.friend_point);
		PlayerSession.Tap("UnitGetView.OnUnitTap", "CharacterDetailView.OnClickBackButton");
		Assert.Equal("Menu: 0_GachaMainView(Clone)", Player.Screen());
	}
}
