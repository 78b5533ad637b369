/*
 * Payload-free sync record whose type alone signals that the game started.
 */
using UnityEngine;

public class GameStartSync : BattleSync.Data
{
    public GameStartSync() : base()
    { }

    public override string ToString()
    {
        return string.Format("[GameStartSync]");
    }
}
