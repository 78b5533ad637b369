/*
 * Main shop menu: an entry to the diamond purchase view plus three actions paid in diamonds, which
 * extend the character box or refill action or battle points. Initialize disables each action
 * button the player cannot afford or does not need. Each click opens a yes/no dialog, checks the
 * diamonds again on yes, and calls CallAPI. CallAPICoroutine locks input and sends the request. On
 * success it reloads the user and re-runs Initialize, then shows the result dialog; on error it
 * shows an error dialog.
 */
using UnityEngine;
using System.Collections;

public class ShopMainView : NavigationView
{
	/// <summary>
	/// Selects which UserModel request CallAPICoroutine sends.
	/// </summary>
	private enum ApiType
	{
		CharacterBoxExtension,
		RecoverActionPoint,
		RecoverBattlePoint,
	}

	private MenuSceneGUIController guiController;
	[SerializeField] private CampaignBalloonController campaignBalloon;

	[SerializeField] private UIButton characterSpaceUpButton;
	[SerializeField] private UIButton recoverActionPointButton;
	[SerializeField] private UIButton recoverBattlePointButton;

   private MstConstant constant;
	public void Initialize(MenuSceneGUIController controller)
	{
		guiController = controller;

		CampaignUtil.UpdateBalloonVisualForCommon(campaignBalloon, CampaignUtil.CampaignKind.DiamondAppend, true);

		// The first row of the constants table holds every price and limit used in this class.
		constant = Mst.Instance.mstConstants[0];
		if (constant != null)
		{
			// Buttons are only ever disabled here; nothing in this class sets isEnabled back to
			// true.
			if (SingletonMonoBehaviour<GameController>.Instance.user.totalDiamond < constant.extend_character_max_need_diamond)
			{
				characterSpaceUpButton.isEnabled = false;
			}

			// Example: with action points already at their maximum, the refill button is off even
			// when diamonds suffice.
			if (SingletonMonoBehaviour<GameController>.Instance.user.totalDiamond < constant.recover_action_point_need_diamond ||
				SingletonMonoBehaviour<GameController>.Instance.user.NowActionPoint() >= SingletonMonoBehaviour<GameController>.Instance.user.action_point_max)
			{
				recoverActionPointButton.isEnabled = false;
			}

			if (SingletonMonoBehaviour<GameController>.Instance.user.totalDiamond < constant.recover_battle_point_need_diamond ||
				SingletonMonoBehaviour<GameController>.Instance.user.NowBattlePoint() >= SingletonMonoBehaviour<GameController>.Instance.user.battle_point_max)
			{
				recoverBattlePointButton.isEnabled = false;
			}
		}
	}

	public void OnClickBackButton()
	{
		// Back plays the cancel sound and removes this view directly, not through the GUI
		// controller's transition.
		SeManager.instance.PlaySound(SeManager.SeType.se_ui_no);
		Remove();
	}

	public void OnClickDiamondPurchaseButton()
	{
		guiController.onTransitionView = guiController.ShowShopPurchaseView;
		guiController.ChangeView(null, viewController => { Destroy(viewController.gameObject); });
	}

	public void OnClickCharacterSpaceUpButton()
	{
		var constant = Mst.Instance.mstConstants[0];
		// At or above the limit only an information dialog shows, and no request is sent.
		if (SingletonMonoBehaviour<GameController>.Instance.user.character_max >= constant.extend_character_max_limit)
		{
			ShowConfirmDialog(Localization.Format(LocalizationKey.ExtendCharacterMaxOverTitle), Localization.Format(LocalizationKey.ExtendCharacterMaxOverDetail));
		}
		else
		{
			var dialog = ConfirmDialog.Generate(guiController.navigationController,
			                                    Localization.Format(LocalizationKey.ExtendCharacterTitle),
			                                    Localization.Format(LocalizationKey.ExtendCharacterConfirmDetail, Localization.Format(LocalizationKey.Diamond), constant.extend_character_max_need_diamond, constant.extend_character_count),
			                                    ConfirmDialog.ButtonStyle.YesNo);
			dialog.onYes = vc =>
			{
				// The balance is read again when yes is tapped, not when the dialog opened. A
				// shortfall shows the shortage dialog and sends nothing.
				if (SingletonMonoBehaviour<GameController>.Instance.user.totalDiamond < constant.extend_character_max_need_diamond)
				{
					SceneGUIController.ShortageDiamondDialog(guiController);
				}
				else
				{
					// The result text is built before the request, from the current character_max
					// plus extend_character_count.
					CallAPI(ApiType.CharacterBoxExtension,
					        Localization.Format(LocalizationKey.ExtendCharacterTitle), 
						Localization.Format(LocalizationKey.ExtendCharacterResultDetail, SingletonMonoBehaviour<GameController>.Instance.user.character_max + constant.extend_character_count));
				}
			};
		}
	}

