/*
 * Shows one login-reward slot. Initialize or Initialize_Campaign stores a regular or campaign
 * reward array, shows or hides the extra label by count, and InitializeIconSlot picks the icon
 * from the first reward. A click runs onClickItem if it is set. Otherwise it asks guiController to
 * open a LoginBonusRewardDialog and fills it with the same kind of array that was stored, chosen
 * by isCampaign. StampSetActive and SetStampAnimationState drive the stamp Animator apart from the
 * reward data.
 */
using UnityEngine;
using ixbevel.data.model;

public class LoginBonusItem : ViewController
{
	/// <summary>
	/// Depth given to otherLabel at the end of InitializeIconSlot, whichever reward kind was
	/// chosen.
	/// </summary>
	private const int OTHER_LABEL_DEPTH = 700;

	[SerializeField]
	private Transform		itemIconAnchorTarget;
	[SerializeField]
	private Transform		charaIconAnchorTarget;
	[SerializeField]	
	private IconSlot		iconSlot;
	[SerializeField]
	private UILabel			otherLabel;
	[SerializeField]
	private Animator		stamp;
	
	private MstLoginReward[] mstLoginReward = null;
	private MstCampaignLoginRewards[] mstCampaignLoginReward = null;

	public MenuSceneGUIController guiController;
	/// <summary>
	/// Set only by Initialize_Campaign. Read in the click handler to pick which dialog initializer
	/// to call.
	/// </summary>
	private bool isCampaign = false;

	/// <summary>
	/// Character rewards keep full scale. The other reward kinds are shrunk to 90% in x and y, with
	/// z unchanged.
	/// </summary>
	Vector3 REWARD_ICON_SCALE_CHARACTER 		= new Vector3(1.0f, 1.0f, 1.0f);
	Vector3 REWARD_ICON_SCALE_ITEM 				= new Vector3(0.9f, 0.9f, 1.0f);

	/// <summary>
	/// When assigned, a click only runs this callback and the reward dialog is not opened.
	/// </summary>
	public System.Action onClickItem;
	
	public void Initialize( MstLoginReward[] mstLoginReward )
	{
		this.mstLoginReward = mstLoginReward;

		// The label is shown for two or more rewards, while the icon below only reflects the first
		// entry.
		if ( mstLoginReward.Length >= 2 )
		{
			otherLabel.gameObject.SetActive(true);
		}
		else
		{
			otherLabel.gameObject.SetActive(false);
		}
		
		InitializeIconSlot();
	}
	
	public void Initialize_Campaign( MstCampaignLoginRewards[] mstCampaignLoginReward )
	{
		this.mstCampaignLoginReward = mstCampaignLoginReward;

		if ( mstCampaignLoginReward.Length >= 2 )
		{
			otherLabel.gameObject.SetActive(true);
		}
		else
		{
			otherLabel.gameObject.SetActive(false);
		}

		isCampaign = true;

		InitializeIconSlot();
	}

