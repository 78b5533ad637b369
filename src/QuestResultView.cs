/*
 * Runs the quest result screen. It gathers the stage name, zeni, rewards and party icons from a
 * BattleResult. It then plays a tap-driven sequence of up to three result phases and hands off to
 * the next view or scene. Initialize must run first: it fills the shared fields, initializes the
 * three phase components and starts the first phase. Update forwards per-frame work to the exp and
 * skill phases, and OnTapView asks the current phase whether it is done and picks the next one.
 * MoveNextScene decides where to go after the last phase, while the treasure-box phase reports
 * zeni gains back through OnUpdateZeni, which animates the zeni label with a coroutine that a tap
 * can cut short.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class QuestResultView : NavigationView
{
    #region Enum

    /// <summary>
    /// 表示フェーズ
    /// </summary>
    private enum ResultPhase
    {
        /// <summary>
        /// None is the state until Initialize reaches the first phase; no branch in Update or
        /// OnTapView matches it, so the view stays inert while in it.
        /// </summary>
        None = 0,
        ExpAndUserLevelUp,          //!< 経験値、ユーザー経験値
        SpecialSkillLevelUp,        //!< 記憶のカケラレベルアップ
        TreasureBox,                //!< 宝箱
        /// <summary>
        /// Finish is terminal: neither Update nor OnTapView has a branch for it, so later taps
        /// cannot call MoveNextScene a second time.
        /// </summary>
        Finish,                     //!< 終了
    }

    #endregion // Enum

    #region SerializeField

    /// <summary>
    /// Solo quests use the three-slot layout and every other mode the four-slot one;
    /// CollectPartyMemberInfo activates exactly one of the two containers.
    /// </summary>
    [SerializeField]
    private GameObject threeMemberContainer;
    [SerializeField]
    private GameObject[] threeMemberIconContainers;

    [SerializeField]
    private GameObject fourMemberContainer;
    [SerializeField]
    private GameObject[] fourMemberIconContainers;

    [SerializeField]
    private UILabel stageNameLabel;
    [SerializeField]
    private UILabel getZeniLabel;
    [SerializeField]
    private UILabel getExpLabel;
    [SerializeField]
    private UILabel getFriendPointLabel;
    [SerializeField]
    private UILabel getContributionPointLabel;
    [SerializeField]
    private UIWidget friendPointWidget;

    /// <summary>
    /// Each phase component is initialized in Initialize and then started, ticked, tapped and ended
    /// by this view in ResultPhase order.
    /// </summary>
    [SerializeField]
    private QuestResultPhaseExpAndUserLevelUp phaseExpAndUserLevelUp;
    [SerializeField]
    private QuestResultPhaseSpSkillLevelUp phaseSpSkillLevelUp;
    [SerializeField]
    private QuestResultPhaseTreasureBox phaseTreasureBox;

    /// <summary>
    /// Instantiated once per shown party member, under the matching icon container.
    /// </summary>
    [SerializeField]
    private Prefab iconSlotPrefab;

    #endregion // SerializeField

    #region Field

    private ResultSceneGUIController guiController;
    private BattleResult battleResult;
    private UserStageResultModel userStageResult;

    /// <summary>
    /// Current phase; it selects which component Update ticks and which one receives taps.
    /// </summary>
    private ResultPhase resultPhase;

    /// <summary>
    /// Zeni total shown in getZeniLabel; it starts as the sum gathered from the step results and
    /// grows with each treasure-box zeni update.
    /// </summary>
    private int totalGetZeni;
    /// <summary>
    /// Zeni still left to count up in the label animation; setting it to 0 makes UpdateZeniLabel
    /// leave its loop on the next pass and show the final total.
    /// </summary>
    private int zeniPlusForAnim;
    /// <summary>
    /// The running label coroutine, kept so that a newer zeni update can stop it first.
    /// </summary>
    private IEnumerator activeZeniUpdater;

    /// <summary>
    /// Number of party icons actually shown: the layout's slot count clamped to the number of used
    /// characters.
    /// </summary>
    private int partyMemberIconCount;
    private GameObject[] partyMemberIconContainers;

    /// <summary>
    /// Read once in Initialize; it selects where the stage data comes from and sends MoveNextScene
    /// straight back to Menu.
    /// </summary>
    private bool isTutorialPhase;

    #endregion // Field

    #region MonoBehaviour

    /// <summary>
    /// Gathers everything the view needs and then starts the first phase. The order matters because
    /// SetCommonInfoView reads totalGetZeni and the party icon fields that the two Collect calls
    /// fill. If no stage master is found, it returns before any phase is initialized, so
    /// resultPhase stays None and the view ignores Update and taps.
    /// </summary>
    public void Initialize(ResultSceneGUIController _guiController, BattleResult _battleResult)
    {
        guiController = _guiController;
        battleResult = _battleResult;
        userStageResult = battleResult.userStageResult;

        isTutorialPhase = SingletonMonoBehaviour<TutorialManager>.Instance.inMainTutorial;

        var stageName = string.Empty;
        // Outside the main tutorial the stage is looked up by its ID; inside it, the stage model
        // attached to the stage result is used.
        if (!isTutorialPhase) {
            var mstStage = MstStage.FindByID(battleResult.usedMstStageId);

            if (mstStage == null) {
                return;
            }
            totalGetZeni += mstStage.zeni;
            stageName = mstStage.name;
        } else {
            var mstStage = battleResult.userStageResult.mstStage;

            if (mstStage == null) {
                return;
            }

            totalGetZeni += mstStage.zeni;
            stageName = mstStage.name;
        }

        List<TreasureBoxRewardModel> rewards;
        // totalGetZeni is passed as an out argument, so after this call it holds the zeni summed
        // from the steps.
        CollectRewardsFromSteps(userStageResult.steps, out rewards, out totalGetZeni);

        Dictionary<int, Vector3> positions;
        // Also switches on the three- or four-slot layout, which SetPartyMemberIconView relies on.
        CollectPartyMemberInfo(out positions, out partyMemberIconCount, out partyMemberIconContainers);

        phaseExpAndUserLevelUp.Initialize(guiController, battleResult);
        phaseSpSkillLevelUp.Initialize(battleResult, positions);
        phaseTreasureBox.Initialize(guiController, rewards);
        // Lets treasure-box openings add to the zeni label while that phase runs.
        phaseTreasureBox.onUpdateZeni = OnUpdateZeni;

        SetCommonInfoView(stageName);

        // アニメーション開始
        resultPhase = ResultPhase.ExpAndUserLevelUp;
        phaseExpAndUserLevelUp.StartView();
    }

    /// <summary>
    /// Only the exp and skill phases get per-frame updates; the treasure-box phase advances here
    /// through taps alone.
    /// </summary>
    private void Update()
    {
        switch (resultPhase) {
            case ResultPhase.ExpAndUserLevelUp:
                phaseExpAndUserLevelUp.UpdateView();
                break;
            case ResultPhase.SpecialSkillLevelUp:
                phaseSpSkillLevelUp.UpdateView();
                break;
        }
    }

    #endregion // MonoBehaviour

    /// <summary>
    /// A tap first cuts short any running zeni count-up, then goes to the current phase's OnTap,
    /// which returns true once that phase has nothing more to show. On true, the current phase is
    /// ended and the next one is chosen by skipping phases with no content. For example, after exp
    /// with no skill level-up but with a treasure box, the next phase is TreasureBox. Finish calls
    /// MoveNextScene instead of starting a view.
    /// </summary>
    public void OnTapView()
    {
        var isEndStep = false;

        if (zeniPlusForAnim > 0) {
            // 変数を0クリアすることでスキップされる
            zeniPlusForAnim = 0;
        }

        switch (resultPhase) {
            case ResultPhase.ExpAndUserLevelUp:
                isEndStep = phaseExpAndUserLevelUp.OnTap();
                break;
            case ResultPhase.SpecialSkillLevelUp:
                isEndStep = phaseSpSkillLevelUp.OnTap();
                break;
            case ResultPhase.TreasureBox:
                isEndStep = phaseTreasureBox.OnTap();
                break;
        }

        if (isEndStep) {
            var nextPhase = ResultPhase.None;

            if (resultPhase == ResultPhase.ExpAndUserLevelUp) {
                phaseExpAndUserLevelUp.EndView();
                if (phaseSpSkillLevelUp.ExistSkillLevelUp()) {
                    nextPhase = ResultPhase.SpecialSkillLevelUp;
                } else if (phaseTreasureBox.ExistTreasureBox()) {
                    nextPhase = ResultPhase.TreasureBox;
                } else {
                    nextPhase = ResultPhase.Finish;
                }
            } else if (resultPhase == ResultPhase.SpecialSkillLevelUp) {
                phaseSpSkillLevelUp.EndView();
                if (phaseTreasureBox.ExistTreasureBox()) {
                    nextPhase = ResultPhase.TreasureBox;
                } else {
                    nextPhase = ResultPhase.Finish;
                }
            } else if (resultPhase == ResultPhase.TreasureBox) {
                phaseTreasureBox.EndView();
                nextPhase = ResultPhase.Finish;
            }

            switch (nextPhase) {
                case ResultPhase.SpecialSkillLevelUp:
                    phaseSpSkillLevelUp.StartView();
                    break;
                case ResultPhase.TreasureBox:
                    phaseTreasureBox.StartView();
                    break;
                case ResultPhase.Finish:
                    MoveNextScene();
                    break;
            }
            resultPhase = nextPhase;
        }
    }

    /// <summary>
    /// ステップリザルトから報酬関係を集める
    /// </summary>
    /// <param name="stepModel">ステップリザルト</param>
    /// <param name="outRewards">報酬リスト</param>
    /// <param name="outZeni">ゼニー</param>
    private void CollectRewardsFromSteps(StageResultStepModel stepModel, out List<TreasureBoxRewardModel> outRewards, out int outZeni)
    {
        // Walks every step and, inside it, each position and gimmick result, adding any treasure
        // box reward to the list and any positive zeni to the sum. Null steps and null entries are
        // skipped, and zero or negative zeni is ignored. Example: a step with 100 zeni and two
        // positions with 50 and 0 zeni yields 150.
        var rewards = new List<TreasureBoxRewardModel>();
        var zeni = 0;

        // Shared by positions and gimmicks; it captures the local rewards list and zeni so both
        // arrays add to the same totals.
        Action<ResultPositionModel[]> collect = (models) =>
            {
                foreach (var model in models) {
                    if (model == null) {
                        continue;
                    }

                    if (model.treasure_box_reward != null) {
                        rewards.Add(model.treasure_box_reward);
                    }

                    if (model.zeni > 0) {
                        zeni += model.zeni;
                    }
                }
            };

        foreach (var step in stepModel.steps) {
            if (step == null) {
                continue;
            }

            if (step.treasure_box_reward != null) {
                rewards.Add(step.treasure_box_reward);
            }

            if (step.zeni > 0) {
                zeni += step.zeni;
            }

            if (step.positions != null) {
                collect(step.positions);
            }

            if (step.gimmicks != null) {
                collect(step.gimmicks);
            }
        }

        outRewards = rewards;
        outZeni = zeni;
    }

    /// <summary>
    /// パーティー情報集める
    /// </summary>
    /// <param name="outPositions">ポジション</param>
    /// <param name="outIconCount">アイコン数</param>
    /// <param name="outContainers">位置情報</param>
    private void CollectPartyMemberInfo(out Dictionary<int, Vector3> outPositions, out int outIconCount, out GameObject[] outContainers)
    {
        // Picks the slot layout by quest mode and clamps the count to the characters used. It then
        // maps each shown character's id to its slot's local position for the skill level-up
        // phase. Example: a Solo quest with two used characters yields a count of 2 and two
        // entries. Dictionary.Add throws if two shown characters share an id.
        if (SingletonMonoBehaviour<GameController>.Instance.battleSetting.questMode == QuestMode.Solo) {
            outIconCount = 3;
            outContainers = threeMemberIconContainers;
            threeMemberContainer.SetActive(true);
            fourMemberContainer.SetActive(false);
        } else {
            outIconCount = 4;
            outContainers = fourMemberIconContainers;
            threeMemberContainer.SetActive(false);
            fourMemberContainer.SetActive(true);
        }

        outIconCount = Mathf.Min(outIconCount, battleResult.usedCharacter.Length);

        var positions = new Dictionary<int, Vector3>();
        for (var i = 0; i < outIconCount; ++i) {
            var container = outContainers[i].transform;
            var character = battleResult.usedCharacter[i];

            positions.Add(character.id, container.localPosition);
        }
        outPositions = positions;
    }

    /// <summary>
    /// 共通情報の表示
    /// </summary>
    /// <param name="stageName"></param>
    private void SetCommonInfoView(string stageName)
    {
        // EXP and contribution points gained are the after-minus-before differences of the user
        // status; friend points are shown as stored.
        stageNameLabel.text = stageName;
        getZeniLabel.text = totalGetZeni.ToString();

        var getEXP = userStageResult.after_user_status.exp - userStageResult.before_user_status.exp;
        getExpLabel.text = getEXP.ToString();

        getFriendPointLabel.text = userStageResult.friend_point.ToString();

        var getContributionPoint = userStageResult.after_user_status.contribution_point - userStageResult.before_user_status.contribution_point;
        getContributionPointLabel.text = getContributionPoint.ToString();

        SetPartyMemberIconView();
    }

    /// <summary>
    /// パーティーメンバーアイコンの設定
    /// </summary>
    private void SetPartyMemberIconView()
    {
        // Icon i goes into container i for used character i, so the slot order follows the
        // usedCharacter array.
        for (var i = 0; i < partyMemberIconCount; ++i) {
            var iconContainter = partyMemberIconContainers[i];
            var characterModel = battleResult.usedCharacter[i];

            var iconSlot = (CharacterIconSlot)InstantiateView(iconContainter, iconSlotPrefab);
            iconSlot.character = new Character(characterModel);
        }
    }

    /// <summary>
    /// Chooses the next screen after the last phase. The tutorial goes straight to Menu. Solo shows
    /// the score attack clear view when step points exist, else a friend request view when the
    /// helper is neither a friend nor already requested, else falls through to Menu. In VsCpu mode,
    /// a stage event of type 6 with more than one party user shows the bond view for the other
    /// users who are friends; otherwise the helper friend request is shown. Any other mode goes to
    /// Menu.
    /// </summary>
    private void MoveNextScene()
    {
        if (isTutorialPhase) {
            guiController.FadeOut(() => SceneLoader.LoadLevelWithLoadingScene("Menu"));
            return;
        }
        if (SingletonMonoBehaviour<GameController>.Instance.battleSetting.questMode == QuestMode.Solo) {
            // This branch returns without calling Remove, unlike the friend request branches.
            if (battleResult.stepTotalPoints != null && battleResult.stepTotalPoints.Length > 0) {
                guiController.ShowScoreAttackEventClearView();
                return;
            }

            var helper = battleResult.ownSideHelper;
            var isFriend = (FriendUtil.isFriend(helper.id) || FriendUtil.isFriendRequesting(helper.id));

            if (!isFriend) {
                // 相方がフレンドでなかったら
                Action<ViewController> trigger = (vc) =>
                    {
                        var friendRequestView = (HelperFriendRequestView)vc;
                        friendRequestView.Initialize(helper);
                    };
                guiController.ShowHelperFriendRequestView(trigger);
                Remove();
                return;
            }
        } else if (SingletonMonoBehaviour<MultiPlayController>.Instance.currentMode == MultiPlayController.Mode.VsCpu) {
            var mstStage = MstStage.FindByID(battleResult.usedMstStageId);
            if (mstStage.mst_stage_event_id != null && mstStage.mst_stage_event_id != null) {
                var mstStageEvent = MstStageEvent.FindByID((int)mstStage.mst_stage_event_id);
                if (mstStageEvent.type_id == 6) {
                    var helpers = new List<HelperModel>();

                    var users = battleResult.ownSideParty.users;
                    if (users.Count > 1) {
                        foreach (var user in users) {
                            // Excludes the current user, so only other party members who are
                            // friends become helpers.
                            if (user.model.id != SingletonMonoBehaviour<GameController>.Instance.user.id && FriendUtil.isFriend(user.model.id)) {
                                helpers.Add(HelperModel.CreateHelperModelFromUserModel(user.model));
                            }
                        }

                        if (helpers.Count > 0) {
                            Action<ViewController> trigger = (vc) =>
                                {
                                    var friendBondView = (FriendBondLevelView)vc;
                                    friendBondView.Initialize(helpers, userStageResult);
                                };
                            guiController.ShowCombinationBattleEventFriendBoadLevelView(trigger);
                            Remove();
                            return;
                        }
                    }
                }
            }
            guiController.ShowHelperFriendRequest();
            Remove();
            return;
        }
        guiController.FadeOut(() => SceneLoader.LoadLevelWithLoadingScene("Menu"));
    }

    /// <summary>
    /// ゼニー数更新時の処理
    /// </summary>
    /// <param name="zeniPlus"></param>
    /// <param name="skip"></param>
    private void OnUpdateZeni(int zeniPlus, bool skip)
    {
        // Adds zeniPlus to the total before animating, so after this call totalGetZeni holds the
        // final value and the coroutine only counts the label up from startZeni. A new update
        // stops the previous coroutine first, and its unfinished count is not resumed. With skip
        // true the label jumps straight to the new total.
        zeniPlusForAnim = zeniPlus;
        if (activeZeniUpdater != null) {
            StopCoroutine(activeZeniUpdater);
            activeZeniUpdater = null;
        }

        var startZeni = totalGetZeni;
        totalGetZeni += zeniPlus;

        if (!skip) {
            activeZeniUpdater = UpdateZeniLabel(startZeni);
            StartCoroutine(activeZeniUpdater);
        } else {
            getZeniLabel.text = totalGetZeni.ToString();
        }
    }

    /// <summary>
    /// ゼニー数表示の更新
    /// </summary>
    /// <param name="startZeni"></param>
    private IEnumerator UpdateZeniLabel(int startZeni)
    {
        // Counts the label up in steps sized to finish in about one second, at one step per 0.033
        // seconds. Example: zeniPlusForAnim 1000 gives a step of floor(33) = 33, so about 30
        // updates; amounts under 61 give a step of 1 through the Max. The loop stops when the
        // remaining amount would reach zero or when a tap zeroes it, and the label then shows
        // totalGetZeni.
        const float stepSecond = 0.033f;
        const float totalSecond = 1.0f;

        var zeni = startZeni;
        var step = Mathf.FloorToInt(stepSecond * zeniPlusForAnim / totalSecond);
        step = Mathf.Max(step, 1);

        while (zeniPlusForAnim > 0) {
            // Subtracting before adding means the last partial step is never shown; the final line
            // writes the exact total instead.
            zeniPlusForAnim -= step;
            if (zeniPlusForAnim <= 0) {
                break;
            }

            zeni += step;

            getZeniLabel.text = zeni.ToString();

            yield return new WaitForSeconds(stepSecond);
        }

        // スキップされた
        zeniPlusForAnim = 0;

        getZeniLabel.text = totalGetZeni.ToString();
    }
}
