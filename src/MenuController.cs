/*
 * Drives menu scene startup and the dialogs that follow it. InitializeRoutine makes one MyPage2
 * request and spreads its parts into properties whose setters fire change callbacks. It then runs
 * the login call, texture loading and _Initialize in that order, reporting progress after each
 * step. _Initialize starts MenuInitializeRoutine, which shows the battle-resume prompt, login
 * bonus, campaign login bonus, prefecture rank cut-in and announcements one after another. Every
 * wait polls a local flag once per frame inside a coroutine, and that flag is set by a request or
 * dialog callback, so the order of the yields fixes the order of the steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuController : SingletonMonoBehaviour<MenuController>, IInitializeable
{
    /// <summary>
    /// Matches the three OnProgress calls in InitializeRoutine and is exposed through loadItemNum,
    /// so adding or removing a progress call means changing this count.
    /// </summary>
    private const int TOTAL_LOAD_ITEM = 3;
    /// <summary>
    /// Delay in seconds before MenuInitializeRoutine starts its dialog sequence.
    /// </summary>
    private readonly float MENU_INITIALIZE_WAIT_TIME = 0.4f;

    [SerializeField]
    private MenuSceneGUIController guiController;
    [SerializeField]
    private BattleCamera menuCamera = null;
    /// <summary>
    /// Read through GameController on each access, so it always reflects the current user object
    /// there.
    /// </summary>
    public UserModel user { get { return GameController.Instance.user; } }
    /// <summary>
    /// Output of the CanBattleRetry coroutine: reset to false at its start and read by
    /// MenuInitializeRoutine only after that coroutine has finished.
    /// </summary>
    private bool canBattleRetry = false;

    #region user announcements

    /// <summary>
    /// Invoked by the setter below on every assignment, including a null one and the one made by
    /// ParseAnnouncements during initialization.
    /// </summary>
    public System.Action onUpdatedUserAnnouncements = null;
    private UserAnnouncementsModel[] _userAnnouncementsMypage = null;
    
    public UserAnnouncementsModel[] userAnnouncementsMypage
    {
        get
        {
            return this._userAnnouncementsMypage;
        }
        set
        {
            // The value is stored before the callback runs, so listeners read the new array
            // through the getter.
            this._userAnnouncementsMypage = value;

            if (onUpdatedUserAnnouncements != null) {
                onUpdatedUserAnnouncements();
            }
        }
    }

    #endregion

    #region user missions

    /// <summary>
    /// One callback shared by the daily and stationary setters; InitializeRoutine assigns both, so
    /// it fires twice during startup.
    /// </summary>
    public System.Action onUpdatedUserMissions = null;
    private UserMissionModel[] _dailyMissionModels = null;
    private UserMissionModel[] _stationaryMissionModels = null;

    public UserMissionModel[] dailyMissionModels
    {
        get
        {
            return this._dailyMissionModels;
        }
        set
        {
            this._dailyMissionModels = value;

            if (onUpdatedUserMissions != null) {
                onUpdatedUserMissions();
            }
        }
    }
    
    public UserMissionModel[] stationaryMissionModels
    {
        get
        {
            return this._stationaryMissionModels;
        }
        set
        {
            this._stationaryMissionModels = value;

            if (onUpdatedUserMissions != null) {
                onUpdatedUserMissions();
            }
        }
    }

    #endregion

    #region login bonus

    /// <summary>
    /// Does nothing during the main tutorial. Otherwise it logs in, sets the bonus and cut-in flags
    /// on the user, waits for the user reload, and then loads the campaign login sheet and rewards
    /// when a login campaign is open.
    /// </summary>
    private IEnumerator CallLoginBonusAPI()
    {
        if (TutorialManager.Instance.inMainTutorial) {
            yield break;
        }

        // Set only from onReloaded, so the wait below ends only after one of the Reload calls
        // completes.
        var isFinish = false;

        UserModel.LogIn((loginModel) => {
            System.Action onReloaded = () => {
                isFinish = true;
                UnityEngine.Debug.LogWarning("UserModel Reload Complete.");
            };

            // A response that carries login_user marks the login bonus as not received and reloads
            // the user from that data; any other response marks both bonuses as received and does
            // a plain reload.
            if (loginModel != null && loginModel.login_user != null) {
                user.SetReceivedLoginBonus(false);
                if (MstCampaigns.IsOpenLoginCampaign()) {
                    // The campaign bonus stays pending only when a campaign is open and
                    // LoggedAtNullCheck finds the two login timestamps set and equal; in every
                    // other case it is marked received.
                    if (LoggedAtNullCheck(loginModel.login_user)) {
                        user.SetReceivedCampaignLoginBonus(false);
                    }
                    else {
                        user.SetReceivedCampaignLoginBonus(true);
                    }
                }
                else {
                    user.SetReceivedCampaignLoginBonus(true);
                }
                GameController.Instance.user.Reload(loginModel.login_user, onReloaded);
            }
            else {
                user.SetReceivedLoginBonus(true);
                user.SetReceivedCampaignLoginBonus(true);
                GameController.Instance.user.Reload(onReloaded);
            }

            // Keeps the rank for the cut-in, which MenuInitializeRoutine passes to
            // PrefectureRankCutInView.Initialize; with no rank the cut-in is marked as already
            // shown.
            if (loginModel != null && loginModel.last_prefecture_rank.HasValue) {
                user.SetShowedPrefectureRankingCutIn(false);
                user.last_prefecture_rank = loginModel.last_prefecture_rank.Value;
            }
            else {
                user.SetShowedPrefectureRankingCutIn(true);
            }
        }, null);

        while (isFinish == false)
        {
            yield return null;
        }

        // Campaign master data is fetched only for an open campaign and a user that has a campaign
        // login id.
        if (!MstCampaigns.IsOpenLoginCampaign()) {
            yield break;
        }

        if (user.mst_campaign_login_id.HasValue) {
            MstCampaignLogins.GetCampaignLoginSheet(user.mst_campaign_login_id.Value, (mst) => {
                Mst.Instance.mstCampaignLogins = mst;
            }, null);

            // Polls the shared Mst field that the callback fills; the rewards request starts only
            // after the sheet has arrived.
            while (Mst.Instance.mstCampaignLogins == null) {
                yield return null;
            }

            MstCampaignLoginRewards.GetCampaignLoginReward(user.mst_campaign_login_id.Value, (mst) => {
                Mst.Instance.mstCampaignLoginRewards = mst;
            }, null);

            while (Mst.Instance.mstCampaignLoginRewards == null) {
                yield return null;
            }
        }
    }

    /// <summary>
    /// True only when both logged_in_at and campaign_logged_in_at are non-null and compare equal
    /// with ==.
    /// </summary>
    private bool LoggedAtNullCheck(UserModel loginModel)
    {
        if( (loginModel.logged_in_at !=  null) && 
            (loginModel.campaign_logged_in_at !=  null ) && 
            ( loginModel.logged_in_at == loginModel.campaign_logged_in_at) 
        ){
            return true;
        }
        else{
            return false;
        }
    }

    #endregion

    #region ranking

    private RankingPrefectureModel _myPrefectureRankingData = null;

    public RankingPrefectureModel myPrefectureRankingData
    {
        get
        {
            return this._myPrefectureRankingData;
        }
        set
        {
            this._myPrefectureRankingData = value;
        }
    }

    /// <summary>
    /// Both the success and the error callback end the wait; on error myPrefectureRankingData keeps
    /// its previous value.
    /// </summary>
    public IEnumerator CallPrefectureAPI()
    {
        var isFinish = false;

        RankingPrefectureModel.GetMyRanking(GameController.Instance.user.mst_prefecture_id.Value,
            model => {
                myPrefectureRankingData = model;
                isFinish = true;
            }, http => {
                isFinish = true;
            });

        while (isFinish == false)
        {
            yield return 0;
        }
    }

    private RankingContributionModel[] _rankingContributions = null;
    public RankingContributionModel[] rankingContributions
    {
        get
        {
            return this._rankingContributions;
        }
        set
        {
            this._rankingContributions = value;
        }
    }

    #endregion

    #region gacha & banner

    public System.Action onUpdatedUserGachas = null;
    private UserGachaModel[] _userGachas = null;
    
    public UserGachaModel[] userGachas
    {
        get
        {
            return this._userGachas;
        }
        set
        {
            this._userGachas = value;
            
            if (onUpdatedUserGachas != null) {
                onUpdatedUserGachas();
            }
        }
    }

    public UserBannerModel[] userBannerModels { get; set; }

    /// <summary>
    /// Both callbacks end the wait; on error userBannerModels keeps its previous value.
    /// </summary>
    public IEnumerator CallBannerAPI()
    {
        var isFinish = false;

        UserBannerModel.GetUserBanner((models) => {
            userBannerModels = models;
            isFinish = true;
        }, () => {
            isFinish = true;
            return true;
        });

        while (isFinish == false)
        {
            yield return 0;
        }
    }

    #endregion

    #region battle retry

    private void OnWillBattleStart(BattleSetting setting)
    {
        Debug.Log("will Battle Start");
        // Operations stay locked while the fade runs, and the lock is released before BeginBattle
        // is called.
        OperationLockManager.Instance.RequestOperationLock(this.gameObject);
        guiController.FadeOut(() => {
            OperationLockManager.Instance.UnrequestOperationLock(this.gameObject);
            GameController.Instance.BeginBattle(setting);
        });
    }

    /// <summary>
    /// Yes resumes the saved battle through BattleContinue and then calls toRetry; No clears the
    /// saved data and then calls stayMenu. Each path sets the flag that MenuInitializeRoutine is
    /// waiting on.
    /// </summary>
    private void ShowRetry(System.Action toRetry, System.Action stayMenu)
    {
        var confirmDialog = ConfirmDialog.Generate(guiController.navigationController, Localization.Format(LocalizationKey.ResumptionConfirm), Localization.Format(LocalizationKey.QuestStopDataResumption), ConfirmDialog.ButtonStyle.YesNo);
		confirmDialog.onYes = (vc) => {
			BattleContinue();
			if (toRetry != null) {
				toRetry();
			}
		};
		confirmDialog.onNo = (vc) => {
			SerializeManager.Clear();
			if (stayMenu != null) {
				stayMenu();
			}
		};
    }

    #endregion

    #region initialize

    public int loadItemNum
    {
        get { return TOTAL_LOAD_ITEM; }
    }

	/// <summary>
	/// The request passes a null error handler, so the loop below ends only when the success
	/// callback runs.
	/// </summary>
	public IEnumerator InitializeRoutine()
    {
        var isConplete = false;

        MyPage2Model.GetMyPage2(model => {
            // Each Parse method assigns through a property setter, so the announcement, mission
            // and gacha callbacks fire here.
            ParseAnnouncements(model.user_announcements_mypage);
            ParseMyPrefectureRanking(model.ranking_prefectures);
            ParseDailyMissions(model.user_mission_dailies);
            ParseStationaryMissions(model.user_missions);
            ParseGachas(model.user_gachas_active);
            ParseBanners(model.users_banners);

            isConplete = true;
        }, null);
        
        while (!isConplete) {
            yield return null;
        }

        // The login call comes before _Initialize because MenuInitializeRoutine reads the bonus
        // and cut-in flags that it sets.
        yield return StartCoroutine(CallLoginBonusAPI());
        OnProgress("CallLoginBonusAPI");

        yield return StartCoroutine(UIAssetBundleTextureLoader.Instance.TextureLoadRoutine());
        OnProgress("TextureLoadRoutine");
        
        _Initialize();
        OnProgress("MenuController.Initialize");
    }
	
	#endregion

	#region parse
	
	private void ParseAnnouncements(object[][] announce)
	{
		userAnnouncementsMypage = UserAnnouncementsModel.ParseMyPageAnnouncementModel(announce);
	}
	
	private void ParseMyPrefectureRanking(object[] ranking)
	{
		myPrefectureRankingData = RankingPrefectureModel.ParseMyPagePrefectureRankingModel(ranking);
	}
	
	private void ParseDailyMissions(object[][] dailyMission)
	{
		dailyMissionModels = UserMissionModel.ParseMyPageMissionModel(UserMissionModel.UserMissionType.Daily, dailyMission);
	}
	
	private void ParseStationaryMissions(object[][] stationaryMission)
	{
		stationaryMissionModels = UserMissionModel.ParseMyPageMissionModel(UserMissionModel.UserMissionType.Stationary, stationaryMission);
	}
	
	private void ParseGachas(object[][] gacha)
	{
		userGachas = UserGachaModel.ParseMyPageGachaModel(gacha);
	}
	
	private void ParseBanners(object[][] banner)
	{
		userBannerModels = UserBannerModel.ParseMyPageBannerModel(banner);
	}

	private void _Initialize()
	{
		// The lock manager receives the GUI controller before the GUI is initialized;
		// onBattleStart is then routed to OnWillBattleStart.
		OperationLockManager.Instance.Initialize(guiController);
		guiController.Initialize();
		guiController.onBattleStart    = OnWillBattleStart;

        StartCoroutine(MenuInitializeRoutine());
        // MenuInitializeRoutine yields on its wait first, so this tutorial step runs before that
        // routine checks inMainTutorial.
        TutorialManager.Instance.NextTutorialStep();
	}

    /// <summary>
    /// Shows the startup dialogs in a fixed order, and each step waits for the previous one to
    /// close. Choosing to resume a battle ends the routine before any bonus dialog is shown.
    /// </summary>
    private IEnumerator MenuInitializeRoutine() {
        yield return new WaitForSeconds(MENU_INITIALIZE_WAIT_TIME);

        if (TutorialManager.Instance.inMainTutorial) {
            yield break;
        }

        var showedRetry = false;
        var showedLoginBonus = false;
        var showedSpecialLoginBonus = false;
		var showedPrefectureRankCutIn = false;

        var toBattleRetry = false;

		// Loads the saved battle state that CanBattleRetry reads through SerializeManager.fromFile
		// and responseData.
		SerializeManager.Deserialize();

        // Operations stay locked while the server checks in CanBattleRetry run.
        OperationLockManager.Instance.RequestOperationLock(this.gameObject);

        yield return StartCoroutine(CanBattleRetry());

        OperationLockManager.Instance.UnrequestOperationLock(this.gameObject);

        if (canBattleRetry) {
            System.Action toRetry = () => {
                showedRetry = true;
                toBattleRetry = true;
            };

            System.Action stayMenu = () => {
                showedRetry = true;
            };

            ShowRetry(toRetry, stayMenu);
        } else {
            // With nothing to resume, the flag is set at once so the wait below passes.
            showedRetry = true;
        }

        while (!showedRetry) {
            yield return 0;
        }

        if (toBattleRetry) {
            yield break;
        }

        // ログインボーナスを表示
        if (!GameController.Instance.user.isReceivedLoginBonus) {
            // Closing the dialog destroys its object and releases the wait below.
            System.Action<ViewController> disappearedLoginBonus = (vcLoginBonus) => {
                Destroy(vcLoginBonus.gameObject);
                showedLoginBonus = true;
            };

            guiController.ShowTitleLoginSheetDialog(null, disappearedLoginBonus);           
        } else {
            showedLoginBonus = true;
        }

        while (!showedLoginBonus) {
            yield return 0;
        }

        // スぺ取ログインボーナスを表示
        if (!GameController.Instance.user.isReceivedCampaignLoginBonus) {
            // Same pattern for the campaign bonus: closing the dialog destroys it and ends the
            // wait.
            System.Action<ViewController> disappearedSpecialLoginBonus = (vcSpecialLoginBonus) => {
                Destroy(vcSpecialLoginBonus.gameObject);
                showedSpecialLoginBonus = true;
            };

            guiController.ShowTitleCampaignLoginSheetDialog(null, disappearedSpecialLoginBonus);           
        } else {
            showedSpecialLoginBonus = true;
        }

        while (!showedSpecialLoginBonus) {
            yield return 0;
        }

        // 県ランキングCutInを表示
        if (!GameController.Instance.user.isShowedPrefectureRankCutIn) {
			// Passes in the last_prefecture_rank that CallLoginBonusAPI stored.
			System.Action<ViewController> appearedPrefectureRankCutIn = (vc) => {
				PrefectureRankCutInView ctrl = vc as PrefectureRankCutInView;
				ctrl.Initialize(this.user.last_prefecture_rank);
			};
			
			System.Action<ViewController> disappearedPrefectureRankCutIn = (vc) => {
				showedPrefectureRankCutIn = true;
				Destroy(vc.gameObject);
			};
			
			guiController.ShowPrefectureRankingCutInView(appearedPrefectureRankCutIn, disappearedPrefectureRankCutIn);
        } else {
			showedPrefectureRankCutIn = true;
        }
		
        while (!showedPrefectureRankCutIn) {
            yield return 0;
        }

        // お知らせダイアログを表示
        if (!GameController.Instance.announceVisited) {
            // The flag is set before the dialog opens, so announcements appear once per
            // GameController; this step is not awaited, and closing the dialog runs
            // ReloadPartyItemConfirm.
            GameController.Instance.announceVisited = true;

            System.Action<ViewController> disappearedAnnounce = (vcAnnounce) => {
                Destroy(vcAnnounce.gameObject);

				ReloadPartyItemConfirm();
            };

            guiController.ShowTitleAnnouncementsDialog(null, disappearedAnnounce);
        }
    }

    /// <summary>
    /// Solo battles and multi VsCpu battles are checked with the server; other modes leave the
    /// result false. Whenever the result is false, the saved data is cleared.
    /// </summary>
    private IEnumerator CanBattleRetry() {
        canBattleRetry = false;

        if (!SerializeManager.fromFile) {
            yield break;
        }

        var battleSettingData = SerializeManager.responseData.response;

        if (battleSettingData.questMode == QuestMode.Solo) {
            yield return StartCoroutine(CheckSoloBattleRetry(battleSettingData, (model) => {
                // A solo battle can be resumed only when the server reports it as InBattle.
                if (model.GetBattleState() == BattleStageStatusModel.BattleState.InBattle) {
                    canBattleRetry = true;
                }
            }));
        } else if ((battleSettingData.questMode == QuestMode.Multi) && (battleSettingData.multiPlayMode == MultiPlayController.Mode.VsCpu)) {
            yield return StartCoroutine(CheckMultiBattleRetry(battleSettingData, (canRewardReceive) => {
                canBattleRetry = canRewardReceive;
            }));
        }

        if (!canBattleRetry) {
            SerializeManager.Clear();
        }
    }

    private IEnumerator CheckSoloBattleRetry(BattleSettingData battleSettingData, System.Action<BattleStageStatusModel> onComplete) {
        var showStatusComplete = false;

        BattleStageStatusModel.ShowBattleForSolo(modelId:battleSettingData.userStageBattle.id, onSuccess:model => {
            onComplete(model);
            showStatusComplete = true;
        }, onError:null);

        while (!showStatusComplete) {
            yield return null;
        }
    }

    /// <summary>
    /// Reports true when the status request fails, or when the room battle is not cleared and one
    /// of the current user's slots has not received its reward. It reports false for a missing
    /// status, a cleared battle or a missing member list.
    /// </summary>
    private IEnumerator CheckMultiBattleRetry(BattleSettingData battleSettingData, System.Action<bool> onComplete) {
        var showStatusComplete = false;
        var isShowBattleError = false;

        RoomStageStatusModel statusModel = null;

        RoomStageStatusModel.ShowBattleForMulti(modelId:battleSettingData.roomStageBattle.id, onSuccess:model => {
            statusModel = model;
            showStatusComplete = true;
        }, onError: (http) => {
            showStatusComplete = true;
            isShowBattleError = true;
            return false;
        });

        while (!showStatusComplete) {
            yield return null;
        }

        // A failed status request counts as resumable.
        if (isShowBattleError) {
            onComplete(true);
            yield break;
        }

        if (statusModel == null) {
            onComplete(false);
            yield break;
        }

        if (statusModel.GetBattleState() == RoomStageStatusModel.BattleState.Cleared) {
            onComplete(false);
            yield break;
        }

        // The flag is reused for the second request; the null error handler means the wait ends
        // only on success.
        showStatusComplete = false;

        RoomMembers member = null;
        RoomModel.GetJoinedUsers(statusModel.room_id, membersModel => {
            member = membersModel;
            showStatusComplete = true;
        }, null);

        while (!showStatusComplete) {
            yield return null;
        }

        if (member == null) {
            onComplete(false);
            yield break;
        }

        var canRewardReceive = false;

        // Only entries whose user id matches the current user are checked, and there is no break,
        // so any one unreceived slot is enough. For example, a user in slot 2 with
        // GetReceivedFlag(2) false gives true.
        foreach (var slotUser in member.joined_users) {
            if (slotUser.user.id != GameController.Instance.user.id) {
                continue;
            }
            if (!statusModel.GetReceivedFlag(slotUser.slot_no)) {
                canRewardReceive = true;
            }
        }
        
        onComplete(canRewardReceive);
    }

    #endregion

    /// <summary>
    /// Rebuilds the setting from the saved response and marks it as a restart. After the fade, solo
    /// battles go to BeginBattle, VsCpu goes to RestartBattle_VsCpu, and any other mode starts
    /// nothing.
    /// </summary>
    private void BattleContinue()
    {
        var battleSettingData = SerializeManager.responseData.response;
        var setting = BattleSetting.CreateBattleSetting(battleSettingData);
        setting.restart = true;

		guiController.FadeOut(() => {
            if (setting.questMode == QuestMode.Solo) {
                GameController.Instance.BeginBattle(setting);
            } else if (setting.multiPlayMode == MultiPlayController.Mode.VsCpu) {
                MultiPlayController.Instance.RestartBattle_VsCpu(setting);
            }
        });
    }

    /// <summary>
    /// Hidden from the inspector; ReloadPartyItemConfirm does nothing unless this is set.
    /// </summary>
    [HideInInspector]
    public bool doPartyReload;
    public void ReloadPartyItemConfirm()
    {
        if (!doPartyReload) {
            return;
        }

        OperationLockManager.Instance.RequestOperationLock(this.gameObject);
        // Cleared before the request, so a repeated call does not send another one; the lock is
        // released inside the success callback whether or not parties came back.
        doPartyReload = false;

        UserPartyModel.ShowOwn(partyModels => {
            if (partyModels != null) {
                GameController.Instance.user.parties = partyModels;
                guiController.ReloadMenuHomeView();
            }
            OperationLockManager.Instance.UnrequestOperationLock(this.gameObject);
        }, null);
    }

    #region tutorial

    /// <summary>
    /// Does nothing when more than one view is on the navigation stack. CHECK_POINT_2 shows the
    /// gacha focus view, CHECK_POINT_3 shows the name input, and each view destroys itself when it
    /// closes.
    /// </summary>
    private void OnEnterTutorial(TutorialEvent tutorialEvent)
    {
        if (guiController.navigationController.viewNames.Length > 1) {
            return;
        }

        if (TutorialManager.Instance.tutorialState == TutorialManager.TutorialState.CHECK_POINT_2) {
            System.Action<ViewController> disappearedAnnounce = (vcGachaFocus) => {
                Destroy(vcGachaFocus.gameObject);
            };

            guiController.ShowTutorialGachaFocusView(null, disappearedAnnounce);
        } else if (TutorialManager.Instance.tutorialState == TutorialManager.TutorialState.CHECK_POINT_3) {
            System.Action<ViewController> disappearedAnnounce = (vcNameInput) => {
                Destroy(vcNameInput.gameObject);
            };

            guiController.ShowTutorialNameInputView(null, disappearedAnnounce);            
        }
    }
    
    private void OnExitTutorial(TutorialEvent tutorialEvent)
    {
        StartCoroutine(OnExitTutorialRoutine(tutorialEvent));
    }

    /// <summary>
    /// Reloads the user first, then runs the event's exit callback, then loads a scene according to
    /// the tutorial state; other states stay in place.
    /// </summary>
    private IEnumerator OnExitTutorialRoutine(TutorialEvent tutorialEvent)
    {
        var isComplete = false;

        GameController.Instance.user.Reload(() => {
            isComplete = true;
        });

        while (!isComplete) {
            yield return 0;
        }
        
        if (tutorialEvent.onExitTutorialEvent != null) {
            tutorialEvent.onExitTutorialEvent();
        }

        if (TutorialManager.Instance.tutorialState == TutorialManager.TutorialState.CHECK_POINT_4) {
            SceneLoader.LoadLevelWithLoadingScene("Menu");
        } else if (TutorialManager.Instance.tutorialState == TutorialManager.TutorialState.CHECK_POINT_3) {
            SceneLoader.LoadLevel("Gacha");
        }
    }

    #endregion

    #region progress

    /// <summary>
    /// Forwards a step name to the loading screen; InitializeRoutine calls it once for each of the
    /// TOTAL_LOAD_ITEM steps.
    /// </summary>
    private void OnProgress(string status = null)
	{
		NowLoadingGUIController.Instance.Progress(status);
	}
	
	#endregion
}
