/*
 * Pages through the first-clear rewards of a stage's character events after a quest.
 * CharacterEventRewardView holds up to three per-character reward lists plus a completion list. It
 * activates the layout item that matches how many event characters the stage has, and shows one
 * non-null list per page while setting the matching light animator flag. The item draws the event
 * character icons, shaded or marked as cleared from the user's stage record, and renders each
 * page's title, icon and reward lines. When no page remains, the next button returns to the quest
 * result view and removes this view.
 */
using UnityEngine;
using System;
using System.Text;


[System.Serializable]
public class CharacterEventRewardViewItem
{
#region Components
    public GameObject root;
    [SerializeField]
    private GameObject character1;
    [SerializeField]
    private GameObject eventClearIcon1;
    [SerializeField]
    private GameObject character2;
    [SerializeField]
    private GameObject eventClearIcon2;
    [SerializeField]
    private GameObject character3;
    [SerializeField]
    private GameObject eventClearIcon3;
    [SerializeField]
    private UILabel characterNameLabel;
    [SerializeField]
    private UILabel rewardTitleLabal;
    [SerializeField]
    private IconSlot rewardItemIcon;
    [SerializeField]
    private UILabel otherLabel;
    [SerializeField]
    private UILabel rewardMessageLabel;
#endregion

    public void Initialize(MstStage mstStage, MstStageFirstClearReward[] eventClearRewards1, MstStageFirstClearReward[] eventClearRewards2, MstStageFirstClearReward[] eventClearRewards3, GameObject characterIconslotPrefab)
    {
        // Event stages are looked up through the event-specific finder; the record must exist,
        // since its clear flags are read below.
        UserStagesModel userStageModel = null;
        if (mstStage.mst_stage_event_id != null)
        {
            userStageModel = UserStagesModel.FindByMstStageID_Event(mstStage.id);
        }
        else
        {
            userStageModel = UserStagesModel.FindByMstStageID(mstStage.id);
        }

        if (mstStage.mst_stage_character_event1_id != null)
        {
            // A null reward list means nothing is granted for this character now, so its icon is
            // shaded if not yet cleared and gets the clear mark if already cleared; a non-null
            // list leaves the icon unshaded and unmarked.
            RecreateCharaIcon(character1, mstStage.mst_stage_character_event1_id, (!userStageModel.character_event1_cleared && eventClearRewards1 == null), characterIconslotPrefab);
            eventClearIcon1.SetActive(userStageModel.character_event1_cleared && eventClearRewards1 == null);
        }
        if (mstStage.mst_stage_character_event2_id != null)
        {
            RecreateCharaIcon(character2, mstStage.mst_stage_character_event2_id, (!userStageModel.character_event2_cleared && eventClearRewards2 == null), characterIconslotPrefab);
            eventClearIcon2.SetActive(userStageModel.character_event2_cleared && eventClearRewards2 == null);
        }
        if (mstStage.mst_stage_character_event3_id != null)
        {
            RecreateCharaIcon(character3, mstStage.mst_stage_character_event3_id, (!userStageModel.character_event3_cleared && eventClearRewards3 == null), characterIconslotPrefab);
            eventClearIcon3.SetActive(userStageModel.character_event3_cleared && eventClearRewards3 == null);
        }
    }

    /// <summary>
    /// Destroys any icon already under the parent before adding a new one, so repeated calls don't
    /// stack icons; a null event id leaves the slot empty.
    /// </summary>
    void RecreateCharaIcon(GameObject parent, int? eventID, bool shaded, GameObject characterIconslotPrefab)
    {
        CharacterIconSlot characterIconSlot = parent.GetComponentInChildren<CharacterIconSlot>();
        if (characterIconSlot != null) UnityEngine.Object.Destroy(characterIconSlot.gameObject);


        if (eventID == null)
        {
            return;
        }
        Character character = GetEventCharacter((int)eventID);


        characterIconSlot = NGUITools.AddChild(parent, characterIconslotPrefab).GetComponent<CharacterIconSlot>();
        characterIconSlot.iconSlotMode = CharacterIconSlot.IconSlotMode.Menu;
        characterIconSlot.isLeftTopIconsAppear = false;
        characterIconSlot.isLeftBottomIconAppear = false;
        characterIconSlot.isRightTopIconAppear = false;
        characterIconSlot.isRightBottomIconAppear = false;
        characterIconSlot.character = character;
        characterIconSlot.isShaded = shaded;
        
    }

