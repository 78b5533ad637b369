using System;

using Newtonsoft.Json;

/// <summary>
/// マスタ：リングランクアップ報酬
/// </summary>
[Serializable]
public class MstRingRankUpRewardBase : BaseModel
{
    public int mst_ring_rank_up_id;

	/// <summary>
	/// Null when this reward grants no character or item; other amounts may also be null.
	/// </summary>
	public int? mst_character_id; //NULL OK
	public int? mst_item_id; //NULL OK

	public int? character_level; //NULL OK
	public int? count;
	public int? zeni;
	public int? diamond;
	public int? friend_point;
}
