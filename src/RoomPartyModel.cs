/*
 * Holds the party layouts of both rooms, each stored as flat x/y floats, and rebuilds them as a
 * position array.
 */
using UnityEngine;
using System;

[Serializable]
public class RoomPartyModel : BaseModel
{
    public RoomPartyData room1;
    public RoomPartyData room2;
}


[Serializable]
public class RoomPartyData : BaseModel
{
    public int leader_number;
    public float character1_position_x;
    public float character1_position_y;
    public float character2_position_x;
    public float character2_position_y;
    public float character3_position_x;
    public float character3_position_y;
    public float helper_character_position_x;
    public float helper_character_position_y;

    /// <summary>
    /// Returns four positions in fixed order: slots 0 to 2 are the three characters and slot 3 is
    /// the helper. A new array is built on each call, so editing it does not change the fields.
    /// </summary>
    public Vector2[] GetUnitPositions()
    {
        var posArray = new Vector2[4];
        posArray[0] = new Vector2(character1_position_x, character1_position_y);
        posArray[1] = new Vector2(character2_position_x, character2_position_y);
        posArray[2] = new Vector2(character3_position_x, character3_position_y);
        // ヘルプ
        posArray[3] = new Vector2(helper_character_position_x, helper_character_position_y);

        return posArray;
    }
}
