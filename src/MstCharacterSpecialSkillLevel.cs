/*
 * Per-level special skill row keyed by skill id and level, holding a description and an optional
 * BGM turn count that MstCharacterSpecialSkill reads.
 */
using UnityEngine;

#region Plugin Classes

[System.Serializable]
public class MstCharacterSpecialSkillLevel : BaseModel
{
	public int mst_character_special_skill_id;
	public int level;
	public string description;
	public int? bgm_turn;
	
	public MstCharacterSpecialSkillLevel()
	{
		
	}
}

#endregion
