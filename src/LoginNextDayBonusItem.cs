/*
 * Lays out one day's login-bonus row. The LoginBonusItem slot shows the first reward's icon, a
 * table gets one child per reward, and the row's own widget is resized to fit whichever is taller.
 * Character rewards become LoginBonusCharacter views, and all others become LoginBonusItemLabel
 * views. The stamp sprite, when present, shows whether the bonus was received. Initialize_Campaign
 * repeats the same steps for campaign rewards.
 */
using UnityEngine;
using ixbevel.data.model;

public class LoginNextDayBonusItem : ViewController
{
	[SerializeField]
	private UILabel nextDayBonusLabel;

	[SerializeField]
	private Prefab bonusItemNamePrefab;

	[SerializeField]
	private Prefab bonusCharacterPrefab;

	[SerializeField]
	private UITable loginBonusItemTable;

	[SerializeField]
	private LoginBonusItem loginBonusItemSlot;

	//ログインボーナスが受け取られているかどうかを示すスタンプ
	[SerializeField]
	private UISprite stampSprite;

	private UIWidget widget;
	/// <summary>
	/// Vertical margin added to the chosen content height. It is set from the slot's top anchor or
	/// from the table's position on each initialize.
	/// </summary>
	private int paddingHeight;
	
	public void Initialize( MstLoginReward[] mstLoginReward, int day, bool isGain)
	{
		loginBonusItemSlot.Initialize ( mstLoginReward );

		if (stampSprite != null) {
			if (isGain)
			{
				stampSprite.gameObject.SetActive (true);
			}
			else
			{
				stampSprite.gameObject.SetActive (false);
			}
		}

		// A day of 0 uses the next-day guide text, and any other value uses the multi-day text.
		// Both receive day as the format argument.
		if ( day == 0 )
		{
			//本日なら
			nextDayBonusLabel.text = Localization.Format(LocalizationKey.LoginBonusNextDayItemGuid, day);
		}
		else
		{
			nextDayBonusLabel.text = Localization.Format(LocalizationKey.LoginBonusMultiDayItemGuid, day);
		}

		foreach ( MstLoginReward reward in mstLoginReward )
		{
			// The character view is given count.Value, so a character reward needs a non-null
			// count.
			if ( reward.mst_character_id != null )
			{
				LoginBonusCharacter newsItem = (LoginBonusCharacter)InstantiateView(loginBonusItemTable.gameObject, bonusCharacterPrefab.gameObject);
				if (newsItem != null)
				{
					Character chara = new Character(MstCharacter.FindByID(reward.mst_character_id.Value));
					newsItem.Initialize(chara, reward.count.Value);
				}
			}
			else
			{
				LoginBonusItemLabel newsItem = (LoginBonusItemLabel)InstantiateView (loginBonusItemTable.gameObject, bonusItemNamePrefab.gameObject);
				if (newsItem != null)
				{
					newsItem.Initialize (reward);
				}
			}
		}
		
		loginBonusItemTable.Reposition();
		
		//テーブルのサイズ、位置を求める
		float itemTableHeightNum = 0;
		foreach ( Transform itemLabelTransform in loginBonusItemTable.GetChildList() )
		{
			UIWidget itemWidget = itemLabelTransform.gameObject.GetComponent<UIWidget>();
			
			if (itemWidget != null)
			{
				itemTableHeightNum += itemWidget.height;
			}

			itemTableHeightNum += loginBonusItemTable.padding.y * 2;
		}
		

		// Heights are compared as ints, so the table sum is truncated before the comparison and
		// the resize.
		int loginBonusItemSlotHeight = (int)loginBonusItemSlot.gameObject.GetComponent<UIWidget>().localSize.y;

		UIWidget parentWidget = base.gameObject.GetComponent<UIWidget>();
		if ( parentWidget != null )
		{
			// The taller content wins. With a slot of 100 and a table of 90, the slot branch runs,
			// and a top anchor absolute of -10 gives 100 + 20 = 120. With a table of 130 at
			// localPosition.y -15, the height is 130 + 30 = 160.
			if ( loginBonusItemSlotHeight >= (int)itemTableHeightNum)
			{
				paddingHeight = Mathf.Abs( loginBonusItemSlot.GetComponent<UIWidget>().topAnchor.absolute) * 2;
				parentWidget.SetDimensions(parentWidget.width, loginBonusItemSlotHeight + paddingHeight );
			}
			else
			{
				paddingHeight = (int)Mathf.Abs( loginBonusItemTable.transform.localPosition.y ) * 2;
				parentWidget.SetDimensions(parentWidget.width, (int)itemTableHeightNum + paddingHeight);
			}
		}
	}

