/*
 * Holds one row of character-event data: an enemy id, optional positions for both sides and an
 * optional buff.
 */
using UnityEngine;
using System;

/// <summary>
/// DBで管理しているマスタデータと1対1に対応し、MST更新時に更新されるデータクラス。
/// </summary>
[System.Serializable]
public class MstStageCharacterEvent : BaseModel {
	public int?				mst_character_group_id;
	public int				mst_character_enemy_id;
	public float?			own_position_x;
	public float?			own_position_y;
	public float?			enemy_position_x;
	public float?			enemy_position_y;
	public int? 			buff_id;

	//-----------------------------------------------------------------
	// static methods
	//-----------------------------------------------------------------
	public static MstStageCharacterEvent FindByID(int id)
	{
		// Linear scan of the shared Mst.Instance.mstStageCharacterEvents array; returns the first
		// row whose id matches, or null when none does.
		return Array.Find(Mst.Instance.mstStageCharacterEvents, delegate(MstStageCharacterEvent charaEvent) {
			return charaEvent.id == id;
		});
	}
}