    /// <summary>
    /// Builds the character from the first entry of the event's character group, so the group must
    /// have at least one member.
    /// </summary>
    Character GetEventCharacter(int eventID)
    {
        MstStageCharacterEvent characterEvent = MstStageCharacterEvent.FindByID(eventID);
        MstCharacter[] group = MstCharacter.FindByGroupID((int)characterEvent.mst_character_group_id);
        return new Character(group[0]);
    }


    /// <summary>
    /// A currentRewardIndex of 1 to 3 selects that event's character for the name label; any other
    /// value, such as 4 for the completion page, leaves it null and shows the general title.
    /// </summary>
    public void UpdateRewardView(MstStageFirstClearReward[] rewards, int currentRewardIndex, MstStage mstStage)
    {
        Character character = null;
        switch (currentRewardIndex)
        {
            case 1:
                character = GetEventCharacter((int)mstStage.mst_stage_character_event1_id);
                break;
            case 2:
                character = GetEventCharacter((int)mstStage.mst_stage_character_event2_id);
                break;
            case 3:
                character = GetEventCharacter((int)mstStage.mst_stage_character_event3_id);
                break;


        }
        if (character == null)
        {
            characterNameLabel.gameObject.SetActive(false);
            rewardTitleLabal.text = Localization.Get(LocalizationKey.CharacterEventRewardTitleAll);
        }
        else
        {
            characterNameLabel.gameObject.SetActive(true);
            characterNameLabel.text = character.name;
            rewardTitleLabal.text = Localization.Get(LocalizationKey.CharacterEventRewardTitle);
        }

        StringBuilder builder = new StringBuilder();

        int rewardCount = 0;
        // Each recognised reward adds a line to the message and overwrites the single icon, so the
        // icon ends up showing the last recognised reward. Example: an item followed by zeni gives
        // two lines, the zeni icon and a visible other label. Entries with no character, item,
        // zeni or diamond are skipped and not counted.
        foreach (var reward in rewards)
        {
            if (reward.mst_character_id != null)
            {
                var mstCharacter = MstCharacter.FindByID((int)reward.mst_character_id);
                if (mstCharacter != null)
                {
					UserCharacterModel tempModel = UserCharacterModel.CreateCharacterForMstCharacter(mstCharacter);
					// The temporary model takes the reward's level when one is set.
					if (reward.character_level != null)
						tempModel.level = reward.character_level.Value;
					rewardItemIcon.iconType = IconSlot.IconType.Character;
					rewardItemIcon.character = new Character(tempModel);
                }
                else
                {
                    rewardItemIcon.gameObject.SetActive(false);
                }


                if (reward.count != null)
                {
                    // With a count the line reads name, x, count; a missing master record leaves
                    // the name empty.
                    builder.AppendLine((mstCharacter != null ? mstCharacter.name : string.Empty) + "x" + reward.count);
                }
                else
                {
                    builder.AppendLine(mstCharacter != null ? mstCharacter.name : string.Empty);
                }
                rewardCount++;
            }
            else if (reward.mst_item_id != null)
            {
                var item = MstItem.FindByID((int)reward.mst_item_id);
                if (item != null)
                {
                    rewardItemIcon.iconType = IconSlot.IconType.Item;
                    rewardItemIcon.item = item;
                }
                else
                {
                    rewardItemIcon.gameObject.SetActive(false);
                }


                if (reward.count != null)
                {
                    builder.AppendLine((item != null ? item.name : string.Empty) + "x" + reward.count);
                }
                else
                {
                    builder.AppendLine(item != null ? item.name : string.Empty);
                }
                rewardCount++;

            }
            else if (reward.zeni != null)
            {
                rewardItemIcon.iconType = IconSlot.IconType.Zeni;
                builder.AppendLine(Localization.Format(LocalizationKey.Zeni) + "x" + reward.zeni);
                rewardCount++;
            }
            else if (reward.diamond != null)
            {
                rewardItemIcon.iconType = IconSlot.IconType.Diamond;
                builder.AppendLine(Localization.Format(LocalizationKey.Diamond) + "x" + reward.diamond);
                rewardCount++;
            }
        }

        // The other label signals that there are more rewards than the one icon shows.
        if (rewardCount > 1)
        {
            otherLabel.gameObject.SetActive(true);
        }
        else
        {
            otherLabel.gameObject.SetActive(false);
        }

        rewardMessageLabel.text = builder.ToString();



    }




}

public class CharacterEventRewardView : NavigationView
{
	/// <summary>
	/// Indexes 0 to 2 hold the per-character lists; a null slot is skipped when paging.
	/// </summary>
	MstStageFirstClearReward[][] eventClearRewards = new MstStageFirstClearReward[3][];
	MstStageFirstClearReward[] eventCompleteRewards;
	MstStage mstStage;

