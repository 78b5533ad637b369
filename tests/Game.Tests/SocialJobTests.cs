using System;
using System.Linq;
using System.Reflection;
using GamePlayer;
using GameServerStub;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The menu's social jobs as a player taps them, each seeded account on a device of its own (its id):
// friends, the profile, and the rankings with the prefecture plaza.
[Collection("Engine")]
public class SocialJobTests : IDisposable
{
	readonly PlayerSession session = new PlayerSession();

	public void Dispose() { session.Dispose(); }

	Store Store { get { return session.Store; } }

	Account Seeded(string vendorId) { return Store.Accounts.Values.First(a => a.vendor_id == vendorId); }

	void SignIn(string vendorId) { session.StartAtHome(vendorId); }

	static void Tap(params string[] taps) { PlayerSession.Tap(taps); }

	static T Shown<T>() where T : Object { return Object.FindObjectOfType<T>(); }

	// What a view's label (or input field) shows.
	static string Text(object view, string field)
	{
		var box = view.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(view);
		return box is UIInput ? ((UIInput)box).value : ((UILabel)box).text;
	}

	// The parts a view's container (a grid, a table, a widget) now holds, in order.
	static T[] Parts<T>(object view, string field) where T : Component
	{
		var box = (Component)view.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(view);
		return box.GetComponentsInChildren<T>();
	}

	static void Search(string code)
	{
		Tap("FriendSearchView.searchFriendIDLabel=" + code, "FriendSearchView.InputComplete", "FriendSearchView.OnClickSearchButton");
	}

	[Fact]
	public void FriendsAreListedSortedSearchedRequestedAnsweredAndRemoved()
	{
		Account hanako = Seeded("npc-1001"), taro = Seeded("npc-1002"), kenji = Seeded("npc-1003");
		SignIn("npc-1001");
		Tap("FooterView.onClickOtherButton", "OtherMenuDialog.OnClickFriendButton", "FriendMainView.OnClickFriendListButton", "FriendListView.OnClickSortButton");
		Shown<SortFriendListDialog>().GetComponentsInChildren<SortItemButton>()[2].OnClickButton();
		Tap("SortFriendListDialog.OnClickSortApplyButton");
		Assert.Equal(Localization.Format(LocalizationKey.SortStatusLevel), Text(Shown<FriendListView>(), "sortTypeLabel"));

		Tap("FriendListView.OnClickBackButton", "FriendMainView.OnClickFriendSearchButton");
		Search("NOSUCHCODE");
		Assert.Equal(Localization.Format(LocalizationKey.ErrorMessageFriendSearching, "NOSUCHCODE"), Shown<ConfirmDialog>().content);
		Tap("ConfirmDialog.OnClickOkButton");

		// A request sent from the found profile, then taken back from the list of sent requests.
		Search(kenji.code);
		Assert.Equal(UserProfileView.ViewMode.FriendRequest, Shown<UserProfileView>().viewMode);
		Tap("UserProfileView.OnClickFriendCommandButton");
		Assert.Equal(UserProfileView.ViewMode.FriendRequesting, Shown<UserProfileView>().viewMode);
		Assert.Contains(Store.Requests, r => r.from_user_id == hanako.id && r.to_user_id == kenji.id);
		Tap("UserProfileView.OnClickBackButton", "FriendSearchView.OnClickBackButton", "FriendMainView.OnClickFriendRequestButton",
			"FriendRequestListView.OnClickSendRequestButton", "FriendButton.OnClickRequestCancelButton");
		Assert.Empty(Store.Requests);

		Tap("FriendRequestListView.OnClickBackButton", "FriendMainView.OnClickFriendSearchButton");
		Search(kenji.code);
		Tap("UserProfileView.OnClickFriendCommandButton", "UserProfileView.OnClickBackButton");
		Search(taro.code);
		Tap("UserProfileView.OnClickFriendCommandButton");
		Assert.Equal(2, Store.Requests.Count);

		// Taro accepts on his device and later removes Hanako from his list; Kenji rejects.
		SignIn("npc-1002");
		Tap("FooterView.onClickOtherButton", "OtherMenuDialog.OnClickFriendButton");
		var badge = (Component)typeof(FriendMainView).GetField("receiveRequestNotiy", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Shown<FriendMainView>());
		Assert.True(badge.gameObject.activeSelf);
		Assert.Equal("1", Text(badge, "numLabel"));
		Tap("FriendMainView.OnClickFriendRequestButton", "FriendButton.OnClickRequestAcceptButton");
		Assert.True(taro.friends.ContainsKey(hanako.id) && hanako.friends.ContainsKey(taro.id));
		Tap("FriendRequestListView.OnClickBackButton", "FriendMainView.OnClickFriendListButton");
		Assert.Equal("1/" + taro.friend_max, Text(Shown<FriendListView>(), "friendCountingLabel"));
		Tap("FriendButton.OnClickItem");
		Assert.Equal(hanako.name, Text(Shown<UserProfileView>(), "userNameLabel"));
		Tap("UserProfileView.OnClickFriendCommandButton");
		Assert.Empty(taro.friends);
		Assert.Empty(hanako.friends);

		SignIn("npc-1003");
		Tap("FooterView.onClickOtherButton", "OtherMenuDialog.OnClickFriendButton", "FriendMainView.OnClickFriendRequestButton", "FriendButton.OnClickRequestRejectButton");
		Assert.Empty(Store.Requests);
		Assert.Empty(kenji.friends);
	}

