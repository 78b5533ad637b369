/*
 * Character type (attribute) master rows, stored in Mst.Instance.mstCharacterTypes as the base
 * class and replaced in place by MstCharacterType on first lookup by id or name. The derived type
 * adds conversions to the CharacterType enum. One casts the row id; the other matches one of three
 * fixed name strings.
 */
using UnityEngine;

#region Plugin Classes

[System.Serializable]
public class MstCharacterTypeBase : BaseModel			/// キャラクター属性
{
	public string name;

	public MstCharacterTypeBase()
	{

	}
}

[System.Serializable]
public class MstCharacterType : MstCharacterTypeBase
{	
	public MstCharacterType()
	{
		
	}

	public static MstCharacterType FindByID(int id)
	{
		var index = System.Array.FindIndex(Mst.Instance.mstCharacterTypes, ct => ct.id == id);
		
		return CreateFromBaseAndCaching(index);
	}

	public static MstCharacterType FindByName(string name)
	{
		// string.Compare treats two nulls as equal, so a null name matches only a row whose name
		// is null.
		var index = System.Array.FindIndex(Mst.Instance.mstCharacterTypes, ct => string.Compare(ct.name, name) == 0);
		
		return CreateFromBaseAndCaching(index);
	}

	public CharacterType characterType
	{
		get
		{
			return TypeIDToCharacterType(id);
		}
	}

	static public CharacterType TypeIDToCharacterType(int id)
	{
		return (CharacterType)id;
	}
	
	static public CharacterType MstToCharacterType(MstCharacterType mst)
	{
		return TypeIDToCharacterType(mst.id);
	}

	static public CharacterType NameToCharacterType(string typeName)
	{
		switch(typeName)
		{
		case "実在":
			return CharacterType.Jitsuzai;
		case "特産":
			return CharacterType.Tokusan;
		case "神秘":
			return CharacterType.Shinpi;
		default:
			// Unknown names are logged and fall back to Jitsuzai, so the return value alone cannot
			// show whether the name was recognised.
			Debug.Log ("Error - Type that does not exist");
			return CharacterType.Jitsuzai;
		}
	}
	
	public static MstCharacterType CreateFromBase(MstCharacterTypeBase baseModel)
	{
		return new MstCharacterType()
		{
			id = baseModel.id,
			name = baseModel.name,
		};
	}
	
	static MstCharacterType CreateFromBaseAndCaching(int index)
	{
		// Returns null for the -1 index that FindIndex gives when nothing matches.
		if(index < 0 || Mst.Instance.mstCharacterTypes.Length <= index)
		{
			return null;
		}
		
		if(!(Mst.Instance.mstCharacterTypes[index] is MstCharacterType))
		{
			// Replaces the array slot so later finds return this same instance. Only id and name
			// are copied.
			Mst.Instance.mstCharacterTypes[index] = CreateFromBase(Mst.Instance.mstCharacterTypes[index]);
		}
		
		return (MstCharacterType)Mst.Instance.mstCharacterTypes[index];
	}
}

#endregion
