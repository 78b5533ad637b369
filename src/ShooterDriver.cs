/*
 * Routes aiming events. When this client is responsible for the turn, they act on the shooter at
 * once; otherwise they wait in a queue. Update replays queued events in arrival order, each only
 * once the battle and shooter states allow it. Remote drag events also carry a vector, which is
 * mirrored for the opposing view before it is applied.
 */
using System.Collections.Generic;

using UnityEngine;

public class ShooterDriver
{
    Queue<AimingSync> remoteEventQueue = new Queue<AimingSync>();

    BattleController battleController
    {
        get { return SingletonMonoBehaviour<BattleController>.Instance; }
    }

    ShooterController shooter
    {
        get { return battleController.shooter; }
    }

    public void Execute(AimingSync sync)
    {
        if (battleController.liveBattleReporter.IsResponsibleForThisTurn())
        {
            ExecuteLocally(sync);
        }
        else
        {
            QueueEvent(sync);
        }
    }

    /// <summary>
    /// On the responsible client ShooterDragging.Update already applies the drag vector, so a
    /// Dragging event here only refreshes the skill area.
    /// </summary>
    void ExecuteLocally(AimingSync sync)
    {
        switch (sync.type)
        {
            case AimingSync.Type.Start:
                shooter.ApplyStartDragging();
                break;
            case AimingSync.Type.Cancel:
                shooter.ApplyCancel();
                break;
            case AimingSync.Type.Shoot:
                shooter.ApplyShoot();
                break;
            case AimingSync.Type.Dragging:
                shooter.UpdateSpecialSkillArea();
                break;
            default:
                throw new UnityException();
        }
        shooter.CheckCancelArea();
    }

    void QueueEvent(AimingSync sync)
    {
        remoteEventQueue.Enqueue(sync);
    }

    public void Update()
    {
        // Stops at the first event that cannot run yet, so later events wait behind it even if
        // they could run, and their order is kept.
        while (remoteEventQueue.Count > 0 && IsAbleToConsume(remoteEventQueue.Peek()))
        {
            ExecuteReplayingRemote(remoteEventQueue.Dequeue());
        }
    }

    /// <summary>
    /// Start needs the Selecting state; Cancel, Shoot and Dragging each need the shooter dragging
    /// and the battle in Aiming.
    /// </summary>
    bool IsAbleToConsume(AimingSync sync)
    {
        switch (sync.type)
        {
            case AimingSync.Type.Start:
                return battleController.battle.state == Battle.State.Selecting;
            case AimingSync.Type.Cancel:
                return shooter.shootStatus == ShooterController.ShootStatus.Dragging
                    && battleController.battle.state == Battle.State.Aiming;
            case AimingSync.Type.Shoot:
                return shooter.shootStatus == ShooterController.ShootStatus.Dragging
                    && battleController.battle.state == Battle.State.Aiming;
            case AimingSync.Type.Dragging:
                return shooter.shootStatus == ShooterController.ShootStatus.Dragging
                    && battleController.battle.state == Battle.State.Aiming;
            default:
                throw new UnityException();
        }
    }

    void ExecuteReplayingRemote(AimingSync sync)
    {
        switch (sync.type)
        {
            case AimingSync.Type.Start:
                shooter.ApplyStartDragging();
                break;
            case AimingSync.Type.Cancel:
                shooter.ApplyCancel();
                break;
            case AimingSync.Type.Shoot:
                shooter.ApplyShoot();
                break;
            case AimingSync.Type.Dragging:
                shooter.ApplyUpdateToDragging(RotateDragDirection(sync.dragVector));
                shooter.UpdateSpecialSkillArea();
                break;
            default:
                throw new UnityException();
        }
        shooter.CheckCancelArea();
    }

    /// <summary>Also turns the acting player's shot (BattleController.OnShootSync).</summary>
    public Vector3 RotateDragDirection(Vector3 dragVector)
    {
        var b = battleController.battle;
        // Single play, play against the CPU, and a client on its own side all leave the vector
        // unchanged.
        if (!b.setting.IsMultiPlay()
            || b.setting.multiPlayMode == MultiPlayController.Mode.VsCpu
            || battleController.side == b.setting.ownSide) {
            return dragVector;
        }
        else
        {
            // The other side's view negates x and y and drops z: (1, 2, 0.5) becomes (-1, -2, 0).
            return new Vector3(-dragVector.x, -dragVector.y, 0);
        }
    }

    /// <summary>
    /// Discards pending remote events without running them.
    /// </summary>
    public void ClearEventQueue()
    {
        remoteEventQueue.Clear();
    }
}
