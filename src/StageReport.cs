/*
 * Serializable containers for battle reports: per-step results of a stage run, per-character
 * damage and skill counts, and the result of a multi-player battle. StageReport and StepReport use
 * fixed numbered fields instead of arrays. Their setters turn a zero-based index into the matching
 * field and ignore out-of-range indexes without error. Unit logs hold the best damage and hit
 * figures, plus a SkillLog breakdown of special skill uses.
 */
using System;
using UnityEngine;


[Serializable]
public class StageReport
{
    public StepReport step1;
    public StepReport step2;
    public StepReport step3;
    public StepReport step4;
    public StepReport step5;
    public StepReport step6;
    public StepReport step7;
    public StepReport step8;
    public StepReport step9;
    public StepReport step10;

    public StageReport()
    {

    }

    /// <summary>
    /// ゲーム終了時に送るデータに加える
    /// </summary>
    public void SetStepDropInfo(int index, StepReport stepInfo)
    {
        // Index 0 fills step1 and index 9 fills step10. Any other index, including 10 or a
        // negative value, leaves the report unchanged, so steps after the tenth are not recorded.
        switch (index)
        {
            case 0:
                step1 = stepInfo;
                break;
            case 1:
                step2 = stepInfo;
                break;
            case 2:
                step3 = stepInfo;
                break;
            case 3:
                step4 = stepInfo;
                break;
            case 4:
                step5 = stepInfo;
                break;
            case 5:
                step6 = stepInfo;
                break;
            case 6:
                step7 = stepInfo;
                break;
            case 7:
                step8 = stepInfo;
                break;
            case 8:
                step9 = stepInfo;
                break;
            case 9:
                step10 = stepInfo;
                break;
        }
    }
}

[Serializable]
public class StepReport
{
    public int clear_turn;
    public bool position1;
    public bool position2;
    public bool position3;
    public bool position4;
    /// <summary>
    /// Unlike the four position flags, gimmick results are held in an array whose length is not
    /// fixed.
    /// </summary>
    public bool[] gimmicks;
    public StepUnitLog chara1;
    public StepUnitLog chara2;
    public StepUnitLog chara3;
    public StepUnitLog chara4;

    public StepReport()
    {

    }

    public void SetPositionInfo(int index, bool dropped)
    {
        // Index 0 sets position1 and index 3 sets position4; any other index is dropped.
        switch (index)
        {
            case 0:
                position1 = dropped;
                break;
            case 1:
                position2 = dropped;
                break;
            case 2:
                position3 = dropped;
                break;
            case 3:
                position4 = dropped;
                break;
        }
    }
}

[Serializable]
public class StepUnitLog
{
    public int mst_character_id;
    public int max_damage;
    public int max_hit;
    public StepUnitLog()
    {

    }
}

[Serializable]
public class StageUnitLog
{
    public int mst_character_id;
    public SkillLog special_skill_count;
    public StageUnitLog()
    {

    }
}

[Serializable]
public class SkillLog
{
    /// <summary>
    /// Counts of special skill uses. all is stored as its own value and is not worked out from the
    /// other four here.
    /// </summary>
    public int all;
    public int buff;
    public int heal;
    public int revive;
    public int fence;
    public SkillLog()
    {

    }
}

[Serializable]
public class MultiBattleReport
{
    public int result_type_id;
    /// <summary>
    /// Nullable, so a report can give result_type_id while carrying no reason.
    /// </summary>
    public int? reason_type_id;
    public int clear_turn;
    public MultiBattleUnitLog chara1;
    public MultiBattleUnitLog chara2;
    public MultiBattleUnitLog chara3;
    public MultiBattleUnitLog chara4;
    public MultiBattleReport()
    {

    }
}

[Serializable]
public class MultiBattleIrregularReport
{
    public int result_type_id;
    public MultiBattleIrregularReport()
    {

    }
}

[Serializable]
public class MultiBattleUnitLog
{
    public int mst_character_id;
    public int max_damage;
    public int max_hit;
    public SkillLog special_skill_count;
    public MultiBattleUnitLog()
    {

    }
}
