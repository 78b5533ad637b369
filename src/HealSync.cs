/*
 * Base for healing records, adding an amount to the frame stamp; its constructor takes the amount
 * first.
 */
using System;
using UnityEngine;

[System.Serializable]
/// <summary>
/// 回復の共有情報
/// </summary>
public abstract class HealSync : LiveSync
{
    public int amount;

    public HealSync(int amount, int fixedFrameSinceShot) : base(fixedFrameSinceShot)
    {
        this.amount = amount;
    }
}
