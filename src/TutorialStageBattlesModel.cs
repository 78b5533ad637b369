/// <summary>
/// The tutorial's stage battle: its stage and steps come from TutorialParameter instead of the
/// master data, so they are held here rather than looked up by mst_stage_id.
/// </summary>
public class TutorialStageBattlesModel : UserStageBattlesModel
{
	private MstStage tutorialMstStage;
	private MstStageStep[] tutorialMstStageSteps;

	public void Initialize(MstStage mstStage, MstStageStep[] mstStageSteps, StepsModel steps)
	{
		tutorialMstStage = mstStage;
		tutorialMstStageSteps = mstStageSteps;
		this.steps = steps;
		mst_stage_id = mstStage.id;
	}

	public override MstStage mstStage
	{
		get { return tutorialMstStage; }
	}

	public override MstStageStep[] mstStageSteps
	{
		get { return tutorialMstStageSteps; }
	}
}
