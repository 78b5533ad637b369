/*
 * Converts the base evolution rows in Mst.Instance.mstCharacterEvolutions into
 * MstCharacterEvolution objects on first lookup, and resolves up to five material character IDs
 * into MstCharacter objects. FindByID finds the row's index. CreateFromBaseAndCaching then
 * replaces that array slot with the derived object, so later lookups return the same instance. The
 * material properties are skipped by Json.NET and run a fresh character lookup on every read.
 */
using UnityEngine;

#region Plugin Classes
	
public class MstCharacterEvolution : MstCharacterEvolutionBase
{
	public MstCharacterEvolution()
	{
		
	}

	[Newtonsoft.Json.JsonIgnore]
	public MstCharacter materialMstCharacter1
	{
		get
		{
			// Material 1 has a non-nullable ID, so it is looked up without a check; what comes
			// back depends on MstCharacter.FindByID.
			return MstCharacter.FindByID(material_mst_character1_id);
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public MstCharacter materialMstCharacter2
	{
		get
		{
			// Slots 2 to 5 are optional, and an ID with no value yields null without a lookup.
			if(material_mst_character2_id.HasValue)
			{
				return MstCharacter.FindByID(material_mst_character2_id.Value);
			}
			else
			{
				return null;
			}
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public MstCharacter materialMstCharacter3
	{
		get
		{
			if(material_mst_character3_id.HasValue)
			{
				return MstCharacter.FindByID(material_mst_character3_id.Value);
			}
			else
			{
				return null;
			}
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public MstCharacter materialMstCharacter4
	{
		get
		{
			if(material_mst_character4_id.HasValue)
			{
				return MstCharacter.FindByID(material_mst_character4_id.Value);
			}
			else
			{
				return null;
			}
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public MstCharacter materialMstCharacter5
	{
		get
		{
			if(material_mst_character5_id.HasValue)
			{
				return MstCharacter.FindByID(material_mst_character5_id.Value);
			}
			else
			{
				return null;
			}
		}
	}
	
	[Newtonsoft.Json.JsonIgnore]
	public MstCharacter[] materialMstCharacters
	{
		get
		{
			// Always holds five entries in slot order. Empty optional slots stay in place as null
			// elements, so callers must skip nulls.
			return new MstCharacter[]{materialMstCharacter1,materialMstCharacter2,materialMstCharacter3,materialMstCharacter4,materialMstCharacter5};
		}
	}
	
	
	public static MstCharacterEvolution FindByID(int id)
	{
		// FindIndex returns -1 when no row has this id, and CreateFromBaseAndCaching turns that
		// into a null result.
		var index = System.Array.FindIndex(Mst.Instance.mstCharacterEvolutions, character =>character.id == id);
		
		return CreateFromBaseAndCaching(index);
	}
	
	public static MstCharacterEvolution CreateFromBase(MstCharacterEvolutionBase baseModel)
	{
		return new MstCharacterEvolution()
		{
			id = baseModel.id,
			material_mst_character1_id = baseModel.material_mst_character1_id,
			material_mst_character2_id = baseModel.material_mst_character2_id,
			material_mst_character3_id = baseModel.material_mst_character3_id,
			material_mst_character4_id = baseModel.material_mst_character4_id,
			material_mst_character5_id = baseModel.material_mst_character5_id,
		};
	}
	
	static MstCharacterEvolution CreateFromBaseAndCaching(int index)
	{
		// Catches the -1 not-found index as well as any index past the end of the array.
		if(index < 0 || Mst.Instance.mstCharacterEvolutions.Length <= index)
		{
			return null;
		}
		
		// A slot that still holds only the base type is replaced by a derived copy built from the
		// id and the five material IDs.
		if(!(Mst.Instance.mstCharacterEvolutions[index] is MstCharacterEvolution))
		{
			Mst.Instance.mstCharacterEvolutions[index] = CreateFromBase(Mst.Instance.mstCharacterEvolutions[index]);
		}
		
		return (MstCharacterEvolution)Mst.Instance.mstCharacterEvolutions[index];
	}
}

#endregion
