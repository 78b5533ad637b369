using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using Newtonsoft.Json;
using UnityEngine;
using ZaldeTia;

/// <summary>
/// The long-lived centre of the game: it signs in, holds the session's user and lists that the
/// screens read, raises their update events and moves between the title, menu, battle and result
/// scenes. It survives scene loads.
/// </summary>
public class GameController : SingletonMonoBehaviour<GameController>, IInitializeable
{
	public const string TITLE_SCENE_NAME = "Title";
	public const string MENU_SCENE_NAME = "Menu";
	public const string BATTLE_SCENE_NAME = "Battle";
	public const string RESULT_SCENE_NAME = "Result";

	/// <summary>
	/// The {error:{message}} body of an error reply.
	/// </summary>
	public class ErrorMessage : Net.HTTP.Error
	{
	}

	/* Session */
	public bool isSignIn { get; private set; }
	public UserModel user;
	public List<UserFriendModel> userFriends;
	private List<UserFriendRequestModel> _userFriendsRequesting;
	private List<UserFriendRequestModel> _userFriendsReceivingRequest;
	public UserStagesModel[] userStages;
	public UserStagesModel[] userEventStages;
	public HelperModel[] helpers;
	public UserGachaLotsModel userGachaLots;
	public ScoreAttackEventRankingModel userScoreAttackEventRanking;

	/* Battle */
	public BattleSetting battleSetting;
	public BattleResult battleResult;

	/* Menu state kept across scenes */
	public int? currentSelectPartyIndex;
	public QuestSelectNavigator questSelectNavigator;
	public int viewMapCycle;
	public int latestMapCycle;
	public bool announceVisited;
	public bool bannedUserMailLink;

	/* Events */
	public Action onUpdatedUser;
	public Action onUpdatedParty;
	public Action onUpdatedCharacters;
	public Action onUpdatedItems;
	public Action onUpdatedRequestFriends;
	public Action onUpdatedReceivingRequestFriends;
	public Action onRestorePurchase;

	private Queue<SoulResonanceModel> soulResonances = new Queue<SoulResonanceModel>();
	private static bool networkInitialized = false;

	/// <summary>
	/// Setting either request list raises its update event, so badges and lists refresh.
	/// </summary>
	public List<UserFriendRequestModel> userFriendsRequesting
	{
		get { return _userFriendsRequesting; }
		set
		{
			_userFriendsRequesting = value;
			if (onUpdatedRequestFriends != null) onUpdatedRequestFriends();
		}
	}

	public List<UserFriendRequestModel> userFriendsReceivingRequest
	{
		get { return _userFriendsReceivingRequest; }
		set
		{
			_userFriendsReceivingRequest = value;
			if (onUpdatedReceivingRequestFriends != null) onUpdatedReceivingRequestFriends();
		}
	}

	/// <summary>
	/// The master data load reports one progress step per table.
	/// </summary>
	public int loadItemNum { get { return Mst.loadItemSum; } }

	protected override void Awake()
	{
		if (CheckInstance())
		{
			DontDestroyOnLoad(gameObject);
		}
	}

	#region Sign in

	/// <summary>
	/// Authenticates, loads the account (user, then characters, parties, items, friends, friend
	/// requests and story stages from mypage1) and the master data, then sets isSignIn. A failed
	/// step's error goes through the shared error handling, and the sign-in goes on when its
	/// retry succeeds.
	/// </summary>
	public void SignIn()
	{
		isSignIn = false;
		StartCoroutine(SignInRoutine());
	}

	private IEnumerator SignInRoutine()
	{
		SetupNetwork();

		bool authenticated = false;
		Net.HTTP.Authenticate(() => { authenticated = true; });
		while (!authenticated) yield return null;

		UserModel signedInUser = null;
		UserModel.Show(model => { signedInUser = model; }, null);
		while (signedInUser == null) yield return null;
		user = signedInUser;

		MyPage1Model myPage = null;
		MyPage1Model.GetMyPage1(model => { myPage = model; }, http => true);
		while (myPage == null) yield return null;
		// Characters come first: parties look their members up in them.
		user.characters = UserCharacterModel.ParseMyPageUserCharacterModel(myPage.user_characters);
		user.parties = UserPartyModel.ParseMyPagePartyModel(myPage.user_parties);
		user.items = UserItemModel.ParseMyPageItemModel(myPage.user_items);
		userFriends = UserFriendModel.ParseMyPageFriendModel(myPage.user_friends);
		userFriendsRequesting = UserFriendRequestModel.ParseMyPageFriendRequestModel(myPage.user_friend_requests_request);
		userFriendsReceivingRequest = UserFriendRequestModel.ParseMyPageFriendRequestModel(myPage.user_friend_requests_receive);
		userStages = UserStagesModel.ParseMyPageStageModel(myPage.user_stages_story);

		yield return StartCoroutine(LoadMaster(null));

		InAppPurchase.Initialize(OnRestoreSuccess);
		isSignIn = true;
	}

