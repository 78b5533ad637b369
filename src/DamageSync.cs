/*
 * Serializable live sync carrying a damage amount; the frame count since the shot is passed on to
 * LiveSync.
 */
using UnityEngine;

[System.Serializable]
public class DamageSync : LiveSync
{
    public int amount;

    public DamageSync(int fixedFrameSinceShot, int amount) : base(fixedFrameSinceShot)
    {
        this.amount = amount;
    }

    public override string ToString()
    {
        return "[DamageSync] amount = " + amount;
    }
}
