/*
 * Controls the battle result scene. Initialize stores the BattleResult, closes the loading overlay
 * and enables the UI camera that Awake turned off. After fading in, it chooses the first screen
 * from the tutorial state, the quest mode and the multiplayer mode. Each Show method instantiates
 * a prefab through the navigation controller, sets its appear and disappear delegates, anchors it
 * to operationView and shows it. Most disappear handlers call the caller's callback and then
 * destroy the view object. Tap and swipe gestures are routed to whichever result view contains the
 * touched object.
 */
using UnityEngine;
using gu3.Context;
using System.Collections.Generic;


public class ResultSceneGUIController : SceneGUIController
{

    // ////////////////////////////////////////////////////////////
    // Serialized
    // ////////////////////////////////////////////////////////////

    /// <summary>
    /// リザルトクエスト展開
    /// </summary>
    [SerializeField] Prefab questResultViewPrefab;

    /// <summary>
    /// リザルトクエスト展開
    /// </summary>
    [SerializeField] Prefab questResultAnimationPrefab;

    /// <summary>
    /// リザルトイベント：レベルアップ
    /// </summary>
    [SerializeField] Prefab levelupResultAnimationPrefab;

    /// <summary>
    /// リザルトイベント：初回ステージクリア
    /// </summary>
    [SerializeField] Prefab firstClearRewardViewPrefab;

    /// <summary>
    /// リザルトイベント：キャラクターイベント報酬表示
    /// </summary>
    [SerializeField] Prefab characterEventRewardViewPrefab;

    /// <summary>
    /// リザルトイベント：助太刀依頼
    /// </summary>
    [SerializeField] Prefab helperFriendRequestViewPrefab;

    /// <summary>
    /// リザルトイベント：キャラ入れ替え演出表示
    /// きせかえ：削除された
    /// </summary>
    [SerializeField] Prefab characterChangingResultViewPrefab;

    /// <summary>
    /// リザルトイベント：絆レベルアップ演出
    /// </summary>
    [SerializeField] Prefab soulResonanceAnimationViewPrefab;

    /// <summary>
    /// リザルトイベント；新規キャラ入手表示
    /// </summary>
    [SerializeField] Prefab unitGetViewPrefab;

    /// <summary>
    /// リザルトイベント；キャラ詳細表示
    /// </summary>
    [SerializeField] Prefab characterDetailViewPrefab;

    /// <summary>
    /// リザルトイベント：タイムアタックイベントクリア
    /// </summary>
    [SerializeField] Prefab ScoreAttackEventClearViewPrefab;

    /// <summary>
    /// リザルトイベント：絆レベル
    /// </summary>
    [SerializeField] Prefab combinationBattleEventFriendBoadLevelViewPrefab;

    /// <summary>
    /// 対戦バトルのリザルト
    /// </summary>
    [SerializeField] Prefab matchBattleResultViewPrefab;

    /// <summary>
    /// 対戦ランクのリザルト
    /// </summary>
    [SerializeField] Prefab matchRankResultViewPrefab;

    /// <summary>
    /// 対戦ランクの昇格表示
    /// </summary>
    [SerializeField] Prefab matchRankAnimationViewPrefab;

    /// <summary>
    /// マルチの通知ポップアップ
    /// </summary>
    [SerializeField] Prefab multiItemConfirmDialogPrefab;


    // ////////////////////////////////////////////////////////////
    // Non-Serialized
    // ////////////////////////////////////////////////////////////

    /// <summary>
    /// クエストリザルト
    /// </summary>
    private QuestResultView questResult;

    /// <summary>
    /// バトル結果
    /// </summary>
    private BattleResult battleResult;

    // ////////////////////////////////////////////////////////////
    // MonoBehaviour callbacks
    // ////////////////////////////////////////////////////////////
    protected override void Awake()
    {
        base.Awake();

        // The camera stays off until Initialize has stored the battle result and asked the loading
        // overlay to close.
        uiCamera.enabled = false;
    }

    // ////////////////////////////////////////////////////////////
    // Public methods
    // ////////////////////////////////////////////////////////////

