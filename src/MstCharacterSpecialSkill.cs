/*
 * Special skill master rows, plus lookups into the per-level rows in
 * Mst.Instance.mstCharacterSpecialSkillLevels. Those rows are matched on skill id and level
 * together.
 */
using UnityEngine;

#region Plugin Classes

[System.Serializable]
public class MstCharacterSpecialSkill : BaseModel
{
	public string name;
	public int level_max;
	public int effect_range_image_id;
	public string bgm_name;
	
	public MstCharacterSpecialSkill()
	{
		
	}
	
	public static MstCharacterSpecialSkill FindByID(int id)
	{
		return System.Array.Find(Mst.Instance.mstCharacterSpecialSkills, skill => 
		{
			return skill.id == id;
		});
	}

	public static string GetSpecialSkillDescription(int id, int level) {
		var skillLevel = System.Array.Find(Mst.Instance.mstCharacterSpecialSkillLevels, skill => {
			return skill.mst_character_special_skill_id == id && skill.level == level;
		});

		// When no level row matches, a localized fallback text is returned instead of null.
		return skillLevel != null ? skillLevel.description : Localization.Get(LocalizationKey.SpecialSkillNotHaveDescription);
	}

	public static int GetSpecialSkillBGMPlayingTurn(int id, int level) {
		var skillLevel = System.Array.Find(Mst.Instance.mstCharacterSpecialSkillLevels, skill => {
			return skill.mst_character_special_skill_id == id && skill.level == level;
		});

		// Returns 0 both when no level row exists and when the row's bgm_turn is empty, so callers
		// cannot tell the two cases apart.
		return skillLevel != null ? skillLevel.bgm_turn.HasValue ? skillLevel.bgm_turn.Value : 0 : 0;
	}
}

#endregion
