/*
 * Turns finger drags into aiming and shooting for the focused unit. The drag offset in viewport
 * space goes into ShooterDragging, and Update turns the clamped vector into the arrow's rotation,
 * the arrow sound and the aiming guide. Local input and AI aiming don't change state directly:
 * StartDragging, Shoot and Cancel only broadcast through liveBattleReporter. The public Apply
 * methods switch the status, exposed as an observable BehaviorSubject, and launch the unit. The
 * shot goes opposite to the drag, and its direction is taken from the limited drag vector.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;
using UniRx;

public class ShooterController : MonoBehaviour {

    public enum ShootStatus
    {
        Initializing,
        Idle,
        Dragging,
        Shot,
    }

    /// <summary>
    /// Added to the skill area angle when the field is rotated, turning it half a turn.
    /// </summary>
    private const float ANTI_DEG = 180.0f;

    /// <summary>
    /// Starts as Initializing and replays its current value to each new subscriber. Input is
    /// ignored until Initialize moves it to Idle.
    /// </summary>
    private UniRx.BehaviorSubject<ShootStatus> shootStatusSubject = new UniRx.BehaviorSubject<ShootStatus>(ShootStatus.Initializing);
    public IObservable<ShootStatus> shootStatusAsObservable { get { return shootStatusSubject; } }
    public ShootStatus shootStatus { get { return shootStatusSubject.Value; } }
    public bool isShootStatusInitializing { get { return shootStatusSubject.Value == ShootStatus.Initializing; } }
    public bool isShootStatusIdle { get { return shootStatusSubject.Value == ShootStatus.Idle; } }
    public bool isShootStatusDragging { get { return shootStatusSubject.Value == ShootStatus.Dragging; } }
    public bool isShootStatusShot { get { return shootStatusSubject.Value == ShootStatus.Shot; } }

    [SerializeField]
    private Transform recognizers;
    [SerializeField]
    private ShooterArrow arrow;
    [SerializeField]
    private ShooterStartPoint startPoint;

    public readonly ShooterDriver driver = new ShooterDriver();

    public UnitController focusUnit;

    public float autoDragDuration = 2.0f;

    public Transform unitThumbnailPosition;

    [SerializeField]
    private float maxDragLimitByViewport = 0.25f;
    /// <summary>
    /// A limited drag shorter than this fraction of the viewport cancels on release instead of
    /// shooting.
    /// </summary>
    [SerializeField]
    private float cancelDragLimitByViewport = 0.1f;
    [SerializeField]
    private Color arrowColor;
    [SerializeField]
    private Color arrowMaxColor;

    private ShooterDragging dragging;
    /// <summary>
    /// True while the drag is inside the cancel zone. It lets CheckCancelArea report leaving the
    /// zone only after the drag has been in it.
    /// </summary>
    private bool isReEnterCancelArea = false;
    public System.Action OnDragStart;
    public System.Action OnShot;
    public System.Action OnCancel;
    public System.Action OnLeaveCancelArea;
    public System.Action OnReEnterCancelArea;


    /// <summary>
    /// 前回の角度を記録
    /// </summary>
    private float beforeAngle = 0;

    /// <summary>
    /// 前回SE再生した時刻を記録
    /// </summary>
    private float beforeSoundTime = 0;

    /// <summary>
    /// The minimum gap, in seconds, between two arrow sounds.
    /// </summary>
    private float seInterval = 0.4f;

    private float angle = 0;

    private UnitController taunterUnit;

    /// <summary>
    /// False until the first Update finishes, so the angle change on the first frame plays no
    /// sound.
    /// </summary>
    private bool playSound = false;

    /// <summary>
    /// -1 means no finger is being tracked.
    /// </summary>
    private int dragFingerIndex = -1;

	/// <summary>
	/// Set by a finger down outside Initializing, and cleared by a shot, a cancel or a time-up.
	/// Drags are ignored while it is false.
	/// </summary>
	private bool canDrag = false;


    /// <summary>
    /// Must run before Update or any status change, because those methods use dragging.
    /// </summary>
    public void Initialize()
    {
        shootStatusSubject.OnNext(ShootStatus.Idle);
        // dragging clamps raw drag vectors to maxDragLimitByViewport.
        dragging = new ShooterDragging(this.maxDragLimitByViewport);

        if (arrow == null)
        {
            throw new UnityException("ShooterArrowWidget is Null");
        }

        ChangeShootStatusToIdle();
    }

    void Update()
    {
        // With no focused unit there is nothing to aim.
        if (focusUnit == null) return;

        driver.Update();
        arrow.transform.position = focusUnit.transform.position;

        arrow.UpdateVisual(dragging.limitedVector.magnitude, maxDragLimitByViewport);

        if (!(focusUnit.healthController.HasTauntAilment())) {
            // 通常
            angle = Mathf.Atan2(dragging.limitedVector.normalized.y, dragging.limitedVector.normalized.x);
        } else {
            // 挑発にかかっている場合
            taunterUnit = focusUnit.GetTauntedUnit();
            // If no taunting unit is found, the angle from the previous frame is kept.
            if (taunterUnit != null) {
                // The angle uses the direction from the taunter to the focused unit. That is the
                // direction a drag has when the shot, its negation, heads at the taunter.
                Vector3 vector = focusUnit.transform.position - taunterUnit.transform.position;
                angle = Mathf.Atan2(vector.normalized.y, vector.normalized.x);
            }
        }

        // Atan2 gives radians, and the Z rotation needs degrees.
        arrow.transform.localEulerAngles = new Vector3(0, 0, angle * Mathf.Rad2Deg);

        // The sound plays only if the angle moved, at least seInterval seconds have passed since
        // the last sound, and the first frame is over.
        if (angle != beforeAngle && Time.time - beforeSoundTime > seInterval && playSound )
        {
            SeManager.instance.PlaySound(SeManager.SeType.se_field_arrow, 0f, 1f, true);
            beforeSoundTime = Time.time;
        }

        beforeAngle = angle;

        // The guide gets the negated drag, which is the shot direction. It shows only while a drag
        // beyond the cancel threshold is in progress.
        if (this.isShootStatusDragging && isAboveMinDragging)
        {
            SingletonMonoBehaviour<BattleController>.Instance.leaderSkillManager.ShowGuide(focusUnit, -dragging.limitedVector);
        }
        else
        {
            SingletonMonoBehaviour<BattleController>.Instance.leaderSkillManager.HideGuide();
        }

        playSound = true;
    }

    void OnFingerDown(FingerDownEvent e)
	{
		if ( ! isShootStatusInitializing )
		{
			canDrag = true;
		}
    }

    void OnDragShooter(DragGesture gesture)
    {
        // Drags are ignored if the finger went down while Initializing, or if a shot, cancel or
        // time-up has happened since.
        if (!canDrag) return;

        // Drags that began on a selected object are not aiming drags.
        if (gesture.StartSelection != null) return;

        if (this.isShootStatusInitializing) return;

        FingerGestures.Finger finger = gesture.Fingers[0];

        // Only the start phase records a finger. Later phases are used only if they come from that
        // same finger.
        if (gesture.Phase == ContinuousGesturePhase.Started)
        {
            StartDragging(finger);
        }
        else if (IsRememberedDraggingFingerIndex(finger.Index))
        {
            // Viewport coordinates run from 0 to 1, so drag length does not depend on screen
            // resolution.
            Vector3 fingerPos = Camera.main.ScreenToViewportPoint(finger.Position);
            Vector3 fingerStartPos = Camera.main.ScreenToViewportPoint(finger.StartPosition);
            dragging.Update(fingerPos - fingerStartPos);
            // Any phase other than Updated or None ends the drag.
            if (gesture.Phase != ContinuousGesturePhase.Updated && gesture.Phase != ContinuousGesturePhase.None)
            {
                ReleaseDragging();
            }
        }
    }

    void StartDragging(FingerGestures.Finger firstFinger)
    {
        RememberDraggingFingerIndex(firstFinger.Index);
        StartDragging();
        // The start marker is placed at the world position of the touch start, as seen by the
        // battle camera.
        var cam = SingletonMonoBehaviour<BattleController>.Instance.GetBattleCamera().GetComponent<Camera>();
        Vector3 startPosInWorld = cam.ScreenToWorldPoint(firstFinger.StartPosition);
        startPoint.Intro(startPosInWorld);
    }

    void StartDragging()
    {
        // This only broadcasts. The switch to Dragging happens in ApplyStartDragging.
        SingletonMonoBehaviour<BattleController>.Instance.liveBattleReporter.BroadcastAiming(AimingSync.CreateStart());
    }

    public void ApplyStartDragging()
    {
        ChangeShootStatusToDragging();
        focusUnit.isAiming = true;
        if (OnDragStart != null)
        {
            OnDragStart();
        }
    }

    void ReleaseDragging()
    {
        ResetDraggingFingerIndex();

        isReEnterCancelArea = false;

        // A limited length of 0.05 with a threshold of 0.1 cancels; a length of 0.2 shoots.
        if (isBellowMinDragging)
        {
            Cancel();
        }
        else
        {
            Shoot();
        }
        
        startPoint.End();
    }

    private bool IsRememberedDraggingFingerIndex(int index)
    {
        return dragFingerIndex == index;
    }

    private void RememberDraggingFingerIndex(int index)
    {
        dragFingerIndex = index;
    }

    private void ResetDraggingFingerIndex()
    {
        dragFingerIndex = -1;
    }

    /// <summary>
    /// targetDirectionを向くようにAIからアタックを実行する
    /// </summary>
    /// <param name="targetDirection"></param>
    public void AutoDragAndShoot(Vector3 targetDirection, System.Action OnStartAiming, System.Action OnAutoShooted)
    {
        SeManager.instance.PlaySound(SeManager.SeType.se_field_arrow, 0f, 1f, true);
        StartDragging();
        if (OnStartAiming != null)
        {
            OnStartAiming();
        }
        // The coroutine runs on BattleController rather than on this object.
        SingletonMonoBehaviour<BattleController>.Instance.StartCoroutine(this.AutoDragRoutine(targetDirection, OnAutoShooted));
    }

    IEnumerator AutoDragRoutine(Vector3 targetDirection, System.Action OnAutoShooted)
    {
        // The current drag is set to zero for one frame and then restored on the next, before
        // steering begins.
        Vector3 oldDragVecter = dragging.dragVector;
        dragging.Update(Vector3.zero);
        yield return 0;

        dragging.Update(oldDragVecter);
        yield return 0;

        float cacheTime = 0;
        // This loop needs ApplyStartDragging to have been applied by now, otherwise it is skipped.
        // It keeps running until ApplyShoot or a cancel moves the status on.
        while(this.isShootStatusDragging)
        {
            // Each frame, x and y move toward the target by deltaTime*3. For example, with a drag
            // of (0,0), a target of (0.2,0) and deltaTime 0.02, t is 0.06, which gives 0.012,
            // doubled below to 0.024.
            Vector3 directionVector = new Vector3(
                Mathf.Lerp(dragging.dragVector.x, targetDirection.x, Time.deltaTime * 3f),
                Mathf.Lerp(dragging.dragVector.y, targetDirection.y, Time.deltaTime * 3f),
                dragging.dragVector.z);
            directionVector *= 2;
            dragging.Update(directionVector);
            cacheTime += Time.deltaTime;

            // After autoDragDuration the exact target is set and a shot is broadcast. Shoot may
            // fire on several frames until the status leaves Dragging.
            if (cacheTime > autoDragDuration)
            {
                dragging.Update(targetDirection);
                Shoot();
            }
            yield return 0;
        }
        // The completion callback waits until the unit is no longer idle.
        while (this.focusUnit.unit.status.isIdle)
        {
            yield return 0;
        }
        if (OnAutoShooted != null)
        {
            OnAutoShooted();
        }
    }

    /// <summary>
    /// 射出をブロードキャストする
    /// </summary>
    void Shoot()
    {
		LiveBattleReporter liveBattleReporter = SingletonMonoBehaviour<BattleController>.Instance.liveBattleReporter;
		// Only the client responsible for this turn broadcasts the shot.
		if ( liveBattleReporter.IsResponsibleForThisTurn() )
		{
	        liveBattleReporter.BroadcastAiming(AimingSync.CreateShoot());
		}
    }

	public void ApplyShoot()
    {
		// Moving to Shot ends dragging and disables input until the status returns to Idle.
		shootStatusSubject.OnNext(ShootStatus.Shot);
        focusUnit.isAiming = false;
        canDrag = false;

        arrow.gameObject.SetActive(false);

		// Every client updates its status, but only the responsible client gives the unit its
		// velocity.
		if ( SingletonMonoBehaviour<BattleController>.Instance.liveBattleReporter.IsResponsibleForThisTurn() )
		{
	        // Dividing by the limit doesn't change the normalized direction. The result points
	        // opposite to the drag, at shootVelocity magnitude.
	        focusUnit.Shoot((dragging.limitedVector/maxDragLimitByViewport).normalized*SingletonMonoBehaviour<GameParameter>.Instance.shootVelocity*-1.0f);
		}

        if (OnShot != null)
        {
            OnShot();
        }

        // The status returns to Idle on the first Shooting state in which the focused unit is not
        // on skill standby. Take(1) ends the subscription after that.
        SingletonMonoBehaviour<BattleController>
            .Instance.battle.stateAsObservable
            .Where(s => s.value == Battle.State.Shooting)
            .Select(s => focusUnit)
            .Where(s => !s.isSkillStandby)
            .Select(s => this)
            .Take(1)
            .Subscribe(_ => {
                ChangeShootStatusToIdle();
            });
    }

    void HideSpecialSkillArea()
    {
        if (focusUnit != null)
        {
            focusUnit.HideSpecialSkillArea();
        }
    }


    public void ChangeShootStatusToIdle()
    {
        shootStatusSubject.OnNext(ShootStatus.Idle);
        arrow.gameObject.SetActive(false);
        HideSpecialSkillArea();
        // Clearing the vector makes the next Update draw zero drag.
        dragging.InitializeDragVecter();
    }

    void ChangeShootStatusToDragging()
    {
        shootStatusSubject.OnNext(ShootStatus.Dragging);
        arrow.gameObject.SetActive(true);
        UpdateSpecialSkillArea();
    }


    public void UpdateSpecialSkillArea()
    {
        if (focusUnit != null && focusUnit.isSkillStandby && arrow.canSkillAreaShow)
        {
            Vector3 angle = arrow.transform.localEulerAngles;
            // On a rotated field the arrow's angle is flipped half a turn before the skill area is
            // shown.
            if ( SingletonMonoBehaviour<BattleController>.Instance.battle.IsFieldRotated() )
            {
                angle.z += ANTI_DEG;
            }
            focusUnit.ShowingSpecialSkillArea(angle);
        }
    }


    public void ApplyUpdateToDragging(Vector3 dragVector)
    {
        dragging.ApplyUpdate(dragVector);
	}

    #region Cancel

    /// <summary>
    /// ドラッグをキャンセルする
    /// </summary>
    void Cancel()
    {
		// Only the responsible client broadcasts the cancel; the state change itself is in
		// ApplyCancel.
		LiveBattleReporter liveBattleReporter = SingletonMonoBehaviour<BattleController>.Instance.liveBattleReporter;
		if ( liveBattleReporter.IsResponsibleForThisTurn() )
		{
			liveBattleReporter.BroadcastAiming(AimingSync.CreateCancel());
			return;
		}
    }

	/// <summary>
	/// Applies the cancel locally, without broadcasting it.
	/// </summary>
	public void CancelFromOutside()
	{
		ApplyCancel();
	}

    /// <summary>
    /// ドラッグをキャンセルする
    /// </summary>
    public void ApplyCancel()
    {
        ChangeShootStatusToIdle();
        focusUnit.isAiming = false;
        canDrag = false;

        if (OnCancel != null)
        {
            OnCancel();
        }
    }


    /// <summary>
    /// キャンセルエリアにいるかいないかに遷移タイミングを入れる
    /// </summary>
    public void CheckCancelArea()
    {
        // OnLeaveCancelArea fires once, when the drag leaves a zone it was previously in.
        if (isAboveMinDragging)
        {
            if (isReEnterCancelArea)
            {
                isReEnterCancelArea = false;
                if (OnLeaveCancelArea != null)
                {
                    OnLeaveCancelArea();
                }
            }

        }
        else
        {
            // OnReEnterCancelArea fires on every call while the drag is inside the zone, not just
            // on entry.
            isReEnterCancelArea = true;
            if (OnReEnterCancelArea != null)
            {
                OnReEnterCancelArea();
            }
        }
    }

    #endregion

    #region TimeUp

    /// <summary>
    /// 自身がタイムアップしたときに反映させる
    /// </summary>
    public void ApplyTimeUp()
    {
		// Unity's == reports a destroyed object as null, so a destroyed controller does nothing.
		if ( this == null ) return;
        shootStatusSubject.OnNext(ShootStatus.Shot);
        focusUnit.isAiming = false;
        canDrag = false;

        arrow.gameObject.SetActive(false);
        startPoint.End();

        // Queued driver events are dropped before returning to Idle.
        driver.ClearEventQueue();
        ChangeShootStatusToIdle();
	}

    #endregion

    #region SpecialSkill

    public void SpecialSkillCancel()
    {
        HideSpecialSkillArea();
    }


    #endregion


    public void SwitchControllable(bool canControllable)
    {
        // Input is switched on or off by activating the recognizers object.
        recognizers.gameObject.SetActive( canControllable );
    }

	/// <summary>
	/// アローのパワーレートを取得する
	/// </summary>
	/// <returns>The shoot power rate.</returns>
	public float GetShootPowerRate()
	{
		// Example: a limited length of 0.2 with a limit of 0.25 gives 0.8. Clamping keeps the
		// result at most 1.
		return dragging.limitedVector.magnitude / maxDragLimitByViewport;
	}

	public bool isBellowMinDragging
	{
		get
		{
			return (dragging.limitedVector.magnitude < cancelDragLimitByViewport);
		}
	}

	public bool isAboveMinDragging
	{
		get
		{
			return ! isBellowMinDragging;
		}
	}
}