    public void Initialize(BattleResult battleResult)
    {
        base.Initialize();

        this.battleResult = battleResult;

        // ローディング画面をしまう
        if (NowLoadingGUIController.Instance.gameObject.activeInHierarchy)
        {
            // LoadEnd fills the bar and then deactivates the overlay a frame later. It is called
            // only while the overlay is still active in the hierarchy.
            NowLoadingGUIController.Instance.LoadEnd();
        }

        this.uiCamera.enabled = true;     // ここでオンにする

        // operationManager取得
        SingletonMonoBehaviour<OperationLockManager>.Instance.Initialize(this);

        // The main tutorial goes straight to the quest result. Solo or versus-CPU battles that
        // have stage results show first-clear rewards, then character event rewards, and otherwise
        // the quest result. Versus-players or versus-friend battles show the match result. Any
        // other mode fades out and returns to Menu through the loading scene.
        FadeIn(() =>
        {
            if (SingletonMonoBehaviour<TutorialManager>.Instance.inMainTutorial)
            {
                ShowQuestResultView();
            }
            else
            {
                if (battleResult.battle.setting.questMode == QuestMode.Solo || battleResult.battle.setting.multiPlayMode == MultiPlayController.Mode.VsCpu)
                {
                    if (battleResult.userStageResult != null)
                    {
                        // First-clear or area-complete takes priority. For example, a solo battle
                        // that is both a first clear and a character event shows only the
                        // first-clear view from this branch.
                        if (battleResult.isStageFirstClear || battleResult.isAreaComplete)
                        {
                            // This initializer is passed as the appear delegate, so the reward
                            // lists reach the view after it has appeared rather than before Show.
                            System.Action<ViewController> initializer = (vc) =>
                            {
                                var view = (vc as FirstClearRewardView);
                                view.Initialize(battleResult.userStageResult.stage_first_clear_rewards, battleResult.usedMstStageId, battleResult.userStageResult.area_complete_rewards);
                            };
                            ShowFirstClearRewardView(initializer);
                        }
                        else if (IsExistCharacterEventReward())
                        {
                            ShowCharacterEventRewardView();
                        }
                        else
                        {
                            ShowQuestResultView();
                        }
                    }
                    else
                    {
                        ShowQuestResultView();
                    }
                }
                else if (battleResult.battle.setting.multiPlayMode == MultiPlayController.Mode.VsPlayers ||
                    battleResult.battle.setting.multiPlayMode == MultiPlayController.Mode.VsFriend)
                {
                    // This is a static field on the menu controller, so the value is still set
                    // when the Menu scene loads later.
                    MenuSceneGUIController.menuInitView = MenuInitView.MultiPlayer;
                    ShowMatchBattleResultView();
                }
                else
                {
                    FadeOut(() =>
                        {
                            SceneLoader.LoadLevelWithLoadingScene("Menu");
                        });
                }
            }
        });
    }

    // ////////////////////////////////////////////////////////////
    // Event handling
    // ////////////////////////////////////////////////////////////
    #region "イベント分岐用処理はここに"
    /// <summary>
    /// キャラクターのイベント報酬が存在しているか
    /// </summary>
    /// <returns></returns>
    public bool IsExistCharacterEventReward()
    {
        // Used only to choose the character event reward view when neither a first clear nor an
        // area completion occurred.
        return battleResult.isCharacterEvent || battleResult.isCharacterEventComplete;
    }
    #endregion

