/*
 * Fills one reward row. It creates an icon slot, then sets the slot type, the name label and the
 * count label from whichever reward field is set, checked in the order character, item, zeni,
 * diamond, friend points.
 */
using UnityEngine;

public class MatchRankUpRewardItem : ViewController
{
	[SerializeField]
	private GameObject rewardItemContainer;
	
	[SerializeField]
	private Prefab iconSlotPrefab;
	
	[SerializeField]
	private UILabel rewardNameLabel;
	
	[SerializeField]
	private UILabel rewardCountLabel;

	public void Initialize(RankUpRewardModel reward, MonoBehaviour coroutineRunnner)
	{
		// A null reward leaves the row empty, without even an icon slot.
		if(reward == null)
		{
			return;
		}

		IconSlot iconSlot = this.InstantiateView (rewardItemContainer, this.iconSlotPrefab.gameObject) as IconSlot;
		if(reward.mstCharacter != null)
		{
			iconSlot.iconType = IconSlot.IconType.Character;
			// Icon loading runs as a coroutine on the passed MonoBehaviour rather than on this
			// row.
			iconSlot.characterIconSlot.LoadIconForDeactive(coroutineRunnner, new Character(reward.mstCharacter));
			iconSlot.characterIconSlot.SetSimpleIconView (false);
			
			rewardNameLabel.text = reward.mstCharacter.name;
			// The count label is hidden when count is null or not positive; for example, count 3
			// shows x3.
			if (reward.count != null && reward.count > 0)
			{
				rewardCountLabel.text = "x" + reward.count;
			}
			else
			{
				rewardCountLabel.gameObject.SetActive(false);
			}
		}
		else if(reward.mstItem != null)
		{
			iconSlot.iconType = IconSlot.IconType.Item;
			iconSlot.item = reward.mstItem;
			
			rewardNameLabel.text = reward.mstItem.name;
			if (reward.count != null && reward.count > 0)
			{
				rewardCountLabel.text = "x" + reward.count;
			}
			else
			{
				rewardCountLabel.gameObject.SetActive(false);
			}
		}
		else if(reward.zeni != null && reward.zeni > 0)
		{
			iconSlot.iconType = IconSlot.IconType.Zeni;
			rewardNameLabel.text = Localization.Format(LocalizationKey.Zeni, new object[]{});
			rewardCountLabel.text = "x" + reward.zeni;
		}
		else if(reward.diamond != null && reward.diamond > 0)
		{
			iconSlot.iconType = IconSlot.IconType.Diamond;
			rewardNameLabel.text = Localization.Format(LocalizationKey.Diamond, new object[]{});
			rewardCountLabel.text = "x" + reward.diamond;
		}
		else if(reward.friend_point != null && reward.friend_point > 0)
		{
			iconSlot.iconType = IconSlot.IconType.FriendPoint;
			rewardNameLabel.text = Localization.Format(LocalizationKey.FriendPoint, new object[]{});
			rewardCountLabel.text = "x" + reward.friend_point;
		}
	}
}
