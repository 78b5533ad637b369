/*
 * Master row for a leader skill's name and description. FindByID scans
 * Mst.Instance.mstCharacterLeaderSkills linearly and returns null when no id matches.
 */
using UnityEngine;

#region Plugin Classes

[System.Serializable]
public class MstCharacterLeaderSkill : BaseModel
{
	public string name;
	public string description;
	
	public MstCharacterLeaderSkill()
	{
		
	}

	
	public static MstCharacterLeaderSkill FindByID(int id)
	{
		return System.Array.Find(Mst.Instance.mstCharacterLeaderSkills, skill => 
		{
			return skill.id == id;
		});
	}
}

#endregion
