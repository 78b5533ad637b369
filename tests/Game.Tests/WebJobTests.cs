using System;
using System.Linq;
using System.Net.Http;
using GamePlayer;
using Xunit;
using Object = UnityEngine.Object;

// The title's ad banner and the pages the web views open, as a player past the tutorial meets them.
[Collection("Engine")]
public class WebJobTests : IDisposable
{
	readonly PlayerSession session = new PlayerSession();

	public void Dispose() { session.Dispose(); }

	[Fact]
	public void TitleAsksForItsBannerAndWebViewsOpenTheServersPages()
	{
		// No ad service here: the banner request reaches the ad SDK's stand-in, which shows nothing.
		session.StartAtTitle("npc-1001");
		Assert.Equal("BANNER BOTTOM 1 1", OmotenashiUnity.ShownAd);

		session.StartAtHome("npc-1001");
		var store = session.Store;
		var me = store.Accounts.Values.Single(a => a.vendor_id == "npc-1001");
		string server = session.server.Urls.First();
		PlayerSession.Tap("MenuHomeView.OnClickMessageButton", "AnnouncementsItemView.OnClickItem");
		AssertPage(server + "/webview/announcements?", "&t=" + me.token);
		PlayerSession.Tap("AnnouncementsDialog.OnClickCloseButton", "HeaderView.OnClickPrefecturePlazaButton", "PrefecturePlazaView.OnClickQuestionButton");
		AssertPage(server + "/webview/forum_threads?category_id=3", "&t=" + me.token);
	}

	// The shown web view's page is the server's, with the account's token (signing in again renews it), and the server answers it.
	static void AssertPage(string start, string token)
	{
		var view = Object.FindObjectsOfType<WebViewObject>().Single(v => v.visibility);
		Assert.StartsWith(start, view.url);
		Assert.EndsWith(token, view.url);
		using (var http = new HttpClient())
			Assert.True(http.GetAsync(view.url).GetAwaiter().GetResult().IsSuccessStatusCode, view.url);
	}
}
