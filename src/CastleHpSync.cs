/*
 * Packs a castle HP value and four spawner positions into a serializable battle sync payload,
 * storing each Vector2 as separate x and y floats.
 */
using System;

/// <summary>
/// 城のHP
/// </summary>
[Serializable]
public class CastleHpSync : BattleSync.Data
{
    /// <summary>
    /// 城のHP
    /// </summary>
    public int castleHp;

    public float spawnXPos1;
    public float spawnYPos1;
    public float spawnXPos2;
    public float spawnYPos2;
    public float spawnXPos3;
    public float spawnYPos3;
    public float spawnXPos4;
    public float spawnYPos4;

    public static CastleHpSync Create(int castleHp, UnityEngine.Vector2[] formerSpawnerPositions)
    {
        // formerSpawnerPositions must hold at least four entries; only indexes 0 to 3 are read, so
        // a shorter array throws IndexOutOfRangeException and extra entries are ignored. typeName
        // is set to the class name and ownerId to the current user's id.
        var sync = new CastleHpSync
        {
            typeName = typeof(CastleHpSync).Name,
            castleHp = castleHp,
            spawnXPos1 = formerSpawnerPositions[0].x,
            spawnYPos1 = formerSpawnerPositions[0].y,
            spawnXPos2 = formerSpawnerPositions[1].x,
            spawnYPos2 = formerSpawnerPositions[1].y,
            spawnXPos3 = formerSpawnerPositions[2].x,
            spawnYPos3 = formerSpawnerPositions[2].y,
            spawnXPos4 = formerSpawnerPositions[3].x,
            spawnYPos4 = formerSpawnerPositions[3].y,
            ownerId = SingletonMonoBehaviour<GameController>.Instance.user.id
        };
        return sync;
    }

    public override string ToString()
    {
        // Only the HP is included; spawner positions are left out of the text.
        return string.Format("[CastleHpSync] castleHp={0}", castleHp);
    }
}
