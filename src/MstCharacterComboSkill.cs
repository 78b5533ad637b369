/*
 * Combo skill rows with a name and description. FindByID returns the first match by id, or null.
 */
using System;

[Serializable]
public class MstCharacterComboSkill : BaseModel
{
	public string name;
	public string description;

    public static MstCharacterComboSkill FindByID(int id)
    {
        return Array.Find(Mst.Instance.mstCharacterComboSkills, (skill) => { return skill.id == id; });
    }
}
