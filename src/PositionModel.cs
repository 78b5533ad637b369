/*
 * Holds one position on a stage as sent in JSON: the position-group row and enemy row as raw
 * arrays plus per-user rewards. PositionModelForEnemy and PositionModelForGimmick decode the same
 * double array through the matching MstStagePositionGroup reader, cache the result and expose its
 * coordinates and flags as properties. GetRewardModel maps a 0-based user index to one of the four
 * reward fields.
 */
using UnityEngine;
using Newtonsoft.Json;
using ZaldeTia;
using System;

/// <summary>
/// ポジションを獲得した際に加算される報酬
/// </summary>
[System.Serializable]
public class PositionRewardModel {
	/// <summary>
	/// お宝箱 (name is_get)
	/// </summary>
	public BattleTreasureBoxModel mst_treasure_box;

	/// <summary>
	/// ゼニー
	/// </summary>
	public int? zeni;
}

/// <summary>
/// Instance in scene it is not need persist.
/// Database is ○O, Json is X
/// </summary>
[System.Serializable]
public class PositionModel : BaseModel {
	/// <summary>
	/// JSONのデータのままの配列データ  String を解読して変換 最終的に役立ちそうな情報にコンスタントを使って変更する
	/// </summary>
	public double[]		mst_stage_position_group;
	/// <summary>
	/// Raw enemy row, decoded by MstCharacterEnemy.CreateMstCharacterEnemyFromFloatArray when the
	/// group has no enemy id.
	/// </summary>
	public object[]		mst_character_enemy;

	public PositionRewardModel user1;

	public PositionRewardModel user2;

	public PositionRewardModel user3;
	
	public PositionRewardModel user4;
	
	/// <summary>
	/// デバッグ用のデバッグの為の情報
	/// </summary>
	/// <returns>The string.</returns>
	public override string ToString ()
	{
		return "[PositionModel]";
	}

	/// <summary>
	/// Index 0 to 3 selects user1 to user4; any other index returns null, as does an unset field.
	/// </summary>
	public PositionRewardModel GetRewardModel(int userIndex) {
		switch(userIndex) {
			case 0:
				return this.user1;
			case 1:
				return this.user2;
			case 2:
				return this.user3;
			case 3:
				return this.user4;
		}
		return null;
	}
}

/// <summary>
/// ポジションの配列の情報を一時保存しておく
/// </summary>
[System.Serializable]
public class PositionModelForEnemy : PositionModel  {
	/// <summary>
	///  敵陣地である　計算した後にキャスト
	/// </summary>
	MstStagePositionGroup				_mstStagePositionGroup	= null;

	/// <summary>
	/// マスタ上のユニット データ
	/// </summary>
	MstCharacterEnemy					_mstCharacterEnemy		= null;

	//---------------------------------
	// property
	//---------------------------------
	[Newtonsoft.Json.JsonIgnore]
	public MstStagePositionGroup mstStagePositionGroup {
		get {
			if (this._mstStagePositionGroup == null) {
				// Decoded on first read and cached; a later change to the array is not seen until
				// the setter resets the cache, and setting null makes the next read decode again.
				this._mstStagePositionGroup = MstStagePositionGroup.CreateEnemyMstFromFloatArray(base.mst_stage_position_group);
			}
			return this._mstStagePositionGroup;
		}
		set {
			this._mstStagePositionGroup = value;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public MstCharacterEnemy mstCharacterEnemy {
		get {
			// Groups from CreateEnemyMstFromFloatArray never set mst_character_enemy_id, so this
			// branch runs only for a group given through the setter. The enemy is rebuilt on each
			// read, replacing any value stored by the mstCharacterEnemy setter.
			if (this.mstStagePositionGroup.mst_character_enemy_id != null) {
				this._mstCharacterEnemy = TutorialManager.Instance.FindEnemyById((int)this.mstStagePositionGroup.mst_character_enemy_id);				
			} else {
				this._mstCharacterEnemy = MstCharacterEnemy.CreateMstCharacterEnemyFromFloatArray(base.mst_character_enemy);
			}
			return this._mstCharacterEnemy;
		}
		set {
			this._mstCharacterEnemy = value;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public float position_x {
		get {
			return this.mstStagePositionGroup.position_x;
		}
	}
	
	[Newtonsoft.Json.JsonIgnore]
	public float position_y {
		get {
			return this.mstStagePositionGroup.position_y;
		}
	}
	
	[Newtonsoft.Json.JsonIgnore]
	public bool boss {
		get {
			// Reading mstCharacterEnemy here rebuilds the enemy each time. boss.Value does not
			// throw for decoded groups, which always set boss.
			if (this.mstCharacterEnemy != null)
				return this.mstStagePositionGroup.boss.Value;
			return false;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public bool leader {
		get {
			// Unlike boss and ace, leader is null-checked, so a group given through the setter may
			// leave it null.
			if (this.mstCharacterEnemy != null)
				if (this.mstStagePositionGroup.leader != null)
					return (bool)this.mstStagePositionGroup.leader;
			return false;
		}
	}
	
	[Newtonsoft.Json.JsonIgnore]
	public bool ace {
		get {
			if (this.mstCharacterEnemy != null)
				return this.mstStagePositionGroup.ace.Value;
			return false;
		}
	}
	
	[Newtonsoft.Json.JsonIgnore]
	public CharacterRole characterRole {
		get {
			return this.mstStagePositionGroup.characterRole;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public TacticsCharacter tacticsCharacter {
		get {
			return this.mstStagePositionGroup.tacticsCharacter;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public int? initialBuffID {
		get {
			return this.mstStagePositionGroup.buff_id;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public float? enemy_stun_castle_damage_hp_rate {
		get {
			return this.mstStagePositionGroup.enemy_stun_castle_damage_hp_rate;
		}
	}
} // class


[System.Serializable]
public class PositionModelForGimmick : PositionModel  {
	MstStagePositionGroup				_mstStagePositionGroup	= null;

	//---------------------------------
	// property
	//---------------------------------
	[Newtonsoft.Json.JsonIgnore]
	public MstStagePositionGroup mstStagePositionGroup {
		get {
			if (this._mstStagePositionGroup == null) {
				// Read with the gimmick layout, indices 0 to 3, so the same array is interpreted
				// differently than in the enemy subclass.
				this._mstStagePositionGroup = MstStagePositionGroup.CreateGimmickMstFromFloatArray(base.mst_stage_position_group);
			}
			return this._mstStagePositionGroup;
		}
		set {
			this._mstStagePositionGroup = value;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public MstGimmick mstGimmick {
		get {
			// MstGimmick.FindByID runs on every read, as the group does not cache it.
			return this.mstStagePositionGroup.mstGimmick;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public float position_x {
		get {
			return this.mstStagePositionGroup.position_x;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public float position_y {
		get {
			return this.mstStagePositionGroup.position_y;
		}
	}
} // class
