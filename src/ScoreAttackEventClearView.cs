/*
 * Shows the score attack result as a tap-skippable sequence of count-ups. First come the summed
 * step points, then the no-death bonus added on top, then an optional reward and new-record
 * animation, and last the gained and total fame degree. Initialize computes the targets and hides
 * the labels and animators; Update advances the pointState machine each frame, and ShowAnimation
 * moves it from Anim to Fame. Each tap in OnTapView jumps the current state to its final values
 * and moves on. A tap in End opens a friend request for a helper who is not a friend or fades back
 * to Menu, and a looping gauge sound plays while counting.
 */
using UnityEngine;
using System.Collections;

public class ScoreAttackEventClearView : NavigationView
{

    /// <summary>
    /// States run in declaration order; Anim is left by ShowAnimation or by a tap, and End waits
    /// for the tap that leaves the screen.
    /// </summary>
    enum pointState
    {
        StageTotal,
        NoDead,
        Anim,
        Fame,
        End,
    }

    /// <summary>
    /// Each count-up is paced to take about this many seconds, whatever the size of its target.
    /// </summary>
    const float COUNT_UP_SECOND = 2.0f;

    private ResultSceneGUIController guiController;

    [SerializeField]
    private UILabel finalyTotalPointLabel;
    [SerializeField]
    private UILabel noDeadBonusPointLabel;
    [SerializeField]
    private UILabel getFamePointLabel;
    [SerializeField]
    private UILabel totalFamePointLabel;
    [SerializeField]
    private UILabel getRewardMessageLabel;
    [SerializeField]
    private Animator newRecordStampAnimator;
    [SerializeField]
    private Animator getRewardAnimator;

    /// <summary>
    /// Target values: finalyTotalPoint is stageTotalPoint plus noDeadBonusPoint.
    /// </summary>
    private int finalyTotalPoint = 0;
    private int stageTotalPoint = 0;
    private int noDeadBonusPoint = 0;

    /// <summary>
    /// Fame degree gained is the after-minus-before difference of total_fame_degree; totalFameDeg
    /// is the after value itself.
    /// </summary>
    private int getFameDeg = 0;
    private int totalFameDeg = 0;

    /// <summary>
    /// Values currently shown during each count-up; countUp_finaly first runs to stageTotalPoint
    /// and then keeps rising with the bonus.
    /// </summary>
    private int countUp_finaly = 0;
    private int countUp_noDeadBonus = 0;
    private int countUp_getFameDeg = 0;
    private int countUp_totalFameDeg = 0;

    private BattleResult battleResult;
    private UserStageResultModel userResult;

    /// <summary>
    /// True when the result carries a positive fame point reward; it decides whether the reward
    /// animation plays.
    /// </summary>
    private bool getPointReward = false;

    private pointState state;

    /// <summary>
    /// Guards PlaySE so the looping sound starts once rather than every frame.
    /// </summary>
    private bool isSePlaying = false;

    /// <summary>
    /// Per-frame increment shared by all count-ups.
    /// </summary>
    private int deltaCount = 0;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="controller"></param>
    /// <param name="result"></param>
    public void Initialize(ResultSceneGUIController controller, BattleResult result)
    {
        // Computes all targets before the first Update. The state starts at StageTotal as the enum
        // default, so counting begins on the next frame. Example: step points 300 and 500 with a
        // bonus of 200 give stageTotalPoint 800 and finalyTotalPoint 1000.
        guiController = controller;

        battleResult = result;
        userResult = battleResult.userStageResult;

        //各ステージのポイントを足し合わせる
        foreach (int s in battleResult.stepTotalPoints) {
            stageTotalPoint += s;
        }

        noDeadBonusPoint = battleResult.noDeadBonusPoint;
        finalyTotalPoint = stageTotalPoint + noDeadBonusPoint;


        finalyTotalPointLabel.gameObject.SetActive(false);
        noDeadBonusPointLabel.gameObject.SetActive(false);

        // The reward message is filled here but only appears through getRewardAnimator in
        // ShowAnimation.
        if (userResult.fame_point_reward_point.HasValue && userResult.fame_point_reward_point.Value > 0) {
            getPointReward = true;
            getRewardMessageLabel.text = Localization.Format(Localization.Get(LocalizationKey.ScoreAttackEventRewardGetMessage), userResult.fame_point_reward_point.Value);
        }

        totalFameDeg = userResult.after_user_status.total_fame_degree;
        getFameDeg = userResult.after_user_status.total_fame_degree - userResult.before_user_status.total_fame_degree;

        newRecordStampAnimator.gameObject.SetActive(false);
        getRewardAnimator.gameObject.SetActive(false);

        getFamePointLabel.gameObject.SetActive(false);
        totalFamePointLabel.gameObject.SetActive(false);
    }