    #region フリック処理
    #region タップ処理
    /// <summary>
    /// タップ時の処理
    /// </summary>
    /// <param name="gesture"></param>
    void OnTap(TapGesture gesture)
    {
        // Taps with no selected object are ignored. The checks below run in a fixed order, and the
        // first view type found among the touched object's parents receives the tap, so at most
        // one view handles each tap.
        if (gesture.Selection == null)
        {
            return;
        }

        FirstClearRewardView firstClearRewardView = gesture.Selection.GetComponentInParent<FirstClearRewardView>();
        if (firstClearRewardView != null)
        {
            firstClearRewardView.OnTapView();
            return;
        }
        LevelupResultDialog levelupResultView = gesture.Selection.GetComponentInParent<LevelupResultDialog>();
        if (levelupResultView != null)
        {
            levelupResultView.OnTapView();
            return;
        }
        UnitGetView getView = gesture.Selection.GetComponentInParent<UnitGetView>();
        if (getView != null)
        {
            getView.OnUnitTap();
            return;
        }
        SoulResonanceAnimationView soulResonanceAnimationView = gesture.Selection.GetComponentInParent<SoulResonanceAnimationView>();
        if (soulResonanceAnimationView != null)
        {
            soulResonanceAnimationView.OnTapView();
            return;
        }

        QuestResultView questResultView = gesture.Selection.GetComponentInParent<QuestResultView>();
        if (questResultView != null)
        {
            questResultView.OnTapView();
            return;
        }

        ScoreAttackEventClearView scoreAttackEventClearView = gesture.Selection.GetComponentInParent<ScoreAttackEventClearView>();
        if (scoreAttackEventClearView != null)
        {
            scoreAttackEventClearView.OnTapView();
            return;
        }

        MatchBattleResultView matchBattleResultView = gesture.Selection.GetComponentInParent<MatchBattleResultView>();
        if (matchBattleResultView != null)
        {
            matchBattleResultView.OnTapView();
            return;
        }

        MatchRankResultView matchRankResultView = gesture.Selection.GetComponentInParent<MatchRankResultView>();
        if (matchRankResultView != null)
        {
            matchRankResultView.OnTapView();
            return;
        }

        MatchRankUpAnimationView matchRankUpAnimationView = gesture.Selection.GetComponentInParent<MatchRankUpAnimationView>();
        if (matchRankUpAnimationView != null)
        {
            matchRankUpAnimationView.OnTapView();
            return;
        }
    }
    #endregion
    #region スワイプ処理
    /// <summary>
    /// スワイプ時の処理
    /// </summary>
    /// <param name="gesture"></param>
    public void OnSwipe(SwipeGesture gesture)
    {
        if (gesture.Selection == null)
        {
            return;
        }

        // The swipe sound plays for any swipe on a selected object, even when no character detail
        // view is found.
        SeManager.instance.PlaySound(SeManager.SeType.se_swipe);

        CharacterDetailView characterDetailView = gesture.Selection.GetComponentInParent<CharacterDetailView>();
        if (characterDetailView != null)
        {
            characterDetailView.OnSwipe(gesture);
        }

    }
    #endregion
    #endregion

    #region ShowXXライン
    /// <summary>
    /// 初回クリア
    /// </summary>
    /// <param name="onAppeared"></param>
    /// <param name="onDisappeared"></param>
    public void ShowFirstClearRewardView(System.Action<ViewController> onAppeared = null, System.Action<ViewController> onDisappeared = null)
    {
        // onAppeared becomes the appear delegate unchanged. The disappear wrapper calls
        // onDisappeared before Destroy, so the callback still gets a live view.
        var view = navigationController.InstantiateView(firstClearRewardViewPrefab) as FirstClearRewardView;
        view.DidAppearDelegate = onAppeared;
        view.DidDisappearDelegate = (vc) =>
        {
            if (onDisappeared != null)
            {
                onDisappeared(vc);
            }
            Destroy(vc.gameObject);
        };
        view.guiController = this.GetComponent<ResultSceneGUIController>();
        SetFullScreenSortingOrder(view);

        view.Show();
    }

