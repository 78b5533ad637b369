/*
 * Shows the player's progress through a multi-step stage as a rotated progress bar with step
 * markers and the party leader's icon on the current step. Initialize must be called once: it
 * creates the two leader icons, reads the step count and current step from the battle, and aligns
 * the bar and markers toward the final circle. It also places the icon on its step. When moving is
 * true it tweens the icon onward, and MoveProgressValue grows the bar by one step over moveTime;
 * stages with fewer than two steps hide the bar entirely.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// インゲーム　撤退ダイアログのステッププログレス制御
/// </summary>
public class StepProgressController : ViewController
{
    [SerializeField]
    private UIWidget leaderIconPosition;
    [SerializeField]
    private UIWidget leaderIconFinalPosition;

    private CharacterIconSlot leaderIcon;
    private CharacterIconSlot leaderIconFinal;
    [SerializeField]
    private GameObject circleFinal;
    [SerializeField]
    private UILabel progressLabel;
    [SerializeField]
    private UISprite progressSprite;
    [SerializeField]
    private UIProgressBar progressBar;
    [SerializeField]
    private FormStepItemController stepItemController;
    [SerializeField]
    private UIWidget gridParentWidget;

    [SerializeField]
    private Prefab characterIconSlotPrefab;

    /// <summary>
    /// Number of map settings in the stage; the bar is only used with two or more.
    /// </summary>
    private int totalStepNum = 0;

    // 何ステップ目か（1スタート)
    private int nowStep = 0;

    // ステップごとのバーの長さ
    private float barLengthPerStep = 0;

    // 更新前位置
    private Vector3 beforeLeaderPosition;

    // 経過時間(移動してきた場合に必要)
    private float elapsedTime = 0.0f;

    /// <summary>
    /// Duration of both the icon tween and the bar growth.
    /// </summary>
    [SerializeField]
    private float moveTime = 2.0f;

    /// <summary>
    /// Vertical offset that places the leader icon above a step marker or the final circle.
    /// </summary>
    [SerializeField]
    private float offsetCirclePosY = 80.0f;

    /// <summary>
    /// Creates the normal and final leader icons under their position widgets and anchors them to
    /// those widgets.
    /// </summary>
    public void Initialize(bool moving)
    {
        leaderIcon = InstantiateView(leaderIconPosition.gameObject, characterIconSlotPrefab.gameObject) as CharacterIconSlot;
        ViewController.SetAnchorsToWidget(leaderIcon.GetComponent<UIWidget>(), leaderIconPosition.gameObject, 0, 0, 0, 0);

        leaderIconFinal = InstantiateView(leaderIconFinalPosition.gameObject, characterIconSlotPrefab.gameObject) as CharacterIconSlot;
        ViewController.SetAnchorsToWidget(leaderIconFinal.GetComponent<UIWidget>(), leaderIconFinalPosition.gameObject, 0, 0, 0, 0);

        // Forces the widget and its child rects to update, so the positions read below through
        // InverseTransformPoint match the current layout.
        GetComponent<UIWidget>().Update();
        foreach (var childRect in GetComponentsInChildren<UIRect>()) {
            childRect.Update();
        }

        var battle = SingletonMonoBehaviour<BattleController>.Instance.battle;
        leaderIcon.character = battle.match.GetOwnParty().leaderUnit.unit.character;
        leaderIconFinal.character = battle.match.GetOwnParty().leaderUnit.unit.character;

        totalStepNum = battle.setting.stageSetting.mapSettings.Length;

        if (totalStepNum >= 2) {
            // The angle from the first step marker to the final circle, in this transform's local
            // space, rotates both the bar and the marker grid so they point at the final circle.
            var step0InkoLocalPosition = this.transform.InverseTransformPoint(stepItemController.transform.position);
            var angleLocalPosition = circleFinal.transform.localPosition;
            var x = angleLocalPosition.x - step0InkoLocalPosition.x;
            var y = angleLocalPosition.y - step0InkoLocalPosition.y;
            var deg = Mathf.Atan2(y, x);
            var progressDeg = progressBar.transform.localEulerAngles;
            progressDeg.z = deg * Mathf.Rad2Deg;
            progressBar.transform.localEulerAngles = progressDeg;
            var rotation = gridParentWidget.transform.localEulerAngles;
            rotation.z = deg * Mathf.Rad2Deg;
            gridParentWidget.transform.localEulerAngles = rotation;
            stepItemController.Initalize(totalStepNum, gridParentWidget.localSize.x);
            nowStep = battle.currentStepIndex;

            if (!moving) {
                // Without moving, nowStep is the 1-based current step; while moving it keeps
                // currentStepIndex, and the icon starts on marker nowStep - 1 and moves to marker
                // nowStep.
                nowStep += 1;
            }

            // Example: 5 steps give 0.25 per step, so step 3 sets the bar to 0.5 and step 5 to
            // 1.0.
            barLengthPerStep = 1.0f / ( totalStepNum - 1 );

            if (nowStep > 1) {
                progressBar.value = (nowStep - 1) * barLengthPerStep;
            } else {
                progressBar.value = 0.0f;    //1ステップ目
            }

            // On the last step only the final-position icon is shown.
            if (nowStep == totalStepNum) {
                // 最終ステップ
                leaderIcon.gameObject.SetActive(false);
                leaderIconFinal.gameObject.SetActive(true);
            } else {
                beforeLeaderPosition = this.transform.InverseTransformPoint(stepItemController.getStepItem(nowStep - 1).transform.position);
                beforeLeaderPosition.y += offsetCirclePosY;
                leaderIconPosition.transform.localPosition = beforeLeaderPosition;
                leaderIconFinal.gameObject.SetActive(false);
            }

            if (!moving || nowStep < 1) {
                return;
            }

            var targetPosition = Vector3.zero;

            // When the next step is the last one, the icon targets the final circle instead of a
            // marker.
            if (nowStep + 1 == totalStepNum) {
                targetPosition = circleFinal.transform.localPosition;
            } else {
                targetPosition = this.transform.InverseTransformPoint(stepItemController.getStepItem(nowStep).transform.position);
            }

            targetPosition.y += offsetCirclePosY;
            TweenPosition.Begin(leaderIconPosition.gameObject, moveTime, targetPosition);
            StartCoroutine(MoveProgressValue());
        } else {
            //1ステップしか用意してない場合（チュートリアルなど）

            circleFinal.transform.localPosition = Vector3.zero;
            leaderIcon.gameObject.SetActive(false);
            progressBar.gameObject.SetActive(false);
            progressLabel.gameObject.SetActive(false);
            progressSprite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Adds deltaTime / moveTime of one step's length each frame, so the bar grows by about
    /// barLengthPerStep over moveTime, in step with the icon tween. elapsedTime is only used to end
    /// the loop.
    /// </summary>
    private IEnumerator MoveProgressValue()
    {
        while (elapsedTime < moveTime) {
            elapsedTime += Time.deltaTime;

            if (elapsedTime > moveTime) {
                elapsedTime = moveTime;
            }

            var elapsedValue = Time.deltaTime / moveTime;

            progressBar.value += elapsedValue * barLengthPerStep;

            yield return null;
        }
    }


}
