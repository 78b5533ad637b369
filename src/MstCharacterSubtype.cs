/*
 * Character subtype master rows, found by id or by exact name, and converted to the
 * CharacterSubtype enum by casting the row id.
 */
using UnityEngine;

#region Plugin Classes

[System.Serializable]
public class MstCharacterSubtype : BaseModel
{
	public string name;

	
	public MstCharacterSubtype()
	{
		
	}

	
	public static MstCharacterSubtype FindByID(int id)
	{
		return System.Array.Find(Mst.Instance.mstCharacterSubtypes, st => 
		{
			return st.id == id;
		});
	}

	public static MstCharacterSubtype Find(string name)
	{
		return System.Array.Find(Mst.Instance.mstCharacterSubtypes, st => 
		{
			// string.Compare without options is culture-sensitive and case-sensitive, and only a
			// result of 0 counts as a match.
			return string.Compare(st.name, name) == 0;
		});
	}

	public static CharacterSubtype TypeIDToCharacterSubtype(int id)
	{
		// A plain cast, so an id outside the enum's defined values still gives a value and is not
		// checked.
		return (CharacterSubtype)id;
	}
	
	public static CharacterSubtype MstToCharacterSubtype(MstCharacterSubtype mst)
	{
		return TypeIDToCharacterSubtype(mst.id);
	}
}

#endregion
