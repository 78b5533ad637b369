/*
 * Picks out the party members whose special skill rose in a battle result and, during the result
 * phase, puts a mark at each one's icon. Initialize runs first: it stores the icon positions and
 * keeps only the entries that rose. StartView then reads those positions and adds the marks under
 * the view. EndView destroys the marks that StartView added and hides the view.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クエストリザルト内 必殺技レベルアップ部: marks each party member whose special skill levelled up
/// in this quest, at that member's icon.
/// </summary>
[System.Serializable]
public class QuestResultPhaseSpSkillLevelUp
{
    [SerializeField] private GameObject skillLevelUpView;   // フェーズ中の表示
    [SerializeField] private GameObject levelUpMarkPrefab;  // アイコン上のレベルアップ表示

    private List<SpecialSkillLevelUp> levelUps = new List<SpecialSkillLevelUp>();
    private Dictionary<int, Vector3> iconPositions;
    private List<GameObject> marks = new List<GameObject>();

    /// <summary>
    /// positions holds each shown member's icon position by user character id.
    /// </summary>
    public void Initialize(BattleResult battleResult, Dictionary<int, Vector3> positions)
    {
        iconPositions = positions;
        levelUps.Clear();
        var result = battleResult.userStageResult;
        if (result != null && result.special_skill_level_ups != null)
        {
            foreach (var levelUp in result.special_skill_level_ups)
            {
                // An entry counts only if its level strictly rose; before 2 and after 3 is kept,
                // while equal levels and null entries are dropped.
                if (levelUp != null && levelUp.after_special_skill_level > levelUp.before_special_skill_level)
                {
                    levelUps.Add(levelUp);
                }
            }
        }
        if (skillLevelUpView != null) skillLevelUpView.SetActive(false);
    }

    public bool ExistSkillLevelUp()
    {
        return levelUps.Count > 0;
    }

    public void StartView()
    {
        if (skillLevelUpView == null) return;
        skillLevelUpView.SetActive(true);
        foreach (var levelUp in levelUps)
        {
            Vector3 position;
            // A member with no stored icon position gets no mark; a missing prefab skips every
            // mark, but the view still shows.
            if (levelUpMarkPrefab == null || !iconPositions.TryGetValue(levelUp.user_character_id, out position)) continue;
            GameObject mark = NGUITools.AddChild(skillLevelUpView, levelUpMarkPrefab);
            mark.transform.localPosition = position;
            marks.Add(mark);
        }
    }

    public void UpdateView()
    {
    }

    /// <summary>
    /// One tap ends the phase.
    /// </summary>
    public bool OnTap()
    {
        return true;
    }

    public void EndView()
    {
        // Destroying and clearing the marks lets a later StartView begin with no leftover marks.
        foreach (var mark in marks) Object.Destroy(mark);
        marks.Clear();
        if (skillLevelUpView != null) skillLevelUpView.SetActive(false);
    }
}
