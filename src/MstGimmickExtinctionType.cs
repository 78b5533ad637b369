/*
 * Maps extinction type rows, or raw ids, to GimmickAgingType values.
 */
using System;
using UnityEngine;

#region Plugin Classes

[System.Serializable]
public class MstGimmickExtinctionType 
{
	public int id;
	public string description;			/// 説明
	public string created_at;
	public string updated_at;
	
	public MstGimmickExtinctionType()
	{
		
	}

	public static GimmickAgingType GetAgingType(MstGimmickExtinctionType et)
	{
		// A null row maps to Invalid instead of throwing.
		if(et == null){

			return GimmickAgingType.Invalid;
	
		}
		return GetAgingType(et.id);
	}


	public static GimmickAgingType GetAgingType(int id)
	{


		// Ids 1 to 4 map to the four aging kinds. Any other id, including 0 and negatives, gives
		// Invalid.
		switch(id)
		{
		case 1:
			return GimmickAgingType.HitAging;
		case 2:
			return GimmickAgingType.DontVanish;
		case 3:
			return GimmickAgingType.PassingAging;
		case 4:
			return GimmickAgingType.TurnAging;
		default:
			return GimmickAgingType.Invalid;
		}
	}	
};



#endregion
