/*
 * Payload-free sync record whose type signals that selection time ran out.
 */
using UnityEngine;

public class SelectTimeUpSync : BattleSync.Data
{
    public SelectTimeUpSync() : base()
    { }

    public override string ToString()
    {
        return string.Format("[SelectTimeUpsync]");
    }
}
