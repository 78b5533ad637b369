/*
 * Drives the game's character screens end to end through PlayerSession against the server stub's
 * store, then checks both the store's account records and the client's copy in GameController.
 * Each test either seeds the "chara-tester" account through StartAtHome (optionally going on to
 * the character tab through StartAtCharacterMenu) or signs in as "npc-1001" against the store's
 * account 1001. Screens move through named Tap calls, or through Touch, which calls a component's
 * callback directly and then runs the player until idle. Private view state is read by reflection
 * through Field. The account and character fields hold values only after StartAtHome has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GamePlayer;
using GameServerStub;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The character menu's jobs from the title through the footer's character tab, for this device's
// account past the main tutorial, with a leader in its party and a few characters besides.
[Collection("Engine")]
public class CharacterJobTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each Fact and calls Dispose after it, so every test gets a
	/// fresh session.
	/// </summary>
	readonly PlayerSession session = new PlayerSession();
	Account me;
	/// <summary>
	/// StartAtHome sets these, so they stay null in the two tests that start as account 1001; those
	/// tests use locals of the same names instead.
	/// </summary>
	UserCharacter leader, swordsman, guardian, archer, lancer, mystic, sage;

	public void Dispose() { session.Dispose(); }

	/// <summary>
	/// Goes through StartAtHome, then taps the footer's character button and asserts the main
	/// character view is showing, so every caller starts from the same menu.
	/// </summary>
	void StartAtCharacterMenu(bool subTutorialsDone = true, Action<Account> more = null)
	{
		StartAtHome(subTutorialsDone, more);
		Tap("FooterView.onClickCharacterButton");
		Assert.Equal("Menu: 0_CharacterMainView(Clone)", Player.Screen());
	}

	/// <summary>
	/// Seeds the store before the session starts. Sign-in creates the account, which is then looked
	/// up by vendor_id and given a name, tutorial state, 50000 zeni and login times of now.
	/// </summary>
	void StartAtHome(bool subTutorialsDone = true, Action<Account> more = null)
	{
		var store = session.Store;
		store.SignIn("chara-tester");
		me = store.Accounts.Values.First(a => a.vendor_id == "chara-tester");
		me.name = "Tester"; me.mst_prefecture_id = 13; me.tutorial_status_id = 40; me.zeni = 50000; me.logged_in_at = me.campaign_logged_in_at = DateTime.UtcNow;
		me.tutorial_position_status = me.tutorial_party_status = true;
		// Passing false leaves the composition and evolution tutorials pending, which the
		// composition test needs in order to see its tutorial dialog.
		me.tutorial_composition_status = me.tutorial_evolution_status = subTutorialsDone;
		bool isNew;
		leader = store.AddCharacter(me, 100102, out isNew, 5);
		swordsman = store.AddCharacter(me, 100101, out isNew, 10);
		guardian = store.AddCharacter(me, 100103, out isNew);
		archer = store.AddCharacter(me, 100201, out isNew);
		lancer = store.AddCharacter(me, 200101, out isNew, 3);
		mystic = store.AddCharacter(me, 200201, out isNew, 2);
		sage = store.AddCharacter(me, 200301, out isNew);
		// Only the leader goes into the first party's first slot, so the other characters stay
		// free for composition, sale and evolution.
		me.parties[0].user_character1_id = leader.id;
		// The hook runs after every character exists, so it can change them (the sale test locks
		// mystic) before the session starts.
		if (more != null) more(me);
		session.StartAtHome("chara-tester");
	}

	static void Tap(params string[] taps) { PlayerSession.Tap(taps); }

	// The icon slots the list shows, in their order on screen.
	static List<CharacterIconSlot> Slots()
	{
		// Inactive slots are filtered out, so the count is the number of characters shown rather
		// than the size of the slot pool.
		return Object.FindObjectOfType<CharacterListController>().iconSlotList.Where(s => s.gameObject.activeSelf).ToList();
	}

	static CharacterIconSlot Slot(UserCharacter c)
	{
		// First throws when the character has no visible slot, so a test fails here if the
		// character is filtered out or gone.
		return Slots().First(s => s.character.userCharacterModel.id == c.id);
	}

	static void Touch(Action touch)
	{
		touch();
		// Fails with Player.Busy() as its message when the player does not reach idle after the
		// callback.
		Assert.True(Player.RunUntilIdle(), Player.Busy());
	}

	static T Field<T>(object o, string name)
	{
		// Sees only fields declared on the runtime type itself, because GetType().GetField does
		// not return private fields of base classes. A wrong name gives a null FieldInfo and so a
		// NullReferenceException; a wrong T gives an InvalidCastException.
		return (T)o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(o);
	}

	[Fact]
	public void ListSortsOpensADetailThatLocksOnTheServerAndShowsTheTrainingRanking()
	{
		StartAtCharacterMenu();
		Tap("CharacterMainView.OnCharacterListButtonClick");
		// Every character the account owns gets a visible slot.
		Assert.Equal(me.characters.Count, Slots().Count);

		Tap("CharacterListStatusView.OnClickSortButton");
		var sort = Object.FindObjectOfType<SortListDialog>();
		// Indexes the dialog's private button list with StatusSortMode.Level, which serves as the
		// position of the level entry.
		Touch(() => Field<List<SortItemButton>>(sort, "statusSortItemButtonList")[(int)StatusSortMode.Level].OnClickButton());
		Tap("SortListDialog.OnClickSortButton");
		// Only the sequence of levels is compared, so characters of equal level may come in any
		// order among themselves.
		Assert.Equal(me.characters.OrderByDescending(c => c.level).Select(c => c.level), Slots().Select(s => s.character.userCharacterModel.level));

		// A long press, not a tap, opens the detail view.
		Touch(() => Slot(mystic).OnLongPress());
		var detail = Object.FindObjectOfType<CharacterDetailView>();
		Assert.Equal(mystic.id, detail.characterModel.id);
		// Each toggle tap is expected to flip the store's lock flag: first on, then off again.
		Tap("CharacterDetailView.characterLockOnOffToggle");
		Assert.True(mystic.locked);
		Tap("CharacterDetailView.characterLockOnOffToggle");
		Assert.False(mystic.locked);

		Tap("CharacterDetailView.OnClickMoreButton");
		var rows = Object.FindObjectsOfType<TrainingRankingButton>().Select(r => Field<CharacterRankingModel>(r, "characterRankingModel")).ToList();
		// One ranking row is expected for each player in the store who owns a character of
		// mystic's master id, this account included.
		Assert.Equal(session.Store.Players().Count(a => a.characters.Any(c => c.mst_character_id == mystic.mst_character_id)), rows.Count);
		Assert.Contains(rows, r => r.user_id == me.id && r.mst_character_id == mystic.mst_character_id);
	}

	[Fact]
	public void CompositionShowsItsTutorialOnceAndStrengthensTheBaseWithTheChosenMaterials()
	{
		StartAtCharacterMenu(subTutorialsDone: false);
		// After the tutorial dialog's OK, the account's composition tutorial flag has to be set.
		Tap("CharacterMainView.OnCharacterCompositionButtonClick", "TutorialDescriptionDialog.OnClickOKButton");
		Assert.True(me.tutorial_composition_status);

		// Archer, tapped first, is the base; lancer, mystic and sage are the materials, as the
		// later asserts on archer's exp and on the removals show.
		foreach (var c in new[] { archer, lancer, mystic, sage }) Touch(() => Slot(c).OnTap());
		// The preview: the materials' 300 exp raise level 1 to 2, with 200 of level 2's 300 toward 3.
		var bar = Field<ExpBarController>(Object.FindObjectOfType<UnitCompositionView>(), "afterExpBar");
		Assert.Equal("200/300", Field<UILabel>(bar, "expLabel").text + "/" + Field<UILabel>(bar, "needExpLabel").text);
		int zeni = me.zeni, exp = archer.exp;
		// A rare material asks for confirmation first.
		Tap("UnitCompositionView.OnClickCompositStartButton", "CharacterListConfirmDialog.OnClickYesButton", "CompositionAnimationView.OnClickSkipButton");
		var result = Object.FindObjectOfType<CharacterChangingResultView>();
		// The exp the screen previews: each material's rarity exp (no raised level limit, no shared prefecture).
		Assert.Equal(exp + (int)((50 + 100 + 150) * (Field<UserCharacterStrengthenModel>(result, "afterBase").strengthening_great_success ? 1.5 : 1)), archer.exp);
		Assert.True(archer.level > 1 && me.zeni < zeni);
		Assert.Equal(archer.level.ToString(), Field<UILabel>(result, "afterLevelLabel").text);
		// The result view's after-base model has to match the store, so the screen shows the
		// server's numbers.
		Assert.Equal(archer.exp, Field<UserCharacterStrengthenModel>(result, "afterBase").exp);
		Tap("CharacterChangingResultView.OnTapBackgroundView");
		Assert.Equal("Menu: 0_CharacterMainView(Clone) > 1_UnitCompositionView(Clone)", Player.Screen());
		Assert.DoesNotContain(lancer, me.characters);
		Assert.DoesNotContain(mystic, me.characters);
		Assert.DoesNotContain(sage, me.characters);
		// The client's own user copy is checked as well, so both the updated base and the removed
		// materials have to reach GameController.
		var shown = GameController.Instance.user.characters.Single(c => c.id == archer.id);
		Assert.Equal((archer.level, archer.exp), (shown.level, shown.exp));
		Assert.Equal(me.characters.Count, GameController.Instance.user.characters.Length);
	}

	[Fact]
	public void EvolutionEvolvesASeededCharacterAtItsLevelLimitWithItsMaterials()
	{
		// Starts as the seeded account 1001 rather than through StartAtHome, so the test sets me
		// itself and finds swordsman and guardian as locals by master id.
		me = session.Store.Accounts[1001];
		UserCharacter swordsman = me.characters.Single(c => c.mst_character_id == 100101), guardian = me.characters.Single(c => c.mst_character_id == 100103);
		session.StartAtHome("npc-1001");
		Tap("FooterView.onClickCharacterButton", "CharacterMainView.OnCharacterEvolutionButtonClick");
		// Only the base is tapped; the asserts below still expect the 100103 character, guardian,
		// to be consumed.
		Touch(() => Slot(swordsman).OnTap());
		int zeni = me.zeni;
		Tap("UnitEvolutionView.OnClickEvolutionButton");
		Assert.NotNull(Object.FindObjectOfType<EvolutionAnimationView>());
		// Evolution changes the master id on the same record, so swordsman keeps its id and only
		// mst_character_id becomes 100102.
		Assert.Equal(100102, swordsman.mst_character_id);
		Assert.DoesNotContain(guardian, me.characters);
		Assert.Equal(me.zeni, GameController.Instance.user.zeni);
		Assert.True(me.zeni < zeni);
		Assert.Equal(100102, GameController.Instance.user.characters.Single(c => c.id == swordsman.id).mst_character_id);
		// Taps through the animation and the unit-get view to reach the evolved character's
		// detail.
		Tap("EvolutionAnimationView.OnTapView", "UnitGetView.OnUnitTap");
		Assert.Equal(100102, Object.FindObjectOfType<CharacterDetailView>().characterModel.mst_character_id);
		Tap("CharacterDetailView.OnClickBackButton");
		Assert.Equal("Menu: 0_CharacterMainView(Clone) > 1_UnitEvolutionView(Clone)", Player.Screen());
		// The screen starts over with no base: a sort selects none again.
		Tap("UnitEvolutionView.OnClickSortButton", "SortListDialog.OnClickSortButton");
		// An inactive selectedBaseCharacterView means that no base is selected.
		Assert.False(Field<GameObject>(Object.FindObjectOfType<UnitEvolutionView>(), "selectedBaseCharacterView").activeSelf);
	}

	[Fact]
	public void SaleSellsTheChosenCharactersForZeniButNoLockedOne()
	{
		// Mystic is locked in the store through the StartAtHome hook, before the session starts.
		StartAtCharacterMenu(more: a => mystic.locked = true);
		Tap("CharacterMainView.OnCharacterSaleButtonClick");
		// The locked mystic is tapped as well; the asserts below expect it to survive the sale.
		foreach (var c in new[] { archer, lancer, mystic }) Touch(() => Slot(c).OnTap());
		int zeni = me.zeni;
		Tap("UnitSaleView.OnClickUnitSaleButton");
		Assert.DoesNotContain(archer, me.characters);
		Assert.DoesNotContain(lancer, me.characters);
		Assert.Contains(mystic, me.characters);
		// As the screen previews: the rarity's price, with no raised level limit.
		Assert.Equal(zeni + 100 + 100, me.zeni);
		// The client's zeni must equal the store's, and the list must shrink to the characters
		// still owned.
		Assert.Equal(me.zeni, GameController.Instance.user.zeni);
		Assert.Equal(me.characters.Count, Slots().Count);
	}

	[Fact]
	public void AReceivedCopyOfATrainedCharacterResonatesAndRaisesItsLevelLimit()
	{
		// The test expects the reward of mission 5 to be a copy of the 200201 character that this
		// account already owns.
		me = session.Store.Accounts[1001];
		var mystic = me.characters.Single(c => c.mst_character_id == 200201);
		session.StartAtHome("npc-1001");
		Tap("MenuHomeView.OnClickMissionButton", "MissionListView.OnClickStationaryButton");
		var button = Object.FindObjectsOfType<MissionListButton>().First(b => Field<UserMissionModel>(b, "missionModel").id == 5);
		Touch(() => button.OnClickReceiveButton());
		Tap("ItemConfirmDialog.OnClickOkButton");
		Assert.NotNull(Object.FindObjectOfType<SoulResonanceAnimationView>());
		Assert.Equal(1, mystic.level_max_plus);
		// The copy does not become a second character: the count for that master id stays 1, and
		// the existing character's level_max_plus rises to 1.
		Assert.Equal(1, me.characters.Count(c => c.mst_character_id == mystic.mst_character_id));

		Tap("SoulResonanceAnimationView.OnTapView");
		var result = Object.FindObjectOfType<CharacterChangingResultView>();
		// The result view shows the level limit before and after, 10 and then 11, which is one
		// higher by level_max_plus.
		Assert.Equal("10", Field<UILabel>(result, "beforeMaxLevelLabel").text);
		Assert.Equal("11", Field<UILabel>(result, "afterMaxLevelLabel").text);
		Assert.Equal(1, GameController.Instance.user.characters.Single(c => c.id == mystic.id).level_max_plus);
	}

	[Fact]
	public void PictureBookShowsTheBooksTheServerKeeps()
	{
		// Seeds a book entry with value 1 for 200102, which the account does not own, and the list
		// is expected to show it shaded.
		StartAtHome(more: a => a.books[200102] = 1);
		Tap("FooterView.onClickOtherButton", "OtherMenuDialog.OnClickPictureBookButton");
		var book = Object.FindObjectOfType<PictureBookMainView>();
		var shown = Object.FindObjectOfType<CharacterListController>().iconSlotList.Where(i => i.gameObject.activeSelf && i.character != null).ToList();
		// The book keys are compared against the shown ids in ascending order, so the list must
		// show exactly the books the store keeps, in any order of its own.
		Assert.Equal(me.books.Keys, shown.Select(i => i.character.userCharacterModel.mst_character_id).OrderBy(id => id));
		// Only the seeded value-1 entry is shaded, while the have-count label counts only entries
		// with value 2.
		Assert.Equal(new[] { 200102 }, shown.Where(i => i.isShaded).Select(i => i.character.userCharacterModel.mst_character_id));
		Assert.Equal(me.books.Count(b => b.Value == 2).ToString(), Field<UILabel>(book, "characterHaveLabel").text);

		// A character three players own: its detail ranks the first, then the second and third.
		Touch(() => shown.First(i => i.character.userCharacterModel.mst_character_id == mystic.mst_character_id).OnTap());
		// Two non-empty labels in secondLaterName stand for the second and third owners.
		Assert.Equal(2, Field<UILabel[]>(Object.FindObjectOfType<CharacterDetailView>(), "secondLaterName").Count(l => l.text != ""));
	}
}
