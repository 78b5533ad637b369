/*
 * Drives the menu scene's UI: it holds the prefabs for the menu screens and dialogs, creates them
 * through the inherited navigationController, and sets each view's appear and disappear callbacks,
 * anchors and sorting order. Touch gestures are routed to whichever view lies under the finger.
 * Most screen changes use a two-step handshake: a caller stores a Show* method in
 * onTransitionView, then calls ChangeView, which onChangeView can veto and RetryChangeView can
 * replay. The root tabs (home, quest select, character, gacha, other) record themselves in
 * rootMenuView and rootMenuState, and each tab's Show* method returns early when that tab is
 * already current. Several flows first run a coroutine that calls a server API under an operation
 * lock and only then open a view. Quest and match choices are kept in fields (questMode, roomMode,
 * multiModeCategory) so that later screens in the same flow read the same settings.
 */
using UnityEngine;
using System;
using System.Collections;
using Newtonsoft.Json;
using ZaldeTia;

/// <summary>
/// Derives from SceneGUIController, which supplies navigationController, uiCamera, FadeIn,
/// OnDragFingerGestureEffect and the Set*SortingOrder helpers used throughout, since none of them
/// is declared here.
/// </summary>
public class MenuSceneGUIController : SceneGUIController
{
    /// <summary>
    /// The prefabs are assigned in the Unity inspector through SerializeField. The Show* methods
    /// pass them to navigationController.InstantiateView and cast the result to the matching view
    /// type.
    /// </summary>
    [SerializeField]
    private Prefab menuHomeViewPrefab;          // ホーム画面
    [SerializeField]
    private Prefab characterMainViewPrefab;     // キャラクター画面
    [SerializeField]
    private Prefab otherMenuViewPrefab;         // その他メニュー画面
    [SerializeField]
    private Prefab stageSelectViewPrefab;       // ステージ選択画面
    [SerializeField]
    private Prefab reactionWaitViewPrefab;      // 反応ユニット待受画面
    [SerializeField]
    private Prefab eventQuestSelectViewPrefab;  // イベントステージ選択画面
    [SerializeField]
    private Prefab entryReceptionViewPrefab; // 募集画面
    [SerializeField]
    private Prefab entryRoomListPrefab; // 参加ルーム選択
    [SerializeField]
    private Prefab entryConditionDialogPrefab; // 募集条件ダイアログ

    [SerializeField]
    private Prefab areaNameViewPrefab;          // エリア名表示
	[SerializeField]
	private Prefab helperSelectViewPrefab;      // ヘルパー選択画面

    [SerializeField]
    private Prefab questPartySelectionViewPrefab;   // パーティ選択画面
    [SerializeField]
    private Prefab partyEditViewPrefab;		    // パーティ編集画面
	[SerializeField]
	private Prefab unitPositionEditViewPrefab;	    // ユニット位置編集画面
    [SerializeField]
    private Prefab unitCompositionViewPrefab;   // 合体画面
    [SerializeField]
    private Prefab characterListConfirmDialogPrefab;
	[SerializeField]
	private Prefab compositionAnimationViewPrefab;	// 合体アニメーション画面
	[SerializeField]
	private Prefab gachaMainViewPrefab;	        // ガシャ画面
    [SerializeField]
    private Prefab characterListViewPrefab;     // キャラクター一覧画面（育成）
    [SerializeField]
    private Prefab characterDetailViewPrefab;   // キャラクター詳細画面（双方向）
    [SerializeField]
    private Prefab characterChangingResultViewPrefab;   // キャラクター換装パーツ詳細画面
    [SerializeField]
    private Prefab userProfileViewPrefab;       // プレイヤー詳細画面
    [SerializeField]
    private Prefab settingViewPrefab;           // その他（設定）画面
    [SerializeField]
    private Prefab shopViewPrefab;              // その他（ショップ）画面
    [SerializeField]
    private Prefab shopPurchaseViewPrefab;      // その他（購入完了）画面
    [SerializeField]
    private Prefab friendMainViewPrefab;        // その他（フレンド）画面
    [SerializeField]
    private Prefab friendListViewPrefab;        // フレンドリスト画面
    [SerializeField]
    private Prefab friendSearchViewPrefab;      // フレンド検索画面
    [SerializeField]
    private Prefab friendRequestListViewPrefab; // フレンド申請一覧画面
    [SerializeField]
    private Prefab sortFriendListDialogPrefab;  // フレンドリスト ソートダイアログ
    [SerializeField]
    private Prefab pictureBookViewPrefab;       // その他（図鑑）画面
    [SerializeField]
    private Prefab trainingRankingViewPrefab;   // その他（トレーニングランキング）画面
    [SerializeField]
    private Prefab areaSelectViewPrefab;        // エリア選択画面
    [SerializeField]
    private Prefab questModeSelectViewPrefab;   // クエストモード選択画面
    [SerializeField]
    private Prefab sortListDialogPrefab;        // キャラソートリストダイアログ
    [SerializeField]
    private Prefab prefecturePlazaViewPrefab;   // 都道府県トップ画面
    [SerializeField]
    private Prefab prefecturePlazaContentViewPrefab;//都道府県掲示板投稿画面
    [SerializeField]
    private Prefab prefectureRankingViewPrefab; // 都道府県ランキング画面
    [SerializeField]
    private Prefab missionListViewPrefab;       // ミッションリスト画面
    [SerializeField]
    private Prefab matchingMainViewPrefab;      // 対戦メインメニュー
    [SerializeField]
    private Prefab matchModeSelectViewPrefab;   // 対戦モード選択
    [SerializeField]
    private Prefab matchBattleResultViewPrefab; // 対戦結果
    [SerializeField]
    private Prefab matchRankResultViewPrefab;   // 対戦ランク結果
    [SerializeField]
    private Prefab matchReadyDialogPrefab;      // 対戦準備中ダイアログ
    [SerializeField]
    private Prefab rankingListViewPrefab;       // 順位一覧
    [SerializeField]
    private Prefab rankRewardViewPrefab;        // ランク報酬

    [SerializeField]
    private Prefab unitEvolutionViewPrefab;     // キャラクター進化画面
    [SerializeField]
    private Prefab evolutionAnimationViewPrefab;// 進化アニメーション画面
    
    [SerializeField]
    private Prefab unitGetViewPrefab;           // キャラクター入手画面

    [SerializeField]
    private Prefab unitSaleViewPrefab;          // キャラクター売却画面
    [SerializeField]
    private Prefab messageDetailDialogPrefab;  // メッセージ詳細ダイアログ
    [SerializeField]
    private Prefab informationListDialogPrefab;// お知らせ一覧ダイアログ
    [SerializeField]
    private Prefab userDataInheritDialogPrefab;// 引き継ぎ選択ダイアログ
    [SerializeField]
    private Prefab agreementDialogPrefab;       // 利用規約ダイアログ
    [SerializeField]
    private Prefab tradeLowDialogPrefab;       // 特商法ダイアログ
    [SerializeField]
    private Prefab matchingStatusViewPrefab;    // 通信制御 受付状況表示画面
    [SerializeField]
    private Prefab areaIntroduceDialogPrefab;   // マップ 舞の説明ダイアログ
    [SerializeField]
    private Prefab areaIntroduceDetailDialogPrefab; // マップ 舞の説明詳細ダイアログ
    [SerializeField]
    private Prefab soulResonanceAnimationViewPrefab;    // 上限解放アニメーション
    [SerializeField]
    private Prefab changePhoneViewPrefab;               // 機種変更
    [SerializeField]
    private Prefab loginSheetDialogPrefab;              // ログインシール
    [SerializeField]
    private Prefab campaignLoginSheetDialogPrefab;      // キャンペーンログイン
    [SerializeField]
    private Prefab codeInputViewPrefab;                 // 招待コード入力ダイアログ 
    [SerializeField]
    private Prefab friendInvitationViewPrefab;                 // 友人招待ダイアログ
    [SerializeField]
    private Prefab friendInvitationRewardDialogPrefab;  // 友人招待報酬ダイアログ
    [SerializeField]
    private Prefab prefectureRankCutInViewPrefab; // 都道府県ランクカットイン画面
    [SerializeField]
    private Prefab matchRequestInfomationViewPrefab;    // マッチングリクエスト破棄ダイアログ
    [SerializeField]
    private Prefab matchRequestDialogPrefab;            // マッチングリクエストダイアログ
    [SerializeField]
    private Prefab mailLinkViewPrefab;                  // メール連携画面
    [SerializeField]
    private Prefab gachaRateDialogPrefab;               // ガシャ提供割合画面
    [SerializeField]
    private Prefab gachaConfirmDialogPrefab;            // ガシャ確認画面
    [SerializeField]
    private Prefab announcementsDialogPrefab;           // お知らせダイアログ
    [SerializeField]
    private Prefab itemConfirmDialogPrefab;             // アイテム報酬画面
    [SerializeField]
    private Prefab multiItemConfirmDialogPrefab;        // マルチ報酬画面
    [SerializeField]
    private Prefab loginBonusRewardPrefab;              // ログインボーナスダイアログ
    [SerializeField]
    private Prefab webViewDialogPrefab;                 // WebViewダイアログ
    [SerializeField]
    private Prefab rankingRewardContainer;              // ランキング報酬
    [SerializeField]
    private Prefab characterHaveLimitDialogPrefab;      // 所持数確認ダイアログ
    [SerializeField]
    private Prefab tutorialDescriptionDialogPrefab;     // チュートリアル説明ダイアログ
    [SerializeField]
    private Prefab tutorialGachaFocusViewPrefab;        // チュートリアルガシャ紹介ビュー
    [SerializeField]
    private Prefab tutorialNameInputViewPrefab;         // チュートリアル名前決めビュー
    [SerializeField]
    private Prefab tutorialGachaViewPrefab;             // チュートリアルガシャビュー
    [SerializeField]
    private Prefab scoreAttackEventMainViewPrefab;      // スコアアタックメインビュー
    [SerializeField]
    private Prefab scoreAttackEventEvaluationPointRewardListViewPrefab; // スコアアタック評価P報酬リストビュー
    [SerializeField]
    private Prefab scoreAttackEventRankingRewardListViewPrefab;         // スコアアタック順位報酬リストビュー
    [SerializeField]
    private Prefab scoreAttackEventRankingViewPrefab;                   // スコアアタック順位ビュー

    /// <summary>
    /// The current root tab view and its state are set by MenuViewInstantiate and
    /// ShowOtherMenuDialog. rootMenuState is the value the tab Show* guards compare against.
    /// Non-tab screens that empty the navigation stack set it to None so that any tab can be opened
    /// again.
    /// </summary>
    private MenuNavigationView rootMenuView;
    public RootMenuState rootMenuState;

    /// <summary>
    /// Holds a value only while the home view is alive. ShowMenuHomeView sets it and the view's
    /// disappear wrapper sets it back to null, so OnFingerUp and ReloadMenuHomeView can test it for
    /// null before use.
    /// </summary>
    private MenuHomeView menuHomeView;

    [SerializeField]
    private GameObject mainView;
    [SerializeField]
    private Transform contentView;
    [SerializeField]
    private Transform headerView;
    [SerializeField]
    private Transform footerView;
    
    /// <summary>
    /// Receives the BattleSetting produced by the battle-start request in OnWillBattleStart. If
    /// nothing is assigned, a successful start produces no further action from this class.
    /// </summary>
    public Action<BattleSetting> onBattleStart;

	/// <summary>
	/// Starts as versus-players. It is overwritten by the quest-mode buttons or by
	/// BattleCheckLimitAction, and it is copied into the party-selection, match-mode and
	/// helper-selection views.
	/// </summary>
	private MultiPlayController.Mode multiModeCategory = MultiPlayController.Mode.VsPlayers;
    /// <summary>
    /// Holds the quest-selection steps pushed by the quest-mode buttons. ChangeRootView clears it
    /// whenever any tab other than QuestSelect is requested.
    /// </summary>
    public QuestSelectNavigator questSelectNavigator = new QuestSelectNavigator();

