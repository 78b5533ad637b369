/*
 * Two plain serializable records: one pairs a character's special-skill level before and after an
 * update, with a factory that fills all three fields, and one holds a friend's bond experience and
 * level.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

#region model

[Serializable]
public class SpecialSkillLevelUp {
    public int user_character_id;
    public int before_special_skill_level;
    public int after_special_skill_level;
    
    public static SpecialSkillLevelUp CreateDummyForTest(int _userCharacterId, int _beforeSkillLevel, int _afterSkillLevel) {
        return new SpecialSkillLevelUp() {
            user_character_id = _userCharacterId,
            before_special_skill_level = _beforeSkillLevel,
            after_special_skill_level = _afterSkillLevel,
        };
    }
}

[Serializable]
public class BondStatus
{
	public int friend_user_id;
	public int bond_exp;
	public int bond_level;
}

#endregion