	/// <summary>
	/// Only element 0 decides the icon, tested in the order diamond, character, item, friend point,
	/// zeni. The first non-null field wins, and a reward with none of them throws. A non-empty
	/// regular array takes precedence over the campaign array. If both are null or empty, only the
	/// label depth is set.
	/// </summary>
	private void InitializeIconSlot()
	{
		if (this.mstLoginReward != null && this.mstLoginReward.Length > 0) {
			if (this.mstLoginReward [0].diamond != null) {
				iconSlot.iconType = IconSlot.IconType.Diamond;
				SetAnchorsToWidget (iconSlot.GetComponent<UIWidget> (), itemIconAnchorTarget.gameObject);
				iconSlot.transform.localScale = REWARD_ICON_SCALE_ITEM;
			} else if (this.mstLoginReward [0].mst_character_id != null) {
				// Character rewards are not re-anchored to itemIconAnchorTarget, unlike every
				// other branch here.
				Character character = new Character (MstCharacter.FindByID (this.mstLoginReward [0].mst_character_id.Value));
				iconSlot.character = character;
				iconSlot.transform.localScale = REWARD_ICON_SCALE_CHARACTER;
			} else if (this.mstLoginReward [0].mst_item_id != null) {
				MstItem mi = MstItem.FindByID (this.mstLoginReward [0].mst_item_id.Value);
				iconSlot.item = mi;
				SetAnchorsToWidget (iconSlot.GetComponent<UIWidget> (), itemIconAnchorTarget.gameObject);
				iconSlot.transform.localScale = REWARD_ICON_SCALE_ITEM;
			} else if (this.mstLoginReward [0].friend_point != null) {
				iconSlot.iconType = IconSlot.IconType.FriendPoint;
				SetAnchorsToWidget (iconSlot.GetComponent<UIWidget> (), itemIconAnchorTarget.gameObject);
				iconSlot.transform.localScale = REWARD_ICON_SCALE_ITEM;
			} else if (this.mstLoginReward [0].zeni != null) {
				iconSlot.iconType = IconSlot.IconType.Zeni;
				SetAnchorsToWidget (iconSlot.GetComponent<UIWidget> (), itemIconAnchorTarget.gameObject);
				iconSlot.transform.localScale = REWARD_ICON_SCALE_ITEM;
			} else {
				throw new UnityException ("LoginReward.Type error");
			}
		} else if (this.mstCampaignLoginReward != null && this.mstCampaignLoginReward.Length > 0) {
			if (this.mstCampaignLoginReward [0].diamond != null) {
				iconSlot.iconType = IconSlot.IconType.Diamond;
				SetAnchorsToWidget (iconSlot.GetComponent<UIWidget> (), itemIconAnchorTarget.gameObject);
				iconSlot.transform.localScale = REWARD_ICON_SCALE_ITEM;
			} else if (this.mstCampaignLoginReward [0].mst_character_id != null) {
				Character character = new Character (MstCharacter.FindByID (this.mstCampaignLoginReward [0].mst_character_id.Value));
				iconSlot.character = character;
				iconSlot.transform.localScale = REWARD_ICON_SCALE_CHARACTER;
			} else if (this.mstCampaignLoginReward [0].mst_item_id != null) {
				MstItem mi = MstItem.FindByID (this.mstCampaignLoginReward [0].mst_item_id.Value);
				iconSlot.item = mi;
				SetAnchorsToWidget (iconSlot.GetComponent<UIWidget> (), itemIconAnchorTarget.gameObject);
				iconSlot.transform.localScale = REWARD_ICON_SCALE_ITEM;
			} else if (this.mstCampaignLoginReward [0].friend_point != null) {
				iconSlot.iconType = IconSlot.IconType.FriendPoint;
				SetAnchorsToWidget (iconSlot.GetComponent<UIWidget> (), itemIconAnchorTarget.gameObject);
				iconSlot.transform.localScale = REWARD_ICON_SCALE_ITEM;
			} else if (this.mstCampaignLoginReward [0].zeni != null) {
				iconSlot.iconType = IconSlot.IconType.Zeni;
				SetAnchorsToWidget (iconSlot.GetComponent<UIWidget> (), itemIconAnchorTarget.gameObject);
				iconSlot.transform.localScale = REWARD_ICON_SCALE_ITEM;
			} else {
				throw new UnityException ("LoginReward.Type error");
			}
		}

		otherLabel.depth = OTHER_LABEL_DEPTH;
	}

	public void StampSetActive(bool active)
	{
		stamp.gameObject.SetActive(active);
	}

	public void SetStampAnimationState(bool fromTitle, bool idleFlg)
	{
		// This reduces to !fromTitle || idleFlg, so the full animation plays only when coming from
		// the title with idleFlg false. For example, fromTitle true with idleFlg false gives
		// "ShowAnimation", and any other mix gives "ShowIdle".
		if(!fromTitle || (fromTitle && idleFlg))
		{
			stamp.SetTrigger("ShowIdle");
		}
		else
		{
			stamp.SetTrigger("ShowAnimation");
		}
	}
	
	public void OnClickLoginBonusItem()
	{
		if (onClickItem != null) {
			onClickItem ();
		} else {
			// The arrays are copied into locals that the callback captures. isCampaign is read
			// from the field when the dialog finishes loading.
			MstLoginReward[] rewards = mstLoginReward;
			MstCampaignLoginRewards[] campaignReward = mstCampaignLoginReward;
			System.Action<ViewController> loadedCb = delegate(ViewController vc) {
				LoginBonusRewardDialog dialogScript = vc as LoginBonusRewardDialog;
				if (isCampaign) {
					dialogScript.Initialize_Campaign (campaignReward);
				} else {
					dialogScript.Initialize (rewards);
				}
			};
			
			// Closing destroys the dialog's whole GameObject.
			System.Action<ViewController> closeCb = delegate(ViewController vc) {
				Destroy (vc.gameObject);
			};
			
			guiController.ShowLoginBonusRewardDialog (loadedCb, closeCb);
		}
	}

}