    /// <summary>クエストモード</summary>
	private QuestMode questMode;
	/// <summary>ルームモード</summary>
	// チームクエストのみ使用される
	// 募集中(マルチ共闘IDが設定されている)の場合はnew
	// 参加中(マルチ共闘IDは現在使われてない)の場合はjoin
	private RoomMode roomMode;
    /// <summary>バトル終了後の遷移先ID</summary>
    public int areaID;
    /// <summary>選択されたステージID</summary>
    private int selectedMstStageId;

    
    /// <summary>
    /// The pending transition, a Show* method that takes appear and disappear callbacks. ChangeView
    /// invokes it once and sets it back to null, so every ChangeView call must be preceded by a
    /// fresh assignment to show anything.
    /// </summary>
    public Action<Action<ViewController>, Action<ViewController>> onTransitionView;
    public Action OnClickAddDiamondButton = null;
    /// <summary>
    /// One-shot query read by ShowShopPurchaseView. Its answer becomes canAddDiamond and the hook
    /// is cleared after that single use. When it is unset, adding diamonds is allowed.
    /// </summary>
    public Func<bool> OnDispAddDiamondView = null;
    
    /// <summary>
    /// Optional gate checked by ChangeView. Returning false cancels the change and leaves it
    /// pending for RetryChangeView. Returning true lets the change proceed and removes the gate, so
    /// later changes go through unchecked.
    /// </summary>
    public Func<bool> onChangeView;
    /// <summary>
    /// Copies of the ChangeView arguments kept so that RetryChangeView can replay a transition the
    /// gate refused. All three are reset once a transition actually runs.
    /// </summary>
    private Action<ViewController> onAppearedForRetry;
    private Action<ViewController> onDisappearedForRetry;
    private bool clearViewBeforeAppeareForRetry;

    /// <summary>
    /// The field is static, so a value set before the menu scene loads is still there when
    /// Initialize runs. Initialize reads it once to choose the first screen, then resets it to
    /// Default.
    /// </summary>
    public static MenuInitView menuInitView = MenuInitView.Default;

    /// <summary>
    /// Both hooks are one-shot. OnClickFooterButton and ChangeRootView each invoke their hook at
    /// most once and then set it to null, so a listener must be registered again for every use.
    /// </summary>
    public Action<RootMenuState> onClickFooterButton;
    public Action<RootMenuState> onRootViewChanged;
    
    protected override void Awake()
	{
		base.Awake();
		// The UI camera stays off from Awake until Initialize has prepared the header, footer and
		// fade, and Initialize then turns it on.
		uiCamera.enabled = false;
	}
    
