/*
 * Hosts a web-view bulletin board for one of three board types and reacts to the messages the page
 * sends back. The board type picks the list URL, built with the current auth token, and the title.
 * A user request opens that user's profile with the web view hidden, and closing the profile
 * reloads the board or the thread being read. Any message that is neither a request nor a close
 * counts as an error: the first gets a reauthentication and reload, and the next shows an error
 * dialog.
 */
using UnityEngine;
using System;

public class PrefecturePlazaContentView : NavigationView {
	[SerializeField] UILabel titleLabel;
	[SerializeField] WebViewWindowController webViewWindowController;

	public MenuSceneGUIController guiController;
	public BulletinBoardType boardType;

	public enum BulletinBoardType {
		Question, Chat, Recruiting
	}

	/// <summary>
	/// Counts retries since the last error dialog. At 0, an error triggers one reauthentication. At
	/// 1, the next error shows the dialog, which resets the count to 0.
	/// </summary>
	private int sessionTimeoutErrorReloadCount;

	private const string REQUEST_PARAM_USER_CODE = "code";
	private const string REQUEST_PARAM_THREAD_ID = "thread_id";

	/// <summary>
	/// {0} takes the auth token. These category_id values are the ones the back-button script
	/// checks to tell that the page is a board list.
	/// </summary>
	private readonly string BULLETIN_BOARD_PATH_QUESTION = ServerConfig.ServerBaseUrl + "/webview/forum_threads?category_id=3&t={0}";
	private readonly string BULLETIN_BOARD_PATH_CHAT = ServerConfig.ServerBaseUrl + "/webview/forum_threads?category_id=2&t={0}";
	private readonly string BULLETIN_BOARD_PATH_RECRUITING = ServerConfig.ServerBaseUrl + "/webview/forum_threads?category_id=1&t={0}";

	/// <summary>
	/// {0} is the thread id and {1} the auth token.
	/// </summary>
	private readonly string THREAD_DETAIL_URL = ServerConfig.ServerBaseUrl + "/webview/forum_threads/{0}/forum_posts?t={1}";
	/// <summary>
	/// Board list URL last built by UpdateMainUI; it stays empty until then.
	/// </summary>
	private string loadingUrl = string.Empty;

	void Start() {
		Initialize();
	}

	/// <summary>
	/// UpdateMainUI runs first so that loadingUrl holds the board URL before the web view loads it.
	/// </summary>
	private void Initialize() {
		UpdateMainUI();
		webViewWindowController.onClickWebViewContent = OnClickWebViewContent;
		webViewWindowController.SetUrl(loadingUrl);
	}

	public void OnClickBackButton() {
		webViewWindowController.EvaluateJS(
			"if (history.length < 2 ||" +
			"    window.location.href.indexOf('/webview/forum_threads?category_id=3') > -1 ||" +
			"    window.location.href.indexOf('/webview/forum_threads?category_id=2') > -1 ||" +
			"    window.location.href.indexOf('/webview/forum_threads?category_id=1') > -1 ) {" +
			"    window.location.replace('unity://close');" +
			"} else {" +
			"    history.go(-(history." +
			"length-1));}");
	}

	/// <summary>
	/// The parsed message is routed by responseStatus. A user request needs a code parameter, a
	/// close leaves this view, and anything else goes through the retry-then-dialog path.
	/// </summary>
	private void OnClickWebViewContent(string message) {
		WebViewUrlParser parser = new WebViewUrlParser(message);
		if (parser.responseStatus == "request") {
			if (parser.request.Equals("user") && parser.requestParams.Count > 0 &&
				parser.requestParams.ContainsKey(REQUEST_PARAM_USER_CODE)) {
				string userCode = parser.requestParams[REQUEST_PARAM_USER_CODE];
				// A request without thread_id, such as from a board list page, leaves it null.
				string currentThreadId = parser.requestParams.ContainsKey(REQUEST_PARAM_THREAD_ID) ? parser.requestParams[REQUEST_PARAM_THREAD_ID] : null;
				ViewUserProfileAction(userCode, currentThreadId);
			}
		} else if (parser.responseStatus == "close") {
			// The transition is set before ChangeView, so ChangeView runs BackPreviousView.
			guiController.onTransitionView = guiController.BackPreviousView;
			guiController.ChangeView(null, null, false);
		} else {
			// Trace: the first error finds the count at 0, raises it to 1 and retries. A second
			// error finds 1 and shows the dialog.
			if (sessionTimeoutErrorReloadCount <= 0) {
				sessionTimeoutErrorReloadCount++;
				ErrorAction();
			} else {
				ShowErrorConfirmDialog();
			}
		}
	}

