/*
 * Damage sync that adds the Battle.Side it applies to, with frame and amount handled by
 * DamageSync.
 */
using UnityEngine;
using static Battle;

[System.Serializable]
public class CastleDamageSync : DamageSync
{
    public Battle.Side side;

    public CastleDamageSync(int fixedFrameSinceShot, int amount, Battle.Side side) : base(fixedFrameSinceShot, amount)
    {
        this.side = side;
    }
}
