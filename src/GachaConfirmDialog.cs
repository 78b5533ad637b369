/*
 * Confirmation dialog for a gacha draw. It lists each cost the gacha has, showing the current
 * balance and the balance after count draws. Yes and No run their callbacks and then close the
 * dialog.
 */
using System;

using UnityEngine;

public class GachaConfirmDialog : NavigationView
{
	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UITexture bannerTexture;

	[SerializeField]
	private UILabel contentLabel;
	
	public System.Action onYes;
	
	public System.Action onNo;
	
	public System.Action changeSwitchButton;
	
	public void Initialize ( UserGachaModel userGacha, int count, Texture texture )
	{
		bannerTexture.mainTexture = texture;
		var text = Localization.Get ( LocalizationKey.GachaConfirmContent );

		if ( userGacha.diamond.HasValue )
		{
			// For example, a balance of 100 with a cost of 5 and a count of 10 shows "100 → 50".
			text += ( "\n" + Localization.Format ( LocalizationKey.Diamond ) + " " + GameController.Instance.user.totalDiamond + " → " + ( GameController.Instance.user.totalDiamond - ( userGacha.diamond * count ) ) );
		}

		if ( userGacha.friend_point.HasValue )
		{
			text += ( "\n" + Localization.Format ( LocalizationKey.FriendPoint ) + " " + GameController.Instance.user.friend_point + " → " + ( GameController.Instance.user.friend_point - ( userGacha.friend_point * count ) ) );

		}

		if ( userGacha.mst_item_id.HasValue )
		{
			var items = GameController.Instance.user.items;
			var item = System.Array.Find ( items, i => ( i.mst_item_id == userGacha.mst_item_id ) );
			
			// An item the user does not own counts as zero, so the balance shown after the draw
			// can be negative.
			var itemCount = ( item != null ) ? item.item_count : 0;
			text += ( "\n" + MstItem.FindByID ( userGacha.mst_item_id.Value ).name + " " + itemCount + " → " + ( itemCount - ( userGacha.item_count * count ) ) );
		}

		titleLabel.text = userGacha.name;
		contentLabel.text = text;
	}

	public void OnClickNoButton ()
	{
		if ( onNo != null ) { onNo (); }
		base.Remove ();
	}

	public void OnClickYesButton ()
	{
		if ( onYes != null ) { onYes (); }
		base.Remove ();
	}

	public override void Remove ()
	{
		// The isDisappearing flag makes every call after the first do nothing; the click handlers
		// call base.Remove, which bypasses this override and changeSwitchButton.
		if ( isDisappearing ) { return; }

		base.Remove ();
		
		if ( changeSwitchButton != null ) { changeSwitchButton (); }
		isDisappearing = true;
	}
}
