/*
 * Master row for a character group with an optional level-up group ID, found by id with a linear
 * search of Mst.Instance.mstCharacterGroups.
 */
using UnityEngine;

#region Plugin Classes

public class MstCharacterGroup : BaseModel
{
	public int? level_up_group_id;	

	public MstCharacterGroup()
	{

	}

	
	public static MstCharacterGroup FindByID(int id)
	{
		return System.Array.Find(Mst.Instance.mstCharacterGroups, group => 
		{
			return group.id == id;
		});
	}
}

#endregion
