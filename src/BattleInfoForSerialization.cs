/*
 * Snapshots battle state into flat [Serializable] objects. These cover unit HP, turn counters,
 * transform and health entries; gimmick IDs, treasure-box and zeni data, transform, side and hit
 * filter; treasure boxes; unit order entries; and leader skill state. Vectors are split into
 * separate float fields. UnitHealth arrays are converted element by element together with the
 * owning side, so ConvertDataToUnitHealths can rebuild them later. Unit snapshots are refreshed in
 * place through UpdateData, while gimmick, treasure box and leader skill snapshots are filled once
 * by their constructors.
 */
using UnityEngine;
using System;

[Serializable]
public class UnitDataForSerialize {
	public int remainHP;
	public int skillWaitTurn;
	public int reviveWaitTurn;
	public float posX;
	public float posY;
	public float posZ;
	public float rotX;
	public float rotY;
	public float rotZ;
	public bool isFainted;
	public UnitHealthForSerialize[] unitHealths;


	public UnitDataForSerialize() {}

	/// <summary>
	/// Overwrites every field from the controller's current unit. When isAdvanceStep is true the
	/// transform is not read, and position and rotation are stored as all zeros; otherwise the
	/// local position and local Euler angles are copied.
	/// </summary>
	public void UpdateData( UnitController unitController, bool isAdvanceStep = false ) {
		remainHP = unitController.unit.hp;
		skillWaitTurn = unitController.unit.status.skillRemainTurn;
		reviveWaitTurn = unitController.unit.status.respawnRemainTurn;

		var pos = Vector3.zero;
		var rot = Vector3.zero;
		if ( !isAdvanceStep ) {
			pos = unitController.transform.localPosition;
			rot = unitController.transform.localEulerAngles;
		}
		posX = pos.x;
		posY = pos.y;
		posZ = pos.z;
		rotX = rot.x;
		rotY = rot.y;
		rotZ = rot.z;
		isFainted = unitController.isFainted;

		unitHealths = ConvertRawHealthsToData( unitController.unit.status.healths, unitController.side );
	}

	/// <summary>
	/// A null health array stays null rather than becoming empty. Each entry is converted with the
	/// unit's side, keeping the same order and length.
	/// </summary>
	private UnitHealthForSerialize[] ConvertRawHealthsToData( UnitHealth[] healths, Battle.Side side ) {
		if ( null == healths ) {
			return null;
		}
		var datas = new UnitHealthForSerialize[healths.Length];
		for ( int i = 0; i < healths.Length; i++ ) {
			datas[i] = UnitHealth.CreateSeriarizeData( healths[i], side );
		}
		return datas;
	}

	/// <summary>
	/// Inverse of ConvertRawHealthsToData: null in gives null out, and each entry becomes a new
	/// UnitHealth bound to the given side.
	/// </summary>
	public static UnitHealth[] ConvertDataToUnitHealths( UnitHealthForSerialize[] datas, Battle.Side side ) {
		if ( null == datas ) {
			return null;
		}
		var healths = new UnitHealth[datas.Length];
		for ( int i = 0; i < healths.Length; i++ ) {
			healths[i] = new UnitHealth( datas[i], side );
		}
		return healths;
	}
}//end of class UnitDataForSerialize

[Serializable]
public class GimmickDataForSerialize {
	public int mstID;
	public int resourcesID;
	public int remainHP;
	public int RemainTurn;
	public int mstStageTreasureBoxID;
	public int boxImageId;
	public int zeni;
	public int positionIndex;
	public float posX;
	public float posY;
	public float posZ;
	public float rotX;
	public float rotY;
	public float rotZ;
	public Battle.Side side = Battle.Side.Neutral;
	public GimmickHitFilter hitFiltter;

	public string guidStr;
	public int instanceID;
	

	public GimmickDataForSerialize() {}

	/// <summary>
	/// Fields whose source is absent keep their defaults: mstID stays 0 without an mstGimmick, the
	/// treasure box IDs stay 0 unless a box exists and hasDrop is set, and zeni stays 0 when the
	/// nullable value is null. Position is taken in local space but rotation in world space via
	/// eulerAngles.
	/// </summary>
	public GimmickDataForSerialize( GimmickController gimmickController ) {
		if ( null != gimmickController.gimmick.mstGimmick ) {
			mstID = gimmickController.gimmick.mstGimmick.id;
		}
		resourcesID = gimmickController.gimmick.resourcesGimmickId;
		remainHP = gimmickController.gimmick.hp;
		Vector3 pos = gimmickController.transform.localPosition;
		Vector3 rot = gimmickController.transform.eulerAngles;
		posX = pos.x;
		posY = pos.y;
		posZ = pos.z;
		rotX = rot.x;
		rotY = rot.y;
		rotZ = rot.z;
		if ( null != gimmickController.gimmick.treasureBox && gimmickController.gimmick.treasureBox.hasDrop ) {
			mstStageTreasureBoxID = gimmickController.gimmick.treasureBox.mstID;
			boxImageId = gimmickController.gimmick.treasureBox.boxImageId;
		}
		if ( null != gimmickController.gimmick.zeni ) {
			zeni = gimmickController.gimmick.zeni.Value;
		}
		positionIndex = gimmickController.gimmick.positionIndex;

		side = gimmickController.gimmick.side;
		hitFiltter = gimmickController.gimmickHitFilter;

		guidStr = gimmickController.guidStr;
		instanceID = gimmickController.instanceID;

	}
}//end of class GimmickDataForSerialize

[Serializable]
public class TreasureBoxDataForSerialize {
	public int treasureBoxId;
	public int boxImageId;
	public TreasureBoxDataForSerialize() { }
	public TreasureBoxDataForSerialize( TreasureBox treasureBox ) {
		this.treasureBoxId = treasureBox.mstID;
		this.boxImageId = treasureBox.boxImageId;
	}
}


[Serializable]
public class UnitOrderDataForSerialize {
	public int index;
	public Battle.Side side;

	public UnitOrderDataForSerialize() {}
}

[Serializable]
public class LeaderSKillForSerialize {

	public string guidStr;
	public bool skillActive;
	public int index;
	public int deactiveCount;

	public LeaderSKillForSerialize() {}
	public LeaderSKillForSerialize( LeaderSkillBehaviour leaderSkill ){
		this.guidStr = leaderSkill.guidStr;
		this.index = leaderSkill.index;
		this.skillActive = leaderSkill.skillActive;
		this.deactiveCount = leaderSkill.deactiveCount;
	}
}//end of class LeaderSKillForSerialize