	/// <summary>
	/// On success, UpdateMainUI rebuilds loadingUrl so the reload carries the fresh token. On
	/// failure, the dialog is shown at once.
	/// </summary>
	private void ErrorAction() {
		GameController.Instance.Authenticate(delegate(bool isSuccess) {
			if (isSuccess) {
				UpdateMainUI();
				webViewWindowController.SetUrl(loadingUrl);
			} else {
				ShowErrorConfirmDialog();
			}
		}, this.gameObject);
	}

	/// <summary>
	/// Looks the user up by code and then opens the profile view. The initialized callback
	/// configures the profile and hides the web view. The notInitialized callback destroys the
	/// profile and brings the board back.
	/// </summary>
	private void ViewUserProfileAction(string userCode, string currentThreadId) {
		StartCoroutine(GameController.Instance.SearchUser(userCode, delegate (UserLeaderModel searchUser) {
			Action<ViewController> initialized = delegate(ViewController vc) {
				UserProfileView userProfileView = vc as UserProfileView;
				userProfileView.user = searchUser;
				userProfileView.leaderCharacter = searchUser.leader_character;
				userProfileView.isBackable = true;

				// Checked in order: the user's own code first, then friend, then pending request.
				// Anyone else gets the friend-request mode.
				if (GameController.Instance.user.code == userCode) {
					userProfileView.viewMode = UserProfileView.ViewMode.User;
				} else if (FriendUtil.isFriend(searchUser.id)) {
					userProfileView.viewMode = UserProfileView.ViewMode.FriendRemove;
				} else if (FriendUtil.isFriendRequesting(searchUser.id)) {
					userProfileView.viewMode = UserProfileView.ViewMode.FriendRequesting;
				} else {
					userProfileView.viewMode = UserProfileView.ViewMode.FriendRequest;
				}
				webViewWindowController.SetVisibility(false);
			};

			Action<ViewController> notInitialized = delegate(ViewController vc) {
				UnityEngine.Object.Destroy(vc.gameObject);
				webViewWindowController.SetVisibility(true);

				// Re-wires the message handler and rebuilds loadingUrl with the current token
				// before the page loads again.
				webViewWindowController.onClickWebViewContent = OnClickWebViewContent;
				UpdateMainUI();
				// With thread id 42, for example, the URL is
				// .../forum_threads/42/forum_posts?t=<token>. Without a thread id, the board list
				// loads.
				string url = string.IsNullOrEmpty(currentThreadId) ? loadingUrl : string.Format(THREAD_DETAIL_URL, currentThreadId, ZaldeTia.HTTP.GetAuthToken());
				webViewWindowController.SetUrl(url);
			};
			guiController.ShowPlayerProfileView(initialized, notInitialized, true);
		}, null, this.gameObject));
	}

	/// <summary>
	/// Rebuilds loadingUrl from boardType and the current auth token on each call, so every reload
	/// uses the newest token. Each of the three board types is handled.
	/// </summary>
	private void UpdateMainUI() {
		if (boardType == BulletinBoardType.Question) {
			loadingUrl = string.Format(BULLETIN_BOARD_PATH_QUESTION, ZaldeTia.HTTP.GetAuthToken());
			titleLabel.text = Localization.Format(LocalizationKey.BulletinBoardQuestion);
		} else if (boardType == BulletinBoardType.Chat) {
			loadingUrl = string.Format(BULLETIN_BOARD_PATH_CHAT, ZaldeTia.HTTP.GetAuthToken());
			titleLabel.text = Localization.Format(LocalizationKey.BulletinBoardChat);
		} else if (boardType == BulletinBoardType.Recruiting) {
			loadingUrl = string.Format(BULLETIN_BOARD_PATH_RECRUITING, ZaldeTia.HTTP.GetAuthToken());
			titleLabel.text = Localization.Format(LocalizationKey.BulletinBoardRecruiting);
		}
	}

	/// <summary>
	/// Resetting the count gives the next error after this dialog one more reauthentication
	/// attempt.
	/// </summary>
	private void ShowErrorConfirmDialog() {
		sessionTimeoutErrorReloadCount = 0;
		ConfirmDialog confirmDialog = ConfirmDialog.Generate(this.navigationController, Localization.Format(LocalizationKey.ErrorTitle), Localization.Format(LocalizationKey.ErrorMessageCommunication), ConfirmDialog.ButtonStyle.Ok, true);
		confirmDialog.Show();
	}
}
