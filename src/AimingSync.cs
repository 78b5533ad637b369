/*
 * Describes one step of an aiming gesture as battle sync data: start, dragging, shoot or cancel.
 * The static Create methods build each kind. Only CreateDragging sets dragVector; the others use
 * Vector3.zero, and ToString prints both fields.
 */
using UnityEngine;

public class AimingSync : BattleSync.Data
{
    public enum Type
    {
        Start,
        Dragging,
        Shoot,
        Cancel,
    }

    public Type type;
    public Vector3 dragVector;

    /// <summary>
    /// The public parameterless constructor leaves type at Start, the first enum value, and
    /// dragVector at zero.
    /// </summary>
    public AimingSync()
    {
    }

    AimingSync(Type type)
        : this(type, Vector3.zero)
    {
    }

    AimingSync(Type type, Vector3 dragVector)
    {
        this.type = type;
        this.dragVector = dragVector;
    }

    public static AimingSync CreateStart()
    {
        return new AimingSync(Type.Start);
    }

    public static AimingSync CreateCancel()
    {
        return new AimingSync(Type.Cancel);
    }

    public static AimingSync CreateShoot()
    {
        return new AimingSync(Type.Shoot);
    }

    public static AimingSync CreateDragging(Vector3 dragVector)
    {
        return new AimingSync(Type.Dragging, dragVector);
    }

    public override string ToString()
    {
        return string.Format(
            "[Type={0}, dragVector={1}]",
            type.ToString(), dragVector);
    }
}
