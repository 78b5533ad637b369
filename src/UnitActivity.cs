/*
 * Tracks whether a unit is busy with a combo skill or a smash, driven only by the events its
 * UnitController publishes. The constructor subscribes to that stream. Combo emits raise a count
 * of live combos and combo ends lower it, while smash events set the state directly. The state
 * sits in a BehaviorSubject, so `state` reads the current value and new subscribers to
 * stateAsObservable get it at once. Before SetupComboSkillControll runs, the combo state defaults
 * to Emittable with a cap of zero, so one emit is accepted and then disables further ones.
 */
#region

using System;
using UniRx;
using UnityEngine;

#endregion

public class UnitActivity
{
    /// <summary>
    /// Defaults to Emittable, the enum's first member, until setup or reset derives it from the
    /// cap.
    /// </summary>
    private ComboSkillStateEnum comboSkillState;
    /// <summary>
    /// Cap on combo emits, set only by SetupComboSkillControll.
    /// </summary>
    private int comboSkillEmittableCount;
    /// <summary>
    /// Emits since the last setup or reset; it is compared with the cap to disable further emits.
    /// </summary>
    private int comboSkillEmitCount;
    /// <summary>
    /// Combos emitted and not yet ended; the unit returns to Idle only when this falls back to
    /// zero.
    /// </summary>
    private int comboSkillAliveCount;
    /// <summary>
    /// Starts Idle, so a new subscriber gets Idle until the first event arrives.
    /// </summary>
    private UniRx.BehaviorSubject<StateEnum> stateSubject = new UniRx.BehaviorSubject<StateEnum>(StateEnum.Idle);

    public UnitActivity(UnitController unitController)
    {
        unitController.unitControllerEvent.Subscribe(e =>
        {
            switch (e)
            {
                case UnitController.EventEnum.ComboSkillEmitted:
                    // An emit is only legal while Emittable; once the cap is reached, the next
                    // emit throws rather than being ignored.
                    if (comboSkillState != ComboSkillStateEnum.Emittable)
                        throw new UnityException("can not emit combo skill because over count");

                    comboSkillEmitCount++;
                    // Example: with a cap of 3, emits one and two leave it Emittable and the third
                    // sets Disable.
                    if (comboSkillEmitCount >= comboSkillEmittableCount)
                        comboSkillState = ComboSkillStateEnum.Disable;

                    // Active is published only when going from zero live combos to one, so
                    // overlapping combos do not publish it again.
                    if (comboSkillAliveCount == 0)
                        stateSubject.OnNext(StateEnum.Active);

                    comboSkillAliveCount++;
                    break;
                case UnitController.EventEnum.ComboSkillEnd:
                    // An end with no live combo, or one arriving while Idle (for example after
                    // SmashEnd), is treated as an event sequence that must not happen.
                    if (stateSubject.Value != StateEnum.Active || comboSkillAliveCount < 1)
                        throw new UnityException("can not be idle on ComboSkillEnd because already idle but this is not intended situation.");

                    comboSkillAliveCount--;
                    if (comboSkillAliveCount <= 0)
                        stateSubject.OnNext(StateEnum.Idle);
                    break;
                case UnitController.EventEnum.SmashEmitted:
                    stateSubject.OnNext(StateEnum.Active);
                    break;
                case UnitController.EventEnum.SmashEnd:
                    stateSubject.OnNext(StateEnum.Idle);
                    break;
                default:
                    // Any other event kind throws, so a new event kind needs its own case here.
                    throw new UnityException(e.ToString());
            }
        });
    }

    public StateEnum state { get { return stateSubject.Value; } }
    public IObservable<StateEnum> stateAsObservable { get { return stateSubject; } }

    public enum StateEnum
    {
        Idle,
        Active,
    }

    private enum ComboSkillStateEnum
    {
        Emittable,
        Disable,
    }

    public bool IsComboSkillEmittable() { return comboSkillState == ComboSkillStateEnum.Emittable; }

    public void SetupComboSkillControll(int emittableCount)
    {
        comboSkillEmittableCount = emittableCount;
        comboSkillEmitCount = 0;
        comboSkillAliveCount = 0;

        // A cap of zero or less disables combos straight away.
        comboSkillState = (comboSkillEmittableCount > 0 ? ComboSkillStateEnum.Emittable : ComboSkillStateEnum.Disable);
    }

    public void ResetComboSkillCount()
    {
        // Keeps the current cap and only clears the counters; no state is published here.
        comboSkillAliveCount = 0;
        comboSkillEmitCount = 0;
        comboSkillState = (comboSkillEmittableCount > 0 ? ComboSkillStateEnum.Emittable : ComboSkillStateEnum.Disable);
    }
}
