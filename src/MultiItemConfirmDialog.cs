/*
 * Shows the bonus reward confirmation. For each reward it adds a BonusRewardItem cell to the grid
 * and appends a text line describing it, then lays out the grid and fills the labels. The OK
 * button closes the view. A null or empty array returns before anything is set.
 */
using UnityEngine;

public class MultiItemConfirmDialog : NavigationView 
{
	[SerializeField] private UILabel	titleLabel;
	[SerializeField] private UILabel	rewardDescriptionLabel;
	[SerializeField] private UILabel	rewardNameLabel;
	[SerializeField] private UILabel	rewardDescriptionSecondLabel;

	[SerializeField] private UIScrollView	rewardListSrcollView;
	[SerializeField] private UIGrid	rewardListGrid;
	[SerializeField] private Prefab	bonusRewardItemPrefab;
	

	public void Initialize(BonusRewardModel[] rewards)
	{
		if (rewards == null || rewards.Length <= 0) 
		{
			return;
		}
		titleLabel.text = Localization.Format(LocalizationKey.SoulResonanceBonusReward);

		string rewardNameText = string.Empty;
		// Counts the rewards handled so far, so a separator goes between lines and not after the
		// last one; three rewards give two line breaks.
		int roopCount = 0;
		foreach (BonusRewardModel reward in rewards) 
		{
			roopCount++;

			var bonusRewardItem = (BonusRewardItem)InstantiateView(rewardListGrid.gameObject, bonusRewardItemPrefab.gameObject);
			bonusRewardItem.Initialize(reward);


			var bonusCharacter = reward.mstCharacter;
			var bonusItem = reward.mstItem;

			if (bonusCharacter != null)
			{
				// A positive count is shown through the MultiItemsContent format with name and
				// count, while a missing or zero count shows the bare name.
				if (reward.count != null && reward.count > 0) 
				{
					rewardNameText += Localization.Format(LocalizationKey.MultiItemsContent, bonusCharacter.name, reward.count);
				} 
				else 
				{
					rewardNameText += bonusCharacter.name;
				}
			}
			else if (bonusItem != null)
			{
				if (reward.count != null && reward.count > 0) 
				{
					rewardNameText += Localization.Format(LocalizationKey.MultiItemsContent, bonusItem.name, reward.count);
				} 
				else 
				{
					rewardNameText += bonusItem.name;
				}
			}
			else if (reward.zeni != null && reward.zeni > 0)
			{
				rewardNameText += Localization.Format(LocalizationKey.MultiItemsContent, Localization.Format(LocalizationKey.Zeni), reward.zeni);
			}
			else if (reward.diamond != null && reward.diamond > 0)
			{
				rewardNameText += Localization.Format(LocalizationKey.MultiItemsContent, Localization.Format(LocalizationKey.Diamond), reward.diamond);
			}

			// A reward with no character, item, zeni or diamond adds no text but still gets its
			// separator, which leaves an empty line.
			if (roopCount < rewards.Length) 
			{
				rewardNameText += "\n";
			}
		}//foreach
		// Called once after every cell exists, so the grid positions them all together.
		rewardListGrid.Reposition();
		rewardDescriptionLabel.text = Localization.Format(LocalizationKey.SoulResonanceBonusRewardDescription);
		rewardNameLabel.text = rewardNameText;
		rewardDescriptionSecondLabel.text = Localization.Format(LocalizationKey.SoulResonanceBonusRewardDescriptionSecond);
	}

	public void OnClickOKButton()
	{
		Remove();
	}
}
