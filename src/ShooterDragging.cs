/*
 * Holds the current drag vector for aiming, offers it clamped to a maximum length, and broadcasts
 * drag events to other players no more than once per 0.1 seconds.
 */
using UnityEngine;

public class ShooterDragging
{
    const float dragEventEmissionSpan = 0.1f;
    float maxDragLimitByViewport;
    float latestTimeDragEventEmitted;

    public ShooterDragging(float maxDragLimitByViewport)
    {
        this.maxDragLimitByViewport = maxDragLimitByViewport;
        dragVector = Vector3.zero;
        // Starting one span in the past lets the first Update broadcast at once.
        latestTimeDragEventEmitted = Time.time - dragEventEmissionSpan;
    }

    public Vector3 dragVector { get; private set; }
    public Vector3 limitedVector
    {
        get
        {
            if (IsMaxDragging())
            {
                // With limit 2, a drag of (3, 4) and length 5 gives (1.2, 1.6).
                return dragVector.normalized * maxDragLimitByViewport;
            }
            return dragVector;
        }
    }

    public void Update(Vector3 dragVector)
    {
        LiveBattleReporter reporter = SingletonMonoBehaviour<BattleController>.Instance.liveBattleReporter;
        if (reporter.IsResponsibleForThisTurn())
        {
            ApplyUpdate(dragVector);
        }

        // The broadcast carries the argument and runs whether or not that argument was applied.
        if (latestTimeDragEventEmitted + dragEventEmissionSpan > Time.time)
        {
            return;
        }

        latestTimeDragEventEmitted = Time.time;
        reporter.BroadcastAiming(AimingSync.CreateDragging(dragVector));
    }

    public void ApplyUpdate(Vector3 dragVector)
    {
        this.dragVector = dragVector;
    }

    public bool IsMaxDragging()
    {
        return dragVector.magnitude >= maxDragLimitByViewport;
    }

    public void InitializeDragVecter()
    {
        dragVector = Vector3.up * 0.001f;
    }
}
