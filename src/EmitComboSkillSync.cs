/*
 * Frame-stamped record of a combo skill firing, pairing the unit that emitted it with the touching
 * unit that joined as assist.
 */
using UnityEngine;

public class EmitComboSkillSync : LiveSync
{
    /// <summary>
    /// スキル発動者の情報を保持
    /// </summary>
    public SideAndUnitIndex selfIndex;

    /// <summary>
    /// 接触(アシスト参加者)の情報を保持
    /// </summary>
    public SideAndUnitIndex touchingIndex;

    public EmitComboSkillSync(SideAndUnitIndex selfIndex, SideAndUnitIndex touchingIndex, int fixedFrameSinceShot) : base(fixedFrameSinceShot)
    {
        this.selfIndex = selfIndex;
        this.touchingIndex = touchingIndex;
    }
}
