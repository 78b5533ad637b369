/*
 * Shows one step marker of a multi-step stage: a 1-based step number and an icon chosen from that
 * step's type in the current battle's map settings.
 */
using UnityEngine;

public class BattleStepItemViewController : MonoBehaviour {
    public int stepId;
    [SerializeField]
    private UISprite battleTypeIcon;
    [SerializeField]
    private UILabel stepNumber;

	const string castleIconName = "ProgressBar_Castle";
	const string senmetsuIconName = "ProgressBar_Sword";

    /// <summary>
    /// Iniitialize the specified id.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void Iniitialize(int id)
    {
        // The id is a 0-based index into the map settings, and the label shows it plus one, so id
        // 0 reads 1.
        stepId = id + 1;
        ChangeIcon(battleTypeIcon, id);
        stepNumber.text = stepId.ToString();
    }

    private void ChangeIcon(UISprite circle, int step)
    {
		MstStageStep.StepType stepType = SingletonMonoBehaviour<BattleController>.Instance.battle.setting.stageSetting.mapSettings[step].mstStageStep.stepType;
        // Senmetsu steps get the sword sprite; every other step type gets the castle sprite.
        if (stepType == MstStageStep.StepType.Senmetsu)
        {
			circle.spriteName = senmetsuIconName;
        }
        else
        {
			circle.spriteName = castleIconName;
        }
    }
}
