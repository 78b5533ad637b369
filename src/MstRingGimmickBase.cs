/*
 * One serialized gimmick placement, linking a ring id and a gimmick id at a float x/y position.
 */
using System;

using Newtonsoft.Json;

/// <summary>
/// マスタ：リングギミック
/// board
/// </summary>
[Serializable]
public class MstRingGimmickBase : BaseModel
{
    public int mst_ring_id;
	public int mst_gimmick_id;
    public float position_x;
    public float position_y;
}
