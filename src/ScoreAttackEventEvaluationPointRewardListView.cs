/*
 * Three-tab screen for evaluation point rewards: beginner, middle and higher. Each tab has its own
 * buttons, panel, scroll view, table and label. Initialize shows the user's score and rank and
 * opens the beginner tab. Each tab's rewards are fetched through CallRewardAPI under the operation
 * lock and cached in a per-tab field. UpdateView then builds one row per distinct point value in
 * ascending order. A tab click fetches again only while its cached field is still null, so a
 * failed fetch is retried on the next click.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScoreAttackEventEvaluationPointRewardListView : NavigationView {

    /// <summary>
    /// Chooses which table and label UpdateView fills. It pairs one to one with the model's
    /// RewartType values passed alongside it.
    /// </summary>
    public enum RewardMode
    {
        BeginnerReward,
        MiddleReward,
        HigherReward,
    }

    /// <summary>
    /// Used only by the back button to return to the previous view.
    /// </summary>
    public MenuSceneGUIController guiController;

    [SerializeField]
    private UILabel rankingLabel;

    [SerializeField]
    private UISprite rankingSprite;

    [SerializeField]
    private UILabel outOfRankingLabel;

    [SerializeField]
    private UILabel highScoreLabel;

    [SerializeField]
    private UIWidget beginnerButtonOn;

    [SerializeField]
    private UIWidget beginnerButtonOff;

    [SerializeField]
    private UIWidget middleButtonOn;

    [SerializeField]
    private UIWidget middleButtonOff;

    [SerializeField]
    private UIWidget higherButtonOn;

    [SerializeField]
    private UIWidget higherButtonOff;

    [SerializeField]
    private UIPanel beginnerContentPanel;

    [SerializeField]
    private UIPanel middleContentPanel;

    [SerializeField]
    private UIPanel higherContentPanel;

    [SerializeField]
    private ScoreAttackEventEvaluationPointRewardListButton containerOrigin;

    [SerializeField]
    private UIScrollView beginnerScrollView;

    [SerializeField]
    private UIScrollView middleScrollView;

    [SerializeField]
    private UIScrollView higherScrollView;

    [SerializeField]
    private UITable beginnerTable;

    [SerializeField]
    private UITable middleTable;

    [SerializeField]
    private UITable higherTable;

    [SerializeField]
    private UILabel beginnerEvaluationPointLabel;

    [SerializeField]
    private UILabel middleEvaluationPointLabel;

    [SerializeField]
    private UILabel higherEvaluationPointLabel;

    [SerializeField]
    private UIButton gotoBackButton;

    [SerializeField]
    private UIButton gotoNextButton;

    /// <summary>
    /// Per-tab cache of the last successful response. A field stays null until its fetch succeeds.
    /// </summary>
    ScoreAttackEventEvaluationPointRewardModel beginnerEvaluationPointReward;
    ScoreAttackEventEvaluationPointRewardModel middleEvaluationPointReward;
    ScoreAttackEventEvaluationPointRewardModel higherEvaluationPointReward;

    public void Initialize() {
        // With no ranking data, the score shows 0 and the out-of-ranking label is shown. With data
        // but a null rank, only the rank label and sprite are swapped for the out-of-ranking
        // label.
        ScoreAttackEventRankingModel userScoreAttackEventRanking = GameController.Instance.userScoreAttackEventRanking;

        if (userScoreAttackEventRanking != null)
        {
            highScoreLabel.text = userScoreAttackEventRanking.score.ToString();
            if (userScoreAttackEventRanking.rank != null)
            {
                rankingLabel.gameObject.SetActive(true);
                rankingLabel.text = userScoreAttackEventRanking.rank.ToString();
                rankingSprite.gameObject.SetActive(true);
                outOfRankingLabel.gameObject.SetActive(false);
            }
            else
            {
                outOfRankingLabel.gameObject.SetActive(true);
                rankingLabel.gameObject.SetActive(false);
                rankingSprite.gameObject.SetActive(false);
            }
        }
        else
        {
            rankingLabel.gameObject.SetActive(false);
            rankingSprite.gameObject.SetActive(false);
            outOfRankingLabel.gameObject.SetActive(true);
            highScoreLabel.text = "0";
        }

        // The beginner tab is the starting state, matching OnClickBeginnerButton.
        beginnerButtonOn.gameObject.SetActive(true);
        beginnerButtonOff.gameObject.SetActive(false);
        middleButtonOn.gameObject.SetActive(false);
        middleButtonOff.gameObject.SetActive(true);
        higherButtonOn.gameObject.SetActive(false);
        higherButtonOff.gameObject.SetActive(true);

        beginnerContentPanel.gameObject.SetActive(true);
        middleContentPanel.gameObject.SetActive(false);
        higherContentPanel.gameObject.SetActive(false);

        // Initialize always fetches the beginner rewards, even if a cached response is already
        // present.
        StartCoroutine(CallRewardAPI(
                ScoreAttackEventEvaluationPointRewardModel.RewartType.BeginnerReward,
                RewardMode.BeginnerReward
            )
        );
        
    }

    /// <summary>
    /// Holds the operation lock until either callback sets isFinish. On success, the response is
    /// stored in the field matching rewardType and then drawn. On an HTTP error, rewardModels stays
    /// null, so the cache is untouched and UpdateView returns without drawing.
    /// </summary>
    IEnumerator CallRewardAPI(ScoreAttackEventEvaluationPointRewardModel.RewartType rewardType, RewardMode rewardMode)
    {
        bool isFinish = false;

        ScoreAttackEventEvaluationPointRewardModel rewardModels = null;

        SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(this.gameObject);

        ScoreAttackEventEvaluationPointRewardModel.GetEvaluationPointRewards(rewardType, (models) =>
        {
            rewardModels = models;
            if (rewardType == ScoreAttackEventEvaluationPointRewardModel.RewartType.BeginnerReward)
            {
                beginnerEvaluationPointReward = models;
            }
            else if (rewardType == ScoreAttackEventEvaluationPointRewardModel.RewartType.MiddleReward)
            {
                middleEvaluationPointReward = models;
            }
            else if (rewardType == ScoreAttackEventEvaluationPointRewardModel.RewartType.HigherReward)
            {
                higherEvaluationPointReward = models;
            }
            isFinish = true;
        }, (http) =>
        {
            isFinish = true;
        });

        // Waits one frame per pass until a callback has run.
        while (!isFinish)
        {
            yield return 0;
        }

        // The lock is released before the rows are built, and it is released on both the success
        // and error paths.
        SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(this.gameObject);

        UpdateView(rewardModels, rewardMode);
    }

    /// <summary>
    /// Draws rows into the table chosen by rewardMode. A null model, or a mode outside the three
    /// cases, leaves the view unchanged.
    /// </summary>
    public void UpdateView(ScoreAttackEventEvaluationPointRewardModel rewardModels, RewardMode rewardMode)
    {
        if (rewardModels == null)
        {
            return;
        }

        UITable usingTable;
        // The label shows max_fame_point, and the same value is later given to each row as the
        // user's points for its cleared check.
        if (rewardMode == RewardMode.BeginnerReward)
        {
            usingTable = beginnerTable;
            beginnerEvaluationPointLabel.text = rewardModels.max_fame_point.ToString();
        }
        else if (rewardMode == RewardMode.MiddleReward)
        {
            usingTable = middleTable;
            middleEvaluationPointLabel.text = rewardModels.max_fame_point.ToString();
        }
        else if (rewardMode == RewardMode.HigherReward)
        {
            usingTable = higherTable;
            higherEvaluationPointLabel.text = rewardModels.max_fame_point.ToString();
        }
        else {
            return;
        }

        if (rewardModels != null && rewardModels.rewards.Length > 0)
        {

            // Copy of the rewards that is searched for each distinct point value.
            List<EvaluationPointReward> searchDispList = new List<EvaluationPointReward>(rewardModels.rewards);
            // Both bounds start from the first reward. The scan that follows lowers nowPoint to
            // the smallest point and raises maxPoint to the largest.
            int nowPoint = rewardModels.rewards[0].point;
            int maxPoint = rewardModels.rewards[0].point;

            //最小値と最大値検索
            foreach (EvaluationPointReward item in searchDispList)
            {
                if (nowPoint > item.point)
                {
                    nowPoint = item.point;
                }

                if (maxPoint < item.point)
                {
                    maxPoint = item.point;
                }
            }

            // Walks the distinct point values in ascending order and stops after the pass in which
            // nowPoint equals maxPoint. For points 100, 300, 100 and 200, it builds rows for 100
            // (two rewards), then 200, then 300.
            bool isLoop = true;
            while (isLoop) {
                if (nowPoint == maxPoint)
                {
                    isLoop = false;
                }
                // Every reward at the current point goes into one row.
                List<EvaluationPointReward> dispList = searchDispList.FindAll(
                    delegate (EvaluationPointReward target)
                {
                    return target.point == nowPoint;
                }
                    );


                // A nextValue of 0 means no larger point has been found yet. While it is 0, any
                // point above nowPoint is taken, and after that only a smaller point above
                // nowPoint replaces it.
                int nextValue = 0;
                //最小値の次の値を検索
                foreach (EvaluationPointReward item in searchDispList)
                {
                    if (nextValue == 0 || nextValue > item.point)
                    {
                        if (nowPoint < item.point)
                        {
                            nextValue = item.point;
                        }
                    }
                }

                if (dispList.Count > 0)
                {
                    // One row button is added to the chosen table for each distinct point value.
                    ScoreAttackEventEvaluationPointRewardListButton button = InstantiateView(usingTable.gameObject, containerOrigin.gameObject) as ScoreAttackEventEvaluationPointRewardListButton;
                    button.Initialize(nowPoint, dispList.ToArray(), rewardModels.max_fame_point);
                    nowPoint = nextValue;
                }
                else {
                    // With nothing at this point and no larger value left, the loop ends instead
                    // of spinning.
                    if (nextValue == 0)
                    {
                        break;
                    }
                    nowPoint = nextValue;
                }
            }

            // Lays out the newly added rows.
            usingTable.Reposition();
        }

    }

    public void OnClickBackButton() 
    {
        // Sets the transition to go back a view, then triggers it.
        guiController.onTransitionView = guiController.BackPreviousView;
        guiController.ChangeView();
    }

    /// <summary>
    /// Tab switch: shows the beginner on-button and panel and hides the others. It fetches only if
    /// the beginner cache is empty, then resets that tab's scroll position.
    /// </summary>
    public void OnClickBeginnerButton()
    {
        beginnerButtonOn.gameObject.SetActive(true);
        beginnerButtonOff.gameObject.SetActive(false);
        middleButtonOn.gameObject.SetActive(false);
        middleButtonOff.gameObject.SetActive(true);
        higherButtonOn.gameObject.SetActive(false);
        higherButtonOff.gameObject.SetActive(true);

        beginnerContentPanel.gameObject.SetActive(true);
        middleContentPanel.gameObject.SetActive(false);
        higherContentPanel.gameObject.SetActive(false);

        // The middle tab's off-button sits at x 71 while the beginner tab is open and at -71 while
        // the higher tab is open. The middle tab handler leaves its position as it is.
        Vector3 offPosition = middleButtonOff.transform.localPosition;
        offPosition.x = 71f;
        middleButtonOff.transform.localPosition = offPosition;

        if (beginnerEvaluationPointReward == null)
        {
            StartCoroutine(CallRewardAPI(
                ScoreAttackEventEvaluationPointRewardModel.RewartType.BeginnerReward,
                RewardMode.BeginnerReward
            ));
        }

        beginnerScrollView.ResetPosition();

    }

    /// <summary>
    /// Same pattern as the beginner tab, using the middle tab's widgets and cache.
    /// </summary>
    public void OnClickMiddleButton()
    {
        beginnerButtonOn.gameObject.SetActive(false);
        beginnerButtonOff.gameObject.SetActive(true);
        middleButtonOn.gameObject.SetActive(true);
        middleButtonOff.gameObject.SetActive(false);
        higherButtonOn.gameObject.SetActive(false);
        higherButtonOff.gameObject.SetActive(true);

        beginnerContentPanel.gameObject.SetActive(false);
        middleContentPanel.gameObject.SetActive(true);
        higherContentPanel.gameObject.SetActive(false);

        if (middleEvaluationPointReward == null)
        {
            StartCoroutine(CallRewardAPI(
                ScoreAttackEventEvaluationPointRewardModel.RewartType.MiddleReward,
                RewardMode.MiddleReward
            ));
        }

        middleScrollView.ResetPosition();
    }

    /// <summary>
    /// Same pattern as the beginner tab, using the higher tab's widgets and cache.
    /// </summary>
    public void OnClickHigherButton()
    {
        beginnerButtonOn.gameObject.SetActive(false);
        beginnerButtonOff.gameObject.SetActive(true);
        middleButtonOn.gameObject.SetActive(false);
        middleButtonOff.gameObject.SetActive(true);
        higherButtonOn.gameObject.SetActive(true);
        higherButtonOff.gameObject.SetActive(false);

        beginnerContentPanel.gameObject.SetActive(false);
        middleContentPanel.gameObject.SetActive(false);
        higherContentPanel.gameObject.SetActive(true);

        Vector3 offPosition = middleButtonOff.transform.localPosition;
        offPosition.x = -71f;
        middleButtonOff.transform.localPosition = offPosition;

        if (higherEvaluationPointReward == null)
        {
            StartCoroutine(CallRewardAPI(
                ScoreAttackEventEvaluationPointRewardModel.RewartType.HigherReward,
                RewardMode.HigherReward
            ));
        }

        higherScrollView.ResetPosition();
    }

    // 移動ボタン

    public void OnClickBeginnerGotoBackButton()
    {
        // The six move-button handlers only write a log line.
        Debug.Log("OnClickBeginnerGotoBackButton()");
    }
    public void OnClickBeginnerGotoNextButton()
    {
        Debug.Log("OnClickBeginnerGotoNextButton()");
    }

    public void OnClickMiddleGotoBackButton()
    {
        Debug.Log("OnClickMiddleGotoBackButton()");
    }
    public void OnClickMiddleGotoNextButton()
    {
        Debug.Log("OnClickMiddleGotoNextButton()");
    }

    public void OnClickHigherGotoBackButton()
    {
        Debug.Log("OnClickHigherGotoBackButton()");
    }
    public void OnClickHigherGotoNextButton()
    {
        Debug.Log("OnClickHigherGotoNextButton()");
    }
}
