/*
 * Holds one placement in a stage position group, either an enemy unit or a gimmick, decoded from
 * the compact numeric arrays the JSON uses instead of named fields. The two enums give the array
 * index of each value, and the two factory methods read an array through them into a new instance.
 * The properties turn the nullable ids into a MstGimmick lookup or into CharacterRole and
 * TacticsCharacter values.
 */
using UnityEngine;
using System;

/// <summary>
/// DBで管理しているマスタデータと1対1に対応し、MST更新時に更新されるデータクラス。
/// このクラスだけDBは存在しない、JSONにより動的に生成される
/// </summary>
[System.Serializable]
public class MstStagePositionGroup : BaseModel {
	/// <summary>
	/// ユニットの配列のフィールド定数
	/// このenumはMSTのデータを配列で、数値のフィールドでJSONに表される
	/// 両者を対応付けるための定数群なので、順番が変わる事は無くても知らないフィールドが末尾に追加される事はあります
	/// </summary>
	public enum UnitField
	{
		/// <summary>
		/// Members follow array order from index 0, so PositionGroupID is 0 and
		/// StunCastleDamageHPRate is 10; extra trailing elements are ignored by the readers.
		/// </summary>
		PositionGroupID,
		PosX,
		PosY,
		Boss,
		Leader,
		Ace,
		PartID,
		PersonID,
		BuffID,
		DebuffID,
		StunCastleDamageHPRate,
	}

	/// <summary>
	/// ギミックの配列のフィールド定数
	/// このenumはMSTのデータを配列で、数値のフィールドでJSONに表される
	/// 両者を対応付けるための定数群
	/// </summary>
	public enum GimmickField
	{
		PositionGroupID,
		MstGimmickID,
		PosX,
		PosY,
	}

	public int				position_group_id;
	public int?				position_seq;
	public int?				mst_character_enemy_id;
	public int?				mst_gimmick_id;
	public float			position_x;
	public float			position_y;
	public bool?			boss;
	public bool?			leader;
	public bool?			ace;
	public int?				part_id;
	public int?				person_id;
	public int?				buff_id;
	public int?				debuff_id;

	public float? 			enemy_stun_castle_damage_hp_rate;


	//-----------------------------------------------------------------
	// properties
	//-----------------------------------------------------------------
	[Newtonsoft.Json.JsonIgnore]
	public MstGimmick mstGimmick {
		get {
			if (this.mst_gimmick_id != null) {
				// Looked up again on every read, with no caching.
				return MstGimmick.FindByID((int)mst_gimmick_id);
			}
			return null;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public CharacterRole characterRole {
		get {
			// The raw number is cast without a range check; null maps to CharacterRole.Invalid.
			if (part_id != null)
				return (CharacterRole)part_id;
			return CharacterRole.Invalid;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public TacticsCharacter tacticsCharacter {
		get {
			if (person_id != null)
				return (TacticsCharacter)person_id;
			return TacticsCharacter.Invalid;
		}
	}

	//---------------------------------------------------------------------------
	/// <summary>
	/// JSONから読み込んだ 配列Postionのデータから 敵を生成する
	/// </summary>
	/// <param name="array">Array.</param>
	static public MstStagePositionGroup CreateEnemyMstFromFloatArray(double[] array) {
		MstStagePositionGroup enemyMst = new MstStagePositionGroup();
		// Needs at least 11 elements or the indexing throws. Ids are truncated by the int cast,
		// and mst_character_enemy_id and mst_gimmick_id stay null.
		enemyMst.position_group_id = (int)array[(int)UnitField.PositionGroupID];
		enemyMst.position_x = (float)array[(int)UnitField.PosX];
		enemyMst.position_y = (float)array[(int)UnitField.PosY];
		// Any value above 0 means true; 0 or negative means false, so these flags are never null
		// here.
		enemyMst.boss = (array[(int)UnitField.Boss] > 0);
		enemyMst.leader = (array[(int)UnitField.Leader] > 0);
		enemyMst.ace = (array[(int)UnitField.Ace] > 0);
		// Zero or negative marks an absent id. Example: [3, 1.5, 2, 1, 0, 0, 2, 0, 5, 0, 0.25]
		// gives group 3, boss true, part_id 2, person_id null, buff_id 5, rate 0.25.
		if (array[(int)UnitField.PartID] > 0) {
			enemyMst.part_id = (int)array[(int)UnitField.PartID];
		} else {
			enemyMst.part_id = null;
		}
		if (array[(int)UnitField.PersonID] > 0) {
			enemyMst.person_id = (int)array[(int)UnitField.PersonID];
		} else {
			enemyMst.person_id = null;
		}
		if (array[(int)UnitField.BuffID] > 0) {
			enemyMst.buff_id = (int)array[(int)UnitField.BuffID];
		} else {
			enemyMst.buff_id = null;
		}
		if (array[(int)UnitField.DebuffID] > 0) {
			enemyMst.debuff_id = (int)array[(int)UnitField.DebuffID];
		} else {
			enemyMst.debuff_id = null;
		}
		
		if (array[(int)UnitField.StunCastleDamageHPRate] > 0) {
			enemyMst.enemy_stun_castle_damage_hp_rate = (float)array[(int)UnitField.StunCastleDamageHPRate];
		} else {
			enemyMst.enemy_stun_castle_damage_hp_rate = null;
		}

		return enemyMst;
	}

	/// <summary>
	/// JSONから読み込んだ 配列Postionのデータから ギミックを生成する
	/// </summary>
	/// <param name="array">Array.</param>
	static public MstStagePositionGroup CreateGimmickMstFromFloatArray(double[] array) {
		MstStagePositionGroup gimmickMst = new MstStagePositionGroup();
		// Needs at least 4 elements. Unlike the enemy reader, the gimmick id is kept even when it
		// is 0.
		gimmickMst.position_group_id = (int)array[(int)GimmickField.PositionGroupID];
		gimmickMst.mst_gimmick_id = (int)array[(int)GimmickField.MstGimmickID];
		gimmickMst.position_x = (float)array[(int)GimmickField.PosX];
		gimmickMst.position_y = (float)array[(int)GimmickField.PosY];
		
		return gimmickMst;
	}
}
