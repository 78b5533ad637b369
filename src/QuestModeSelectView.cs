/*
 * Drives the quest mode menu, switching among a solo panel, a multiplayer mode panel and a
 * multiplayer stage panel. ChangeState sets questMode, multiModeCategory and, for the stage panel,
 * roomMode for each state, and toggles the panels, the solo and multi tab buttons and the back
 * buttons. Initialize starts in solo mode and refreshes the campaign balloons. It then replays a
 * saved step from GameController.questSelectNavigator, so returning from a battle can reopen the
 * earlier path. Story, event and party-join choices are passed out through the public actions.
 */
using UnityEngine;

public class QuestModeSelectView : MenuNavigationView
{
	/// <summary>
	/// The three panels of this menu; selectionState holds the one currently shown.
	/// </summary>
	private enum SelectionState
	{
		SoloMode,
		MultiModeSelect,
		MultiStageSelect
	}

	/// <summary>
	/// Animator trigger that reveals the back button title. ChangeState passes the same text as a
	/// literal rather than through this constant.
	/// </summary>
	private const string SHOW_BACK_BUTTON_TRIGGER_NAME = "ShowBackButtonTitle";

	public MenuSceneGUIController guiController;

	[SerializeField]
	private GameObject questModeSelectView;

	[SerializeField]
	private GameObject multiModeView;

	[SerializeField]
	private GameObject multiModeSelectView;

	[SerializeField]
	private UIButton soloButtonSmall;

	[SerializeField]
	private UIButton soloButtonLarge;

	[SerializeField]
	private UIButton multiButtonSmall;

	[SerializeField]
	private UIButton multiButtonLarge;

	[SerializeField]
	private CampaignBalloonController campainBalloonSolo;

	[SerializeField]
	private CampaignBalloonController campainBalloonMulti;

	[SerializeField]
	private CampaignBalloonController eventCampainBalloonSolo;

	[SerializeField]
	private CampaignBalloonController eventCampainBalloonMulti;

	[SerializeField]
	private CampaignBalloonController tabCampainBalloonSoloSmall;

	[SerializeField]
	private CampaignBalloonController tabCampainBalloonMultiSmall;

	[SerializeField]
	private CampaignBalloonController tabCampainBalloonSoloLarge;

	[SerializeField]
	private CampaignBalloonController tabCampainBalloonMultiLarge;

	[SerializeField]
	private UIWidget backButtonOnly;

	[SerializeField]
	private UIWidget backButtonMulti;

	[SerializeField]
	private Animator backButtonAnimator;

	public QuestMode questMode;

	private SelectionState selectionState;

	public MultiPlayController.Mode multiModeCategory;

	public RoomMode roomMode;

	public System.Action onClickStoryQuestButton;

	public System.Action onClickPartyJoinQuestButton;

	public System.Action onClickEventQuestButton;

	/// <summary>
	/// Each state writes the mode fields it implies. SoloMode and MultiModeSelect leave roomMode as
	/// it was, and MultiStageSelect does not change the tab buttons.
	/// </summary>
	private void ChangeState(SelectionState state)
	{
		selectionState = state;
		if (selectionState == SelectionState.SoloMode)
		{
			questMode = QuestMode.Solo;
			multiModeCategory = MultiPlayController.Mode.Invalid;
			// The two back buttons are switched by alpha while their objects stay active.
			backButtonOnly.alpha = 1f;
			backButtonMulti.alpha = 0f;
			questModeSelectView.SetActive(value: true);
			multiModeView.SetActive(value: false);
			multiModeSelectView.SetActive(value: false);
			soloButtonSmall.gameObject.SetActive(value: false);
			soloButtonLarge.gameObject.SetActive(value: true);
			multiButtonSmall.gameObject.SetActive(value: true);
			multiButtonLarge.gameObject.SetActive(value: false);
		}
		else if (selectionState == SelectionState.MultiModeSelect)
		{
			multiModeCategory = MultiPlayController.Mode.VsCpu;
			questMode = QuestMode.Multi;
			backButtonOnly.alpha = 1f;
			backButtonMulti.alpha = 0f;
			questModeSelectView.SetActive(value: false);
			multiModeView.SetActive(value: true);
			multiModeSelectView.SetActive(value: false);
			soloButtonSmall.gameObject.SetActive(value: true);
			soloButtonLarge.gameObject.SetActive(value: false);
			multiButtonSmall.gameObject.SetActive(value: false);
			multiButtonLarge.gameObject.SetActive(value: true);
		}
		else if (selectionState == SelectionState.MultiStageSelect)
		{
			roomMode = RoomMode.New;
			multiModeCategory = MultiPlayController.Mode.VsCpu;
			questMode = QuestMode.Multi;
			backButtonOnly.alpha = 0f;
			backButtonMulti.alpha = 1f;
			// The trigger fires on every entry to this state.
			backButtonAnimator.SetTrigger("ShowBackButtonTitle");
			questModeSelectView.SetActive(value: false);
			multiModeView.SetActive(value: false);
			multiModeSelectView.SetActive(value: true);
		}
	}