	[Fact]
	public void TheProfileSavesItsCommentAndARankingRowOpensAnotherPlayersProfile()
	{
		Account kenji = Seeded("npc-1003"), hanako = Seeded("npc-1001");
		SignIn("npc-1003");
		Tap("FooterView.onClickOtherButton", "OtherMenuDialog.OnClickProfileButton");
		Assert.Equal(kenji.code, Text(Shown<UserProfileView>(), "userIdLabel"));
		Tap("UserProfileView.OnClickCommentEditButton", "UserProfileView.userCommentLabel=Up for a match", "UserProfileView.OnClickCommentSaveButton");
		Assert.Equal("Up for a match", kenji.comment);
		Tap("FooterView.onClickOtherButton", "OtherMenuDialog.OnClickProfileButton");
		Assert.Equal("Up for a match", Text(Shown<UserProfileView>(), "userCommentLabel"));

		// The ring ranking's first row is Hanako's: it opens her profile.
		Tap("FooterView.onClickOtherButton", "OtherMenuDialog.OnClickColosseumButton", "MatchingMainView.OnClickRankingButton", "RankingListButton.OnClickRankingListButton");
		Assert.Equal(hanako.name, Text(Shown<UserProfileView>(), "userNameLabel"));
	}

	[Fact]
	public void RankingsAndThePrefecturePlazaShowTheirRowsRewardsScheduleTopicsAndBoard()
	{
		SignIn("npc-1003");
		Tap("FooterView.onClickOtherButton", "OtherMenuDialog.OnClickColosseumButton", "MatchingMainView.OnClickRankingButton");
		var ranking = Shown<RankingListView>();
		// The country rows by rank, the player's own row (third) and, on the friend tab, only him, first among his friends.
		Assert.Equal(new[] { 1, 2, 3 }, Parts<RankingListButton>(ranking, "countryGrid").Select(r => r.rank));
		Assert.Equal(3, Parts<RankingListButton>(ranking, "myRankingWidget").Single().rank);
		Tap("RankingListView.OnClickFriendButton");
		Assert.Equal(new[] { 1 }, Parts<RankingListButton>(ranking, "friendGrid").Select(r => r.rank));
		Tap("RankingListView.OnClickCountryButton", "RankingListView.OnClickBackButton", "MatchingMainView.OnClickRankRewardButton");
		Assert.NotEmpty(Object.FindObjectsOfType<RankRewardButton>());

		// The plaza's topics: the best trained character of the player's prefecture (his own) and its most used leader.
		Tap("RankRewardView.OnClickBackButton", "FooterView.onClickOtherButton", "OtherMenuDialog.OnClickPrefecturePlazaButton");
		var kenji = Seeded("npc-1003");
		Assert.Equal(kenji.name, Text(Shown<PrefectureTopCharacter>(), "userNameLabel"));
		Assert.Equal(MstCharacter.FindByID(kenji.characters[0].mst_character_id).name, Text(Shown<PrefectureRankingCharacterView>(), "characterName"));

		// The prefecture ranking (every prefecture) with its schedule, the contribution ranking of his prefecture, and both rewards by rank band.
		Tap("PrefecturePlazaView.OnClickRankingButton");
		var rankings = Shown<PrefectureRankingView>();
		Assert.Equal(Store.Data.Rows("MstPrefecture").Count(), Object.FindObjectsOfType<PrefectureRankingCell>().Length);
		Assert.Contains("～", Text(rankings, "prefectureRankingScheduleLabel"));
		Tap("PrefectureRankingView.OnClickCheckPrefectureRewardButton");
		Assert.Equal(2, Parts<RankingRewardContainerParts>(Shown<RankingRewardContainer>(), "table").Length);
		Tap("RankingRewardContainer.OnClickCloseButton", "PrefectureRankingView.OnClickPersonalButton");
		Assert.Equal(new[] { 1 }, Object.FindObjectsOfType<ContributionRankingWidget>().Select(w => w.rank));
		Tap("PrefectureRankingView.OnClickCheckContributionRewardButton");
		Assert.Single(Parts<RankingRewardContainerParts>(Shown<RankingRewardContainer>(), "table"));

		// The chat board opens the server's forum page for this session.
		Tap("RankingRewardContainer.OnClickCloseButton", "PrefectureRankingView.OnClickBackButton", "PrefecturePlazaView.OnClickChatButton");
		var url = Shown<WebViewObject>().url;
		Assert.StartsWith(session.server.Urls.First() + "/webview/forum_threads?category_id=2&t=", url);
		Assert.True(new System.Net.Http.HttpClient().GetAsync(url).Result.IsSuccessStatusCode);
	}
}
