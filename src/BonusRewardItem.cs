/*
 * Fills one reward cell. A character reward gets a character icon in the character container.
 * Anything else gets an icon slot in the item container, whose type is chosen in the order item,
 * zeni, diamond. Only one of the two containers is left active.
 */
using UnityEngine;

public class BonusRewardItem : ViewController 
{
	[SerializeField] private GameObject		bonusItemContainer;
	[SerializeField] private GameObject		bonusCharacterContainer;
	[SerializeField] private IconSlot		bonusCharacterIconSlotPrefab;

	public void Initialize(BonusRewardModel reward)
	{
		if (reward == null) 
		{
			return;
		}

		var mstCharacter = reward.mstCharacter;
		var mstItem = reward.mstItem;

		if (mstCharacter != null)
		{
			bonusCharacterContainer.SetActive(true);
			bonusItemContainer.SetActive(false);

			var characterIconSlot = (IconSlot)InstantiateView(bonusCharacterContainer, bonusCharacterIconSlotPrefab.gameObject);
			characterIconSlot.iconType = IconSlot.IconType.Character;
			characterIconSlot.character = new Character(mstCharacter);
		}
		else
		{
			bonusCharacterContainer.SetActive(false);
			bonusItemContainer.SetActive(true);

			var itemIconSlot = (IconSlot)InstantiateView(bonusItemContainer, bonusCharacterIconSlotPrefab.gameObject);
			// If none of item, zeni or diamond is set, the slot keeps whatever icon type it was
			// created with.
			if (mstItem != null)
			{
				itemIconSlot.iconType = IconSlot.IconType.Item;
				itemIconSlot.item = mstItem;
			}
			else if (reward.zeni != null && reward.zeni > 0)
			{
				itemIconSlot.iconType = IconSlot.IconType.Zeni;
			}
			else if (reward.diamond != null && reward.diamond > 0)
			{
				itemIconSlot.iconType = IconSlot.IconType.Diamond;
			}
		}
	}
}
