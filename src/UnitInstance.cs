/*
 * Battle unit marker placed in a scene that holds a side and master IDs and draws an icon in the
 * Scene view.
 */
using UnityEngine;

public class UnitInstance : MonoBehaviour {
	[SerializeField]
	bool _forceUseLocalData = false;
	
	public Battle.Side side = Battle.Side.Latter;
	public int mstUnitID = 1;
	public int mstSpecialSkillID = 1;
	public int mstComboSkillID = 1;
	public int mstLeaderSkillID = 1;
	
	public bool forceUseLocalData {
		get {
			return false;
		}
	}
	
	void OnDrawGizmos () {
		// Former draws the player icon and Latter the enemy icon; any other side draws nothing.
		switch(side) {
			case Battle.Side.Former:
				Gizmos.DrawIcon(transform.position, "PlayerIcon.psd");
				break;
			case Battle.Side.Latter:
				Gizmos.DrawIcon(transform.position, "EnemyIcon.psd");
				break;
		}
	}
}
