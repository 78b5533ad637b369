/*
 * Shows one gacha entry in whichever of four category layouts matches its category, and runs the
 * draw flow for it. Assigning userGacha redraws the layout at once, and Initialize then loads the
 * banner asynchronously and fills the friend point label. A draw click disables the draw buttons
 * and opens a confirmation dialog. On Yes it calls the draw API under an operation lock, and on
 * success it records the return mode and gacha id in static fields and fades into the Gacha scene.
 * The rare-rate button fetches reward data under the same kind of lock and then opens the rate
 * dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ガチャの各項目（ダイヤ、期間限定、フレンドガチャ、チケット）を操作するコントローラー。
/// </summary>
public class GachaItemView : ViewController
{
	public const string gachaMultipleDrawButtonKey = "GachaMultipleDrawButton";

	private UserGachaModel _userGacha;
	/// <summary>
	/// Setting this also redraws labels, buttons and icons through UpdateGachaView, so categoryId
	/// and the cost fields of the new value are read immediately on assignment.
	/// </summary>
	public UserGachaModel userGacha
	{
		get
		{
			return _userGacha;
		}
		set
		{
			_userGacha = value;
			UpdateGachaView();
		}
	}

	public MenuSceneGUIController guiController;

	[SerializeField]
	private UIWidget diamondView;
	[SerializeField]
	private UIWidget limitedView;
	[SerializeField]
	private UIWidget friendView;
	[SerializeField]
	private UIWidget ticketView;
	[SerializeField]
	private UITexture bannerImage;
	[SerializeField]
	private Transform rareRateButton;

	#region Diamond

	// 各ガチャを構成する要素
	[SerializeField]
	private UILabel diamondNameLabel;
	[SerializeField]
	private UIButton diamondDrawButton;
	[SerializeField]
	private UILabel diamondSeqCountLabel;
	[SerializeField]
	private UILabel diamondCostLabel;
	[SerializeField]
	private IconSlot diamondIconSlot;

	#endregion

	#region Limited

	// 各ガチャを構成する要素
	[SerializeField]
	private UILabel limitedNameLabel;
	[SerializeField]
	private UIButton limitedDrawButton;
	[SerializeField]
	private UILabel limitedSeqCountLabel;
	[SerializeField]
	private UILabel limitedCostLabel;
	[SerializeField]
	private IconSlot limitedIconSlot;
	[SerializeField]
	private UITexture limitedBannerImage;

	#endregion

	#region Friend

	// 各ガチャを構成する要素
	[SerializeField]
	private UILabel friendNameLabel;
	[SerializeField]
	private UIButton friendOneTimeButton;
	[SerializeField]
	private UILabel friendSeqCountLabel;
	[SerializeField]
	private UILabel friendCostLabel;
	[SerializeField]
	private IconSlot friendIconSlot;
	[SerializeField]
	private UITexture friendBannerImage;
	[SerializeField]
	private UIWidget friendNotiyWidget;
	[SerializeField]
	private UILabel friendNotiyLabel;
	#endregion

	#region Ticket

	// 各ガチャを構成する要素
	[SerializeField]
	private UILabel ticketNameLabel;
	[SerializeField]
	private UIButton ticketDrawButton;
	[SerializeField]
	private UILabel ticketSeqCountLabel;
	[SerializeField]
	private UILabel ticketCostLabel;
	[SerializeField]
	private IconSlot ticketIconSlot;
	[SerializeField]
	private UITexture ticketBannerImage;


	#endregion

	[SerializeField] private UILabel friendPtNumLabel;

	private MstGachaReward[] gachaReward;
	private Texture bannarTexture;
	private GachaRateDialog rateDialog;
	/// <summary>
	/// Casts the raw category_id of the current gacha. A value outside the four known categories
	/// hides all four layouts and leaves every banner image unset.
	/// </summary>
	public UserGachaModel.CategoryID categoryId { get { return (UserGachaModel.CategoryID)userGacha.category_id; } }

	public bool isRareRateButtonActive {
		set { rareRateButton.gameObject.SetActive(value); }
	}


	// ガチャデータをセットすると、自動で表示を更新する。
	public void Initialize(UserGachaModel gachaData, GachaRateDialog rateDialog)
	{
		// Assignment goes through the property setter, so the layout is filled before the banner
		// load starts; the banner only arrives later through the coroutine callback.
		userGacha = gachaData;
		this.rateDialog = rateDialog;

		// バナーテクスチャの取得
		StartCoroutine(BannerUtil.LoadBannerTexture(BannerType.Gacha, userGacha.mst_gacha_id, (tex) => {
			UpdateEventBannar(tex);
		}));

		// ガチャpt表示
        if (friendPtNumLabel != null)
        {
            // Reads the player's friend point total once at initialization; nothing else in this
            // class updates this label.
            friendPtNumLabel.text = SingletonMonoBehaviour<GameController>.Instance.user.friend_point.ToString();
        }
	}

	private void OnEnable()
	{
		// Only loads when no banner texture has been stored yet and gacha data exists, so
		// re-enabling the object after a successful load does not fetch the texture again.
		if (bannarTexture != null) return;
		if (userGacha == null) return;

		StartCoroutine(BannerUtil.LoadBannerTexture(BannerType.Gacha, userGacha.mst_gacha_id, (tex) => {
			// バナーの設定
			UpdateEventBannar(tex);
		}));
	}

	/// <summary>
	/// Keeps the texture for the confirm dialog as well as showing it. The Diamond layout uses the
	/// shared bannerImage, while the other three categories have their own banner textures; unknown
	/// categories only store it.
	/// </summary>
	private void UpdateEventBannar(Texture tex)
	{
		bannarTexture = tex;
		switch (categoryId)
		{
			case UserGachaModel.CategoryID.Diamond:
				{
					bannerImage.mainTexture = bannarTexture;
					break;
				}
			case UserGachaModel.CategoryID.Limited:
				{
					limitedBannerImage.mainTexture = bannarTexture;
					break;
				}
			case UserGachaModel.CategoryID.Friend:
				{
					friendBannerImage.mainTexture = bannarTexture;
					break;
				}
			case UserGachaModel.CategoryID.Ticket:
				{
					ticketBannerImage.mainTexture = bannarTexture;
					break;
				}
			default :
				break;
		}
	}

	/// <summary>
	/// 内容を更新。
	/// </summary>
	private void UpdateGachaView()
	{
		// At most one of the four layouts stays active, chosen by category; an unknown category
		// leaves all four hidden.
		diamondView.gameObject.SetActive(categoryId == UserGachaModel.CategoryID.Diamond);
		limitedView.gameObject.SetActive(categoryId == UserGachaModel.CategoryID.Limited);
		friendView.gameObject.SetActive(categoryId == UserGachaModel.CategoryID.Friend);
		ticketView.gameObject.SetActive(categoryId == UserGachaModel.CategoryID.Ticket);

		switch (categoryId)
		{
		case UserGachaModel.CategoryID.Diamond:

			UpdateValue(
				diamondNameLabel,
				diamondDrawButton,
				diamondCostLabel,
				diamondSeqCountLabel,
				diamondIconSlot);

			break;
		case UserGachaModel.CategoryID.Limited:

			UpdateValue(
				limitedNameLabel,
				limitedDrawButton,
				limitedCostLabel,
				limitedSeqCountLabel,
				limitedIconSlot);
			break;

		case UserGachaModel.CategoryID.Friend:

			UpdateValue(
				friendNameLabel,
				friendOneTimeButton,
				friendCostLabel,
				friendSeqCountLabel,
				friendIconSlot);
			break;

		case UserGachaModel.CategoryID.Ticket:

			UpdateValue(
				ticketNameLabel,
				ticketDrawButton,
				ticketCostLabel,
				ticketSeqCountLabel,
				ticketIconSlot);
			break;
		default:
			break;
		}
		isRareRateButtonActive = userGacha.display_rare_rate;
	}

	/// <summary>
	/// The cost source is picked in priority order: diamond, then item, then friend points. When
	/// several are set only the first is shown. When none is set, the cost label and icon are left
	/// as they were.
	/// </summary>
	private void UpdateValue(UILabel nameLabel, UIButton drawButton, UILabel costLabel, UILabel seqCountLabel, IconSlot iconSlot)
	{
		nameLabel.text = userGacha.name;
		drawButton.isEnabled = isPuchase();

		if (userGacha.diamond.HasValue)
		{
			costLabel.text = userGacha.diamond.Value.ToString();
			iconSlot.iconType = IconSlot.IconType.Diamond;
		}
		else if (userGacha.mst_item_id.HasValue)
		{
			costLabel.text = userGacha.item_count.Value.ToString();
			iconSlot.iconType = IconSlot.IconType.Item;
			// Inside a GachaMainView the item icon is loaded through LoadIconForDeactive with that
			// view; otherwise the item is assigned to the slot directly.
			var gachaMainView = GetComponentInParent<GachaMainView>();
			if (gachaMainView == null)
			{
				iconSlot.item = MstItem.FindByID(userGacha.mst_item_id.Value);
			}
			else
			{
				iconSlot.itemIconSlot.LoadIconForDeactive(gachaMainView, MstItem.FindByID(userGacha.mst_item_id.Value), null);
			}
		}
		else if (userGacha.friend_point.HasValue)
		{
			costLabel.text = userGacha.friend_point.Value.ToString();
			iconSlot.iconType = IconSlot.IconType.FriendPoint;

			// フレンドポイントがたくさん余った時に、何回引けるるかを表示する。
			if (SingletonMonoBehaviour<GameController>.Instance.user.friend_point >= userGacha.friend_point.Value)
			{
				friendNotiyWidget.gameObject.SetActive(true);
				friendNotiyLabel.text = (SingletonMonoBehaviour<GameController>.Instance.user.friend_point / userGacha.friend_point.Value).ToString();
			}
			else
			{
				friendNotiyWidget.gameObject.SetActive(false);
			}
		}

		seqCountLabel.text = userGacha.seq_count.ToString();
	}

	/// <summary>
	/// 購入可能かを返す。
	/// </summary>
	/// <returns></returns>
	private bool isPuchase()
	{
		bool result = true;

		// 金額が設定されている場合、購入可能かをチェックする。
		if (userGacha.diamond.HasValue)
		{
			int diaminds = SingletonMonoBehaviour<GameController>.Instance.user.totalDiamond;
			if (userGacha.diamond != null && diaminds < userGacha.diamond.Value)
			{
				result = false;
			}
		}

		// フレンドポイントが設定されている場合、購入可能かをチェックする。
		if (userGacha.friend_point.HasValue)
		{
			int friendPoint = SingletonMonoBehaviour<GameController>.Instance.user.friend_point;
			if (userGacha.friend_point != null && friendPoint < userGacha.friend_point.Value)
			{
				result = false;
			}
		}

		// アイテムが設定されている場合、所持しているかどうかをチェックする。
		if (userGacha.mst_item_id.HasValue)
		{
			if (UserItemModel.FindByItemID(userGacha.mst_item_id.Value) == null || UserItemModel.FindByItemID(userGacha.mst_item_id.Value).item_count <= 0)
			{
				result = false;
			}
		}

		return result;
	}

	// レアリティ別確率表示ボタンが押された。
	public void OnClickRareRateButton()
	{
		StartCoroutine(GetGachaReward());
	}

	/// <summary>
	/// 引く、が押された時の処理。
	/// </summary>
	public void OnClickSingleDrawButton()
	{
		// When the GUI controller reports that a character can be taken, all draw buttons are
		// disabled until the dialog answers. Otherwise, if this view was given a rate dialog, that
		// dialog is closed and forgotten.
		if (guiController.VerifyCanGetCharacter())
		{
			// なんか引けそうなのでダイアログを出す。
			SwitchButtonEnables(false);
			ShowConfirmDialog(1);
		}
		else if (rateDialog != null)
		{
			rateDialog.Remove();
			rateDialog = null;
		}
	}

	/// <summary>
	/// 確認ダイアログを出す。
	/// </summary>
	private void ShowConfirmDialog(int count)
	{
		// The dialog is configured in the callback once it exists. Yes runs the draw API and, on
		// success, moves to the animation scene. No and changeSwitchButton re-enable the buttons.
		// After Yes the buttons stay disabled until ShowAnimationScene re-enables them after the
		// fade-out.
		guiController.ShowGachaConfirmDialog((vc) =>
		{
			GachaConfirmDialog dialog = vc as GachaConfirmDialog;
			dialog.Initialize(userGacha, count, bannarTexture);

			dialog.onYes = () =>
			{
				StartCoroutine(CallDrawAPI(count, () =>
				{
					ShowAnimationScene();
				}));
			};
			dialog.onNo = () =>
			{
				SwitchButtonEnables(true);
			};
			dialog.changeSwitchButton = () =>
			{
				SwitchButtonEnables(true);
			};
		});
	}

	private void ShowErrorDialog(string title, string contentText)
	{
		ConfirmDialog.Generate(guiController.navigationController, title, contentText, ConfirmDialog.ButtonStyle.Ok, false);
	}

	/// <summary>
	/// アニメーションシーンを表示する。
	/// </summary>
	private void ShowAnimationScene()
	{
		// These static values outlive the scene load. menuInitView selects the menu view to return
		// to, and selectMstGachaId makes GachaMainView open on this gacha's mode the next time it
		// builds its lists.
		switch (categoryId)
		{
		case UserGachaModel.CategoryID.Diamond:
			MenuSceneGUIController.menuInitView = MenuInitView.GachaDiamond;
			break;
		case UserGachaModel.CategoryID.Friend:
			MenuSceneGUIController.menuInitView = MenuInitView.GachaFriend;
			break;
		case UserGachaModel.CategoryID.Limited:
			MenuSceneGUIController.menuInitView = MenuInitView.GachaLimited;
			break;
		case UserGachaModel.CategoryID.Ticket:
			MenuSceneGUIController.menuInitView = MenuInitView.GachaTicket;
			break;
		}

		GachaMainView.selectMstGachaId = userGacha.mst_gacha_id;

		// Buttons are re-enabled and the Gacha scene is loaded only after the fade-out finishes.
		guiController.FadeOut(() =>
		{
			SwitchButtonEnables(true);
			SceneLoader.LoadLevel("Gacha");
		});
	}

	/// <summary>
	/// ボタンのEnableを操作する
	/// </summary>
	/// <param name="enable"></param>
	private void SwitchButtonEnables(bool enable)
	{
		// Toggles the buttons of all four categories, not only the visible one.
		diamondDrawButton.isEnabled = enable;
		limitedDrawButton.isEnabled = enable;
		friendOneTimeButton.isEnabled = enable;
		ticketDrawButton.isEnabled = enable;
	}

	private IEnumerator GetGachaReward()
	{
		var getRewardFinished = false;
		var getRewardError = false;
		// The operation lock is held while the request runs and is released once either callback
		// fires, before the dialog opens. On error no dialog is shown.
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(gameObject);

		MstGachaReward.GetGachaReward (
			userGacha.mst_gacha_id
			, (reward) =>
			{
			gachaReward = reward;
			getRewardFinished = true;
			}
			, (http) =>
			{
			getRewardError = true;
			});

		// Polls once per frame until one of the two callbacks has set its flag.
		while (!getRewardFinished && !getRewardError)
		{
			yield return null;
		}

		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);

		if (getRewardFinished)
		{
			guiController.ShowGachaRateDialog(userGacha, gachaReward);
		}
	}


	/// <summary>
	/// APIをじーこーる
	/// </summary>
	/// <returns></returns>
	private IEnumerator CallDrawAPI(int count, System.Action onFinished)
	{
		bool isFailed = false;
		bool isSuccess = false;
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(gameObject);

		// If the gacha's stop time has already passed by the local clock, the lock is released and
		// an out-of-period dialog is shown without calling the server; onFinished is not invoked.
		if (userGacha.stop_at != null && userGacha.stop_at.HasValue && CanDorwGachaCheck(userGacha.stop_at.Value))
		{
			SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);

			// 期間外エラー
			ConfirmDialog.Generate(guiController.navigationController,
				Localization.Format(LocalizationKey.ErrorTitle),
				Localization.Get(LocalizationKey.ErrorMessageEventTimeOutCommon) + Localization.Get(LocalizationKey.ErrorMessageEventTimeOutGacha),
				ConfirmDialog.ButtonStyle.NotCloseOk);
			yield break;
		}

		// The callback only sets a flag, and the loop below waits for it. On failure the error
		// dialog is shown from inside the callback, and one specific server message is replaced by
		// LocalizationKey.GachaParamErrorMessage.
		SingletonMonoBehaviour<GameController>.Instance.PostUserGachaLots(userGacha.mst_gacha_id, count, (success, message) =>
		{
			if (success)
			{
				isSuccess = true;
			}
			else
			{
				isFailed = true;

				// エラーダイアログを出す。
				if (message.Equals("パラメータに不備があります。"))
				{
					ShowErrorDialog("エラー", LocalizationKey.GachaParamErrorMessage);
				}
				else
				{
					ShowErrorDialog("エラー", message);
				}
			}
		});

		while (!isSuccess && !isFailed)
		{
			yield return null;
		}

		// The lock is released on both outcomes before deciding whether to continue.
		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);

		if (isFailed)
		{
			// 失敗した時は、何もしない。エラーダイアログが出ている。
			yield break;
		}

		// アニメーションシーンへ移動する。
		if (onFinished != null)
		{
			onFinished();
		}
	}


	/// <summary>
	/// Returns true when endTime is earlier than the device's DateTime.Now, meaning the period has
	/// ended; an equal or later endTime returns false.
	/// </summary>
	private bool CanDorwGachaCheck (System.DateTime endTime)
	{

		System.DateTime serverTime = System.DateTime.Now;
		if (endTime.CompareTo (serverTime) == -1)
		{
			return true;
		}

		return false;
	}
}
