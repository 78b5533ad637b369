/*
 * Drives the battle footer. Initialize caches the battle, animator and turn-wait view, hooks the
 * show and hide animation events, and hides the menu button or battle-point widget depending on
 * tutorial state and event type. FadeInStart and FadeOutStart set the animator's IsShow flag and
 * store a completion callback. That callback runs only after the matching animation event has
 * moved the turn-wait character list. The other methods copy treasure and point counts into
 * labels, and Initialize must run before any of them.
 */
using System;
using UnityEngine;

public class BattleBottomMenuView : ViewController
{
    public static readonly float FOOTER_ANIMATION_FADE_TIME_LENGTH = 0.25f;

    private Battle battle;
    private Animator animator;

    [SerializeField]
    private UILabel treasureboxCountLabel_Gold;
    [SerializeField]
    private UILabel treasureboxCountLabel_Middle;
    [SerializeField]
    private UILabel treasureboxCountLabel_Normal;
    [SerializeField]
    private UILabel zeniCountLabel;
    [SerializeField]
    private UILabel battlePointCountLabel;

    [SerializeField]
    private UIWidget battlePointWidget;
    [SerializeField]
    private UIWidget battleMenuBtn;
    [SerializeField]
    private UIWidget zeniEndPositionTarget;

    public Action onClickBattleMenuButton;

    TurnWaitView turnWaitViewController;

    /// <summary>
    /// Each fade call overwrites its callback, with null when none is passed, so only the latest
    /// caller is notified.
    /// </summary>
    System.Action onFinishedFadeOutAnimation;
    System.Action onFinishedFadeInAnimation;

    public void Initialize(Battle battle)
    {
        this.battle = battle;
        animator = GetComponentInChildren<Animator>();
        turnWaitViewController = GetComponentInChildren<TurnWaitView>();
        var aniEventCaller = GetComponentInChildren<AnimationEventCaller>();
        // Both handlers are added to AnimationEventCaller's list, which is how the animations
        // reach OnStartShowAnimation and OnStartHideAnimation.
        aniEventCaller.onAnimationEvents.Add(OnStartShowAnimation);
        aniEventCaller.onAnimationEvents.Add(OnStartHideAnimation);
        if (SingletonMonoBehaviour<GameController>.Instance.user.tutorialState == TutorialManager.TutorialState.CHECK_POINT_1) {
            battleMenuBtn.gameObject.SetActive(false);
        }
        // Outside score-attack events the battle-point widget is deactivated, which also makes
        // UpdateBattlePointCount return without changes.
        if (SingletonMonoBehaviour<BattleController>.Instance.isScoreAttackEvent == false) {
            battlePointWidget.gameObject.SetActive(false);
        }
    }

    public void OnClickBattleMenuButton()
    {
        if (onClickBattleMenuButton != null) {
            onClickBattleMenuButton();
        }
    }

    public void FadeOutStart(Action OnFinishedFadeOutAnimation = null)
    {
        animator.SetBool("IsShow", false);

        onFinishedFadeOutAnimation = OnFinishedFadeOutAnimation;
    }
    public void FadeInStart(Action OnFinishedFadeInAnimation = null)
    {
        animator.SetBool("IsShow", true);
        // Refreshes the turn-wait slots at the start of the fade-in, before the show animation
        // event moves the character list.
        turnWaitViewController.UpdateSlotDisp();
        onFinishedFadeInAnimation = OnFinishedFadeInAnimation;
    }

    /// <summary>
    /// Handler for the show animation event. The fade-in callback fires when MoveCharacterList
    /// completes, not when the animator starts.
    /// </summary>
    public void OnStartShowAnimation()
    {
        // Without a TurnWaitView child nothing moves and the stored fade-in callback is never
        // called; the same holds for fade-out below.
        if (turnWaitViewController == null) {
            return;
        }

        turnWaitViewController.MoveCharacterList(true, () => {
            if(onFinishedFadeInAnimation != null) {
                onFinishedFadeInAnimation();
            }
        });
    }

    public void OnStartHideAnimation()
    {
        if (turnWaitViewController == null) {
            return;
        }

        turnWaitViewController.MoveCharacterList(false, () => {
            if(onFinishedFadeOutAnimation != null) {
                onFinishedFadeOutAnimation();
            }
        });
    }

    public void ShowDropItemInfomation()
    {
        // Reads the battle cached by Initialize; gold, silver and wood counts fill the three
        // treasure box labels.
        treasureboxCountLabel_Gold.text = battle.treasure.goldNum.ToString();
        treasureboxCountLabel_Middle.text = battle.treasure.silverNum.ToString();
        treasureboxCountLabel_Normal.text = battle.treasure.woodNum.ToString();
        zeniCountLabel.text = battle.treasure.zeniCount.ToString();
    }

    public void UpdateBattlePointCount(int points)
    {
        // Tests the widget's own activeSelf, which Initialize turned off outside score-attack
        // events.
        if (battlePointWidget.gameObject.activeSelf == false)
            return;

        if (battlePointCountLabel != null) {
            battlePointCountLabel.text = points.ToString();
        }
    }

    public GameObject ZeniEndPositionTarget()
    {
        return zeniEndPositionTarget.gameObject;
    }
}
