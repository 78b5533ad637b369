/*
 * Frame-stamped tap-stop, with the 2D position and Z rotation stored as floats for serialization.
 */
using System;
using UnityEngine;

/// <summary>
/// タップストップの共有情報
/// </summary>
[System.Serializable]
public class TapStopSync : LiveSync
{
    public float x;
    public float y;
    public float eulerAngleZ;
    /// <summary>
    /// Not set by the constructor; stays 0 unless assigned afterwards.
    /// </summary>
    public int randomSeed;

    public TapStopSync(Vector2 position, float eulerAngleZ, int fixedFrameSinceShot) : base(fixedFrameSinceShot)
    {
        this.x = position.x;
        this.y = position.y;
        this.eulerAngleZ = eulerAngleZ;
    }

    public Vector2 GetPosition()
    {
        return new Vector2(this.x, this.y);
    }
}
