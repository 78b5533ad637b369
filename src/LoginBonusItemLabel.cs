/*
 * Builds one text line for a single regular or campaign reward and writes it to the label, using
 * the MultiItemsContent format with a name and an amount. Diamonds, friend points and zeni use a
 * localized name and their own value. Items use the master item name and the reward count.
 */
using UnityEngine;
using ixbevel.data.model;

public class LoginBonusItemLabel : ViewController
{
	[SerializeField]
	private UILabel loginBonusItemLabel;
	
	/// <summary>
	/// Character rewards match no branch below, so this keeps whatever it held before and the label
	/// gets that. LoginNextDayBonusItem sends character rewards to LoginBonusCharacter instead.
	/// </summary>
	private string rewardItemString;

	public void Initialize( MstLoginReward reward )
	{
		if ( reward.diamond != null )
		{
			rewardItemString = Localization.Format(LocalizationKey.MultiItemsContent, Localization.Get(LocalizationKey.Diamond), reward.diamond.Value );
		}
		else if ( reward.mst_item_id != null )
		{
			MstItem mstItem = MstItem.FindByID (reward.mst_item_id.Value);
			rewardItemString = Localization.Format(LocalizationKey.MultiItemsContent, mstItem.name, reward.count.Value);
		}
		else if( reward.friend_point != null )
		{
			rewardItemString = Localization.Format(LocalizationKey.MultiItemsContent, Localization.Get(LocalizationKey.FriendPoint), reward.friend_point.Value );
		}else if( reward.zeni != null )
		{
			rewardItemString = Localization.Format(LocalizationKey.MultiItemsContent, Localization.Get(LocalizationKey.Zeni), reward.zeni.Value );
		}

		loginBonusItemLabel.text = rewardItemString;
	}

	public void Initialize_Campaign( MstCampaignLoginRewards reward )
	{
		if ( reward.diamond != null )
		{
			rewardItemString = Localization.Format(LocalizationKey.MultiItemsContent, Localization.Get(LocalizationKey.Diamond), reward.diamond.Value );
		}
		else if ( reward.mst_item_id != null )
		{
			MstItem mstItem = MstItem.FindByID (reward.mst_item_id.Value);
			rewardItemString = Localization.Format(LocalizationKey.MultiItemsContent, mstItem.name, reward.count.Value);
		}
		else if( reward.friend_point != null )
		{
			rewardItemString = Localization.Format(LocalizationKey.MultiItemsContent, Localization.Get(LocalizationKey.FriendPoint), reward.friend_point.Value );
		}else if( reward.zeni != null )
		{
			rewardItemString = Localization.Format(LocalizationKey.MultiItemsContent, Localization.Get(LocalizationKey.Zeni), reward.zeni.Value );
		}

		loginBonusItemLabel.text = rewardItemString;
	}
}
