/*
 * Base for sync records timed in fixed frames counted from the shot; subclasses pass that count up
 * through this constructor.
 */
using UnityEngine;

[System.Serializable]
public abstract class LiveSync : BattleSync.Data
{
    /// <summary>
    /// たまの発射を起点からのフレーム数
    /// </summary>
    public int fixedFrameSinceShot;

    public LiveSync(int fixedFrameSinceShot)
    {
        this.fixedFrameSinceShot = fixedFrameSinceShot;
    }
}
