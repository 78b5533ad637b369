/*
 * Frame-stamped stop of a moving body, keeping the 2D position as two floats plus the Z rotation;
 * GetPosition rebuilds the Vector2.
 */
using System;
using UnityEngine;

[System.Serializable]
public class StopMovingSync : LiveSync
{
    public float x;
    public float y;
    public float eulerAngleZ;

    public StopMovingSync(Vector2 position, float eulerAngleZ, int fixedFrameSinceShot) : base(fixedFrameSinceShot)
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
