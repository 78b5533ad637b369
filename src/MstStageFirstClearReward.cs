/*
 * Holds one reward row keyed by mst_stage_id, each reward column nullable so unused kinds stay
 * empty. CreateDummyForTest copies its arguments into a new instance without any lookup.
 */
using UnityEngine;

/// <summary>
/// DBで管理しているマスタデータと1対1に対応し、MST更新時に更新されるデータクラス。
/// </summary>
[System.Serializable]
public class MstStageFirstClearReward : BaseModel {
	public int			mst_stage_id;
	public int?			mst_character_id;
	public int?			mst_item_id;
	public int?			character_level;
	public int?			count;
	public int?			zeni;
	public int?			diamond;

	public static MstStageFirstClearReward CreateDummyForTest(int _mstStageId, int? _mstCharacterId, int? _mstItemId, int? _characterLevel, int? _count, int? _zeni, int? _diamond) {
		return new MstStageFirstClearReward() {
			mst_stage_id = _mstStageId,
			mst_character_id = _mstCharacterId,
			mst_item_id = _mstItemId,
			character_level = _characterLevel,
			count = _count,
			zeni = _zeni,
			diamond = _diamond,
		};
	}
}