    private void Update()
    {
        UpdateCountView();
    }

    /// <summary>
    /// 各項目ポイント挙げ表示更新
    /// </summary>
    private void UpdateCountView()
    {
        // Each frame adds ceil(target × deltaTime / 2) to the shown value, so a count-up takes
        // about two seconds at any size. Example: a target of 1000 at 60 fps adds ceil(8.33) = 9
        // per frame and finishes in 112 frames. On reaching the target the label snaps to the
        // exact value and the state moves on.
        switch (state) {
            case pointState.StageTotal:
                //各ステージ獲得ポイントのカウントアップ
                if (!finalyTotalPointLabel.gameObject.activeSelf) {
                    finalyTotalPointLabel.gameObject.SetActive(true);
                }

                if (countUp_finaly < stageTotalPoint) {
                    PlaySE();

                    deltaCount = Mathf.CeilToInt(stageTotalPoint * (Time.deltaTime / COUNT_UP_SECOND));
                    countUp_finaly += deltaCount;


                    if (countUp_finaly >= stageTotalPoint) {
                        finalyTotalPointLabel.text = stageTotalPoint.ToString();
                        countUp_finaly = stageTotalPoint;
                        state = pointState.NoDead;
                        StopSE();
                    } else {
                        finalyTotalPointLabel.text = countUp_finaly.ToString();
                    }
                }
                break;
            case pointState.NoDead:

                //総スタージ獲得ポイント＋ノーデットボーナスポイントのカウントアップ
                if (!noDeadBonusPointLabel.gameObject.activeSelf) {
                    noDeadBonusPointLabel.gameObject.SetActive(true);
                }

                // A zero or negative bonus skips its count-up and goes straight to Anim; the check
                // below then fails, so ShowAnimation starts only once.
                if (noDeadBonusPoint <= 0) {
                    noDeadBonusPointLabel.text = noDeadBonusPoint.ToString();
                    state = pointState.Anim;
                    StartCoroutine(ShowAnimation());
                }

                if (countUp_noDeadBonus < noDeadBonusPoint) {
                    PlaySE();
                    deltaCount = Mathf.CeilToInt(noDeadBonusPoint * (Time.deltaTime / COUNT_UP_SECOND));
                    countUp_noDeadBonus += deltaCount;
                    // The bonus is also added to the running total so both labels climb together;
                    // either one reaching its target ends this step with both labels set to their
                    // exact values.
                    countUp_finaly += deltaCount;

                    if (countUp_noDeadBonus >= noDeadBonusPoint || countUp_finaly >= finalyTotalPoint) {
                        StopSE();
                        noDeadBonusPointLabel.text = noDeadBonusPoint.ToString();
                        finalyTotalPointLabel.text = finalyTotalPoint.ToString();
                        state = pointState.Anim;
                        StartCoroutine(ShowAnimation());
                    } else {
                        noDeadBonusPointLabel.text = countUp_noDeadBonus.ToString();
                        finalyTotalPointLabel.text = countUp_finaly.ToString();
                    }
                }
                break;
            case pointState.Fame:
                //獲得名声度とか名声度の部分カウントアップ
                if (!getFamePointLabel.gameObject.activeSelf) {
                    getFamePointLabel.gameObject.SetActive(true);
                }
                if (!totalFamePointLabel.gameObject.activeSelf) {
                    totalFamePointLabel.gameObject.SetActive(true);
                }

                // Called every frame here, but PlaySE starts the sound only once.
                PlaySE();
                // With no fame gained, the label shows that value directly and only the total
                // counts up.
                if (getFameDeg <= 0) {
                    countUp_getFameDeg = 0;
                    getFamePointLabel.text = getFameDeg.ToString();
                } else if (countUp_getFameDeg < getFameDeg) {
                    deltaCount = Mathf.CeilToInt(getFameDeg * (Time.deltaTime / COUNT_UP_SECOND));
                    countUp_getFameDeg += deltaCount;

                    if (countUp_getFameDeg >= getFameDeg) {
                        countUp_getFameDeg = getFameDeg;
                        getFamePointLabel.text = getFameDeg.ToString();
                    } else {
                        getFamePointLabel.text = countUp_getFameDeg.ToString();
                    }
                }

                if (countUp_totalFameDeg < totalFameDeg) {
                    deltaCount = Mathf.CeilToInt(totalFameDeg * (Time.deltaTime / COUNT_UP_SECOND));
                    countUp_totalFameDeg += deltaCount;

                    if (countUp_totalFameDeg >= totalFameDeg) {
                        countUp_totalFameDeg = totalFameDeg;
                        totalFamePointLabel.text = totalFameDeg.ToString();
                    } else {
                        totalFamePointLabel.text = countUp_totalFameDeg.ToString();
                    }
                }

                // The state ends only when both shown values equal their targets; the clamping
                // above makes that comparison exact.
                if (countUp_getFameDeg == getFameDeg && countUp_totalFameDeg == userResult.after_user_status.total_fame_degree) {
                    StopSE();
                    state = pointState.End;
                }
                break;
        }
    }

