/*
 * Sync record for a shot. The direction is stored as three floats so the record can be serialized.
 * It also carries the range and a random number for the bullet's seed, and Create fills these plus
 * the owner id.
 */
using UnityEngine;

/// <summary>
/// 発射の共有情報
/// </summary>
[System.Serializable]
public class ShootSync : BattleSync.Data
{
    public float vectorX;
    public float vectorY;
    public float vectorZ;
    public float range;

    /// <summary>
    /// 弾の初期ランダムシードに渡す乱数
    /// </summary>
    public int randomNumber = -1;

    public ShootSync() : base()
    {
        // Uses the runtime type name, so a subclass would record its own name.
        typeName = GetType().Name;
    }

    public void SetVector(Vector3 vec)
    {
        vectorX = vec.x;
        vectorY = vec.y;
        vectorZ = vec.z;
    }

    public Vector3 ToVector3()
    {
        return new Vector3() { x = this.vectorX, y = this.vectorY, z = this.vectorZ };
    }

    public static ShootSync Create(UserModel user, Vector3 vector, float range, int randomNumber)
    {
        var _this = new ShootSync();

        _this.ownerId = user.id;
        _this.SetVector(vector);
        _this.range = range;
        _this.randomNumber = randomNumber;

        return _this;
    }

    public override string ToString()
    {
        // Output uses two decimals, so (1.234, -0.5, 0) prints vecX=1.23 vecY=-0.50 vecZ=0.00;
        // randomNumber is not shown.
        return string.Format("[Shoot] ownerId={0} vecX={1:0.00} vecY={2:0.00} vecZ={3:0.00} range={4:0.00}",
                             ownerId, vectorX, vectorY, vectorZ, range);
    }
}
