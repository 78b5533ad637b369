/*
 * Runs the experience part of a quest result. It animates an exp gauge from the pre-battle level
 * and exp to the post-battle values. If the level rose, it opens the level-up popup through the
 * GUI controller and afterwards shows a before/after table of level, action point max, cost max
 * and friend max. The caller calls Initialize, then StartView, then UpdateView each frame, and
 * forwards taps to OnTap. State moves from None to ExpGauge, then to LevelUp if the level rose,
 * then to Finish; OnTap returns true only in Finish. The gauge position is a float count of laps:
 * the whole part is levels above the start level, and the fraction is the fill.
 */
using UnityEngine;

/// <summary>
/// クエストリザルト内 経験値＋ユーザーレベルアップ部
/// </summary>
[System.Serializable]
public class QuestResultPhaseExpAndUserLevelUp
{
    /// <summary>
    /// Example: going from 30% of one level to 50% of the next is 1.2 laps, which takes 2.4
    /// seconds.
    /// </summary>
    private const float GAUGE_AROUND_SECONDS = 2.0f; // ゲージが1週するのにかかる時間

    [SerializeField] private UILabel levelUpExpLabel;   // 次のレベルまで残り経験値ラベル
    [SerializeField] private UISlider expGauge; // 経験値ゲージ
    [SerializeField] private UIWidget levelUpConfirmView;   // レベルアップ確認表示
    [SerializeField] private UILabel levelBeforeLabel;  // 変動前Level
    [SerializeField] private UILabel levelAfterLabel;   // 変動後Level
    [SerializeField] private UILabel movingPointBeforeLabel;    // 変動前行動ポイント
    [SerializeField] private UILabel movingPointAfterLabel; // 変動後行動ポイント
    [SerializeField] private UILabel costMaxBeforeLabel;    // 変動前コスト
    [SerializeField] private UILabel costMaxAfterLabel; // 変動後コスト
    [SerializeField] private UILabel friendMaxBeforeLabel;  // 変動前フレンド可能上限
    [SerializeField] private UILabel friendMaxAfterLabel;   // 変動後フレンド可能上限

    /// <summary>
    /// These are struct copies made by the implicit operator, so the multiplayer override in
    /// Initialize changes only these fields.
    /// </summary>
    UserStatusCopy beforeStatus;
    UserStatusCopy afterStatus;

    private struct UserStatusCopy
    {
        public int level;
        public int exp;
        public int action_point_max;
        public int cost_max;
        public int friend_max;

        public static implicit operator UserStatusCopy(UserStatus original)
        {
            return new UserStatusCopy()
            {
                level = original.level,
                exp = original.exp,
                action_point_max = original.action_point_max,
                cost_max = original.cost_max,
                friend_max = original.friend_max,
            };
        }
    }

    private enum State
    {
        None,   // 未使用ステート
        ExpGauge,   // 経験値ゲージ分くるくるするやつ
        LevelUp,    // レベルアップ演出
        Finish, // 完了
    }

    private State _currentState = State.None;
    private State currentState
    {
        get
        {
            return _currentState;
        }
        set
        {
            // The equality check means the level-up popup is requested only once, on entering
            // LevelUp. OnLevelUpViewDisappeared later moves the state to Finish.
            if (_currentState != value)
            {
                _currentState = value;
                if (_currentState == State.LevelUp)
                {
                    guiController.ShowLevelupResultView(OnLevelUpViewAppeared, OnLevelUpViewDisappeared);
                }
            }
        }
    }

    // 経験値ゲージの表示位置（何レベルを今表示しているか)
    int currentGaugeLevel
    {
        get
        {
            // Example: start level 5 and 1.3 laps gives level 6, with a rate of 0.3 from
            // currentGaugeRate.
            return beforeStatus.level + Mathf.FloorToInt(currentGaugeAround);
        }
    }

    // 経験値ゲージの表示位置（レベルの何割か)
    float currentGaugeRate
    {
        get
        {
            return currentGaugeAround - Mathf.Floor(currentGaugeAround);
        }
    }

    // 経験値ゲージが最終的に何週するか
    float gaugeNeedAround;
    // 経験値ゲージが今何週したか
    float currentGaugeAround;

    ResultSceneGUIController guiController;
    BattleResult battleResult;
    UserStageResultModel userStageResult;

    public void Initialize(ResultSceneGUIController _guiController, BattleResult _battleResult)
    {
        guiController = _guiController;
        battleResult = _battleResult;
        userStageResult = battleResult.userStageResult;

        beforeStatus = userStageResult.before_user_status;
        afterStatus = userStageResult.after_user_status;

        //
        // マルチでバディの場合は受信したステータスを０で上書きされてしまうので、元データを保存して戻します
        //
        if (!SingletonMonoBehaviour<TutorialManager>.Instance.inMainTutorial)
        {
            BattleSetting setting = battleResult.battle.setting;
            // For a non-host in multiplayer VsCpu outside the main tutorial, before and after both
            // get the local user's level and exp. The two positions then match, so the gauge does
            // not move and no level-up is shown. The cost and other max values still come from the
            // result.
            if (setting.questMode == QuestMode.Multi && setting.multiPlayMode == MultiPlayController.Mode.VsCpu && !setting.IsHost())
            {
                UserModel user = SingletonMonoBehaviour<GameController>.Instance.user;
                beforeStatus.level = afterStatus.level = user.level;
                beforeStatus.exp = afterStatus.exp = user.exp;
            }
        }

        currentState = State.None;

        levelUpConfirmView.gameObject.SetActive(false);
    }