	/// <summary>
	/// Runs at the start of every scene with an InitializeManager: the master data is checked
	/// against the server's versions and reloaded where it changed. Without a sign-in (a debug
	/// start) there is nothing to check.
	/// </summary>
	public IEnumerator InitializeRoutine()
	{
		if (!isSignIn) yield break;
		yield return StartCoroutine(LoadMaster(tag => NowLoadingGUIController.Instance.Progress(tag)));
	}

	private IEnumerator LoadMaster(Action<string> onProgress)
	{
		bool loaded = false;
		yield return StartCoroutine(Mst.Load(this, mst => { loaded = true; }, null, onProgress));
		while (!loaded) yield return null;
	}

	/// <summary>
	/// Sets up the HTTP layer and the global handlers once; the title's screens may authenticate
	/// before the first sign-in.
	/// </summary>
	private void SetupNetwork()
	{
		if (networkInitialized) return;
		networkInitialized = true;
		Net.HTTP.Initialize();
		Net.HTTP.OnForceUpdateGlobal = () => {
			var dialog = ErrorMessageDialog.Generate(ErrorMessageDialog.DialogType.ForceUpdate, Localization.Get(LocalizationKey.ForceUpdateMessage));
			if (dialog != null) dialog.onReboot = () => Application.OpenURL(GameConst.STORE_URL);
		};
		Net.HTTP.OnMaintenanceGlobal = body => {
			ShowRebootDialog(ErrorMessageDialog.DialogType.Maintenance, body, Localization.Get(LocalizationKey.MaintenanceTitle));
		};
		Net.HTTP.OnBannedGlobal = body => {
			ShowRebootDialog(ErrorMessageDialog.DialogType.BannedUser, body, Localization.Get(LocalizationKey.ErrorMessageRebootClient));
		};
		// A reply that says the master data changed waits for the reload before its caller sees it.
		Net.HTTP.onMasterUpdateGlobal = (http, onLoaded) => {
			StartCoroutine(Mst.Load(this, mst => onLoaded()));
		};
	}

	private void ShowRebootDialog(ErrorMessageDialog.DialogType type, string body, string defaultMessage)
	{
		var dialog = ErrorMessageDialog.Generate(type, ReadErrorMessage(body, defaultMessage));
		if (dialog != null) dialog.onReboot = ReturnToTitleWithFade;
	}

	private static string ReadErrorMessage(string body, string defaultMessage)
	{
		try
		{
			var error = JsonConvert.DeserializeObject<ErrorMessage>(body);
			if (error != null && error.error != null && !string.IsNullOrEmpty(error.error.message)) return error.error.message;
		}
		catch (Exception)
		{
		}
		return defaultMessage;
	}

	/// <summary>
	/// Renews the session token for the title's takeover, mail and announcement screens and the
	/// web views. With showErrorDialog a failure also goes to the shared error dialog; otherwise
	/// the caller shows its own.
	/// </summary>
	public void Authenticate(Action<bool> onComplete, GameObject lockObject = null, bool showErrorDialog = false)
	{
		SetupNetwork();
		Lock(lockObject);
		Action<bool> complete = isSuccess => {
			Unlock(lockObject);
			if (onComplete != null) onComplete(isSuccess);
		};
		Net.HTTP.Authenticate(() => complete(true), null, null, null, http => {
			complete(false);
			return showErrorDialog;
		});
	}

	/// <summary>
	/// True when the reply carries a master version (header X-Master-Version) that differs from
	/// the loaded one. Replies of the master data requests themselves, and replies before any
	/// master data was loaded, never count.
	/// </summary>
	public static bool IsUpdateMasterVersion(HTTPResponse response, string uriLocalPath)
	{
		if (response == null || Mst.Instance == null || Mst.Instance.GetMasterVersion() < 0) return false;
		if (uriLocalPath != null && (uriLocalPath.StartsWith(MasterVersions.ResourcePath) || uriLocalPath.StartsWith("/api/mst_"))) return false;
		int version;
		string header = response.GetFirstHeaderValue("X-Master-Version");
		return int.TryParse(header, out version) && version != Mst.Instance.GetMasterVersion();
	}