	public void Initialize(MenuSceneGUIController guiController)
	{
		this.guiController = guiController;
		questMode = QuestMode.Solo;
		ChangeState(SelectionState.SoloMode);
		// The solo and multi balloons are each refreshed twice, first for ActionPointDown with
		// setBaloonActive true and then for SpecialSkillLevelRateUp with it false.
		CampaignUtil.UpdateBalloonVisualForCommon(campainBalloonSolo, CampaignUtil.CampaignKind.ActionPointDown, setBaloonActive: true);
		CampaignUtil.UpdateBalloonVisualForCommon(campainBalloonSolo, CampaignUtil.CampaignKind.SpecialSkillLevelRateUp, setBaloonActive: false);
		CampaignUtil.UpdateBalloonVisualForCommon(campainBalloonMulti, CampaignUtil.CampaignKind.ActionPointDown, setBaloonActive: true);
		CampaignUtil.UpdateBalloonVisualForCommon(campainBalloonMulti, CampaignUtil.CampaignKind.SpecialSkillLevelRateUp, setBaloonActive: false);
		CampaignUtil.UpdateBalloonVisualForCommon(eventCampainBalloonSolo, CampaignUtil.CampaignKind.DailyEventOpen, setBaloonActive: true);
		CampaignUtil.UpdateBalloonVisualForCommon(eventCampainBalloonMulti, CampaignUtil.CampaignKind.DailyEventOpen, setBaloonActive: true);
		CampaignUtil.UpdateBalloonVisualForCommon(tabCampainBalloonSoloSmall, CampaignUtil.CampaignKind.FriendPointUpSoloStageHelper, setBaloonActive: true);
		CampaignUtil.UpdateBalloonVisualForCommon(tabCampainBalloonSoloLarge, CampaignUtil.CampaignKind.FriendPointUpSoloStageHelper, setBaloonActive: true);
		CampaignUtil.UpdateBalloonVisualForCommon(tabCampainBalloonMultiSmall, CampaignUtil.CampaignKind.FriendPointUpMultiStageGuest, setBaloonActive: true);
		CampaignUtil.UpdateBalloonVisualForCommon(tabCampainBalloonMultiLarge, CampaignUtil.CampaignKind.FriendPointUpMultiStageGuest, setBaloonActive: true);
		// When VerifyCanGetCharacter returns false, the replay below clears the saved history
		// instead of restoring a step.
		bool characterMaxOverflow = !guiController.VerifyCanGetCharacter();
		ReloadViewAfterBattle(characterMaxOverflow);
	}

	public void OnClickStoryButton()
	{
		if (onClickStoryQuestButton != null)
		{
			onClickStoryQuestButton();
		}
	}

	public void OnClickEventButton()
	{
		if (onClickEventQuestButton != null)
		{
			onClickEventQuestButton();
		}
	}

	public void OnClickSoloButton()
	{
		ChangeState(SelectionState.SoloMode);
	}

	/// <summary>
	/// The back button goes from the stage panel to the multiplayer mode panel, not to solo.
	/// </summary>
	public void OnClickBackButton()
	{
		ChangeState(SelectionState.MultiModeSelect);
	}

	public void OnClickMultiButton()
	{
		ChangeState(SelectionState.MultiModeSelect);
	}

	public void OnClickPlayerRecruitButton()
	{
		ChangeState(SelectionState.MultiStageSelect);
	}

	public void OnClickPartyJoinButton()
	{
		// roomMode is set before the callback runs, so a handler that reads it sees Join.
		roomMode = RoomMode.Join;
		if (onClickPartyJoinQuestButton != null)
		{
			onClickPartyJoinQuestButton();
		}
	}

	public void OnClickHelpButton()
	{
		System.Action<ViewController> backButtonTapped = delegate(ViewController vc)
		{
			Object.Destroy(vc.gameObject);
		};
		guiController.ShowHelpView(HelpUrlList.Quest, null, backButtonTapped);
	}

	/// <summary>
	/// Returns when there is no navigator or no history. When the character limit is exceeded it
	/// clears all history. Otherwise it extracts the QuestModeSelectView step, restores its panels,
	/// replays its button, and removes the step.
	/// </summary>
	private void ReloadViewAfterBattle(bool characterMaxOverflow)
	{
		QuestSelectNavigator questSelectNavigator = SingletonMonoBehaviour<GameController>.Instance.questSelectNavigator;
		if (questSelectNavigator == null || !questSelectNavigator.hasHistory)
		{
			return;
		}
		if (characterMaxOverflow)
		{
			SingletonMonoBehaviour<GameController>.Instance.questSelectNavigator.Clear();
			return;
		}
		QuestSelectStep questSelectStep = questSelectNavigator.Extract(QuestSelectStep.SelectStep.QuestModeSelectView);
		if (questSelectStep == null)
		{
			return;
		}
		// A Multi step passes through MultiModeSelect first, and a New room goes on to
		// MultiStageSelect. A Solo step keeps the solo state that Initialize set.
		if (questSelectStep.questMode == QuestMode.Multi)
		{
			ChangeState(SelectionState.MultiModeSelect);
			if (questSelectStep.roomMode == RoomMode.New)
			{
				ChangeState(SelectionState.MultiStageSelect);
			}
		}
		// Only a New room replays the story or event button. A Multi step with roomMode Join stays
		// on the mode panel and opens nothing.
		if (questSelectStep.roomMode == RoomMode.New)
		{
			if (questSelectStep.questType == QuestSelectStep.QuestType.Story)
			{
				OnClickStoryButton();
			}
			else
			{
				OnClickEventButton();
			}
		}
		SingletonMonoBehaviour<GameController>.Instance.questSelectNavigator.Remove(questSelectStep);
	}
}
