/*
 * Shows one in-app product as a row in a scrolling list and reports a tap back to the code that
 * built it. Initialize stores the product and the callback. It links the row's drag handler to the
 * parent scroll view, so drags on the row scroll the list. It then fills the labels and shows or
 * hides the campaign balloon.
 */
using UnityEngine;

public class DiamondPurchaseButton : ViewController 
{
	[SerializeField] private UILabel itemNameLabel;
	[SerializeField] private UILabel itemPriceLabel;
	[SerializeField] private CampaignBalloonController campainBalloon;
	
	private UIScrollView _parentScrollView;
	public UIScrollView parentScrollView
	{
		get
		{
			return _parentScrollView;
		}
		set
		{
			// Setting this property also rewires the UIDragScrollView on the same object, so the
			// row needs that component.
			_parentScrollView = value;
			var dragScrollView = GetComponent<UIDragScrollView>();
			dragScrollView.scrollView = _parentScrollView;
		}
	}
	public System.Action<DiamondPurchaseButton> onClickPurchase;
	public InAppProduct product { get; private set; }
	
	public void Initialize(InAppProduct product, UIScrollView scrollView, System.Action<DiamondPurchaseButton> onClickContent)
	{
		this.product = product;
		this.onClickPurchase = onClickContent;
		this.parentScrollView = scrollView;
		UpdateVisual();
	}
	
	private void UpdateVisual()
	{
		if (product != null)
		{
			itemNameLabel.text = product.title;
			itemPriceLabel.text = product.price;
			
			// A null stop_at hides the balloon even when the DiamondAppend campaign has text.
			if (product.productItem.stop_at != null && CampaignUtil.IsCampaignHaveText(CampaignUtil.CampaignKind.DiamondAppend))
			{
				campainBalloon.Show();
				campainBalloon.Enqueue(CampaignUtil.CampaignKind.DiamondAppend);
				campainBalloon.UpdateLabel();
			}
			else
			{
				campainBalloon.Hide();
			}
		}
	}
	
	public void OnClickPurchase()
	{
		// Initialize may have been passed a null callback, and then a tap does nothing.
		if (onClickPurchase != null)
		{
			onClickPurchase(this);
		}
	}
}