	/// <summary>
	/// Clears the cached master data tables, so the next load downloads them again.
	/// </summary>
	public static void ClearCaches()
	{
		MstDataStorage.StorageClear();
	}

	#endregion

	#region Scenes

	public static SceneGUIController GetCurrentSceneGUI()
	{
		return FindObjectOfType(typeof(SceneGUIController)) as SceneGUIController;
	}

	/// <summary>
	/// Keeps the setting for the battle scene, which reads it from here.
	/// </summary>
	public void BeginBattle(BattleSetting setting)
	{
		battleSetting = setting;
		battleResult = null;
		SceneLoader.LoadLevelWithLoadingScene(BATTLE_SCENE_NAME);
	}

	/// <summary>
	/// Leaves the result scene for the menu; the battle's setting and result are done with.
	/// </summary>
	public void EndBattleToMenu()
	{
		battleSetting = null;
		battleResult = null;
		SceneLoader.LoadLevelWithLoadingScene(MENU_SCENE_NAME);
	}

	/// <summary>
	/// Drops the session and goes back to the title, fading the current screen out first.
	/// </summary>
	public void ReturnToTitleWithFade()
	{
		Net.HTTP.AbortAll();
		isSignIn = false;
		battleSetting = null;
		battleResult = null;
		var gui = GetCurrentSceneGUI();
		if (gui == null)
		{
			SceneLoader.LoadLevel(TITLE_SCENE_NAME);
			return;
		}
		gui.FadeOut(() => SceneLoader.LoadLevel(TITLE_SCENE_NAME));
	}

	#endregion

	#region Gacha and purchases

	/// <summary>
	/// Draws a gacha; on success the lots are kept for the gacha scene and the user and the
	/// characters are reloaded before onComplete(true, null). A failure gives the server's message.
	/// </summary>
	public void PostUserGachaLots(int mstGachaId, int count, Action<bool, string> onComplete)
	{
		UserGachaLotsModel.PostUserGachaLots(mstGachaId, count, model => {
			userGachaLots = model;
			user.Reload(() => user.ReloadUserCharacters(characters => onComplete(true, null)));
		}, http => {
			string body = (http != null && http.response != null) ? http.response.DataAsText : null;
			onComplete(false, ReadErrorMessage(body, Localization.Get(LocalizationKey.ErrorMessageUnknown)));
		});
	}

	public void SetSoulResonanceList(List<SoulResonanceModel> list)
	{
		soulResonances = new Queue<SoulResonanceModel>(list);
	}

	public bool HasSoulResonance()
	{
		return soulResonances.Count > 0;
	}

	public SoulResonanceModel GetNextSoulResonance()
	{
		return soulResonances.Count > 0 ? soulResonances.Dequeue() : null;
	}

	/// <summary>
	/// The purchase analytics hook; the store's own reporting is not part of this build.
	/// </summary>
	public static void OnPurchaseComplete(string productId, string price)
	{
		Debug.Log("GameController : purchase complete " + productId + " " + price);
	}

	/// <summary>
	/// A purchase still owned by the store was credited again by the server.
	/// </summary>
	private void OnRestoreSuccess(InAppPurchase purchase, int amount, int bonusAmount)
	{
		OnPurchaseComplete(purchase.productId, InAppPurchase.GetPriceAtRestored(purchase.productId));
		user.Reload(() => {
			if (onUpdatedUser != null) onUpdatedUser();
			if (onRestorePurchase != null) onRestorePurchase();
		});
	}

	/// <summary>
	/// Offers to refill the action points with diamonds; onRecovered runs after the refill.
	/// </summary>
	public void ShowActionPointLessConfirmDialog(int needActionPoint, UINavigationController navigationController, MenuSceneGUIController guiController, Action onRecovered)
	{
		var constant = Mst.Instance.mstConstants[0];
		if (needActionPoint > user.action_point_max)
		{
			ConfirmDialog.Generate(navigationController, Localization.Format(LocalizationKey.ActionRecoverTitle), Localization.Format(LocalizationKey.MaxActionPointLessMessage), ConfirmDialog.ButtonStyle.Ok);
			return;
		}
		ShowPointLessConfirmDialog(navigationController, guiController, Localization.Format(LocalizationKey.ActionRecoverTitle),
			Localization.Format(LocalizationKey.ActionPointLessMessage, Localization.Format(LocalizationKey.Diamond), constant.recover_action_point_need_diamond),
			constant.recover_action_point_need_diamond, UserModel.ActionPointRecover, onRecovered);
	}

