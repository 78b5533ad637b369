/*
 * Battle sync data for a continue, retire or give-up-halfway choice, with a fresh-start count and
 * an optional player ID.
 */
using UnityEngine;

public class ContinueSync : BattleSync.Data
{
    public enum Type
    {
        Continue,
        Retire,
        GiveupHalfway
    }

    public Type type;
    public int freshStartCount;
    public int playerID;

    public ContinueSync() { }

    public ContinueSync(Type type, int freshStartCount)
    {
        this.type = type;
        this.freshStartCount = freshStartCount;
        // Without a player ID, the two-argument constructor sets playerID to -1.
        playerID = -1;
    }

    public ContinueSync(Type type, int freshStartCount, int playerID)
    {
        this.type = type;
        this.freshStartCount = freshStartCount;
        this.playerID = playerID;
    }
}