	/// <summary>
	/// Campaign counterpart of Initialize. It differs only in calling the campaign initializers on
	/// the slot and the label views.
	/// </summary>
	public void Initialize_Campaign( MstCampaignLoginRewards[] mstCampaignLoginReward, int day, bool isGain)
	{
		loginBonusItemSlot.Initialize_Campaign ( mstCampaignLoginReward );

		if (stampSprite != null) {
			if (isGain)
			{
				stampSprite.gameObject.SetActive (true);
			}
			else
			{
				stampSprite.gameObject.SetActive (false);
			}
		}

		if ( day == 0 )
		{
			//本日なら
			nextDayBonusLabel.text = Localization.Format(LocalizationKey.LoginBonusNextDayItemGuid, day);
		}
		else
		{
			nextDayBonusLabel.text = Localization.Format(LocalizationKey.LoginBonusMultiDayItemGuid, day);
		}
		
		foreach ( MstCampaignLoginRewards reward in mstCampaignLoginReward )
		{
			if ( reward.mst_character_id != null )
			{
				LoginBonusCharacter newsItem = (LoginBonusCharacter)InstantiateView(loginBonusItemTable.gameObject, bonusCharacterPrefab.gameObject);
				if (newsItem != null)
				{
					Character chara = new Character(MstCharacter.FindByID(reward.mst_character_id.Value));
					newsItem.Initialize(chara, reward.count.Value);
				}
			}
			else
			{
				LoginBonusItemLabel newsItem = (LoginBonusItemLabel)InstantiateView (loginBonusItemTable.gameObject, bonusItemNamePrefab.gameObject);
				if (newsItem != null)
				{
					newsItem.Initialize_Campaign (reward);
				}
			}
		}
		
		loginBonusItemTable.Reposition();
		
		//テーブルのサイズ、位置を求める
		float itemTableHeightNum = 0;
		foreach ( Transform itemLabelTransform in loginBonusItemTable.GetChildList() )
		{
			UIWidget itemWidget = itemLabelTransform.gameObject.GetComponent<UIWidget>();
			
			if (itemWidget != null)
			{
				itemTableHeightNum += itemWidget.height;
			}
			
			itemTableHeightNum += loginBonusItemTable.padding.y * 2;
		}
		
		
		int loginBonusItemSlotHeight = (int)loginBonusItemSlot.gameObject.GetComponent<UIWidget>().localSize.y;
		
		UIWidget parentWidget = base.gameObject.GetComponent<UIWidget>();
		if ( parentWidget != null )
		{
			if ( loginBonusItemSlotHeight >= (int)itemTableHeightNum)
			{
				paddingHeight = Mathf.Abs( loginBonusItemSlot.GetComponent<UIWidget>().topAnchor.absolute) * 2;
				parentWidget.SetDimensions(parentWidget.width, loginBonusItemSlotHeight + paddingHeight );
			}
			else
			{
				paddingHeight = (int)Mathf.Abs( loginBonusItemTable.transform.localPosition.y ) * 2;
				parentWidget.SetDimensions(parentWidget.width, (int)itemTableHeightNum + paddingHeight);
			}
		}
	}
}