    /// <summary>
    /// SEを鳴らす
    /// </summary>
    private void PlaySE()
    {
        if (!isSePlaying) {
            isSePlaying = true;
            SeManager.instance.PlaySoundLoop(SeManager.SeType.se_ui_gauge_up);
        }
    }

    /// <summary>
    /// SEを止める
    /// </summary>
    private void StopSE()
    {
        // Resets the guard so a later PlaySE can start the loop again.
        isSePlaying = false;
        SeManager.instance.StopSound();
    }

    /// <summary>
    /// アニメーションを見せる
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowAnimation()
    {
        // Waits in Anim until the reward animator reaches its neko_out state or a tap changes the
        // state, then sets Fame. The new record stamp is only switched on and is not waited for.
        // With no reward, the reward animator stays inactive and the state moves to Fame at once.
        int hash = 0;

        if (userResult.after_user_status.max_fame_point > userResult.before_user_status.max_fame_point) {
            //最大名声度タイプ変更
            newRecordStampAnimator.gameObject.SetActive(true);
        }

        if (getPointReward) {
            getRewardAnimator.gameObject.SetActive(true);
            hash = Animator.StringToHash("Base Layer.neko_out");
        }

        if (!getRewardAnimator.gameObject.activeSelf) {
            state = pointState.Fame;
            yield break;
        }

        // Checking state lets a tap in Anim end this loop; that tap also sets AnimationEnd on the
        // animator.
        while (state == pointState.Anim && getRewardAnimator.GetCurrentAnimatorStateInfo(0).nameHash != hash) {
            yield return null;
        }

        state = pointState.Fame;
        yield break;
    }

    /// <summary>
    /// タップ時の挙動
    /// </summary>
    public void OnTapView()
    {
        // Each tap completes the current count-up and advances one state: StageTotal to NoDead,
        // NoDead to Anim (starting ShowAnimation), Anim to Fame, and Fame to End. In End the
        // screen is left and the state is not changed.
        switch (state) {
            case pointState.StageTotal:
                //各ステージポイントをスキップして表示
                finalyTotalPointLabel.text = stageTotalPoint.ToString();
                countUp_finaly = stageTotalPoint;
                StopSE();
                state = pointState.NoDead;
                break;
            case pointState.NoDead:
                //割減無事故をスキップして表示
                noDeadBonusPointLabel.text = noDeadBonusPoint.ToString();
                finalyTotalPointLabel.text = finalyTotalPoint.ToString();
                StopSE();

                state = pointState.Anim;
                StartCoroutine(ShowAnimation());
                break;
            case pointState.Anim:

                //アニメーションをとばす
                getRewardAnimator.SetBool("AnimationEnd", true);
                state = pointState.Fame;
                break;
            case pointState.Fame:
                //獲得名声度など表示
                countUp_getFameDeg = getFameDeg;
                countUp_totalFameDeg = totalFameDeg;

                getFamePointLabel.text = getFameDeg.ToString();
                totalFamePointLabel.text = totalFameDeg.ToString();

                StopSE();

                state = pointState.End;
                break;
            case pointState.End:
                // Same helper check as the quest result view: a helper who is neither a friend nor
                // already requested gets a friend request view, otherwise the scene fades to Menu.
                var helper = battleResult.ownSideHelper;
                var isFriend = (FriendUtil.isFriend(helper.id) || FriendUtil.isFriendRequesting(helper.id));

                if (!isFriend) {
                    // 相方がフレンドでなかったらフレンド申請トリガー表示
                    System.Action<ViewController> trigger =
                        (vc) =>
                        {
                            var friendRequestView = (HelperFriendRequestView)vc;
                            friendRequestView.Initialize(helper);
                        };
                    guiController.ShowHelperFriendRequestView(trigger);
                    Remove();
                } else {
                    guiController.FadeOut(() => SceneLoader.LoadLevelWithLoadingScene("Menu"));
                }
                break;
            default:
                break;
        }
    }


}
