/*
 * One row of the evaluation point reward list: it shows the threshold point, fills its reward
 * container, and marks the row cleared when the user's points reach it.
 */
using UnityEngine;

public class ScoreAttackEventEvaluationPointRewardListButton : ViewController {

    [SerializeField]
    private UILabel evaluationPoint;

    [SerializeField]
    private EvaluationPointRewardContainer rewardContainer;

    [SerializeField]
    private UIWidget rewardClear;

    public void Initialize(int point, EvaluationPointReward[] rewards, int userFamePoint)
    {

        evaluationPoint.text = point.ToString();
        rewardContainer.Initialize(rewards);
        // The threshold counts as reached on equality, so a point of 500 with 500 user points
        // shows the cleared widget.
        if (point <= userFamePoint)
        {
            rewardClear.gameObject.SetActive(true);
        } else
        {
            rewardClear.gameObject.SetActive(false);

        }
    }
}