	public void OnClickRecoverActionPointButton()
	{
		var constant = Mst.Instance.mstConstants[0];
		var dialog = ConfirmDialog.Generate(guiController.navigationController,
		                                    Localization.Format(LocalizationKey.ActionRecoverTitle),
		                                    Localization.Format(LocalizationKey.ActionRecoverConfirmDetail, Localization.Format(LocalizationKey.Diamond), constant.recover_action_point_need_diamond),
		                                    ConfirmDialog.ButtonStyle.YesNo);
		dialog.onYes = vc =>
		{
			if (SingletonMonoBehaviour<GameController>.Instance.user.totalDiamond < constant.recover_action_point_need_diamond)
			{
				SceneGUIController.ShortageDiamondDialog(guiController);
			}
			else
			{
				CallAPI(ApiType.RecoverActionPoint,
				        Localization.Format(LocalizationKey.ActionRecoverTitle), Localization.Format(LocalizationKey.ActionRecoverResultDetail));
			}
		};
	}

	public void OnClickRecoverBattlePointButton()
	{
		var constant = Mst.Instance.mstConstants[0];
		var dialog = ConfirmDialog.Generate(guiController.navigationController,
		                                    Localization.Format(LocalizationKey.BattleRecoverTitle),
		                                    Localization.Format(LocalizationKey.BattleRecoverConfirmDetail, Localization.Format(LocalizationKey.Diamond), constant.recover_battle_point_need_diamond),
		                                    ConfirmDialog.ButtonStyle.YesNo);
		dialog.onYes = vc =>
		{
			if (SingletonMonoBehaviour<GameController>.Instance.user.totalDiamond < constant.recover_battle_point_need_diamond)
			{
				SceneGUIController.ShortageDiamondDialog(guiController);
			}
			else
			{
				CallAPI(ApiType.RecoverBattlePoint,
				        Localization.Format(LocalizationKey.BattleRecoverTitle), Localization.Format(LocalizationKey.BattleRecoverResultDetail));
			}
		};
	}

	private void CallAPI(ApiType apiType, string title, string message)
	{
		// The title and message are captured in a closure and shown only after the coroutine
		// reports success.
		StartCoroutine(CallAPICoroutine(apiType,
		                                () => { ShowConfirmDialog(title, message); }));
	}

	private IEnumerator CallAPICoroutine(ApiType apiType, System.Action onFinished)
	{
		var isFinish = false;
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(gameObject);
		System.Action<UserModel> onSuccess = user =>
		{
			// isFinish is set right after Reload is called, without waiting for Reload's callback
			// to run.
			SingletonMonoBehaviour<GameController>.Instance.user.Reload(() =>
				{
					if (SingletonMonoBehaviour<GameController>.Instance.onUpdatedUser != null)
					{
						SingletonMonoBehaviour<GameController>.Instance.onUpdatedUser();
					}
					// Re-running Initialize recomputes the button states from the reloaded user.
					Initialize(guiController);
				});
			isFinish = true;
		};
		// On an error only the generic error dialog shows: onFinished (the result dialog) runs
		// after a success alone.
		System.Action onError = () =>
		{
			ShowConfirmDialog(Localization.Format(LocalizationKey.ShopApiErrorTitle), Localization.Format(LocalizationKey.ShopApiErrorDetail));
			onFinished = null;
			isFinish = true;
		};
		switch (apiType)
		{
		case ApiType.CharacterBoxExtension:
			UserModel.CharacterBoxExtension(onSuccess, onError);
			break;
		case ApiType.RecoverActionPoint:
			UserModel.ActionPointRecover(onSuccess, onError);
			break;
		case ApiType.RecoverBattlePoint:
			UserModel.BattlePointRecover(onSuccess, onError);
			break;
		default: break;
		}
		// The lock is released only after a callback sets isFinish.
		while (!isFinish)	{	yield return 0;	}
		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);

		if (onFinished != null)	{	onFinished();	}
	}

	/// <summary>
	/// Single OK dialog used for results, errors and the character limit notice.
	/// </summary>
	private void ShowConfirmDialog(string title, string message)
	{
		ConfirmDialog.Generate(guiController.navigationController,
		                       title, message,
		                       ConfirmDialog.ButtonStyle.Ok);
	}
}