	/// <summary>
	/// Offers to refill the battle points with diamonds; onRecovered runs after the refill.
	/// </summary>
	public void ShowBattlePointLessConfirmDialog(UINavigationController navigationController, MenuSceneGUIController guiController, Action onRecovered)
	{
		var constant = Mst.Instance.mstConstants[0];
		ShowPointLessConfirmDialog(navigationController, guiController, Localization.Format(LocalizationKey.BattleRecoverTitle),
			Localization.Format(LocalizationKey.BattlePointLessMessage, Localization.Format(LocalizationKey.Diamond), constant.recover_battle_point_need_diamond),
			constant.recover_battle_point_need_diamond, UserModel.BattlePointRecover, onRecovered);
	}

	private void ShowPointLessConfirmDialog(UINavigationController navigationController, MenuSceneGUIController guiController, string title, string message, int needDiamond,
		Action<Action<UserModel>, Action> recover, Action onRecovered)
	{
		var dialog = ConfirmDialog.Generate(navigationController, title, message, ConfirmDialog.ButtonStyle.YesNo);
		dialog.onYes = vc => {
			if (user.totalDiamond < needDiamond)
			{
				SceneGUIController.ShortageDiamondDialog(guiController);
				return;
			}
			OperationLockManager.Instance.RequestOperationLock(gameObject);
			recover(model => {
				user.Reload(model, () => {
					OperationLockManager.Instance.UnrequestOperationLock(gameObject);
					if (onUpdatedUser != null) onUpdatedUser();
					if (onRecovered != null) onRecovered();
				});
			}, () => {
				OperationLockManager.Instance.UnrequestOperationLock(gameObject);
				SceneGUIController.ErrorUseDiamondDialog(guiController);
			});
		};
	}

	#endregion

	#region Friends

	/// <summary>
	/// Looks a user up by code; onError (when given) runs when nobody has it.
	/// </summary>
	public IEnumerator SearchUser(string code, Action<UserLeaderModel> onSuccess, Action onError, GameObject lockObject)
	{
		bool finished = false;
		UserLeaderModel found = null;
		Lock(lockObject);
		UserLeaderModel.Show(code, model => { found = model; finished = true; }, http => { finished = true; return onError == null; });
		while (!finished) yield return null;
		Unlock(lockObject);
		if (found != null)
		{
			if (onSuccess != null) onSuccess(found);
		}
		else if (onError != null)
		{
			onError();
		}
	}

	/// <summary>
	/// Fetches the friend list; onComplete gets null when the request fails.
	/// </summary>
	public IEnumerator GetFriends(Action<UserFriendModel[]> onComplete, GameObject lockObject)
	{
		bool finished = false;
		UserFriendModel[] friends = null;
		Lock(lockObject);
		UserFriendModel.ShowAll(models => { friends = models; finished = true; }, http => { finished = true; });
		while (!finished) yield return null;
		Unlock(lockObject);
		if (onComplete != null) onComplete(friends);
	}

	public IEnumerator RequestFriend(int userId, Action<UserFriendRequestModel> onSuccess, Action<string> onConflict, Action<HTTP> onError, GameObject lockObject)
	{
		bool finished = false;
		Lock(lockObject);
		UserFriendRequestModel.Request(userId,
			model => { finished = true; if (onSuccess != null) onSuccess(model); },
			message => { finished = true; if (onConflict != null) onConflict(message); },
			http => { finished = true; if (onError != null) onError(http); });
		while (!finished) yield return null;
		Unlock(lockObject);
	}

	public IEnumerator CancelRequestFriend(int requestId, Action<UserFriendRequestModel> onSuccess, Action<HTTP> onError, GameObject lockObject)
	{
		bool finished = false;
		Lock(lockObject);
		UserFriendRequestModel.CancelRequest(requestId,
			model => { finished = true; if (onSuccess != null) onSuccess(model); },
			http => { finished = true; if (onError != null) onError(http); });
		while (!finished) yield return null;
		Unlock(lockObject);
	}

	public IEnumerator RemoveFriend(int userId, Action onSuccess, Action<HTTP> onError, GameObject lockObject)
	{
		bool finished = false;
		Lock(lockObject);
		UserFriendModel.RemoveRequest(userId,
			() => { finished = true; if (onSuccess != null) onSuccess(); },
			http => { finished = true; if (onError != null) onError(http); return onError == null; });
		while (!finished) yield return null;
		Unlock(lockObject);
	}

	private static void Lock(GameObject lockObject)
	{
		if (lockObject != null) OperationLockManager.Instance.RequestOperationLock(lockObject);
	}

	private static void Unlock(GameObject lockObject)
	{
		if (lockObject != null) OperationLockManager.Instance.UnrequestOperationLock(lockObject);
	}

	#endregion
}