	public ResultSceneGUIController guiController;
	[SerializeField]
	private CharacterEventRewardViewItem[] items = new CharacterEventRewardViewItem[3];

	[SerializeField]
	private GameObject characterIconslotPrefab;
	[SerializeField]
	private Animator lightAnimator;

	/// <summary>
	/// Indexed by currentRewardIndex minus one, so page 4, the completion page, uses Complete.
	/// </summary>
	string[] animatorFlagName = {"Character1", "Character2", "Character3", "Complete"};
	private int eventCharacterCount;
	/// <summary>
	/// 1-based number of the page shown; 0 before the first page.
	/// </summary>
	private int currentRewardIndex;
	private bool showCompleteReward = false;
	private bool doFirstAnimation = false;

	public void Initialize(MstStage mstStage, MstStageFirstClearReward[] eventClearRewards1, MstStageFirstClearReward[] eventClearRewards2, MstStageFirstClearReward[] eventClearRewards3, MstStageFirstClearReward[] eventCompleteRewards)
	{
        this.mstStage = mstStage;
		eventClearRewards [0] = eventClearRewards1;
		eventClearRewards [1] = eventClearRewards2;
		eventClearRewards [2] = eventClearRewards3;
		this.eventCompleteRewards = eventCompleteRewards;

		// The highest event id that is set decides the count; example: ids 1 and 2 set and 3 null
		// give 2.
		if (mstStage.mst_stage_character_event3_id != null)
		{
			eventCharacterCount = 3;
		}
		else if (mstStage.mst_stage_character_event2_id != null)
		{
			eventCharacterCount = 2;
		}
		else
		{
			eventCharacterCount = 1;
		}

		// Only one layout item is active, the one at the count minus one, and only that item is
		// initialized and updated.
		for (int i = 0; i < items.Length; i++) {
            items[i].root.SetActive (i == eventCharacterCount - 1);
		}
		items [eventCharacterCount - 1].Initialize (mstStage, eventClearRewards1, eventClearRewards2, eventClearRewards3, characterIconslotPrefab);
        
        // Shows the first non-null page right away; its result is ignored here, so the view closes
        // only through the next button.
        NextRewardView();

    }
    
	public void OnClickNextButton()
	{
        TryNextPage();
	}

    /// <summary>
    /// Returns to the quest result view and removes this view once no page is left.
    /// </summary>
    void TryNextPage()
    {
        if (!NextRewardView())
        {
            guiController.ShowQuestResultView();
            Remove();
        }
    }

    /// <summary>
    /// Advances to the next non-null per-character list, then to the completion list once, and
    /// returns false when both are used up. Example: lists null, A, null with completion C show A
    /// as page 2, then C as page 4, then return false.
    /// </summary>
    bool NextRewardView()
    {
        while(currentRewardIndex < eventClearRewards.Length)
        {
            // Incremented before the check, so the index moves past skipped null slots and matches
            // both the animator flag and the event number.
            currentRewardIndex ++;
            if(eventClearRewards[currentRewardIndex-1] != null)
            {
                // Clears every page flag so that only the new page's flag ends up set by
                // UpdateRewardView.
                foreach(var flagName in animatorFlagName)
                {
                    if(lightAnimator.GetBool(flagName))
                    {
                        lightAnimator.SetBool(flagName, false);
                    }
                }
                UpdateRewardView(eventClearRewards[currentRewardIndex - 1]);
                return true;
            }
        }

        // The showCompleteReward flag keeps the completion page from being shown twice; the
        // increment moves the index to 4.
        if(eventCompleteRewards != null && !showCompleteReward)
        {
            currentRewardIndex ++;
            showCompleteReward = true;
            UpdateRewardView(eventCompleteRewards);
            return true;
        }
        return false;
    }



	/// <summary>
	/// FirstAnimation is true only for the first page shown and false for every later page.
	/// </summary>
	void UpdateRewardView(MstStageFirstClearReward[] rewards)
	{
        if (!doFirstAnimation)
        {
			lightAnimator.SetBool("FirstAnimation", true);
        }else
        {
			lightAnimator.SetBool("FirstAnimation", false);
        }
		lightAnimator.SetBool(animatorFlagName[currentRewardIndex - 1], true);

		items [eventCharacterCount - 1].UpdateRewardView(rewards, currentRewardIndex, mstStage);

		if (!doFirstAnimation)
		{
			doFirstAnimation = true;
		}
	}
}