    // 開始
    public void StartView()
    {
        // 今回のクエストで経験値ゲージが何週するか計算
        gaugeNeedAround = (afterStatus.level - beforeStatus.level) + CalculateGaugeRate(afterStatus.level, afterStatus.exp);
        // 最初は何週目から開始か計算
        currentGaugeAround = CalculateGaugeRate(beforeStatus.level, beforeStatus.exp);

        SetExpView();

        SeManager.instance.PlaySoundLoop(SeManager.SeType.se_ui_gauge_up, 1f);

        currentState = State.ExpGauge;
    }

    // 終了
    public void EndView()
    {
        levelUpConfirmView.gameObject.SetActive(false);
    }

    public void UpdateView()
    {
        if (currentState != State.ExpGauge)
        {
            return;
        }

        bool isFinished = false;

        // 経験値が上がる演出
        if (currentGaugeAround < gaugeNeedAround)
        {
            // The step follows frame time. The clamp stops the gauge exactly at the target, so it
            // never overshoots.
            float delta = Time.deltaTime / GAUGE_AROUND_SECONDS;
            currentGaugeAround = Mathf.Clamp(currentGaugeAround + delta, 0f, gaugeNeedAround);

            SetExpView();

            if (currentGaugeAround >= gaugeNeedAround)
            {
                isFinished = true;
            }
        }
        else
        {
            // This covers a start already at or past the target, such as no exp gained: the phase
            // ends on the first update.
            isFinished = true;
        }

        if (isFinished)
        {
            SeManager.instance.StopSound();
            // This stops the gauge sound started in StartView before the next state begins.
            currentState = IsLevelUp() ? State.LevelUp : State.Finish;
        }
    }

    public bool OnTap()
    {
        if (currentState == State.ExpGauge)
        {
            // A tap during the animation jumps straight to the final position. In LevelUp, taps do
            // nothing and return false until the popup closes.
            currentGaugeAround = gaugeNeedAround;
            SetExpView();
            SeManager.instance.StopSound();
            currentState = IsLevelUp() ? State.LevelUp : State.Finish;
        }
        else if (currentState == State.Finish)
        {
            return true;
        }

        return false;
    }

    // レベルアップしているかどうか
    private bool IsLevelUp()
    {
        return (afterStatus.level > beforeStatus.level);
    }

    /// <summary>
    /// 何割たまっているかを計算
    /// </summary>
    private float CalculateGaugeRate(int level, int exp)
    {
        float levelUpNeedExp = MstUserLevelUp.LevelUpNeedExp(level);
        // A level whose required exp is zero or less is shown as an empty gauge start, which also
        // avoids dividing by zero.
        if (levelUpNeedExp <= 0f)
        {
            return 0f;
        }

        float levelNeedExp = MstUserLevelUp.LevelNeedExp(level);
        // Example: LevelNeedExp 100, LevelUpNeedExp 50 and exp 120 give (120 - 100) / 50 = 0.4.
        // Values outside 0–1 are clamped.
        return Mathf.Clamp01((exp - levelNeedExp) / levelUpNeedExp);
    }

    private void SetExpView()
    {
        float gaugeLevelUpNeedExp = MstUserLevelUp.LevelUpNeedExp(currentGaugeLevel);
        if (gaugeLevelUpNeedExp > 0f)
        {
            // This is the exp still needed for the next level. Example: with 50 needed and a rate
            // of 0.4, floor(50 × 0.6) = 30.
            int levelUpExp = Mathf.FloorToInt(gaugeLevelUpNeedExp * (1.0f - currentGaugeRate));
            expGauge.value = currentGaugeRate;
            levelUpExpLabel.text = levelUpExp.ToString();
        }
        else
        {
            // A gauge level with no requirement shows a full gauge and 0 remaining.
            expGauge.value = 1f;
            levelUpExpLabel.text = "0";
        }
    }

    void OnLevelUpViewAppeared(ViewController vc)
    {
        // Any other view type passed to this callback is ignored.
        LevelupResultDialog dialog = vc as LevelupResultDialog;
        if (dialog != null)
        {
            dialog.Initialize(afterStatus.level);
        }
    }

    void OnLevelUpViewDisappeared(ViewController vc)
    {
        // The comparison table is filled only after the popup disappears, and then the phase moves
        // to Finish so the next tap returns true.
        levelUpConfirmView.gameObject.SetActive(true);

        levelBeforeLabel.text = beforeStatus.level.ToString();
        levelAfterLabel.text = afterStatus.level.ToString();

        movingPointBeforeLabel.text = beforeStatus.action_point_max.ToString();
        movingPointAfterLabel.text = afterStatus.action_point_max.ToString();

        costMaxBeforeLabel.text = beforeStatus.cost_max.ToString();
        costMaxAfterLabel.text = afterStatus.cost_max.ToString();

        friendMaxBeforeLabel.text = beforeStatus.friend_max.ToString();
        friendMaxAfterLabel.text = afterStatus.friend_max.ToString();

        currentState = State.Finish;
    }
}
