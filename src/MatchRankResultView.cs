/*
 * Shows the player's own rank result after a match. Initialize stores what MatchBattleResultView
 * passes and calls UpdateUI. In VsPlayers, UpdateUI starts two coroutines side by side: one counts
 * up the contribution total, the other fills the rank point gauge while advancing the rank and
 * points of the user held by GameController. A rank-up stops the gauge at full and opens
 * MatchRankUpAnimationView, whose finish callback reruns the gauge for the points still left. A
 * tap first sets a skip flag that both coroutines read, then moves on; sceneState and isRankUp
 * decide where.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MatchRankResultView : NavigationView
{
    /// <summary>
    /// Target seconds for the contribution count and for each gauge pass; each divides its total
    /// change by this to size its steps.
    /// </summary>
    readonly float UI_ANIMATION_TIME = 2f;

    /// <summary>
    /// ViewRankPoint means a gauge pass may still be running, and ViewRankPointFinished marks a
    /// pass that ended without a rank-up. ViewRankUpAnimationFinished is set by the rank-up view's
    /// finish callback, just before the next pass sets ViewRankPoint again.
    /// </summary>
    private enum SceneState
    {
        ViewRankPoint,
        ViewRankPointFinished,
        ViewRankUpAnimationFinished,
    }

    [SerializeField] private GameObject leaderCharacterIconContainer;

    [SerializeField] private Prefab characterIconSlot;

    [SerializeField] private GameObject battleTitleWin;
    [SerializeField] private GameObject battleTitleLose;

    [SerializeField] private UISprite prefectureSprite;

    [SerializeField] private UILabel userNameLabel;

    [SerializeField] private UISprite userRingRankCategoryLabel;

    [SerializeField] private UILabel userRingRankLabel;

    [SerializeField] private GameObject userRingRankInformationContainer;

    [SerializeField] private UILabel contributionPointGetLabel;
    [SerializeField] private UILabel contributionPointTotalLabel;

    [SerializeField] private UILabel battleRingRankPointGetLabel;
    [SerializeField] private UILabel nextRankUpNeedPointLabel;
    [SerializeField] private UISlider currentRankPointSlider;

    SceneState sceneState;
    MultiPlayController.Mode battleMode;
    ResultSceneGUIController guiController;
    BattleResult battleResult;
    RoomRingResultModel roomRingResult;
    UserCharacterModel leaderCharacter;
    int mstPrefectureId;
    bool battleWin;

    /// <summary>
    /// True from a pass that reaches the next rank until the rank-up animation finishes.
    /// </summary>
    bool isRankUp;
    /// <summary>
    /// Set by a tap during ViewRankPoint and cleared nowhere here, so passes run after a rank-up
    /// animation also jump straight to the final values.
    /// </summary>
    bool forceStopAnimation = false;

    public void Initialize(MultiPlayController.Mode _battleMode, ResultSceneGUIController _guiController, BattleResult _battleResult,
                           UserCharacterModel _leaderCharacter, int _mstPrefectureId, bool _battleWin)
    {
        battleMode = _battleMode;
        guiController = _guiController;
        battleResult = _battleResult;
        roomRingResult = battleResult.roomRingResult;
        leaderCharacter = _leaderCharacter;
        mstPrefectureId = _mstPrefectureId;
        battleWin = _battleWin;

        sceneState = SceneState.ViewRankPoint;
        UpdateUI();
    }

    private void UpdateUI()
    {
        // The icon slot is always spawned and anchored, and hidden when there is no leader
        // character.
        CharacterIconSlot characterIconSlot =
            (CharacterIconSlot)InstantiateView(leaderCharacterIconContainer, this.characterIconSlot.gameObject);
        if (leaderCharacter != null)
        {
            characterIconSlot.character = new Character(leaderCharacter);
        }
        else
        {
            characterIconSlot.gameObject.SetActive(false);
        }
        ViewController.SetAnchorsToWidget
               (characterIconSlot.GetComponent<UIWidget>(),
                this.leaderCharacterIconContainer, -6, -6, 6, 6);

        // 国名
        Dictionary<int, string> prefectureIdentifiers = MstPrefecture.prefectureIdentifiers;
        // The sprite comes from the prefecture id passed in, while the tint below comes from the
        // logged-in user's own prefecture region.
        if (prefectureIdentifiers.ContainsKey(mstPrefectureId))
        {
            prefectureSprite.spriteName = prefectureIdentifiers[mstPrefectureId];
            prefectureSprite.MakePixelPerfect();
        }
        int regionId = SingletonMonoBehaviour<GameController>.Instance.user.mstPrefecture.mst_prefecture_region_id;
        Dictionary<int, Color32> regionIdentifiers = MstPrefectureRegion.regionIdentifiers;
        if (regionIdentifiers.ContainsKey(regionId))
        {
            prefectureSprite.color = (Color)regionIdentifiers[regionId];
        }

        battleTitleWin.SetActive(battleWin);
        battleTitleLose.SetActive(!battleWin);

        // ユーザー名
        userNameLabel.text = SingletonMonoBehaviour<GameController>.Instance.user.name;
        
        // 戦う隊専用のパート
        if (battleMode == MultiPlayController.Mode.VsPlayers)
        {
            // roomRingResult is read here without a null check; MatchBattleResultView opens this
            // view in VsPlayers only when the result has one.
            userRingRankCategoryLabel.gameObject.SetActive(true);
            userRingRankLabel.gameObject.SetActive(true);

            // ランキング
            userRingRankLabel.text = roomRingResult.before_user_status.ring_rank.ToString();
            userRingRankInformationContainer.SetActive(true);
            // 貢献度ポイント
            contributionPointGetLabel.text = Convert.ToString(roomRingResult.after_user_status.contribution_point - roomRingResult.before_user_status.contribution_point);
            // ランキングポイント
            battleRingRankPointGetLabel.text = Convert.ToString(roomRingResult.after_user_status.ring_rank_point - roomRingResult.before_user_status.ring_rank_point);


            StartCoroutine(UpdateContributionPointLabel());
            StartCoroutine(UpdateRankPointBar());
        }
        else
        {
            userRingRankCategoryLabel.gameObject.SetActive(false);
            userRingRankLabel.gameObject.SetActive(false);
            userRingRankInformationContainer.SetActive(false);
        }
    }

    /// <summary>
    /// Counts the total label up from the before value to the after value in fixed steps and clamps
    /// the last step; when the after value is not higher, the label just shows the before value.
    /// </summary>
    IEnumerator UpdateContributionPointLabel()
    {
        int beforeContributionPoint = roomRingResult.before_user_status.contribution_point;
        int afterContributionPoint = roomRingResult.after_user_status.contribution_point;
        // E.g. a gain of 200 at deltaTime 0.02 gives 0.02 × 200 / 2 = 2 per step, about 100
        // updates; a gain of 20 gives 0.2, which rounds to 0 and is raised to 1.
        int updatingStep = System.Convert.ToInt32(Time.deltaTime * (afterContributionPoint - beforeContributionPoint) / UI_ANIMATION_TIME);
        if (updatingStep <= 0)
        {
            updatingStep = 1;
        }

        contributionPointTotalLabel.text = beforeContributionPoint.ToString();
        while (beforeContributionPoint < afterContributionPoint)
        {
            // スキップ時は即終了
            if (forceStopAnimation)
            {
                contributionPointTotalLabel.text = afterContributionPoint.ToString();
                yield break;
            }

            beforeContributionPoint += updatingStep;
            if (beforeContributionPoint > afterContributionPoint)
            {
                beforeContributionPoint = afterContributionPoint;
            }

            contributionPointTotalLabel.text = beforeContributionPoint.ToString();
            yield return new WaitForSeconds(Time.deltaTime / 2);
        }
    }

    /// <summary>
    /// Runs one gauge pass. The gain is measured against the user's current ring_rank_point rather
    /// than the before status, because each rank-up pass moves that value forward and the next pass
    /// must see only what is left. A gain of 0 or less only redraws the slider, the remaining
    /// points and the rank.
    /// </summary>
    IEnumerator UpdateRankPointBar()
    {
        sceneState = SceneState.ViewRankPoint;

        // 1、今回得た獲得ポイントから必要な%を計算し、伸びて行く処理のコルーチンを呼び出す
        int totalGetRankPointBattle = battleResult.roomRingResult.after_user_status.ring_rank_point
                                          - SingletonMonoBehaviour<GameController>.Instance.user.ring_rank_point;
        if (totalGetRankPointBattle > 0)
        {
            SeManager.instance.PlaySoundLoop(SeManager.SeType.se_ui_gauge_up);

            // RankUpで必要なポイント数
            int rankUpNeedPoint =
                MstRingRankUp.RankUpNeedPoint(SingletonMonoBehaviour<GameController>.Instance.user);
            // 現在のランクでの獲得ポイント
            int currentRankGetPoint =
                MstRingRankUp.CurrentRankGetPoint(SingletonMonoBehaviour<GameController>.Instance.user);
            // The slider starts at the share of this rank already earned, e.g. 70 of 100 gives
            // 0.7.
            currentRankPointSlider.value = (float)currentRankGetPoint / (float)rankUpNeedPoint;

            float increasingRankPointBarValue = 0;
            int startRemainingPoint = rankUpNeedPoint - currentRankGetPoint;
            // Trace with 100 needed and 70 earned: a gain of 50 is at least the missing 30, so the
            // gauge grows by 0.3 to full, the rank goes up, and 20 are left for the next pass. A
            // gain of 20 grows the gauge by 0.2 to 0.9, and the label ends at 100 − 90 = 10.
            int endRemainingPoint = 0;

            // ランクアップする
            if (totalGetRankPointBattle >= startRemainingPoint)
            {
                // 今回の必要ポイント数を増加分の値に入れる
                increasingRankPointBarValue = ((float)startRemainingPoint) / ((float)rankUpNeedPoint);
                // ユーザーのランクアップ
                SingletonMonoBehaviour<GameController>.Instance.user.ring_rank++;
                // 現在のランクポイントは、RankUp時に必要だったポイントと同じ値になる
                SingletonMonoBehaviour<GameController>.Instance.user.ring_rank_point =
                    MstRingRankUp.RankNeedPoint(SingletonMonoBehaviour<GameController>.Instance.user.ring_rank);

                // ループ中にユーザー情報のランクが超えてしまった時は戦いのランクと同じ値に強制設定
                if (SingletonMonoBehaviour<GameController>.Instance.user.ring_rank >
                       battleResult.roomRingResult.after_user_status.ring_rank)
                {
                    SingletonMonoBehaviour<GameController>.Instance.user.ring_rank =
                        battleResult.roomRingResult.after_user_status.ring_rank;
                }

                // UI表示用の次のランクで必要なポイント計算は0に設定
                endRemainingPoint = 0;

                // 残りのランクポイントは次のRankUp計算にまわす
                totalGetRankPointBattle -= startRemainingPoint;
                // RankUp処理中であることを保持
                isRankUp = true;
            }
            // 到達しない
            else
            {
                increasingRankPointBarValue = ((float)totalGetRankPointBattle) / ((float)rankUpNeedPoint);
                // Without a rank-up the user's points go straight to the result's final value, so
                // this is the last pass.
                SingletonMonoBehaviour<GameController>.Instance.user.ring_rank_point =
                    battleResult.roomRingResult.after_user_status.ring_rank_point;

                endRemainingPoint = rankUpNeedPoint - (currentRankGetPoint + totalGetRankPointBattle);

                // RankUp巡回の処理が終わったので、普通の値計算を増加分の値に入れる
                totalGetRankPointBattle = 0;
                // RankUp処理中では無いことを保持
                isRankUp = false;
            }

            // 1、ゲージが伸びて行く処理
            yield return StartCoroutine(UpdateRankPointBar_GetPoint(increasingRankPointBarValue,
                startRemainingPoint, endRemainingPoint));

            // アニメーション用UI表示
            if (isRankUp)
            {
                // The next pass is started by the animation view's finish callback, not by this
                // coroutine.
                ShowRankUpAnimationView();
                SeManager.instance.StopSound();
                yield break;
            }

            SeManager.instance.StopSound();
        }
        else
        {
            // 以前の値のまま
            int keepRankUpNeedPoint =
                MstRingRankUp.RankUpNeedPoint(SingletonMonoBehaviour<GameController>.Instance.user);
            int keepCurrentRankGetPoint =
                MstRingRankUp.CurrentRankGetPoint(SingletonMonoBehaviour<GameController>.Instance.user);
            // The casts keep the division from truncating the fraction to 0.
            currentRankPointSlider.value = (float)keepCurrentRankGetPoint / (float)keepRankUpNeedPoint;
            nextRankUpNeedPointLabel.text = (keepRankUpNeedPoint - keepCurrentRankGetPoint).ToString();
            userRingRankLabel.text = SingletonMonoBehaviour<GameController>.Instance.user.ring_rank.ToString();
        }

        // This is not reached right after a rank-up, since the animation has already been opened.
        sceneState = SceneState.ViewRankPointFinished;
        yield break;
    }

    /// <summary>
    /// Moves the slider by increasingRankPointValue in equal steps and counts the remaining label
    /// down from startRemainingPoint, clamped at 0, showing endRemainingPoint on the last step.
    /// With a 0.3 increase at deltaTime 0.02 the bar step is 0.003, about 100 steps; a label change
    /// of 30 gives 0.3, which truncates to 0 and is raised to 1.
    /// </summary>
    IEnumerator UpdateRankPointBar_GetPoint(float increasingRankPointValue, int startRemainingPoint, int endRemainingPoint)
    {
        // 1回のループで進める時間
        float slidingStepBar = Time.deltaTime * increasingRankPointValue / UI_ANIMATION_TIME;

        // 1回のループで変化するポイント表示
        int changingStepLabel = (int)(Time.deltaTime * (startRemainingPoint - endRemainingPoint) / UI_ANIMATION_TIME);
        if (changingStepLabel <= 0)
        {
            changingStepLabel = 1;
        }

        // 獲得率が0になるまで更新
        while (increasingRankPointValue > 0)
        {
            // スキップ時強制終了
            if (forceStopAnimation)
            {
                // The user's rank and points take the result's final values, and the slider, the
                // remaining label and the rank are redrawn from them; the caller still opens the
                // rank-up animation if this pass reached a rank-up.
                SingletonMonoBehaviour<GameController>.Instance.user.ring_rank =
                    battleResult.roomRingResult.after_user_status.ring_rank;
                SingletonMonoBehaviour<GameController>.Instance.user.ring_rank_point =
                    battleResult.roomRingResult.after_user_status.ring_rank_point;

                // RankUpで必要なポイント数
                int forceRankUpNeedPoint =
                    MstRingRankUp.RankUpNeedPoint(SingletonMonoBehaviour<GameController>.Instance.user);
                // 現在のランクでの獲得ポイント
                int forceCurrentRankGetPoint =
                    MstRingRankUp.CurrentRankGetPoint(SingletonMonoBehaviour<GameController>.Instance.user);
                currentRankPointSlider.value = (float)forceCurrentRankGetPoint / (float)forceRankUpNeedPoint;
                nextRankUpNeedPointLabel.text = (forceRankUpNeedPoint - forceCurrentRankGetPoint).ToString();
                userRingRankLabel.text = SingletonMonoBehaviour<GameController>.Instance.user.ring_rank.ToString();
                yield break;
            }

            // ゲージの伸びを計算
            // 増加率が0になったらランクアップなので、戻る処理は存在しない
            increasingRankPointValue -= slidingStepBar;
            currentRankPointSlider.value += slidingStepBar;

            // あと何ポイントなのかも通常モードの場合は数値表示を変化させる
            startRemainingPoint -= changingStepLabel;
            // RankUp中は残り値が低いか切りそろえられているのでループ中に0未満の判定となった場合は0に切りそろえる
            if (startRemainingPoint <= 0)
            {
                startRemainingPoint = 0;
            }
            nextRankUpNeedPointLabel.text = startRemainingPoint.ToString();

            // 通常ゲージ増加ならループ中の数値変化でなく、End時に設定
            if (increasingRankPointValue <= 0)
            {
                nextRankUpNeedPointLabel.text = endRemainingPoint.ToString();
            }

            yield return new WaitForSeconds(Time.deltaTime / 2);
        }

        // Reached only when the loop ran to the end; the skip path refreshes the rank label
        // itself.
        userRingRankLabel.text = SingletonMonoBehaviour<GameController>.Instance.user.ring_rank.ToString();
    }

    /// <summary>
    /// In VsFriend a tap leaves at once. Otherwise a tap during a pass only sets the skip flag.
    /// After a pass, a pending rank-up in ViewRankPointFinished opens the animation view, and every
    /// other case goes to the helper friend request and removes this view.
    /// </summary>
    public void OnTapView()
    {
        // 友だち募集対戦予約
        if (battleMode == MultiPlayController.Mode.VsFriend)
        {
            guiController.ShowHelperFriendRequest();
            Remove();
            return;
        }

        // 表示更新中
        if (sceneState == SceneState.ViewRankPoint)
        {
            // The running coroutines see the flag on their next step, and the view stays open for
            // another tap.
            forceStopAnimation = true;
        }
        // 表示終了後
        else
        {
            // ランクアップ可能時
            if (isRankUp)
            {
                if (sceneState == SceneState.ViewRankPointFinished)
                {
                    // アニメーション用UI表示
                    ShowRankUpAnimationView();
                }
                else
                {
                    // 保持（キャラ等）情報で救援送信画面を表示
                    guiController.ShowHelperFriendRequest();
                    Remove();
                }
            }
            // 終了
            else
            {
                // 保持（キャラ等）情報で救援送信画面を表示
                guiController.ShowHelperFriendRequest();
                Remove();
            }
        }
    }

    /// <summary>
    /// The rank-up view gets the leader character and battle result when its transition starts;
    /// when it finishes, the rank-up flag is cleared and a new pass runs from the user's advanced
    /// points.
    /// </summary>
    private void ShowRankUpAnimationView()
    {
        Action<ViewController> onTransitionStarted = vc =>
        {
            MatchRankUpAnimationView matchRankUpAnimationView = vc as MatchRankUpAnimationView;
            matchRankUpAnimationView.Initialize(leaderCharacter, battleResult);
        };

        Action<ViewController> onDidFinished = vc =>
        {
            isRankUp = false;

            sceneState = SceneState.ViewRankUpAnimationFinished;
            StartCoroutine(UpdateRankPointBar());
        };

        guiController.ShowMatchRankUpAnimationView(onTransitionStarted, onDidFinished);
    }
}
