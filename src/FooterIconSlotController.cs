/*
 * Drives one animated character icon in a footer queue for the turn-wait screen. Initialize stores
 * the owning TurnWaitView and the slot's position, and creates a battle-mode character icon as a
 * child. Each animation call waits the given delay and then fires an Animator trigger. For
 * leftward moves, a coroutine watches the Animator until the move state has played and returned to
 * Idle, then reports the position back to the view. The Out and In finish handlers report this
 * game object back to the view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FooterIconSlotController : ViewController {
    [SerializeField]
    private Prefab characterIconSlot;

    private Animator animator;
    private TurnWaitView turnWaitViewController;


    /// <summary>
    /// This is the slot's place in the queue. It selects which leftward move plays and is passed
    /// back to the view when a move ends.
    /// </summary>
    private int currentPosition;
    
    /**
     * 画面遷移制御用ステート変化キーワード
     **/
    private const string MOVE_STATE_SMALL_LEFT = "SmallLeft";
    private const string MOVE_STATE_SMALL_MEDIUM_LEFT = "SmallMediumLeft";
    private const string MOVE_STATE_MEDIUM_LEFT = "MediumLeft";
    private const string MOVE_STATE_MEDIUM_LARGE_LEFT = "MediumLargeLeft";
    private const string MOVE_STATE_OUT = "Out";
    private const string MOVE_STATE_IN = "In";
    private const string MOVE_STATE_UP = "Up";
    private const string MOVE_STATE_DOWN = "Down";


    /// <summary>
    /// Call this before any animation method, because it caches the Animator and the view that
    /// receives the callbacks.
    /// </summary>
    public void Initialize(TurnWaitView controller, int position) {
        this.turnWaitViewController = controller;
        this.currentPosition = position;
        this.animator = GetComponent<Animator> ();

        if (this.characterIconSlot != null) {
            CharacterIconSlot iconSlot = base.InstantiateView(this.gameObject, this.characterIconSlot.gameObject) as CharacterIconSlot;
            iconSlot.iconSlotMode = CharacterIconSlot.IconSlotMode.Battle;
        }
    }


    public void UpdatePosition(int updatedPosition)
    {
        this.currentPosition = updatedPosition;
    }

    public void UpdateViewByMovingAnimation(bool isMoveInAnimation, float delayTime)
    {
        StartCoroutine (WaitAndCall (delayTime, () => {
            // バトル開始か終了時、バトルウェイト画面で呼ぶ
            if (isMoveInAnimation) {
                this.animator.SetTrigger (MOVE_STATE_IN);                
            } else {
                // Position 1 leaves the queue, and the other positions shift left by a distance
                // that depends on the position; positions 3 to 5 share the medium move. Positions
                // outside 1 to 8 fire no trigger.
                switch (this.currentPosition) {
                    case 1:
                        this.animator.SetTrigger (MOVE_STATE_OUT);
                        break;
                    case 2:
                        this.animator.SetTrigger(MOVE_STATE_MEDIUM_LARGE_LEFT);
                        StartCoroutine(WaitLeftMoveEndRoutine(MOVE_STATE_MEDIUM_LARGE_LEFT));
                        break;
                    case 3:
                    case 4:
                    case 5:
                        this.animator.SetTrigger(MOVE_STATE_MEDIUM_LEFT);
                        StartCoroutine(WaitLeftMoveEndRoutine(MOVE_STATE_MEDIUM_LEFT));
                        break;
                    case 6:
                        this.animator.SetTrigger(MOVE_STATE_SMALL_MEDIUM_LEFT);
                        StartCoroutine(WaitLeftMoveEndRoutine(MOVE_STATE_SMALL_MEDIUM_LEFT));
                        break;
                    case 7:
                    case 8:
                        this.animator.SetTrigger(MOVE_STATE_SMALL_LEFT);
                        StartCoroutine(WaitLeftMoveEndRoutine(MOVE_STATE_SMALL_LEFT));
                        break;
                }
            }
        }));
    }
		
    IEnumerator WaitLeftMoveEndRoutine(string animationName)
    {
        // The state name is "MoveState@" plus the trigger name, e.g. MoveState@MediumLeft. The
        // coroutine waits for that state first and only then for Idle, so it does not report while
        // the Animator is still idle before the transition starts.
        while (!animator.GetCurrentAnimatorStateInfo (0).IsName(("MoveState@" + animationName))) {
            yield return 0;
        }

        while (!animator.GetCurrentAnimatorStateInfo (0).IsName ("Idle")) {
            yield return 0;
        }


        // This reports the position held when the move ends, so the view receives any value set by
        // UpdatePosition during the animation.
        this.turnWaitViewController.OnMoveLeftAction (this.currentPosition);
    }


    public void UpdateViewByAppearingAnimation(bool isUp, float delayTime)
    {
        StartCoroutine(WaitAndCall(delayTime, () => {
            if(isUp) {
                this.animator.SetTrigger(MOVE_STATE_UP);
            }
            else {
                this.animator.SetTrigger(MOVE_STATE_DOWN);
            }

        }));

    }


    public void OnMoveLeftFinished()
    {

    }

    /// <summary>
    /// When the Out animation has finished, this hands the icon's game object to the view.
    /// </summary>
    public void OnMoveOutFinished()
    {
        this.turnWaitViewController.OnMoveOutAction (this.gameObject);
    }

    public void OnMoveInFinished()
    {
        this.turnWaitViewController.OnMoveInAction (this.gameObject);
    }

    /// <summary>
    /// Waits t seconds of scaled game time, then runs the callback if one was given.
    /// </summary>
    IEnumerator WaitAndCall(float t, System.Action callback = null)
    {       
        yield return new WaitForSeconds(t);
        if (callback != null)
            callback();
    }
}
