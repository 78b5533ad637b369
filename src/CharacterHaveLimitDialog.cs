/*
 * Shows the dialog for a user who owns more characters than their limit, and offers three ways
 * out: buy a larger limit with diamonds, open the composition view, or open the sale view.
 * Initialize must run first, because it stores the user and the master constants that the
 * extension path reads. Extending goes through a confirm dialog, a diamond check, an operation
 * lock and a server call. On success the user is reloaded and Initialize runs again to refresh the
 * caption. While a confirmation or the server call is pending, all three buttons are disabled.
 */
using UnityEngine;

public class CharacterHaveLimitDialog : NavigationView {
	public MenuSceneGUIController guiController;

	private MstConstant mstConstant;
	private UserModel user;

	[SerializeField]
	private UILabel captionLabel;
	[SerializeField]
	private UIButton limitExtentionButton; 
	[SerializeField]
	private UIButton compositionButton;
	[SerializeField]
	private UIButton unitSaleButton;

	public void Initialize(UserModel user)
	{
		this.user = user;

		// When the user can still get characters the dialog is not needed and removes itself.
		if (user.canGetCharacter)
		{
			this.Remove();
		}

		// The caption shows how many characters are over the limit, e.g. 105 owned with a max of
		// 100 gives 5.
		captionLabel.text = string.Format (Localization.Get (LocalizationKey.UnitCountOverDialogCaption), user.characters.Length - user.character_max);

		// Only the first row of the constants table is read; it holds the diamond cost, the slots
		// added per extension and the cap used below.
		mstConstant = Mst.Instance.mstConstants [0];
		// The extend button is disabled when the user's diamonds are below the extension cost.
		if (user.totalDiamond < mstConstant.extend_character_max_need_diamond)
		{
			limitExtentionButton.isEnabled = false;
		}
	}

	public void OnClickLimitExtention()
	{
		ShowLimitExtentionDialog ();
	}

	public void OnClickCompositionButton(){
		SeManager.instance.PlaySound (SeManager.SeType.se_ui_yes);

		// Sets the view to open after the transition, then changes view with a callback that
		// destroys the outgoing view, and finally closes any announcement dialog and this dialog.
		guiController.onTransitionView = guiController.ShowUnitCompositionView;
		guiController.ChangeView(null, (ViewController vc) => {
			Destroy(vc.gameObject);
		}, false);
		this.HideAnnounceDialog ();
		this.Remove ();
	}

	public void OnClickUnitSaleButton() {
		SeManager.instance.PlaySound (SeManager.SeType.se_ui_yes);

		guiController.onTransitionView = guiController.ShowUnitSaleView;
		guiController.ChangeView(null, (ViewController vc) => {
			Destroy(vc.gameObject);
		}, false);
		HideAnnounceDialog ();
		Remove ();
	}

	private void HideAnnounceDialog(){
		// Looks for an announcement dialog under the GUI controller; if none is found nothing
		// happens.
		AnnouncementsDialog announceDialog = guiController.GetComponentInChildren<AnnouncementsDialog> ();
		if (announceDialog != null) {
			announceDialog.HideDialog ();
		}
	}

	/// <summary>
	/// スターターボックス拡張
	/// </summary>
	public void ShowLimitExtentionDialog()
	{
		// Reads the limit from the GameController user rather than the stored user; once the limit
		// has reached the cap, an OK dialog explains that and no purchase is offered.
		if (SingletonMonoBehaviour<GameController>.Instance.user.character_max >= mstConstant.extend_character_max_limit)
		{
			ShowConfirmDialog (Localization.Format (LocalizationKey.ExtendCharacterMaxOverTitle), Localization.Format (LocalizationKey.ExtendCharacterMaxOverDetail));
			return;
		}

		// Buttons stay disabled until the user answers No or the server call finishes, so a second
		// action cannot start meanwhile.
		SwitchButtonEnables (false);

		// The confirm text is filled with the currency name, the diamond cost and the number of
		// slots added.
		ConfirmDialog confirm = ConfirmDialog.Generate (guiController.navigationController, 
			Localization.Format (LocalizationKey.ExtendCharacterTitle), 
			Localization.Format (LocalizationKey.ExtendCharacterConfirmDetail, Localization.Format(LocalizationKey.Diamond), mstConstant.extend_character_max_need_diamond, mstConstant.extend_character_count), 
			ConfirmDialog.ButtonStyle.YesNo);
		confirm.onYes = (ViewController vc) => {
			TryCharacterLimitExtention();
		};
		confirm.onNo = (ViewController vc) => {
			SwitchButtonEnables(true);
		};
	}

	private void TryCharacterLimitExtention()
	{
		// The cost is checked again before calling the server; a shortfall shows the shortage
		// dialog instead.
		if (user.totalDiamond < mstConstant.extend_character_max_need_diamond)
		{
			SceneGUIController.ShortageDiamondDialog(guiController);
			return;
		}
		
		// On success the shared user is reloaded first, so listeners, the caption and the result
		// message all see the new limit; the lock is released only after that reload completes.
		System.Action<UserModel> successCallback = (UserModel _) =>
		{
			SingletonMonoBehaviour<GameController>.Instance.user.Reload (() => {
				if(SingletonMonoBehaviour<GameController>.Instance.onUpdatedUser != null){
					SingletonMonoBehaviour<GameController>.Instance.onUpdatedUser();
				}
				this.Initialize (SingletonMonoBehaviour<GameController>.Instance.user);
				this.ShowConfirmDialog("拡張成功", 
					string.Format(Localization.Get(LocalizationKey.ExtendCharacterResultDetail), SingletonMonoBehaviour<GameController>.Instance.user.character_max));
				SwitchButtonEnables (true);
				SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock (this.gameObject);
			});
		};

		System.Action errorCallback = () =>
		{
			SceneGUIController.ErrorUseDiamondDialog(guiController);
			SwitchButtonEnables (true);
			SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock (this.gameObject);
		};

		// The lock is taken before the request and released in both the success and the error
		// callback.
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock (this.gameObject);

		UserModel.CharacterBoxExtension(successCallback, errorCallback);
	}

	private void SwitchButtonEnables(bool enable)
	{
		limitExtentionButton.isEnabled = enable;
		compositionButton.isEnabled = enable;
		unitSaleButton.isEnabled = enable;
	}

	/// <summary>
	/// 確認ダイアログ.
	/// <param name="title">ダイアログタイトル</param>
	/// <param name="message">ダイアログメッセージ</param>
	/// </summary>
	private void ShowConfirmDialog(string title, string message)
	{
		// Builds an OK-only dialog on the GUI controller's navigation stack.
		ConfirmDialog dialog = ConfirmDialog.Generate(guiController.navigationController, 
		                                              title, 
		                                              message, 
		                                              ConfirmDialog.ButtonStyle.Ok);
	}
}