    /// <summary>
    /// キャラクターイベント
    /// </summary>
    public void ShowCharacterEventRewardView(System.Action<ViewController> onAppeared = null, System.Action<ViewController> onDisappeared = null)
    {
        var view = navigationController.InstantiateView(characterEventRewardViewPrefab) as CharacterEventRewardView;
        // Unlike the first-clear view, this method builds its own appear handler. It looks up the
        // stage by usedMstStageId, passes the three character event reward lists and the
        // completion rewards, and then runs the caller's onAppeared. It reads userStageResult
        // without a null check; Initialize calls it only inside the branch where userStageResult
        // is not null.
        view.DidAppearDelegate = (vc) =>
        {
            var characterEventReward = (vc as CharacterEventRewardView);
            characterEventReward.Initialize(MstStage.FindByID(battleResult.usedMstStageId), battleResult.userStageResult.character_event1_rewards, battleResult.userStageResult.character_event2_rewards, battleResult.userStageResult.character_event3_rewards, battleResult.userStageResult.character_event_complete_rewards);

            if (onAppeared != null)
            {
                onAppeared(vc);
            }
        };
        view.DidDisappearDelegate = (vc) =>
        {
            if (onDisappeared != null)
            {
                onDisappeared(vc);
            }
            Destroy(vc.gameObject);
        };
        view.guiController = this.GetComponent<ResultSceneGUIController>();
        SetFullScreenSortingOrder(view);

        view.Show();
    }

    /// <summary>
    /// クエストリザルト（コンティニュー選択画面）
    /// </summary>
    public void ShowQuestResultView()
    {
        // The view is kept in questResult and initialized before Show with this controller and the
        // full battle result. Its disappear handler only destroys it.
        questResult = navigationController.InstantiateView(questResultViewPrefab) as QuestResultView;
        questResult.DidDisappearDelegate = (vc) =>
        {
            Destroy(vc.gameObject);
        };
        questResult.Initialize(this, battleResult);
        SetFullScreenSortingOrder(questResult);

        questResult.Show();
    }

    /// <summary>
    /// レベルアップ演出表示
    /// </summary>
    public void ShowLevelupResultView(System.Action<ViewController> onAppeared = null, System.Action<ViewController> onDisappeared = null)
    {
        var view = navigationController.InstantiateView(levelupResultAnimationPrefab) as LevelupResultDialog;
        view.DidAppearDelegate = onAppeared;
        view.DidDisappearDelegate = (vc) =>
        {
            if (onDisappeared != null)
            {
                onDisappeared(vc);
            }
            Destroy(vc.gameObject);
        };
        SetFullScreenSortingOrder(view);

        view.Show();
    }

    /// <summary>
    /// 時間切れイベントクリア
    /// </summary>
    /// <param name="onAppeared"></param>
    /// <param name="onDisappeared"></param>
    public void ShowScoreAttackEventClearView(System.Action<ViewController> onAppeared = null, System.Action<ViewController> onDisappeared = null)
    {
        var view = navigationController.InstantiateView(ScoreAttackEventClearViewPrefab) as ScoreAttackEventClearView;
        view.DidAppearDelegate = onAppeared;
        // Here, and in the friend bond level view below, the disappear handler destroys the view
        // and does not call onDisappeared, so callers cannot hook disappearance through that
        // argument.
        view.DidDisappearDelegate = (vc) =>
        {
            Destroy(vc.gameObject);
        };
        view.Initialize(this, battleResult);
        SetFullScreenSortingOrder(view);

        view.Show();
    }

    /// <summary>
    /// 絆レベル上限引き上げ演出
    /// </summary>
    /// <param name="onAppeared"></param>
    /// <param name="onDisappeared"></param>
    public void ShowCombinationBattleEventFriendBoadLevelView(System.Action<ViewController> onAppeared = null, System.Action<ViewController> onDisappeared = null)
    {
        var view = navigationController.InstantiateView(combinationBattleEventFriendBoadLevelViewPrefab) as FriendBondLevelView;
        view.DidAppearDelegate = onAppeared;
        view.DidDisappearDelegate = (vc) =>
        {
            Destroy(vc.gameObject);
        };
        view.guiController = this;
        SetFullScreenSortingOrder(view);

        view.Show();
    }