    /// <summary>
    /// 画面の切り替え処理
    /// </summary>
    /// <param name="onAppeared">画面出現時処理</param>
    /// <param name="onDisappeared">画面退場時処理</param>
    /// <param name="clearViewBeforeAppeare">画面遷移前に現在表示しているビュー/ダイアログの削除フラグ</param>
    public void ChangeView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null, bool clearViewBeforeAppeare = false)
    {
        // A null argument does not overwrite a stored callback, so a later retry keeps whatever
        // the last non-null call supplied. The clear flag, in contrast, is overwritten on every
        // call.
        if (onAppeared != null)
        {
            onAppearedForRetry = onAppeared;
        }

        if (onDisappeared != null)
        {
            onDisappearedForRetry = onDisappeared;
        }

        clearViewBeforeAppeareForRetry = clearViewBeforeAppeare;

        // When the gate refuses, the method returns before any view is cleared or shown.
        // onTransitionView and the stored arguments stay in place, ready for RetryChangeView.
        if (onChangeView != null)
        {
            bool onChangeViewFlag = onChangeView();
            if (!onChangeViewFlag)
            {
                return;
            }
            onChangeView = null;
        }
        
        // The stack is cleared here even when no transition is pending, which would leave the
        // navigation stack empty with nothing new shown.
        if (clearViewBeforeAppeareForRetry)
        {
            navigationController.ClearViewControllers();
        }
        
        // With no pending transition nothing is shown, and the stored retry values are kept rather
        // than reset.
        if (onTransitionView != null)
        {
            // The caller's own arguments are passed, including nulls. When the call comes from
            // RetryChangeView, these arguments are the stored copies.
            onTransitionView(onAppeared, onDisappeared);
            // Everything is reset after the Show* method returns. If that method itself assigns a
            // new onTransitionView, the assignment is wiped here.
            onTransitionView = null;
            onAppearedForRetry = null;
            onDisappearedForRetry = null;
            clearViewBeforeAppeareForRetry = false;
        }
    }
    
	/// <summary>
	/// バナー表示の更新
	/// </summary>
	public void UpdateBannerView(int mst_announcement_id, string user_announcementable_type)
	{
        // Forwards to the home view. menuHomeView is non-null only while the home screen exists,
        // so this call relies on the home screen being shown.
        menuHomeView.UpdateBannerView(mst_announcement_id, user_announcementable_type);
    }

    /// <summary>
    /// 再表示
    /// </summary>
    public void RetryChangeView()
    {
        // Replays the last ChangeView with its stored arguments, which is mainly useful after
        // onChangeView refused, because onTransitionView is still pending then. After a completed
        // transition the stored values are null or false, so a retry only runs a newly assigned
        // transition, with no callbacks.
        ChangeView(onAppearedForRetry, onDisappearedForRetry, clearViewBeforeAppeareForRetry);
    }

    /// <summary>
    /// 前の画面に戻る
    /// </summary>
    public void BackPreviousView(Action<ViewController> _onAppeared = null, Action<ViewController> _onDisappeared = null)
    {
        // Pops the top view. The signature matches onTransitionView, so the character-detail back
        // button in OnCharacterLongPress can queue this method as the next transition. The
        // callback parameters are not forwarded.
        navigationController.PopViewController();
    }

    public override void Initialize()
    {
        base.Initialize();
        // Header panels get sortingOrder 1 and footer panels get 3, so every footer panel carries
        // a higher order than every header panel.
        UIPanel[] headerViewChildren = headerView.GetComponentsInChildren<UIPanel>();
        
        foreach (var panel in headerViewChildren)
        {
            panel.sortingOrder = 1;
        }
        
        UIPanel[] footerViewChildren = footerView.GetComponentsInChildren<UIPanel>();

        foreach (var panel in footerViewChildren)
        {
            panel.sortingOrder = 3;
        }

        // The shared loading screen is ended only if it is still active in the hierarchy.
        if (NowLoadingGUIController.Instance.gameObject.activeInHierarchy)
        {
            NowLoadingGUIController.Instance.LoadEnd();
        }

        // Header and footer components are optional, and each is initialized only if present. The
        // footer's buttons are routed to OnClickFooterButton, so footer taps pass through the
        // one-shot hook before the tab changes.
        var headerViewController = headerView.GetComponent<HeaderView>();
        if (headerViewController != null)
        {
            headerViewController.Initialize();
        }

        var footerViewController = footerView.GetComponent<FooterView>();
        if (footerViewController != null)
        {
            footerViewController.Initialize();
            footerViewController.onClickFooterButton = OnClickFooterButton;
        }

        FadeIn(null);
        uiCamera.enabled = true;

        // ホーム画面表示
        RootMenuState rootState = RootMenuState.Home;
        Action<ViewController> onAppeared = null;

        GachaMainView.GachaViewMode viewMode = GachaMainView.GachaViewMode.Diamond;

        // Any non-default menuInitView opens the gacha tab. The switch only picks the gacha mode,
        // which onAppeared later passes to GachaMainView.Initialize. Example: GachaTicket gives
        // rootState Gacha and Initialize(Ticket). A value not listed in the switch keeps the
        // Diamond default.
        if (menuInitView != MenuInitView.Default)
        {
            rootState = RootMenuState.Gacha;

            switch (menuInitView)
            {
                case MenuInitView.GachaDiamond:
                    viewMode = GachaMainView.GachaViewMode.Diamond;
                    break;
                case MenuInitView.GachaFriend:
                    viewMode = GachaMainView.GachaViewMode.Friend;
                    break;
                case MenuInitView.GachaLimited:
                    viewMode = GachaMainView.GachaViewMode.Limited;
                    break;
                case MenuInitView.GachaTicket:
                    viewMode = GachaMainView.GachaViewMode.Ticket;
                    break;
                default:
                    break;
            }

            onAppeared = view =>
            {
                var gachaView = view as GachaMainView;
                gachaView.Initialize(viewMode);
            };
        }

        // A quest-selection history on GameController overrides the choice above. The quest tab
        // opens and any gacha initializer is dropped. Example: GachaFriend with a non-empty
        // history opens QuestSelect and no gacha mode is applied.
        if (SingletonMonoBehaviour<GameController>.Instance.questSelectNavigator != null && SingletonMonoBehaviour<GameController>.Instance.questSelectNavigator.hasHistory)
        {
            rootState = RootMenuState.QuestSelect;
            onAppeared = null;
        }

        // MultiPlayer bypasses ChangeRootView and opens the matching menu, which clears the stack
        // and sets rootMenuState to None. The rootState and onAppeared computed above are ignored
        // in that case.
        if (menuInitView == MenuInitView.MultiPlayer)
        {
            ShowMatchingMainView();
        }
        else
        {
            ChangeRootView(rootState, onAppeared, null);
        }

        // Reset here so that a later Initialize without a new request opens the default home
        // screen.
        menuInitView = MenuInitView.Default;
        
        // From here on, each time the navigation controller reports a shown view, the header's
        // OnViewShow is called.
        navigationController.onShowCallBack += headerViewController.OnViewShow;
    }

    /// <summary>
    /// Fetches the score attack ranking, passing 0, and looks for the current user's entry. The
    /// callback-style request becomes a coroutine by polling a flag once per frame. The operation
    /// lock covers the whole wait and is released before onFinished runs. onFinished receives the
    /// user's entry, or null when it is absent or the request failed, plus whether the request
    /// succeeded.
    /// </summary>
    private IEnumerator CallShowScoreAttackEventRankingAPI(Action<ScoreAttackEventRankingModel, bool> onFinished)
    {
        bool isFinish = false;
        SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(this.gameObject);
        ScoreAttackEventRankingModel userRankingData = null;
        bool isSuccess = false;
        ScoreAttackEventRankingModel.GetScoreAttackRankingData(0, (models, maxRank) =>
        {
            // Success is reported even when models is null or the user is not in the list. Only
            // the first entry whose user_id matches the current user is kept.
            if (models != null)
            {
                foreach (var model in models)
                {
                    if (model.user_id == SingletonMonoBehaviour<GameController>.Instance.user.id)
                    {
                        userRankingData = model;
                        break;
                    }
                }
            }
            isSuccess = true;
            isFinish = true;
        }, http =>
        {
            // Only a 409 response whose body deserializes to an error message produces a dialog.
            // Any other failure ends silently with isSuccess still false.
            if (http != null &&
                http.response.StatusCode == 409)
            {
                GameController.ErrorMessage errorMessage = JsonConvert.DeserializeObject<GameController.ErrorMessage>(http.response.DataAsText);
                if (errorMessage != null)
                {
                    // エラー表示
                    ConfirmDialog.Generate(
                        navigationController,
                        Localization.Format(LocalizationKey.ErrorTitle),
                        errorMessage.error.message,
                        ConfirmDialog.ButtonStyle.NotCloseOk);
                }
            }
            isFinish = true;
        });

        // Waits one frame at a time until either callback has set isFinish.
        while (!isFinish)
        {
            yield return null;
        }

        SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(this.gameObject);

        if (onFinished != null)
        {
            onFinished(userRankingData, isSuccess);
        }
    }

    /// <summary>
    /// Moves one step around the tab cycle Home, QuestSelect, Character, Gacha, OtherMenu and back
    /// to Home, while reverseState walks the cycle backwards. Example: from Home, reverse goes to
    /// OtherMenu, and from OtherMenu, forward returns to Home. The step starts from
    /// rootMenuView.viewType, so any type not listed leads to no change.
    /// </summary>
    public void RootViewTransition(bool reverseState)
    {
        switch (rootMenuView.viewType)
        {
            case RootMenuState.Home:
                if (!reverseState)
                {
                    ChangeRootView(RootMenuState.QuestSelect);
                }
                else
                {
                    ChangeRootView(RootMenuState.OtherMenu);
                }
                break;
            case RootMenuState.QuestSelect:
                if (!reverseState)
                {
                    ChangeRootView(RootMenuState.Character);
                }
                else
                {
                    ChangeRootView(RootMenuState.Home);
                }
                break;
            case RootMenuState.Character:
                if (!reverseState)
                {
                    ChangeRootView(RootMenuState.Gacha);
                }
                else
                {
                    ChangeRootView(RootMenuState.QuestSelect);
                }
                break;
            case RootMenuState.Gacha:
                if (!reverseState)
                {
                    ChangeRootView(RootMenuState.OtherMenu);
                }
                else
                {
                    ChangeRootView(RootMenuState.Character);
                }
                break;
            case RootMenuState.OtherMenu:
                if (!reverseState)
                {
                    ChangeRootView(RootMenuState.Home);
                }
                else
                {
                    ChangeRootView(RootMenuState.Gacha);
                }
                break;
		}
    }

    /// <summary>
    /// Replaces the whole navigation stack with a single tab view. It then records that view as
    /// rootMenuView and takes rootMenuState from the view's own viewType, which is the value the
    /// tab Show* guards compare against on the next call.
    /// </summary>
    private MenuNavigationView MenuViewInstantiate(Prefab viewPrefab)
    {
        // 戻る必要がある画面ではないため、キャッシュしない
        navigationController.ClearViewControllers();

        var view = (MenuNavigationView)navigationController.InstantiateView(viewPrefab, false);
        rootMenuView = view;
        rootMenuState = view.viewType;
        return view;
    }

    protected override void SetContentSortingOrder(NavigationView viewController)
    {
        // Content
        viewController.SetAnchorsTransform(contentView);
        // Header UIPanelの表示順序
        viewController.SetAdvancedTopAnchor(headerView, 0);
        // The view is first anchored to the content area, and its top is attached to the header
        // with offset 0; the base ordering is applied only after that. Callers therefore need no
        // separate SetAnchorsTransform call.
        base.SetContentSortingOrder(viewController);
    }

    /// <summary>
    /// The hook runs before the switch, so it still sees the previous rootMenuState.
    /// </summary>
    private void OnClickFooterButton(RootMenuState state)
    {
        if (onClickFooterButton != null)
        {
            onClickFooterButton(state);
            onClickFooterButton = null;
        }
        ChangeRootView(state);
    }

    /// <summary>
    /// Returns true when the navigation stack holds at most one view, that is the tab itself or
    /// nothing. It returns false as soon as anything has been pushed on top.
    /// </summary>
    private bool CheckOnRoot()
    {
        var viewNames = navigationController.viewNames;

        if(viewNames.Length > 1)
        {
            return false;
        }

        return true;
    }

    public void ChangeRootView(RootMenuState state, Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        // Tapping the current tab while a sub-view is pushed must rebuild that tab, so
        // rootMenuState is reset to None and the tab's guard lets the call through. Example: the
        // Character tab with a detail view pushed gives two view names, so a Character tap sets
        // None and ShowCharacterMainView rebuilds the tab. With only the tab on the stack, the
        // state stays Character and the guard ignores the tap.
        if (state == rootMenuState && !CheckOnRoot())
        {
            rootMenuState = RootMenuState.None;
        }
        // If the caller gives no disappear callback, the outgoing view is destroyed.
        if (onDisappeared == null)
        {
            onDisappeared = (vc) =>
            {
                Destroy(vc.gameObject);
            };
        }

        // Each case queues the tab's Show* method and runs it through ChangeView, so onChangeView
        // can veto a tab change too. None and any unlisted state fall through, and only the steps
        // after the switch run.
        switch (state)
        {
            case RootMenuState.Home:
                onTransitionView = ShowMenuHomeView;
                ChangeView(onAppeared, onDisappeared);
                break;
            case RootMenuState.QuestSelect:
				onTransitionView = ShowQuestModeSelectView;
				ChangeView(onAppeared, onDisappeared);
                break;
            case RootMenuState.Character:
                onTransitionView = ShowCharacterMainView;
                ChangeView(onAppeared, onDisappeared);
                break;
            case RootMenuState.Gacha:
                onTransitionView = ShowGachaMainView;
                // The gacha view needs GachaMainView.Initialize called once it appears. The
                // no-argument form is used unless the caller brings its own initializer, as
                // Initialize does when it picks a mode.
                if (onAppeared == null)
                {
                    onAppeared = view =>
                    {
                        var gachaView = view as GachaMainView;
                        gachaView.Initialize();
                    };
                }
                
                ChangeView(onAppeared, onDisappeared);
                break;
            case RootMenuState.OtherMenu:
                onTransitionView = ShowOtherMenuDialog;
                ChangeView(onAppeared, onDisappeared);
                break;
        }
        // Requests the unloading of assets that are no longer referenced. This happens on every
        // call, whether or not a view actually changed.
        Resources.UnloadUnusedAssets();

        // Fires with the requested state even when the guard or onChangeView stopped the change.
        if (onRootViewChanged != null)
        {
            onRootViewChanged(state);
            onRootViewChanged = null;
        }

        // Leaving the quest flow discards its step history, while switching to QuestSelect keeps
        // it.
        if (state != RootMenuState.QuestSelect)
        {
            questSelectNavigator.Clear();
        }
    }

    private void OnFingerUp(FingerUpEvent e)
    {
        // A finger release is forwarded only when the home view is alive and carries a
        // MenuHomeCharaMove.
        if (menuHomeView != null)
        {
            var charaMove = menuHomeView.GetComponent<MenuHomeCharaMove>();
            if (charaMove != null)
            {
                charaMove.OnFingerUp();
            }
        }
    }

    private void OnTap(TapGesture gesture)
    {
        // A tap with no selected object is ignored. Each check below searches the tapped object
        // and its parents and runs independently, so one tap reaches every matching view in that
        // parent chain.
        if (gesture.Selection == null)
        {
            return;
        }
        var evolAnimView = gesture.Selection.GetComponentInParent<EvolutionAnimationView>();
        if (evolAnimView != null)
        {
            evolAnimView.OnTapView();
        }
        var getView = gesture.Selection.GetComponentInParent<UnitGetView>();
        if (getView != null)
        {
            getView.OnUnitTap();
        }

        var soulResonanceAnimation = gesture.Selection.GetComponentInParent<SoulResonanceAnimationView>();
        if (soulResonanceAnimation != null)
        {
            soulResonanceAnimation.OnTapView();
        }

        var rankCutIn = gesture.Selection.GetComponentInParent<PrefectureRankCutInView>();
        if (rankCutIn != null)
        {
            rankCutIn.OnTapView();
        }
    }

    private void OnLongPress(LongPressGesture gesture)
    {
        if (gesture.Selection == null)
        {
            return;
        }

        var characterSlotIcon = gesture.Selection.GetComponent<CharacterIconSlot>();
        if (characterSlotIcon != null)
        {
            // The press position is converted from screen to world space with the NGUI UI camera
            // and tested against the parent panel's visible area, so icons clipped out of a
            // scrolling panel do not react. An icon with no parent panel always reacts.
            var pos = UICamera.mainCamera.ScreenToWorldPoint(gesture.Position);
            var parentPanel = NGUITools.FindInParents<UIPanel>(characterSlotIcon.gameObject);
            if (parentPanel == null || parentPanel.IsVisible(pos))
            {
                characterSlotIcon.OnLongPress();
            }
        }
    }

    private void OnSwipe(SwipeGesture gesture)
    {
        if (gesture.Selection == null)
        {
            return;
        }
        // The swipe sound plays for every swipe that has a selection, before and regardless of
        // whether any view below handles the swipe.
        SeManager.instance.PlaySound(SeManager.SeType.se_swipe);

        // For the home character, swipes that start on a banner are left to the banner and do not
        // rotate the character.
        var menuHomeCharaMove = gesture.Selection.GetComponentInParent<MenuHomeCharaMove>();
        if (menuHomeCharaMove != null)
        {
            // ホームキャラ切り替え処理(バナーは除く)
            if (gesture.Selection.GetComponentInParent<HomeBannerController>() == null)
            {
                menuHomeCharaMove.OnCharaRotateSwipe(gesture.Direction);
            }
        }
        // The remaining targets are checked independently. Each one found receives either the
        // swipe direction or the whole gesture.
        var areaSelectView = gesture.Selection.GetComponentInParent<AreaSelectView>();
        if (areaSelectView != null)
        {
            areaSelectView.MapChange(gesture.Direction);
        }
        var gachaMainView = gesture.Selection.GetComponentInParent<GachaMainView>();
        if (gachaMainView != null)
        {
            gachaMainView.GachaViewModeChange(gesture.Direction);
        }
        var characterDetailView = gesture.Selection.GetComponentInParent<CharacterDetailView>();
        if (characterDetailView != null)
        {
            characterDetailView.OnSwipe(gesture);
        }
        var partyEditView = gesture.Selection.GetComponentInParent<PartyEditView>();
        if (partyEditView != null)
        {
            partyEditView.OnSwipe(gesture);
        }
        var questPartySelectionView = gesture.Selection.GetComponentInParent<QuestPartySelectView>();
        if (questPartySelectionView != null)
        {
            questPartySelectionView.OnSwipe(gesture);
        }
    }

    private void OnDragFingerGesture(DragGesture gesture)
    {
        if (gesture.Selection == null)
        {
            return;
        }

        var menuHomeCharaMove = gesture.Selection.GetComponentInParent<MenuHomeCharaMove>();
        if (menuHomeCharaMove != null)
        {
            // ホームキャラ切り替え処理(バナーは除く)
            if (gesture.Selection.GetComponentInParent<HomeBannerController>() == null)
            {
                menuHomeCharaMove.OnCharaRotate(gesture);
            }
        }
        // The base-class drag effect runs for every drag with a selection, including drags that
        // rotated the home character.
        OnDragFingerGestureEffect(gesture);
	}

    /// <summary>
    /// ホーム画面表示
    /// </summary>
    /// <param name="_onAppeared">ホーム画面表示完了時処理</param>
    /// <param name="_onDisappeared">ホーム画面削除完了時処理</param>
    private void ShowMenuHomeView(Action<ViewController> _onAppeared = null, Action<ViewController> _onDisappeared = null)
    {
        if (rootMenuState == RootMenuState.Home)
        {
            // 連続タップ防止
            return;
        }

        // MenuViewInstantiate clears the stack and records Home before the view is configured, so
        // a repeated call arriving during setup is stopped by the guard above.
        menuHomeView = MenuViewInstantiate(menuHomeViewPrefab) as MenuHomeView;
        menuHomeView.DidAppearDelegate = _onAppeared;
        // The wrapper clears menuHomeView before running the caller's callback, so nothing in this
        // class keeps using a home view that is leaving.
        menuHomeView.DidDisappearDelegate = (obj) =>
        {
            menuHomeView = null;
            if (_onDisappeared != null)
            {
                _onDisappeared(obj);
            }
        };

        menuHomeView.SetAnchorsTransform(contentView);
        menuHomeView.guiController = this;
        menuHomeView.Initialize();
        menuHomeView.Show();
    }

    /// <summary>
    /// クエストモード選択画面表示
    /// </summary>
    /// <param name="_onAppeared">最新クエストモード選択画面表示完了時処理</param>
    /// <param name="_onDisappeared">最新クエストモード選択画面削除完了時処理</param>
    private void ShowQuestModeSelectView(Action<ViewController> _onAppeared = null, Action<ViewController> _onDisappeared = null)
    {
        if (rootMenuState == RootMenuState.QuestSelect)
        {
            // 連続タップ防止
            return;
        }

        // The latest lap is computed from the playable areas and also becomes the displayed lap,
        // so area selection starts on the newest cycle.
        int[] availableAreaIds = MstStage.FindPlayableArea();

        SingletonMonoBehaviour<GameController>.Instance.latestMapCycle = MstStageArea.FindLatestLap(availableAreaIds);
        SingletonMonoBehaviour<GameController>.Instance.viewMapCycle = SingletonMonoBehaviour<GameController>.Instance.latestMapCycle;

        var viewController = MenuViewInstantiate(questModeSelectViewPrefab) as QuestModeSelectView;

        viewController.DidAppearDelegate = _onAppeared;
        viewController.DidDisappearDelegate = _onDisappeared;
        // Each mode button records a step in questSelectNavigator with the RoomMode fixed for that
        // button. It also copies the view's current questMode, multiModeCategory and roomMode into
        // this controller, where the following screens read them.
        viewController.onClickStoryQuestButton = () =>
        {
            questSelectNavigator.Add(new QuestSelectStep(viewController.questMode, QuestSelectStep.QuestType.Story, RoomMode.New));
            questMode = viewController.questMode;
            multiModeCategory = viewController.multiModeCategory;
            roomMode = viewController.roomMode;

            // Story goes on to area selection, which reads the questMode just stored. The area
            // view is destroyed when it disappears.
            ShowAreaSelectView(null, _view =>
            {
                Destroy(_view.gameObject);
            });
        };

        viewController.onClickPartyJoinQuestButton = () =>
        {
            questSelectNavigator.Add(new QuestSelectStep(viewController.questMode, QuestSelectStep.QuestType.Story, RoomMode.Join));
            questMode = viewController.questMode;
            multiModeCategory = viewController.multiModeCategory;
            roomMode = viewController.roomMode;

            // Joining skips area selection and opens party selection directly. Once that view
            // appears, it is initialized with the stored questMode and roomMode, 0 and null.
            ShowQuestPartySelectionView(controller =>
            {
                var partySelectView = controller as QuestPartySelectView;
                partySelectView.multiModeCategory = multiModeCategory;
                partySelectView.Initialize(questMode, this, roomMode, 0, null);
            });
        };

        viewController.onClickEventQuestButton = () =>
        {
            questSelectNavigator.Add(new QuestSelectStep(viewController.questMode, QuestSelectStep.QuestType.SpecialEvent, RoomMode.New));
            questMode = viewController.questMode;
            multiModeCategory = viewController.multiModeCategory;
            roomMode = viewController.roomMode;

            // Event quests go to the event quest list, which is initialized with the stored
            // questMode and destroyed on disappear.
            ShowEventQuestSelectView(null, _view =>
            {
                Destroy(_view.gameObject);
            });
        };
        viewController.SetAnchorsTransform(contentView);

        viewController.Initialize(this);
        viewController.Show();
    }

    /// <summary>
    /// 募集画面表示
    /// </summary>
    public void ShowEntryReceptionView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        EntryReceptionView viewController = (EntryReceptionView)navigationController.InstantiateView(entryReceptionViewPrefab);

        viewController.DidAppearDelegate = onAppeared;
        // On disappear, the party-update hook on GameController is cleared first, then the
        // caller's callback runs, and the view is destroyed last so that the callback can still
        // read it.
        viewController.DidDisappearDelegate = (vc) =>
        {
            SingletonMonoBehaviour<GameController>.Instance.onUpdatedParty = null;
            if (onDisappeared != null)
            {
                onDisappeared(vc);
            }
            Destroy(vc.gameObject);
        };
        viewController.SetAnchorsTransform(contentView);

        viewController.Show();
    }

    /// <summary>
    /// 参加ルーム選択画面表示
    /// </summary>
    public void ShowEntryRoomListView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        EntryRoomListView viewController = (EntryRoomListView)navigationController.InstantiateView(entryRoomListPrefab);

        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        viewController.SetAnchorsTransform(contentView);
        // guiController is found by component lookup. Unity's GetComponentInChildren checks this
        // GameObject itself before its children.
        viewController.guiController = GetComponentInChildren<MenuSceneGUIController>();
        viewController.Show();
    }

	/// <summary>
    /// 参加条件ダイアログ表示
    /// </summary>
    public void ShowEntryConditionDialog(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        EntryConditionDialog viewController = (EntryConditionDialog)navigationController.InstantiateView(entryConditionDialogPrefab);

		viewController.DidAppearDelegate = onAppeared;
		viewController.DidDisappearDelegate = onDisappeared;
		// Dialog ordering is used, but the dialog is still anchored to the content area like a
		// screen.
		SetDialogSortingOrder(viewController);
		viewController.SetAnchorsTransform(contentView);
		viewController.guiController = GetComponentInChildren<MenuSceneGUIController>();
		viewController.Show();
    }

    /// <summary>
    /// キャラクター画面表示
    /// </summary>
    /// <param name="_onAppeared">キャラクター画面表示完了時処理</param>
    /// <param name="_onDisappeared">キャラクター画面削除完了時処理</param>
    private void ShowCharacterMainView(Action<ViewController> _onAppeared = null, Action<ViewController> _onDisappeared = null)
    {
        if (rootMenuState == RootMenuState.Character)
        {
            // 連続タップ防止
            return;
        }

        // Replaces the stack with the character tab and records it as the current tab before the
        // view is configured and shown.
        var viewController = MenuViewInstantiate(characterMainViewPrefab) as CharacterMainView;
        viewController.DidAppearDelegate = _onAppeared;
        viewController.DidDisappearDelegate = _onDisappeared;

		viewController.SetAnchorsTransform(contentView);
		viewController.guiController = GetComponentInChildren<MenuSceneGUIController>();
		viewController.Initialize();
        viewController.Show();
    }

    public void ShowGachaMainView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
        if (rootMenuState == RootMenuState.Gacha)
        {
            // 連続タップ防止
            return;
        }

        // No mode-specific setup happens here. ChangeRootView and Initialize supply
        // GachaMainView.Initialize through the appear callback.
        var viewController = MenuViewInstantiate(gachaMainViewPrefab) as GachaMainView;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        viewController.SetAnchorsTransform(contentView);

		viewController.guiController = this;
		viewController.Show();
	}

    public void ShowGachaRateDialog(UserGachaModel userGacha, MstGachaReward[] reward)
    {
        // The gacha and its reward list are passed to Initialize before sorting and Show. The
        // dialog is destroyed when it leaves.
        var dialog = navigationController.InstantiateView(gachaRateDialogPrefab) as GachaRateDialog;
        dialog.DidDisappearDelegate = vc =>
        {
            Destroy(vc.gameObject);
        };
        dialog.guiController = this;
        dialog.Initialize(userGacha, reward);
        SetDialogSortingOrder(dialog);
        dialog.Show();
    }

    public void ShowGachaConfirmDialog(Action<ViewController> onAppeared = null)
    {
        // The caller supplies only the appear step. The dialog always destroys itself on
        // disappear.
        var dialog = navigationController.InstantiateView(gachaConfirmDialogPrefab) as GachaConfirmDialog;
        dialog.DidAppearDelegate = onAppeared;
        dialog.DidDisappearDelegate = vc =>
        {
            Destroy(vc.gameObject);
        };
        SetDialogSortingOrder(dialog);
        dialog.Show();
    }

	/// <summary>
    /// その他メニューダイアログ表示
    /// </summary>
    /// <param name="_onAppeared">その他メニューダイアログ表示完了時処理</param>
    /// <param name="_onDisappeared">その他メニューダイアログ削除完了時処理</param>
    private void ShowOtherMenuDialog(Action<ViewController> _onAppeared = null, Action<ViewController> _onDisappeared = null)
    {
        if (rootMenuState == RootMenuState.OtherMenu)
        {
            // 連続タップ防止
            return;
        }

        // This tab does not go through MenuViewInstantiate, so the stack is not cleared and the
        // dialog opens on top of the current screen. rootMenuView and rootMenuState are still set,
        // so the tab guard and RootViewTransition treat it as the current tab.
        var viewController = navigationController.InstantiateView(otherMenuViewPrefab, false) as OtherMenuDialog;
        rootMenuView = viewController;
        rootMenuState = viewController.viewType;

        viewController.DidAppearDelegate = _onAppeared;
        viewController.DidDisappearDelegate = _onDisappeared;
        SetDialogSortingOrder(viewController);

        viewController.guiController = GetComponentInChildren<MenuSceneGUIController>();
        viewController.Initialize();
        viewController.Show();
    }

    public void ShowHomeAnnouncementsDialog(bool isBanner = false, Action<ViewController> onAppeared = null)
    {
        var dialog = navigationController.InstantiateView(announcementsDialogPrefab, false) as AnnouncementsDialog;
        dialog.DidAppearDelegate = onAppeared;
        // After destroying itself, the dialog asks MenuController to reload the party item
        // confirmation. The home variant takes no caller disappear callback.
        dialog.DidDisappearDelegate = (vc) =>
        {
            Destroy(vc.gameObject);
            SingletonMonoBehaviour<MenuController>.Instance.ReloadPartyItemConfirm();
        };
        SetFullScreenSortingOrder(dialog);
        dialog.guiController = this;
        dialog.Initialize(AnnouncementsDialog.DialogType.Home, isBanner);
        dialog.Show();
    }

    public void ShowTitleAnnouncementsDialog(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        // Uses the same prefab and dialog type as the home variant, but the caller owns the
        // disappear step. Nothing is destroyed or reloaded here.
        var dialog = navigationController.InstantiateView(announcementsDialogPrefab, false) as AnnouncementsDialog;
        dialog.DidAppearDelegate = onAppeared;
        dialog.DidDisappearDelegate = onDisappeared;
        SetFullScreenSortingOrder(dialog);
        dialog.guiController = this;
        dialog.Initialize(AnnouncementsDialog.DialogType.Home, false);
        dialog.Show();
    }

    public void ReloadMenuHomeView()
    {
        // Re-initializes the home view only while it is alive, and otherwise does nothing.
        if(menuHomeView != null)
        {
            menuHomeView.Initialize();
        }
    }

    public void ShowItemConfirmDialog(Action<ViewController> onAppeared = null,Action<ViewController> onDisappeared = null)
    {
        var dialog = navigationController.InstantiateView(itemConfirmDialogPrefab, false) as ItemConfirmDialog;
        dialog.DidAppearDelegate = onAppeared;
        dialog.DidDisappearDelegate = onDisappeared;
        SetDialogSortingOrder(dialog);
        dialog.guiController = this;
        dialog.Show();
    }

	public void ShowMultiItemConfirmDialog(Action<ViewController> onAppeared = null,Action<ViewController> onDisappeared = null)
	{
		var dialog = navigationController.InstantiateView(multiItemConfirmDialogPrefab, false) as MultiItemConfirmDialog;
		dialog.DidAppearDelegate = onAppeared;
		// The caller's callback runs first and the dialog is destroyed after it, so the callback
		// can still inspect the dialog.
		dialog.DidDisappearDelegate = vc => {
            if(onDisappeared != null)
            {
                onDisappeared(vc);
            }
			Destroy(vc.gameObject);
		};
		SetDialogSortingOrder(dialog);
		dialog.Show();
	}

    public void ShowLoginBonusRewardDialog(Action<ViewController> onAppeared = null,Action<ViewController> onDisappeared = null)
    {
        var dialog = navigationController.InstantiateView(loginBonusRewardPrefab, false) as LoginBonusRewardDialog;
        dialog.DidAppearDelegate = onAppeared;
        dialog.DidDisappearDelegate = onDisappeared;
        SetDialogSortingOrder(dialog);
        dialog.Show();
    }

    /// <summary>
    /// パーティ編集画面表示
    /// </summary>
    /// <param name="onAppeared">パーティ編集画面表示完了時処理</param>
    /// <param name="onDisappeared">パーティ編集画面削除完了時処理</param>
    public void ShowPartyEditView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		// The view is initialized with the current user and this controller before Show.
		// SetContentSortingOrder re-anchors it to the content area and attaches it below the
		// header.
		var viewController = navigationController.InstantiateView(partyEditViewPrefab) as PartyEditView;

		viewController.DidAppearDelegate = onAppeared;
		viewController.DidDisappearDelegate = onDisappeared;
        viewController.SetAnchorsTransform(contentView);
		SetContentSortingOrder(viewController);
		viewController.Initialize(SingletonMonoBehaviour<GameController>.Instance.user, this);
		viewController.Show();
	}



	/// <summary>
	/// ユニット位置編集画面表示
	/// </summary>
	/// <param name="onAppeared">ユニット位置編集画面表示完了時処理</param>
	/// <param name="onDisappeared">ユニット位置編集画面削除完了時処理</param>
	public void ShowUnitPositionEditView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		var viewController = navigationController.InstantiateView(unitPositionEditViewPrefab) as UnitPositionEditView;

		viewController.DidAppearDelegate = onAppeared;
		viewController.DidDisappearDelegate = onDisappeared;
        viewController.SetAnchorsTransform(contentView);
        SetContentSortingOrder(viewController);
        viewController.guiController = GetComponentInChildren<MenuSceneGUIController>();
        viewController.Show();
	}

	/// <summary>
	/// エリア選択画面表示
	/// </summary>
	/// <param name="onAppeared">エリア選択画面表示完了時処理</param>
	/// <param name="onDisappeared">エリア選択画面削除完了時処理</param>
	public void ShowAreaSelectView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
        // The displayed lap is reset to the latest lap on every entry, so a lap picked on an
        // earlier visit is not kept. The area view receives the questMode stored by the quest-mode
        // buttons.
        SingletonMonoBehaviour<GameController>.Instance.viewMapCycle = SingletonMonoBehaviour<GameController>.Instance.latestMapCycle;
        var viewController = navigationController.InstantiateView(areaSelectViewPrefab) as AreaSelectView;

		viewController.DidAppearDelegate = onAppeared;
		viewController.DidDisappearDelegate = onDisappeared;
		viewController.SetAnchorsTransform(contentView);
		viewController.Initialize(this, SingletonMonoBehaviour<GameController>.Instance.viewMapCycle, questMode);
		viewController.Show();
	}

	/// <summary>
	/// ステージ選択画面表示
	/// </summary>
	/// <param name="onAppeared">ステージ選択画面表示完了時処理</param>
	/// <param name="onDisappeared">ステージ選択画面削除完了時処理</param>
	public void ShowStageSelectView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		var viewController = navigationController.InstantiateView(stageSelectViewPrefab) as StageSelectView;

		viewController.DidAppearDelegate = onAppeared;
		viewController.DidDisappearDelegate = onDisappeared;
		viewController.guiController = GetComponent<MenuSceneGUIController>();
		viewController.SetAnchorsTransform(contentView);
		// Carries over the quest and room modes chosen earlier in the quest flow.
		viewController.questMode = questMode;
		viewController.roomMode = roomMode;
		viewController.Show();
	}

	/// <summary>
    /// イベントクエスト選択画面表示
    /// </summary>
    /// <param name="onAppeared">イベントクエスト選択画面表示完了時処理</param>
    /// <param name="onDisappeared">イベントクエスト選択画面削除完了時処理</param>
    public void ShowEventQuestSelectView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        var viewController = navigationController.InstantiateView(eventQuestSelectViewPrefab) as EventQuestSelectView;

        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        viewController.guiController = GetComponent<MenuSceneGUIController>();
        viewController.SetAnchorsTransform(contentView);
        viewController.Initialize(questMode);
        viewController.Show();
    }

	/// <summary>
    /// クエストパーティ選択画面表示
    /// </summary>
    /// <param name="onAppeared">クエストパーティ選択画面表示完了時処理</param>
    /// <param name="onDisappeared">クエストパーティ選択画面削除完了時処理</param>
    public void ShowQuestPartySelectionView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        var viewController = navigationController.InstantiateView(questPartySelectionViewPrefab) as QuestPartySelectView;

        viewController.DidAppearDelegate = onAppeared;
        // The caller's callback runs before the view is destroyed.
        viewController.DidDisappearDelegate = vc =>
        {
            if (onDisappeared != null)
            {
                onDisappeared(vc);
            }
            Destroy(vc.gameObject);
        };
        // multiModeCategory is set before Show. The join flows set it again in their appear
        // callback, together with Initialize.
        viewController.multiModeCategory = multiModeCategory;
        viewController.SetAnchorsTransform(contentView);
        SetContentSortingOrder(viewController);
        // The battle-start button leads straight to OnWillBattleStart, which asks the server to
        // start the battle.
        viewController.onBattleStartButtonClick = OnWillBattleStart;
        viewController.Show();
    }

    public void ShowHelperSelectView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		var viewController = navigationController.InstantiateView(helperSelectViewPrefab) as HelperSelectView;
		viewController.DidAppearDelegate = onAppeared;
		viewController.DidDisappearDelegate = vc =>
		{
			if (onDisappeared != null)
			{
				onDisappeared(vc);
			}
			Destroy(vc.gameObject);
		};
		viewController.SetAnchorsTransform(contentView);
		viewController.Show();
	}

	/// <summary>
	/// 合体画面
	/// </summary>
	public void ShowUnitCompositionView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		var viewController = navigationController.InstantiateView(unitCompositionViewPrefab) as UnitCompositionView;

		viewController.DidAppearDelegate = onAppeared;
		// The caller's onDisappeared is not used here, and the view is always destroyed.
		viewController.DidDisappearDelegate = vc => {
			Destroy(vc.gameObject);
		};
		viewController.SetAnchorsTransform(contentView);
		SetContentSortingOrder(viewController);
		viewController.guiController = GetComponent<MenuSceneGUIController>();
		viewController.Show();
	}

    /// <summary>
	/// キャラクター選択時の確認ダイアログ表示
	/// </summary>
	/// <param name="onAppeared">キャラクター選択時の確認ダイアログ画面表示完了時処理</param>
	/// <param name="onDisappeared">キャラクター選択時の確認ダイアログ描写完了時処理</param>
	public void ShowCharacterListConfirmDialog(Action<ViewController> onAppeared = null,Action<ViewController> onDisappeared = null)
	{
		var dialog = navigationController.InstantiateView(characterListConfirmDialogPrefab) as CharacterListConfirmDialog;
		dialog.DidAppearDelegate = onAppeared;
		dialog.DidDisappearDelegate = onDisappeared;
		SetDialogSortingOrder(dialog);
		dialog.Show();
	}

	/// <summary>
	/// 合体アニメーション画面
	/// </summary>
	public void ShowCompositionAnimationView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		var viewController = navigationController.InstantiateView(compositionAnimationViewPrefab) as CompositionAnimationView;

		viewController.DidAppearDelegate = onAppeared;
		viewController.DidDisappearDelegate = onDisappeared;
		viewController.SetAnchorsTransform(contentView);
		// Full-screen ordering is applied after the content anchor is set.
		SetFullScreenSortingOrder(viewController);
		viewController.guiController = GetComponent<MenuSceneGUIController>();
		viewController.Show();
	}

    /// <summary>
    /// 画像確認（換装確認）ダイアログ表示
    /// </summary>
    /// <param name="onAppeared"></param>
    /// <param name="onDisappeared"></param>
    public void ShowCharacterChangingResultView(Action<ViewController> onAppeared = null,Action<ViewController> onDisappeared = null)
    {
        CharacterChangingResultView viewController = navigationController.InstantiateView(characterChangingResultViewPrefab) as CharacterChangingResultView;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
		SetFullScreenSortingOrder(viewController);
        SetDialogSortingOrder(viewController);
        viewController.Show();
    }

    /// <summary>
    /// キャラクター一覧画面表示(育成メニュー側)
    /// </summary>
    /// <param name="onAppeared"></param>
    /// <param name="onDisappeared"></param>
    public void ShowCharacterListView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        CharacterListStatusView viewController = navigationController.InstantiateView(characterListViewPrefab) as CharacterListStatusView;

        viewController.DidDisappearDelegate = vc =>
        {
            Destroy(vc.gameObject);
        };
        viewController.SetAnchorsTransform(contentView);
        SetContentSortingOrder(viewController);
        viewController.Initialize(this);
    }

    /// <summary>
    /// キャラクター詳細画面表示
    /// </summary>
    /// <param name="onAppeared"></param>
    /// <param name="onDisappeared"></param>
    public void ShowCharacterDetailView(Action<ViewController> onAppeared = null,Action<ViewController> onDisappeared = null)
    {
        // Data is supplied by the caller's appear callback, which calls Initialize with the
        // character (see OnCharacterLongPress).
        var viewController = navigationController.InstantiateView(characterDetailViewPrefab) as CharacterDetailView;

        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        SetContentSortingOrder(viewController);
        viewController.guiController = this;
        viewController.Show();
    }

	/// <summary>
	/// 戦闘開始前の通信処理
	/// </summary>
	/// <param name="mstStageId"></param>
	/// <param name="party"></param>
	/// <param name="helper"></param>
	public void OnWillBattleStart(int mstStageId, UserPartyModel party, HelperModel helper)
    {
        UserModel user = SingletonMonoBehaviour<GameController>.Instance.user;
        // The operation lock is requested before the request. In this method only the error
        // callback releases it, while the success path hands the BattleSetting to onBattleStart.
        SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(this.gameObject);
        UserStageBattlesModel.BattleStart(mstStageId, user, party, helper, 
        (BattleSetting setting) =>
        {
            if (onBattleStart != null)
            {
                onBattleStart(setting);
            }
        }, http =>
        {
            SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(this.gameObject);
            // Only a 409 response with a readable error body shows the server's message. Other
            // failures just release the lock.
            if (http != null &&
                http.response.StatusCode == 409)
            {
                GameController.ErrorMessage errorMessage = JsonConvert.DeserializeObject<GameController.ErrorMessage>(http.response.DataAsText);
                if (errorMessage != null)
                {
                    // エラー表示
                    ConfirmDialog.Generate(
                        navigationController,
                        Localization.Format(LocalizationKey.ErrorTitle),
                        errorMessage.error.message,
                        ConfirmDialog.ButtonStyle.NotCloseOk);
                }
            }
        });
    }

    /// <summary>
    /// プレイヤー詳細画面表示
    /// </summary>
    /// <param name="onAppeared"></param>
    /// <param name="onDisappeared"></param>
    public void ShowPlayerProfileView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null, bool isHiddenHeader = false)
    {
        // The profile data and menu mode are filled in by the caller's appear callback (see
        // ShowFriendProfile).
        var viewController = navigationController.InstantiateView(userProfileViewPrefab) as UserProfileView;

        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        viewController.SetAnchorsTransform(contentView);
        viewController.guiController = this;
        viewController.Show();
    }

    // For onTransitionView, which takes two callbacks.
    public void ShowPlayerProfileView(Action<ViewController> onAppeared, Action<ViewController> onDisappeared)
    {
        ShowPlayerProfileView(onAppeared, onDisappeared, false);
    }

    /// <summary>
    /// 設定画面表示
    /// </summary>
    /// <param name="onAppeared">設定画面表示完了時処理</param>
    /// <param name="onDisappeared">設定画面削除完了時処理</param>
    public void ShowSettingView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        // Non-tab screens like this one empty the stack and set rootMenuState to None, so
        // afterwards every footer tab, including the previous one, passes its guard. Example: open
        // settings from the Home tab, then tap Home; the state is None, so the home view is
        // rebuilt.
        navigationController.ClearViewControllers();
        var viewController = navigationController.InstantiateView(settingViewPrefab) as SystemSettingView;
        rootMenuState = RootMenuState.None;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        viewController.SetAnchorsTransform(contentView);
        viewController.Initialize(SystemSettingView.ViewType.Menu);
        viewController.Show();
    }

    public void ShowShopView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        navigationController.ClearViewControllers();
        // Same reset as the settings screen. The shop view receives this controller through
        // Initialize.
        var viewController = navigationController.InstantiateView(shopViewPrefab) as ShopMainView;
        rootMenuState = RootMenuState.None;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        viewController.SetAnchorsTransform(contentView);
        viewController.Initialize(GetComponent<MenuSceneGUIController>());
        viewController.Show();
    }

    /// <summary>
    /// Diamond購入完了画面表示
    /// </summary>
    /// <param name="onAppeared">購入完了画面表示完了時処理</param>
    /// <param name="onDisappeared">購入完了画面削除完了時処理</param>
    public void ShowShopPurchaseView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        // The guard checks whether the top view's name contains the purchase prefab's name.
        // Because Contains is used, any top view whose name includes that prefab name blocks a
        // second purchase view. An empty stack always proceeds.
        var viewNames = navigationController.viewNames;
        if (viewNames.Length > 0 &&
            viewNames[viewNames.Length - 1].Contains(shopPurchaseViewPrefab.gameObject.name))
        {
            // 連続タップ防止
            return;
        }

        var viewController = navigationController.InstantiateView(shopPurchaseViewPrefab) as ShopPurchaseView;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        viewController.SetAnchorsTransform(contentView);
        // Adding diamonds is allowed unless the one-shot OnDispAddDiamondView hook returns false.
        var canAddDiamond = true;
        if (OnDispAddDiamondView != null)
        {
            canAddDiamond = OnDispAddDiamondView();
            OnDispAddDiamondView = null;
        }
        viewController.Initialize(GetComponent<MenuSceneGUIController>(), canAddDiamond);
        viewController.Show();
    }

    /// <summary>
    /// フレンド画面表示
    /// </summary>
    /// <param name="onAppeared">フレンド一覧演出後処理</param>
    /// <param name="onDisappeared">フレンド一覧削除完了時処理</param>
    public void ShowFriendMainView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        navigationController.ClearViewControllers();
        // Like the other non-tab screens, the friend screen replaces the whole stack and leaves
        // the tab state None.
        var viewController = navigationController.InstantiateView(friendMainViewPrefab) as FriendMainView;
        rootMenuState = RootMenuState.None;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        viewController.guiController = GetComponent<MenuSceneGUIController>();
        viewController.SetAnchorsTransform(contentView);
        viewController.Initialize();
        viewController.Show();
    }

    /// <summary>
    /// フレンド一覧
    /// </summary>
    /// <param name="onAppeared">フレンド一覧演出後処理</param>
    /// <param name="onDisappeared">フレンド一覧削除完了時処理</param>
    public void ShowFriendListView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        var viewController = navigationController.InstantiateView(friendListViewPrefab) as FriendListView;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        viewController.SetAnchorsTransform(contentView);
        viewController.guiController = this;
        viewController.Show();
    }

    /// <summary>
    /// フレンド一覧ソートダイアログ
    /// </summary>
    /// <param name="onAppeared">フレンド一覧ソートダイアログ演出後処理</param>
    /// <param name="onDisappeared">フレンド一覧ソートダイアログ削除完了時処理</param>
    public void ShowSortFriendListDialog(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        var viewController = navigationController.InstantiateView(sortFriendListDialogPrefab) as SortFriendListDialog;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        viewController.SetAnchorsTransform(contentView);
        viewController.Show();
    }
    
    /// <summary>
    /// フレンド検索
    /// </summary>
    /// <param name="onAppeared">フレンド一検索演出後処理</param>
    /// <param name="onDisappeared">フレンド検索削除完了時処理</param>
    public void ShowFriendSearchView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        var viewController = navigationController.InstantiateView(friendSearchViewPrefab) as FriendSearchView;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        viewController.SetAnchorsTransform(contentView);
        viewController.Initialize(this);
        viewController.Show();
    }

    /// <summary>
    /// フレンド申請一覧
    /// </summary>
    /// <param name="onAppeared">フレンド申請一覧演出後処理</param>
    /// <param name="onDisappeared">フレンド申請一覧削除完了時処理</param>
    public void ShowFriendRequestListView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        var viewController = navigationController.InstantiateView(friendRequestListViewPrefab) as FriendRequestListView;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        viewController.SetAnchorsTransform(contentView);
        viewController.guiController = this;
        viewController.Show();
    }

	/// <summary>
    /// 図鑑画面表示
    /// </summary>
    /// <param name="onAppeared">図鑑画面表示完了時処理</param>
    /// <param name="onDisappeared">図鑑画面削除完了時処理</param>
    public void ShowPictureBookView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        navigationController.ClearViewControllers();
        // Show runs before Initialize here, the reverse of most views in this class.
        var viewController = navigationController.InstantiateView(pictureBookViewPrefab) as PictureBookMainView;
        rootMenuState = RootMenuState.None;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        viewController.SetAnchorsTransform(contentView);
        viewController.Show();
        viewController.Initialize(this);
    }

    /// <summary>
    /// トレーニングランクページのモーダル画面
    /// </summary>
    public void ShowTrainingRankingView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        var viewController = navigationController.InstantiateView(trainingRankingViewPrefab) as TrainingRankingView;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        // SetContentSortingOrder already anchors the view to contentView, which is why no
        // SetAnchorsTransform call precedes it.
        SetContentSortingOrder(viewController);
        viewController.guiController = this;
        viewController.Show();
    }

    /// <summary>
    /// ミッションリスト
    /// </summary>
    public void ShowMissionListView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        var viewController = navigationController.InstantiateView(missionListViewPrefab) as MissionListView;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        viewController.SetAnchorsTransform(contentView);
        SetContentSortingOrder(viewController);
        viewController.guiController = this;
        viewController.Show();
    }

    /// <summary>
    /// 都道府県プラザ画面表示
    /// </summary>
    public void ShowPrefecturePlazaView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        var viewController = navigationController.InstantiateView(prefecturePlazaViewPrefab) as PrefecturePlazaView;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        viewController.SetAnchorsTransform(contentView);
        SetContentSortingOrder(viewController);
        viewController.guiController = this;
        viewController.Show();
    }

	/// <summary>
	/// 都道府県ランキング
	/// </summary>
	public void ShowPrefectureRankingView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		var viewController = navigationController.InstantiateView(prefectureRankingViewPrefab) as PrefectureRankingView;
		viewController.DidAppearDelegate = onAppeared;
		viewController.DidDisappearDelegate = onDisappeared;
		SetContentSortingOrder(viewController);
		viewController.SetAnchorsTransform(contentView);
		viewController.guiController = this;
		viewController.Show();
	}

	/// <summary>
    /// 都道府県掲示板投稿画面表示
    /// </summary>
    public void ShowPrefecturePlazaContentView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        var viewController = navigationController.InstantiateView(prefecturePlazaContentViewPrefab) as PrefecturePlazaContentView;
        viewController.DidAppearDelegate = onAppeared;
        // The caller's callback runs before the post view is destroyed.
        viewController.DidDisappearDelegate = (vc) =>
        {
            if (onDisappeared != null)
            {
                onDisappeared(vc);
            }
            Destroy(vc.gameObject);
        };
        SetContentSortingOrder(viewController);
        viewController.SetAnchorsTransform(contentView);
        viewController.Show();
    }

	/// <summary>
	/// 対戦メインメニュー表示
	/// </summary>
	public void ShowMatchingMainView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		// Clears the stack and leaves the tab state None, like the other non-tab screens. Both
		// battle buttons start the limit-check coroutine before mode selection opens.
		navigationController.ClearViewControllers();
		var viewController = navigationController.InstantiateView(matchingMainViewPrefab) as MatchingMainView;
		rootMenuState = RootMenuState.None;
		viewController.DidAppearDelegate = onAppeared;
		viewController.DidDisappearDelegate = (vc) =>
		{
			if (onDisappeared != null)
			{
				onDisappeared(vc);
			}
			Destroy(vc.gameObject);
		};
		viewController.SetAnchorsTransform(contentView);
		viewController.guiController = GetComponent<MenuSceneGUIController>();
		viewController.onClickMultiBattleButton = OnClickMultiBattleButtonMatchingMainView;
		viewController.onClickFriendBattleButton = OnClickFriendBattleButtonMatchingMainView;
		viewController.Show();
	}

	/// <summary>
	/// 対戦モード選択
	/// </summary>
	public void ShowMatchModeSelectView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		var viewController = navigationController.InstantiateView(matchModeSelectViewPrefab) as MatchModeSelectView;
		viewController.DidAppearDelegate = onAppeared;
		viewController.DidDisappearDelegate = (vc) =>
		{
			if (onDisappeared != null)
			{
				onDisappeared(vc);
			}
            Destroy(vc.gameObject);
        };
        viewController.SetAnchorsTransform(contentView);
		viewController.guiController = GetComponent<MenuSceneGUIController>();
        // Recruiting members sets roomMode to New and goes to helper selection.
        viewController.onClickMemberRecruitingButton = () =>
        {
            roomMode = RoomMode.New;
            ShowHelperSelect(roomMode);

        };
		// Joining sets roomMode to Join. Versus-players goes to party selection, initialized on
		// appear, and versus-friend goes to helper selection. Any other category leads nowhere.
		viewController.onClickPartyJoiningButton = () =>
		{
            roomMode = RoomMode.Join;
            if (multiModeCategory == MultiPlayController.Mode.VsPlayers)
            {
                ShowQuestPartySelectionView(controller =>
                {
                    var partySelectView = controller as QuestPartySelectView;
                    partySelectView.multiModeCategory = multiModeCategory;
                    partySelectView.Initialize(questMode, this, roomMode, 0, null);
                });
            }
            else if (multiModeCategory == MultiPlayController.Mode.VsFriend)
            {
                ShowHelperSelect(roomMode);
            }
		};

        viewController.Initialize(multiModeCategory);
        viewController.Show();
	}

    /// <summary>
    /// The roomMode parameter hides the field of the same name, so the lambda captures the argument
    /// that callers pass from the field. questMode, selectedMstStageId and multiModeCategory are
    /// read from the fields when the view appears, not when this method runs.
    /// </summary>
    private void ShowHelperSelect(RoomMode roomMode)
    {
        Action<ViewController> onAppeared = controller =>
        {
            var helperSelectView = controller as HelperSelectView;
            helperSelectView.Initialize(this, questMode, selectedMstStageId, roomMode, multiModeCategory);
        };
        ShowHelperSelectView(onAppeared);
    }

	/// <summary>
	/// 対戦準備中ダイアログ
	/// </summary>
	public void ShowMatchReadyDialog(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		var viewController = navigationController.InstantiateView(matchReadyDialogPrefab) as MatchReadyDialog;
		viewController.DidAppearDelegate = onAppeared;
		// The caller's callback runs before the dialog is destroyed.
		viewController.DidDisappearDelegate = (vc) =>
		{
			if (onDisappeared != null)
			{
				onDisappeared(vc);
			}

            Destroy(vc.gameObject);
		};
		viewController.Show();
	}

	/// <summary>
	/// 順位一覧
	/// </summary>
	public void ShowRankingListView(Action<ViewController> onAppeared = null,Action<ViewController> onDisappeared = null)
	{
		var viewController = navigationController.InstantiateView(rankingListViewPrefab) as RankingListView;
		viewController.DidAppearDelegate = onAppeared;
		viewController.DidDisappearDelegate = onDisappeared;
		viewController.guiController = this;
        viewController.SetAnchorsTransform(contentView);
        viewController.Initialize();
		viewController.Show();
	}

	/// <summary>
	/// 都道府県ランクカットイン
	/// </summary>
	public void ShowPrefectureRankingCutInView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		// Shown with full-screen ordering. OnTap forwards taps on it to the view's OnTapView.
		var viewController = navigationController.InstantiateView(prefectureRankCutInViewPrefab) as PrefectureRankCutInView;
		viewController.DidAppearDelegate = onAppeared;
		viewController.DidDisappearDelegate = onDisappeared;
		SetFullScreenSortingOrder(viewController);
		viewController.Show();
	}

	/// <summary>
	/// 機種変更
	/// </summary>
	public void ShowChangePhoneView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		navigationController.ClearViewControllers();
        // Replaces the stack and resets the tab state before the view is configured.
        var viewController = navigationController.InstantiateView(changePhoneViewPrefab) as ChangePhoneView;
		rootMenuState = RootMenuState.None;
		viewController.DidAppearDelegate = onAppeared;
		viewController.DidDisappearDelegate = onDisappeared;
		viewController.SetAnchorsTransform(contentView);
		viewController.guiController = GetComponent<MenuSceneGUIController>();
		viewController.Show();
	}

    /// <summary>
    /// 招待コード入力画面表示
    /// </summary>
    public void ShowCodeInputView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        navigationController.ClearViewControllers();
        var viewController = (CodeInputView)navigationController.InstantiateView(codeInputViewPrefab);
        rootMenuState = RootMenuState.None;
        viewController.DidAppearDelegate = onAppeared;
        // The caller's callback runs before the view is destroyed.
        viewController.DidDisappearDelegate = (vc) =>
        {
            if (onDisappeared != null)
            {
                onDisappeared(vc);
            }
            Destroy(vc.gameObject);
        };

        viewController.SetAnchorsTransform(contentView);
        viewController.Initialize(this);
        viewController.Show();
    }

	/// <summary>
    /// 順位報酬
    /// </summary>
    public void ShowRankRewardView(Action<ViewController> onAppeared = null,Action<ViewController> onDisappeared = null)
    {
        var viewController = navigationController.InstantiateView(rankRewardViewPrefab) as RankRewardView;

		viewController.DidAppearDelegate = onAppeared;
		viewController.DidDisappearDelegate = onDisappeared;
		viewController.guiController = this;
		viewController.Initialize();
		viewController.SetAnchorsTransform(contentView);
		viewController.Show();
    }

	/// <summary>
	/// 対戦受付状況表示画面
	/// </summary>
	public void ShowMatchingStatusView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		var viewController = navigationController.InstantiateView(matchingStatusViewPrefab) as MatchingStatusView;

		viewController.DidAppearDelegate = onAppeared;
		viewController.DidDisappearDelegate = onDisappeared;
		SetDialogSortingOrder(viewController);
		viewController.guiController = GetComponent<MenuSceneGUIController>();
		viewController.Show();
	}

	/// <summary>
	/// 対戦グループ受付状況表示画面
	/// </summary>
    public void ShowMatchRequestInfomationView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		// Uses a direct cast, so a prefab whose view is not a MatchRequestInfomation fails here
		// rather than yielding null.
		var viewController = (MatchRequestInfomation)navigationController.InstantiateView(matchRequestInfomationViewPrefab);

		viewController.DidAppearDelegate = onAppeared;
		viewController.DidDisappearDelegate = onDisappeared;
        SetDialogSortingOrder(viewController);

        viewController.Show();
	}

	/// <summary>
	/// 対戦グループ受付状況表示画面
	/// </summary>
	public void ShowMatchRequestDialog(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		var viewController = (MatchRequestDialog)navigationController.InstantiateView(matchRequestDialogPrefab);

		viewController.DidAppearDelegate = onAppeared;
		viewController.DidDisappearDelegate = onDisappeared;
		SetDialogSortingOrder(viewController);
		viewController.guiController = this;
		viewController.Show();
	}


    /// <summary>
    /// ヘルプ画面
    /// </summary>
    /// <param name="param"></param>
    public void ShowHelpView(HelpUrlList param, Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        WebViewDialog viewController = navigationController.InstantiateView(webViewDialogPrefab) as WebViewDialog;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        SetDialogSortingOrder(viewController);

        // The page URL is GameConst.HELP_URL with the topic's URL name appended. The caller owns
        // the disappear step.
        viewController.Initialize(Localization.Format(LocalizationKey.HelpView), GameConst.HELP_URL + param.GetUrlName());
        viewController.Show();
    }

    public void ShowRankingRewardContainer(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        var viewController = navigationController.InstantiateView(rankingRewardContainer) as RankingRewardContainer;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        SetDialogSortingOrder(viewController);
        viewController.guiController = this;
        viewController.Show();
    }

    /// <summary>
    /// メール連携画面
    /// </summary>
    public void ShowMailLinkView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        // The tab state is reset before the view is created, with the same effect as for the other
        // non-tab screens.
        navigationController.ClearViewControllers();
        rootMenuState = RootMenuState.None;
        var viewController = navigationController.InstantiateView(mailLinkViewPrefab) as MailLinkMainView;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        viewController.SetAnchorsTransform(contentView);
        viewController.Show();
    }

    public void ShowCreditView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        WebViewDialog viewController = navigationController.InstantiateView(webViewDialogPrefab) as WebViewDialog;
        viewController.DidAppearDelegate = onAppeared;
        // Uses the same WebViewDialog prefab as help, but it is ordered full-screen, pointed at
        // the credit URL and destroyed after the caller's callback.
        viewController.DidDisappearDelegate = vc =>
        {
            if (onDisappeared != null)
            {
                onDisappeared(vc);
            }
            Destroy(vc.gameObject);
        };
        SetFullScreenSortingOrder(viewController);

        viewController.Initialize(Localization.Format(LocalizationKey.CreatorCreditView), GameConst.CREDIT_URL);
        viewController.Show();
    }

	/// <summary>
	/// 利用規約
	/// </summary>
	/// <param name="onAppeared"></param>
	/// <param name="onDisappeared"></param>
	public void ShowAgreementDialog(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		var viewController = navigationController.InstantiateView(agreementDialogPrefab) as AgreementDialog;
		viewController.DidAppearDelegate = onAppeared;
		viewController.DidDisappearDelegate = onDisappeared;
		SetDialogSortingOrder(viewController);
		viewController.Show();
	}

	/// <summary>
    /// 特商法
    /// </summary>
    /// <param name="onAppeared"></param>
    /// <param name="onDisappeared"></param>
    public void ShowTradeLowDialogPrefab(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        var viewController = navigationController.InstantiateView(tradeLowDialogPrefab) as SpecifiedCommercialTransactionsDialog;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        SetDialogSortingOrder(viewController);
        viewController.Initialize();
        viewController.Show();
    }

    /// <summary>
    /// ユニット進化
    /// </summary>
    public void ShowUnitEvolutionView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		var viewController = navigationController.InstantiateView(unitEvolutionViewPrefab) as UnitEvolutionView;

		viewController.DidAppearDelegate = onAppeared;
		viewController.DidDisappearDelegate = onDisappeared;
		viewController.SetAnchorsTransform(contentView);
		SetContentSortingOrder(viewController);
		viewController.guiController = GetComponent<MenuSceneGUIController>();
		viewController.Show();
	}

    /// <summary>
    /// 進化アニメーション
    /// </summary>
    public void ShowEvolutionAnimationView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        // Full-screen view. OnTap forwards taps on it to OnTapView.
        var viewController = navigationController.InstantiateView(evolutionAnimationViewPrefab) as EvolutionAnimationView;

        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
		SetFullScreenSortingOrder(viewController);
		viewController.guiController = this;
        viewController.Show();
    }

    /// <summary>
    /// ユニット取得
    /// </summary>
    public void ShowUnitGetView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        // Full-screen view. OnTap forwards taps on it to OnUnitTap.
        var viewController = navigationController.InstantiateView(unitGetViewPrefab) as UnitGetView;

        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
		SetFullScreenSortingOrder(viewController);
		viewController.guiController = this;
        viewController.Show();
    }

    /// <summary>
    /// ユニットを売却
    /// </summary>
    public void ShowUnitSaleView(Action<ViewController> onAppeared = null,Action<ViewController> onDisappeared = null)
	{
		var viewController = navigationController.InstantiateView(unitSaleViewPrefab) as UnitSaleView;

		viewController.DidAppearDelegate = onAppeared;
		viewController.DidDisappearDelegate = onDisappeared;
		viewController.SetAnchorsTransform(contentView);
		SetContentSortingOrder(viewController);
		viewController.guiController = GetComponent<MenuSceneGUIController>();
		viewController.Show();
	}

    /// <summary>
    /// キャラ一覧ソート画面
    /// </summary>
    public void ShowSortListDialog(Action<ViewController> onAppeared = null,Action<ViewController> onDisappeared = null)
    {
        var viewController = navigationController.InstantiateView(sortListDialogPrefab) as SortListDialog;

        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
		SetDialogSortingOrder(viewController);
		viewController.Show();
    }

    /// <summary>
    /// 舞の説明ダイアログ
    /// </summary>
    public void ShowAreaIntroduceDialog(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        var dialog = navigationController.InstantiateView(areaIntroduceDialogPrefab) as AreaIntroduceDialog;
		dialog.DidAppearDelegate = onAppeared;
        dialog.DidDisappearDelegate = onDisappeared;
		SetDialogSortingOrder(dialog);
        dialog.guiController = GetComponent<MenuSceneGUIController>();
        dialog.Show();
    }

    /// <summary>
    /// 舞の説明詳細ダイアログ
    /// </summary>
    public void ShowAreaIntroduceDetailDialog(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        var dialog = navigationController.InstantiateView(areaIntroduceDetailDialogPrefab) as AreaIntroduceDetailDialog;
        dialog.DidAppearDelegate = onAppeared;
        dialog.DidDisappearDelegate = onDisappeared;
		SetDialogSortingOrder(dialog);
		dialog.Show();
    }

    /// <summary>
    /// ユーザーデータ引き継ぎ
    /// </summary>
    public void ShowUserDataInheritDialog(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        // The dialog is created only inside the routine's callback, using the fetched takeover
        // model. This GameObject is passed to the routine alongside the callback, and no dialog
        // opens until the callback runs.
        StartCoroutine(DataTakeoverDialog.GetTakeoverRoutine((takeoverModel) =>
        {
            var dialog = navigationController.InstantiateView(userDataInheritDialogPrefab) as DataTakeoverDialog;
            dialog.DidAppearDelegate = onAppeared;
            dialog.DidDisappearDelegate = onDisappeared;
			SetDialogSortingOrder(dialog);
			dialog.Initialize(this, false, takeoverModel);
            dialog.Show();
        }, this.gameObject));
    }


	/// <summary>
	/// 上限解放アニメーション
	/// </summary>
	public void ShowSoulResonanceAnimationView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
        var viewController = navigationController.InstantiateView(soulResonanceAnimationViewPrefab) as SoulResonanceAnimationView;
        viewController.DidAppearDelegate = onAppeared;
        // The caller's callback runs before the animation view is destroyed. OnTap also forwards
        // taps to this view.
        viewController.DidDisappearDelegate = (vc) =>
        {
            if (onDisappeared != null)
            {
                onDisappeared(vc);
            }
            Destroy(vc.gameObject);
        };
        SetDialogSortingOrder(viewController);
        viewController.Show();
	}

    public void ShowHomeLoginSheetDialog(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        // The home variant replaces the stack, resets the tab state and sits in the content area.
        // The title variant below is stacked with full-screen ordering. Initialize receives false
        // here and true there.
        navigationController.ClearViewControllers();
        var dialog = navigationController.InstantiateView(loginSheetDialogPrefab) as LoginSheetDialog;
        
        rootMenuState = RootMenuState.None;
        dialog.DidAppearDelegate = onAppeared;
        dialog.DidDisappearDelegate = onDisappeared;
        dialog.guiController = this;
        dialog.SetAnchorsTransform(contentView);
        dialog.Initialize(false);
        dialog.Show();
    }

    public void ShowTitleLoginSheetDialog(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        var dialog = navigationController.InstantiateView(loginSheetDialogPrefab) as LoginSheetDialog;

        dialog.DidAppearDelegate = onAppeared;
        dialog.DidDisappearDelegate = onDisappeared;
        dialog.guiController = this;
        SetFullScreenSortingOrder(dialog);
        dialog.Initialize(true);
        dialog.Show();
    }

    public void ShowHomeCampaignLoginSheetDialog(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        // Follows the same home and title split as the login sheet: here the stack is cleared, the
        // tab state is reset and Initialize receives false.
        navigationController.ClearViewControllers();
        var dialog = navigationController.InstantiateView(campaignLoginSheetDialogPrefab) as CampaignLoginSheetDialog;

        rootMenuState = RootMenuState.None;
        dialog.DidAppearDelegate = onAppeared;
        dialog.DidDisappearDelegate = onDisappeared;
        dialog.guiController = this;
        dialog.SetAnchorsTransform(contentView);
        dialog.Initialize(false);
        dialog.Show();
    }

    public void ShowTitleCampaignLoginSheetDialog(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        var dialog = navigationController.InstantiateView(campaignLoginSheetDialogPrefab) as CampaignLoginSheetDialog;

        dialog.DidAppearDelegate = onAppeared;
        dialog.DidDisappearDelegate = onDisappeared;
        dialog.guiController = this;
        SetFullScreenSortingOrder(dialog);
        dialog.Initialize(true);
        dialog.Show();
    }

    public void OnCharacterLongPress(CharacterIconSlot iconSlot)
    {
        // Opens the character detail view as a pending transition. Its back action queues
        // BackPreviousView and runs ChangeView, which pops the detail view. The detail view is
        // destroyed when it disappears.
        Action<ViewController> onAppeared = (vc) =>
        {
            var characterDetailView = vc as CharacterDetailView;
            characterDetailView.Initialize(iconSlot.character.userCharacterModel, CharacterDetailView.ShowMode.Default);
            characterDetailView.onBackView = () =>
            {
                onTransitionView = BackPreviousView;
                ChangeView(null, viewController =>
                {
                    Destroy(viewController.gameObject);
                });
            };
        };

        Action<ViewController> onDisappeared = vc =>
        {
            Destroy(vc.gameObject);
        };

        onTransitionView = ShowCharacterDetailView;
        ChangeView(onAppeared, onDisappeared);
    }

    public void OnCharacterLongPress(CharacterIconSlot iconSlot, Action onBackView)
    {
        Action<ViewController> onAppeared = (vc) =>
        {
            var characterDetailView = vc as CharacterDetailView;
            characterDetailView.Initialize(iconSlot.character.userCharacterModel, CharacterDetailView.ShowMode.Default);
            // Same flow as the overload above, except that the caller's onBackView runs after the
            // pop has been requested through ChangeView.
            characterDetailView.onBackView = () =>
            {
                onTransitionView = BackPreviousView;
                ChangeView(null, viewController =>
                {
                    Destroy(viewController.gameObject);
                });

                if (onBackView != null)
                {
                    onBackView();
                }
            };
        };

        Action<ViewController> onDisappeared = vc =>
        {
            Destroy(vc.gameObject);
        };

        onTransitionView = ShowCharacterDetailView;
        ChangeView(onAppeared, onDisappeared);
    }

    public void ShowPrefecturePlaza()
    {
        // Runs the data-loading routine below, which opens the plaza view once its requests have
        // finished.
        StartCoroutine(ShowPrefecturePlazaRoutine());
    }

    /// <summary>
    /// 所有数MAX画面かの確認
    /// </summary>
    public bool VerifyCanGetCharacter()
    {
        // Returns true when the user can still receive characters. Otherwise it opens the
        // holding-limit dialog, destroyed on close, and returns false so that callers can stop
        // their action.
        if (SingletonMonoBehaviour<GameController>.Instance.user.canGetCharacter)
        {
            return true;
        }

        ShowCharacterHaveMaxView(null, (view) =>
        {
            Destroy(view.gameObject);
        });

        return false;
    }

    /// <summary>
    /// 所持数MAX画面
    /// </summary>
    private void ShowCharacterHaveMaxView(Action<ViewController> onAppeared, Action<ViewController> onDisappeared)
    {
        var dialog = navigationController.InstantiateView(characterHaveLimitDialogPrefab) as CharacterHaveLimitDialog;

        dialog.DidAppearDelegate = onAppeared;
        dialog.DidDisappearDelegate = onDisappeared;
        dialog.guiController = GetComponent<MenuSceneGUIController>();
        dialog.Initialize(SingletonMonoBehaviour<GameController>.Instance.user);
        SetDialogSortingOrder(dialog);
        dialog.Show();
    }

    private IEnumerator ShowPrefecturePlazaRoutine()
    {
        ForumTopicsModel[] topics = null;
        // Runs three requests one after another under a single operation lock: prefecture data,
        // the contribution ranking and the forum topics. A failure does not stop the chain, and
        // topics stay null when their request fails.
        SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(this.gameObject);
        yield return StartCoroutine(SingletonMonoBehaviour<MenuController>.Instance.CallPrefectureAPI());
        yield return StartCoroutine(CallContributionAPI());
        yield return StartCoroutine(CallTopicsAPI(model =>
            {
                topics = model;
            }));
        SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(this.gameObject);
        // The plaza view is opened through ChangeView and filled with the topics on appear, so
        // onChangeView can still hold it back.
        Action<ViewController> onAppeared = (vc) =>
        {
            var viewController = vc as PrefecturePlazaView;
            viewController.Initialize(topics);
        };

        onTransitionView = ShowPrefecturePlazaView;
        ChangeView(onAppeared, (vc) =>
        {
            Destroy(vc.gameObject);
        });
    }

    private IEnumerator CallContributionAPI()
    {
        bool isFinish = false;
        // On success the ranking is stored on MenuController. On failure the previous value is
        // kept and the routine just ends.
        RankingContributionModel.GetMyRankPage(models =>
        {
            SingletonMonoBehaviour<MenuController>.Instance.rankingContributions = models;
            isFinish = true;
        }, http =>
        {
            isFinish = true;
        });

        while (!isFinish)
        {
            yield return null;
        }
    }
    
    private IEnumerator CallTopicsAPI(Action<ForumTopicsModel[]> onFinished)
    {
        ForumTopicsModel[] topics = null;
        bool isFinish = false;
        // topics is null when the request fails, and onFinished then receives null.
        ForumTopicsModel.GetTopics(model =>
        {
            topics = model;
            isFinish = true;
        }, http =>
        {
            isFinish = true;
        });
        
        while (!isFinish)
        {
            yield return null;
        }

        if (onFinished != null)
        {
            onFinished(topics);
        }
    }
    
	/// <summary>
	/// Both battle buttons run the same limit check and differ only in the mode they pass.
	/// </summary>
	private void OnClickMultiBattleButtonMatchingMainView()
	{
		StartCoroutine(BattleCheckLimitAction(MultiPlayController.Mode.VsPlayers));
	}

	private void OnClickFriendBattleButtonMatchingMainView()
	{
		StartCoroutine(BattleCheckLimitAction(MultiPlayController.Mode.VsFriend));
	}

	private IEnumerator BattleCheckLimitAction(MultiPlayController.Mode selectedMode)
	{
		bool isFinished = false;
		HTTP error = null;
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(this.gameObject);
		// The server is asked whether the selected battle type may start, and the coroutine waits
		// a frame at a time for either callback. The error callback keeps the HTTP result so that
		// the branch below can inspect it.
		if (selectedMode == MultiPlayController.Mode.VsPlayers)
		{
			RoomRingBattleModel.CheckLimit(() =>
			{
				isFinished = true;
			}, (errorResponse) =>
			{
				isFinished = true;
				error = errorResponse;
				return false;
			});
		}
		else
		{
			RoomFriendBattleModel.CheckLimit(() =>
			{
				isFinished = true;
			}, (errorResponse) =>
			{
				isFinished = true;
				error = errorResponse;
				return false;
			});
		}

		while (!isFinished)
		{
			yield return null;
		}
		// The lock is released before any dialog or view opens.
		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(this.gameObject);

		// On success, questMode becomes Multi and the selected mode is stored before mode
		// selection opens, so that the later party and helper views use them.
		if (error == null)
		{
			questMode = QuestMode.Multi;
			multiModeCategory = selectedMode;
			ShowMatchModeSelectView();
		}
		else if (error.response.StatusCode == 409)
		{
            // Converts the two-character sequence backslash n and the tag <br> in the server's
            // text into real line breaks. Example: text holding A, a literal backslash, n, B
            // becomes A, newline, B.
            var errorContent = JsonConvert.DeserializeObject<HTTP.Error>(error.response.DataAsText);
            var errorMessage = errorContent.error.message;
            if (errorMessage.Contains("\\n"))
            {
                errorMessage = errorMessage.Replace("\\n", "\n");
            }

            if (errorMessage.Contains("<br>"))
            {
                errorMessage = errorMessage.Replace("<br>", "\n");
            }
            ShowErrorDialog(errorMessage);
		}
		else
		{
            // Failures other than 409 show the generic unknown-error text.
            ShowErrorDialog(Localization.Format(LocalizationKey.ErrorMessageUnknown));
		}
	}


    // 新規スコアアタックイベント追加

    public void ShowScoreAttackEventMainView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        StartCoroutine(CallShowScoreAttackEventRankingAPI((userRankData, isSuccess) =>
        {
        // The view opens only when the ranking request succeeded, since a non-null entry is
        // produced only on success. The user's own entry, possibly null, is stored on
        // GameController before Initialize.
        if (userRankData != null || isSuccess == true) {
        var viewController = navigationController.InstantiateView(scoreAttackEventMainViewPrefab) as ScoreAttackEventMainView;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        SingletonMonoBehaviour<GameController>.Instance.userScoreAttackEventRanking = userRankData;
        viewController.guiController = this;
        viewController.Initialize();
        viewController.SetAnchorsTransform(contentView);
        viewController.Show();
        }
        }));
    }

    public void ShowEvaluationPointView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        // Unlike the ranking view, this view gets no data from the caller; Initialize takes no
        // arguments and runs before anchoring and Show.
        var viewController = navigationController.
            InstantiateView(scoreAttackEventEvaluationPointRewardListViewPrefab)
                as ScoreAttackEventEvaluationPointRewardListView;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        viewController.guiController = this;
        viewController.Initialize();
        viewController.SetAnchorsTransform(contentView);
        viewController.Show();
    }

    public void ShowRankingRewardView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        // Same pattern as the evaluation-point list: Initialize takes no arguments and runs before
        // anchoring and Show.
        var viewController = navigationController.
            InstantiateView(scoreAttackEventRankingRewardListViewPrefab)
                as ScoreAttackEventRankingRewardListView;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        viewController.guiController = this;
        viewController.Initialize();
        viewController.SetAnchorsTransform(contentView);
        viewController.Show();
    }

    public void ShowScoreAttackRankingView(ScoreAttackEventRankingModel[] rankingModel, int rank, Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        // The caller supplies the ranking data and the rank, which are passed to Initialize.
        var viewController = navigationController.
            InstantiateView(scoreAttackEventRankingViewPrefab)
                as ScoreAttackEventRankingView;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        viewController.guiController = this;
        viewController.Initialize(rankingModel, rank);
        viewController.SetAnchorsTransform(contentView);
        viewController.Show();
    }

    private void ShowErrorDialog(string message)
    {
        // Uses ButtonStyle.Ok, while the 409 handlers earlier in this class use NotCloseOk.
        ConfirmDialog.Generate(
                navigationController,
                Localization.Format(LocalizationKey.ErrorTitle),
                message,
                ConfirmDialog.ButtonStyle.Ok);
    }

	public void ShowFriendProfile(string code, int user_id, GameObject obj)
	{
		// Looks the user up by code and, when the search succeeds, opens the profile view through
		// ChangeView. The view's data and menu mode are set on appear. No failure callback is
		// given.
		StartCoroutine(SingletonMonoBehaviour<GameController>.Instance.SearchUser(code, 
			(searchUser) =>
			{
				Action<ViewController> onAppeared = (vc) =>
				{
					var viewController = vc as UserProfileView;
					// The mode choice is ordered. First, the user_id argument (not the searched
					// user's id) matching the current user wins; then an existing friend; then a
					// pending request; otherwise a new request. Example: a searched user with a
					// pending request gets FriendRequesting unless user_id equals the current
					// user's id.
					viewController.user = searchUser;
					viewController.leaderCharacter = searchUser.leader_character;
					viewController.isBackable = true;

					// ハンバーガーメニューの更新
					if (SingletonMonoBehaviour<GameController>.Instance.user.id == user_id)
					{
						viewController.viewMode = UserProfileView.ViewMode.User;
					}
					else if (FriendUtil.isFriend(searchUser.id))
					{
						viewController.viewMode = UserProfileView.ViewMode.FriendRemove;
					}
					else if (FriendUtil.isFriendRequesting(searchUser.id))
					{
						viewController.viewMode = UserProfileView.ViewMode.FriendRequesting;
					}
					else
					{
						viewController.viewMode = UserProfileView.ViewMode.FriendRequest;
					}
				};

				// The overload with exactly two callbacks is the one used as the pending
				// transition.
				onTransitionView = ShowPlayerProfileView;
				ChangeView(onAppeared, vc =>
				{
					Destroy(vc.gameObject);
				});
			},
			null , obj)
		);
	}

    public void ShowTutorialDescriptionDialog(Action<ViewController> onAppeared, Action<ViewController> onDisappeared)
    {
        var dialog = navigationController.InstantiateView(tutorialDescriptionDialogPrefab) as TutorialDescriptionDialog;
        dialog.DidAppearDelegate = onAppeared;
        // The caller's callback runs before the dialog is destroyed.
        dialog.DidDisappearDelegate = vc =>
        {
            if (onDisappeared != null)
            {
                onDisappeared(vc);
            }
            Destroy(vc.gameObject);
        };
        SetDialogSortingOrder(dialog);
        // The dialog is anchored to this controller's own transform rather than to contentView.
        dialog.SetAnchorsTransform(transform);
        dialog.Show();
    }

    public void ShowTutorialGachaFocusView(Action<ViewController> onAppeared, Action<ViewController> onDisappeared)
    {
        var viewController = navigationController.InstantiateView(tutorialGachaFocusViewPrefab) as TutorialSlideShowView;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        SetFullScreenSortingOrder(viewController);
        viewController.Show();

        // Initialize runs after Show. Its callback opens the tutorial gacha view when the slide
        // show invokes it.
        viewController.Initialize(this, () =>
            {
                ShowTutorialGachaView();
            });
    }

    public void ShowTutorialNameInputView(Action<ViewController> onAppeared, Action<ViewController> onDisappeared)
    {
        var viewController = navigationController.InstantiateView(tutorialNameInputViewPrefab) as TutorialNameInputView;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;

        // Full-screen ordering is applied. Initialize receives this controller and null before
        // Show.
        SetFullScreenSortingOrder(viewController);
        viewController.Initialize(this, null);
        viewController.Show();
    }

    private void ShowTutorialGachaView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
    {
        var viewController = navigationController.InstantiateView(tutorialGachaViewPrefab) as TutorialGachaView;
        viewController.DidAppearDelegate = onAppeared;
        viewController.DidDisappearDelegate = onDisappeared;
        SetFullScreenSortingOrder(viewController);
        // Shown before Initialize. When opened from the gacha focus view, it has no appear or
        // disappear callbacks.
        viewController.Show();
        viewController.Initialize();
    }
}
