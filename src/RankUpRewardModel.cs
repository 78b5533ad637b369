/*
 * Holds one rank-up reward row with nullable reward columns, and resolves the character and item
 * ids through their lookups on each read, returning null when an id is unset.
 */
using ZaldeTia;

public class RankUpRewardModel : BaseModel {
	public int mst_ring_rank_up_id;
	public int? mst_character_id;
	public int? mst_item_id;
	public int? character_level;
	public int? count;
	public int? zeni;
	public int? diamond;
	public int? friend_point;
	
	public MstCharacter mstCharacter {
		get {
			if (mst_character_id != null) {
				return MstCharacter.FindByID((int)mst_character_id);
			} else {
				return null;
			}
		}
	}
	
	public MstItem mstItem {
		get {
			if (mst_item_id != null) {
				return MstItem.FindByID((int)mst_item_id);
			} else {
				return null;
			}
		}
	}

	/// <summary>
	/// Leaves mst_ring_rank_up_id, character_level and friend_point at their defaults.
	/// </summary>
	public static RankUpRewardModel CreateDummyForTest(int? mstCharacterId, int? mstItemId, int count, int zeni, int diamond) {
		return new RankUpRewardModel() {
			mst_character_id = mstCharacterId,
			mst_item_id = mstItemId,
			count = count,
			zeni = zeni,
			diamond = diamond,
		};
	}
}
