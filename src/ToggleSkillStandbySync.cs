/*
 * Sync record carrying whether skill standby is switched on or off.
 */
using System;

[Serializable]
public class ToggleSkillStandbySync : BattleSync.Data
{
    public bool standby;

    public ToggleSkillStandbySync(bool standby) : base()
    {
        this.standby = standby;
    }
}
