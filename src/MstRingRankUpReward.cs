/*
 * Holds rank-up reward rows, kept in Mst.Instance.mstRingRankUpRewards as base-class elements.
 * Each element is converted lazily and in place into a MstRingRankUpReward. Single lookups go
 * through CreateFromBaseAndCaching. GetAll converts every element still in base form by routing it
 * through FindByID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

/// <summary>
/// マスタ：リングランクアップ報酬
/// </summary>
[Serializable]
public class MstRingRankUpReward : MstRingRankUpRewardBase
{
	/// <summary>
	/// Looked up again on each read; JsonIgnore keeps it out of serialized data.
	/// </summary>
	[JsonIgnore]
	public MstRingRankUp mstRingRankUp { get { return MstRingRankUp.FindByID(mst_ring_rank_up_id); } }

	public static MstRingRankUpReward FindByID(int id)
	{
		int index = Array.FindIndex(Mst.Instance.mstRingRankUpRewards, stage => stage.id == id);
		return CreateFromBaseAndCaching(index);
	}

	/// <summary>
	/// Builds a new array in master order on each call, and as a side effect converts all rows in
	/// the cache.
	/// </summary>
	public static MstRingRankUpReward[] GetAll()
	{
		return CreateArrayFromBase(Mst.Instance.mstRingRankUpRewards);
	}

    #region private
	public static MstRingRankUpReward CreateFromBase(MstRingRankUpRewardBase baseModel)
	{
		// Copies every reward field, and nullable values stay null when unset; new base fields
		// must be added here too.
		return new MstRingRankUpReward{
			id            = 	                baseModel.id,
			mst_ring_rank_up_id	=           baseModel.mst_ring_rank_up_id,

            mst_character_id	=           baseModel.mst_character_id,
            mst_item_id	=                   baseModel.mst_item_id,
            character_level	=               baseModel.character_level,
            count	=                       baseModel.count,
            zeni	=                       baseModel.zeni,
            diamond	=                       baseModel.diamond,
            friend_point	=               baseModel.friend_point,
		};
	}

	private static MstRingRankUpReward CreateFromBaseAndCaching(int index)
	{
		// Turns a missing id (index -1) into null.
		if(index < 0 || Mst.Instance.mstRingRankUpRewards.Length <= index) return null;

		// キャッシュにデータがないよの印
		if(!(Mst.Instance.mstRingRankUpRewards[index] is MstRingRankUpReward)) {
			// Writes the converted copy into the shared array, so later lookups reuse it.
			Mst.Instance.mstRingRankUpRewards[index] = CreateFromBase(Mst.Instance.mstRingRankUpRewards[index]);
		}
		return (MstRingRankUpReward)Mst.Instance.mstRingRankUpRewards[index];
	}

	private static MstRingRankUpReward[] CreateArrayFromBase(MstRingRankUpRewardBase[] baseModels)
	{
		var result = new List<MstRingRankUpReward>();
		// Keeps master order, and an empty input array gives an empty result.
		foreach(MstRingRankUpRewardBase baseModel in baseModels) {
			// キャッシュにデータがある場合
			if(baseModel is MstRingRankUpReward) {
				result.Add((MstRingRankUpReward)(baseModel));
			}
			// 最初の読み込みの場合
			else {
				// FindByID locates this row by its id and converts it in the shared array.
				result.Add(FindByID(baseModel.id));
			}
		}

		return result.ToArray();
	}

    #endregion
}