    /// <summary>
    /// 助太刀リクエスト
    /// </summary>
    public void ShowHelperFriendRequest()
    {
        // Collects users who can receive a friend request. With more than one own-side user, each
        // user other than the local one who is neither a friend nor already requested becomes a
        // HelperModel. Otherwise only the single-play helper is considered, under the same two
        // checks. Example: a party of the local user, a friend and a stranger yields one entry,
        // the stranger.
        List<HelperModel> helpers = new List<HelperModel>();

        List<BattleUser> ownSideUsers = battleResult.ownSideParty.users;
        // マルチプレイ：他のプレイヤーと助っ人
        if (ownSideUsers.Count > 1)
        {
            foreach (BattleUser user in ownSideUsers)
            {
                if (user.model.id != SingletonMonoBehaviour<GameController>.Instance.user.id &&
                    !FriendUtil.isFriend(user.model.id) && !FriendUtil.isFriendRequesting(user.model.id))
                {
                    helpers.Add(HelperModel.CreateHelperModelFromUserModel(user.model));
                }
            }
        }
        // シングルプレイ：助っ人
        else
        {
            if (battleResult.ownSideHelper != null)
            {
                if (!FriendUtil.isFriend(battleResult.ownSideHelper.id) && !FriendUtil.isFriendRequesting(battleResult.ownSideHelper.id))
                {
                    helpers.Add(battleResult.ownSideHelper);
                }
            }
        }

        // If no one qualifies, the request view is skipped and the scene fades out into
        // GameController.EndBattleToMenu.
        if (helpers.Count > 0)
        {
            System.Action<ViewController> initializer = (vc) =>
            {
                var view = (vc as HelperFriendRequestView);
                // The list is captured by the closure and handed to the view when it appears.
                view.Initialize(helpers);
            };
            ShowHelperFriendRequestView(initializer);
        }
        else
        {
            FadeOut(() =>
            {
                SingletonMonoBehaviour<GameController>.Instance.EndBattleToMenu();
            });
        }
    }

    /// <summary>
    /// 助太刀リクエスト
    /// </summary>
    public void ShowHelperFriendRequestView(System.Action<ViewController> onAppeared = null, System.Action<ViewController> onDisappeared = null)
    {
        var view = navigationController.InstantiateView(helperFriendRequestViewPrefab) as HelperFriendRequestView;
        view.DidAppearDelegate = onAppeared;
        view.DidDisappearDelegate = (vc) =>
        {
            if (onDisappeared != null)
            {
                onDisappeared(vc);
            }
            Destroy(vc.gameObject);
        };
        view.guiController = this;
        SetFullScreenSortingOrder(view);

        view.Show();
    }

    /// <summary>
    /// きせかえが廃止されたので使用されていない
    /// リザルト終了後、残りHPによるキャラクター入れ替え演出
    /// </summary>
    public void ShowCharacterChangingResultView(System.Action<ViewController> onAppeared = null, System.Action<ViewController> onDisappeared = null)
    {
        // This method passes onDisappeared straight through and does not destroy the view, unlike
        // the other Show methods here.
        var view = navigationController.InstantiateView(characterChangingResultViewPrefab) as CharacterChangingResultView;
        view.DidAppearDelegate = onAppeared;
        view.DidDisappearDelegate = onDisappeared;
        SetFullScreenSortingOrder(view);

        view.Show();
    }

    /// <summary>
    /// 絆レベルアップ演出表示
    /// </summary>
    public void ShowSoulResonanceAnimationView(System.Action<ViewController> onAppeared = null, System.Action<ViewController> onDisappeared = null)
    {
        var view = navigationController.InstantiateView(soulResonanceAnimationViewPrefab) as SoulResonanceAnimationView;
        view.DidAppearDelegate = onAppeared;
        view.DidDisappearDelegate = (vc) =>
        {
            if (onDisappeared != null)
            {
                onDisappeared(vc);
            }
            Destroy(vc.gameObject);
        };
        SetFullScreenSortingOrder(view);

        view.Show();
    }


