/*
 * Serializable pair of ids for a battle treasure box and its image, both set through the
 * constructor.
 */
using System;

[Serializable]
public class BattleTreasureBoxModel
{
    /// <summary>
    /// なぞの宝箱用ID
    /// </summary>
    public int id;

    /// <summary>
    /// なぞの宝箱画像用ID
    /// </summary>
    public int image_id;

    public BattleTreasureBoxModel(int id, int treasureBoxImageId)
    {
        this.id = id;
        image_id = treasureBoxImageId;
    }
}
