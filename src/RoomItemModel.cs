/*
 * Holds one room entry as flat deserialized fields and resolves its prefecture, stage and
 * character ids to master records. Each lookup calls FindByID every time its property is read, so
 * nothing is cached. CreateDummy supplies fixed sample data, and ToString gives a short text form.
 */
using UnityEngine;
using System;
using rallaren;

[Serializable]
public class RoomItemModel : BaseModel
{
    public int room_id;
    public string name;
    public int user_level;
    public int ring_rank;
    public int mst_prefecture_id;
    public int? mst_stage_id;
    public int mst_character_id;
    public int character_level;
    public int? bond_level;
    public bool isfriend;

    public MstPrefecture mstPrefecture
    {
        get { return MstPrefecture.FindByID(mst_prefecture_id); }
    }

    public MstStage mstStage
    {
        get {
            // The stage id is optional; when it is null no lookup is done and the property yields
            // null.
            if(mst_stage_id != null) {
                return MstStage.FindByID((int)mst_stage_id);
            }
            return null;
        }
    }

    public MstCharacter mstCharacter
    {
        get { return MstCharacter.FindByID(mst_character_id); }
    }

    public static RoomItemModel CreateDummy()
    {
        return new RoomItemModel
        {
            room_id = 1,
            name = "dummy host",
            user_level = 10,
            ring_rank = 20,
            mst_prefecture_id = 1,
            mst_character_id = 101,
            character_level = 2,
        };
    }

    public override string ToString()
    {
        return string.Format("[RoomItemModel: id={0}, hostName={1}, mstStageId={2}]",
            room_id,
            name,
            mst_stage_id);
    }
}