    /// <summary>
    /// キャラクター獲得演出ダイアログ
    /// </summary>
    public void ShowUnitGetView(System.Action<ViewController> onAppeared = null, System.Action<ViewController> onDisappeared = null)
    {
        var view = navigationController.InstantiateView(unitGetViewPrefab) as UnitGetView;
        view.DidAppearDelegate = onAppeared;
        view.DidDisappearDelegate = (vc) =>
        {
            if (onDisappeared != null)
            {
                onDisappeared(vc);
            }
            Destroy(vc.gameObject);
        };

        view.guiController = this;
        SetFullScreenSortingOrder(view);

        view.Show();
    }


    /// <summary>
    /// キャラクター詳細表示ダイアログ
    /// </summary>
    public void ShowCharacterDetailView(System.Action<ViewController> onAppeared = null, System.Action<ViewController> onDisappeared = null)
    {
        var view = navigationController.InstantiateView(characterDetailViewPrefab) as CharacterDetailView;
        view.DidAppearDelegate = onAppeared;
        view.DidDisappearDelegate = (vc) =>
        {
            if (onDisappeared != null)
            {
                onDisappeared(vc);
            }
            Destroy(vc.gameObject);
        };
        SetFullScreenSortingOrder(view);

        view.Show();
    }

    /// <summary>
    /// 対戦バトルのリザルト
    /// </summary>
    public void ShowMatchBattleResultView(System.Action<ViewController> onAppeared = null, System.Action<ViewController> onDisappeared = null)
    {
        var view = navigationController.InstantiateView(matchBattleResultViewPrefab) as MatchBattleResultView;
        view.DidAppearDelegate = onAppeared;
        view.DidDisappearDelegate = (vc) =>
        {
            if (onDisappeared != null)
            {
                onDisappeared(vc);
            }
            Destroy(vc.gameObject);
        };

        // Initialized before Show with the battle's multiplayer mode, the full result and this
        // controller.
        view.Initialize(battleResult.battle.setting.multiPlayMode, battleResult, this);
        SetFullScreenSortingOrder(view);

        view.Show();
    }

    /// <summary>
    /// 対戦ランクのリザルト
    /// </summary>
    public void ShowMatchRankResultView(System.Action<ViewController> onAppeared = null, System.Action<ViewController> onDisappeared = null)
    {
        var view = navigationController.InstantiateView(matchRankResultViewPrefab) as MatchRankResultView;
        view.DidAppearDelegate = onAppeared;
        view.DidDisappearDelegate = (vc) =>
        {
            if (onDisappeared != null)
            {
                onDisappeared(vc);
            }
            Destroy(vc.gameObject);
        };

        SetFullScreenSortingOrder(view);

        view.Show();
    }

    /// <summary>
    /// 対戦ランクの昇格表示
    /// </summary>
    public void ShowMatchRankUpAnimationView(System.Action<ViewController> onAppeared = null, System.Action<ViewController> onDisappeared = null)
    {
        var view = navigationController.InstantiateView(matchRankAnimationViewPrefab) as MatchRankUpAnimationView;
        view.DidAppearDelegate = onAppeared;
        view.DidDisappearDelegate = (vc) =>
        {
            if (onDisappeared != null)
            {
                onDisappeared(vc);
            }
            Destroy(vc.gameObject);
        };

        SetFullScreenSortingOrder(view);

        view.Show();
    }

    /// <summary>
    /// マルチの通知ポップアップ
    /// </summary>
    public void ShowMultiItemConfirmDialog(System.Action<ViewController> onAppeared = null, System.Action<ViewController> onDisappeared = null)
    {
        var view = navigationController.InstantiateView(multiItemConfirmDialogPrefab) as MultiItemConfirmDialog;
        view.DidAppearDelegate = onAppeared;
        view.DidDisappearDelegate = (vc) =>
        {
            if (onDisappeared != null)
            {
                onDisappeared(vc);
            }
            Destroy(vc.gameObject);
        };

        SetFullScreenSortingOrder(view);

        view.Show();
    }
    #endregion

    /// <summary>
    /// In this scene the override only anchors the view to operationView. Every Show method here
    /// calls it before Show.
    /// </summary>
    protected override void SetFullScreenSortingOrder(NavigationView viewController)
    {
        viewController.SetAnchorsTransform(operationView);
    }
}
