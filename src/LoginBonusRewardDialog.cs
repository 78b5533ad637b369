/*
 * Fills the reward-details dialog that LoginBonusItem opens. The embedded bonusItem shows the
 * first reward's icon, and a label lists every reward on its own line. Initialize and
 * Initialize_Campaign do the same work for the two reward array kinds.
 */
using UnityEngine;
using ixbevel.data.model;

public class LoginBonusRewardDialog : NavigationView
{
	[SerializeField]
	private LoginBonusItem bonusItem;

	[SerializeField]
	private UILabel loginBonusItemLabel;

	public void Initialize(MstLoginReward[] reward)
	{
		// bonusItem gets the full array, so its extra label appears when there are two or more
		// rewards.
		bonusItem.Initialize( reward );

		// Each reward adds one MultiItemsContent line. Character rewards are named by the
		// character and counted by count; the others are checked as diamond, item, friend point,
		// then zeni. A reward that matches no branch adds no text but still gets its separator,
		// leaving an empty line.
		string multiItemString = string.Empty;
		for (int i = 0; i < reward.Length; i++)
		{
			if( reward [i].mst_character_id != null )
			{
				Character chara = new Character(MstCharacter.FindByID(reward [i].mst_character_id.Value));
				if (chara != null)
				{
					multiItemString += Localization.Format(LocalizationKey.MultiItemsContent, chara.name, reward [i].count);
				}
			}
			else
			{
				if (reward [i].diamond != null )
				{
					//ダイアモンドにセット
					multiItemString += Localization.Format(LocalizationKey.MultiItemsContent, Localization.Get(LocalizationKey.Diamond), reward [i].diamond.Value);

				}
				else if ( reward [i].mst_item_id != null )
				{
					MstItem mi = MstItem.FindByID ( reward [i].mst_item_id.Value );
					//アイテム名にセット

					multiItemString += Localization.Format ( LocalizationKey.MultiItemsContent, mi.name, reward [ i ].count.Value );
				}
				else if ( reward [i].friend_point != null )
				{
					multiItemString += Localization.Format(LocalizationKey.MultiItemsContent, Localization.Get(LocalizationKey.FriendPoint), reward [i].friend_point.Value);
				}
				else if ( reward [i].zeni != null )
				{
					multiItemString += Localization.Format(LocalizationKey.MultiItemsContent, Localization.Get(LocalizationKey.Zeni), reward [i].zeni.Value);
				}
			}
			
			// A newline goes only between entries, so three rewards give two newlines and no
			// trailing break.
			if ( i < reward.Length - 1 )
			{
				multiItemString += "\n";
			}
		}

		loginBonusItemLabel.text = multiItemString;
	}

	/// <summary>
	/// Mirrors Initialize step for step for campaign rewards, including the bonusItem call that
	/// sets that item's isCampaign flag.
	/// </summary>
	public void Initialize_Campaign(MstCampaignLoginRewards[] reward)
	{
		bonusItem.Initialize_Campaign (reward);
		
		string multiItemString = string.Empty;
		for (int i = 0; i < reward.Length; i++)
		{
			if( reward [i].mst_character_id != null )
			{
				Character chara = new Character(MstCharacter.FindByID(reward [i].mst_character_id.Value));
				if (chara != null)
				{
					multiItemString += Localization.Format(LocalizationKey.MultiItemsContent, chara.name, reward [i].count);
				}
			}
			else
			{
				if (reward [i].diamond != null )
				{
					//ダイアモンドにセット
					multiItemString += Localization.Format(LocalizationKey.MultiItemsContent, Localization.Get(LocalizationKey.Diamond), reward [i].diamond.Value);
				}
				else if ( reward [i].mst_item_id != null )
				{
					MstItem mi = MstItem.FindByID ( reward [i].mst_item_id.Value );
					//アイテム名にセット
					
					multiItemString += Localization.Format ( LocalizationKey.MultiItemsContent, mi.name, reward [ i ].count.Value );
				}
				else if ( reward [i].friend_point != null )
				{
					multiItemString += Localization.Format(LocalizationKey.MultiItemsContent, Localization.Get(LocalizationKey.FriendPoint), reward [i].friend_point.Value);
				}
				else if ( reward [i].zeni != null )
				{
					multiItemString += Localization.Format(LocalizationKey.MultiItemsContent, Localization.Get(LocalizationKey.Zeni), reward [i].zeni.Value);
				}
			}
			
			if ( i < reward.Length - 1 )
			{
				multiItemString += "\n";
			}
		}
		
		loginBonusItemLabel.text = multiItemString;
	}

	public void OnClickOkButton()
	{
		Remove ();
	}

}
