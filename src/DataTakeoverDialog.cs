// DataTakeoverDialog.cs
//

using System;
using System.Collections;
using UnityEngine;
using ZaldeTia;


/// <summary>
/// ユーザデータ引継ぎダイアログ
/// </summary>
public class DataTakeoverDialog : NavigationView
{
	/// <summary>
	/// OnClickSendButton switches on this value; Invalid, or any state it has no case for, makes
	/// the send button do nothing.
	/// </summary>
	public enum ViewState
	{
		/// <summary>
		/// 無効な状態
		/// </summary>
		Invalid = 0,

		/// <summary>
		/// データ読み込み中
		/// </summary>
		Loading,

		/// <summary>
		/// 合言葉・キーワード作成状態
		/// </summary>
		CreateWord,

		/// <summary>
		/// 合言葉・キーワード編集状態
		/// </summary>
		EditKeyword,

		/// <summary>
		/// 引継ぎ状態
		/// </summary>
		Takeover,
	}

	/// <summary>
	/// ラベル「説明文」
	/// </summary>
	[SerializeField]
	private UILabel descriptionLabel;

	/// <summary>
	/// インプット「合言葉」
	/// </summary>
	[SerializeField]
	private UIInput passcodeInput;

	/// <summary>
	/// インプット「キーワード」
	/// </summary>
	[SerializeField]
	private UIInput passwordInput;

	/// <summary>
	/// ボックスコライダー「合言葉」
	/// </summary>
	[SerializeField]
	private BoxCollider passcodeCollider;

	/// <summary>
	/// ボタン「送信する」
	/// </summary>
	[SerializeField]
	private UIButton sendButton;

	/// <summary>
	/// ラベル「送信する」
	/// </summary>
	[SerializeField]
	private UILabel sendButtonLabel;

	/// <summary>
	/// 「合言葉」表示オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject passcodeLockObject;

	/// <summary>
	/// 「合言葉」インプット可能オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject passcodeEditObject;

	/// <summary>
	/// ラベル「合言葉」
	/// </summary>
	[SerializeField]
	private UILabel passcodeLockLabel;

	/// <summary>
	/// May be a menu or a title controller; OnClickHelpButton picks its call by the actual type.
	/// </summary>
	private SceneGUIController guiController;

	/// <summary>
	/// Stays Invalid until Initialize chooses a state.
	/// </summary>
	private ViewState viewState = ViewState.Invalid;

	/// <summary>
	/// Null when no keys exist yet, the saved keys in edit mode, and a fresh empty model in
	/// takeover mode.
	/// </summary>
	private UserTakeoverModel takeoverModel;

	/// <summary>
	/// Takeover needs both fields filled.
	/// </summary>
	private bool canTakeover
	{
		get
		{
			return this.viewState == ViewState.Takeover &&
					this.passcodeInput.value != string.Empty &&
					this.passwordInput.value != string.Empty;
		}
	}

	/// <summary>
	/// Only the word field is checked, because the passcode input is hidden in this state.
	/// </summary>
	private bool canCreateWord
	{
		get
		{
			return this.viewState == ViewState.CreateWord &&
					this.passwordInput.value != string.Empty;
		}
	}

	private bool canEditKeyword
	{
		get
		{
			return this.viewState == ViewState.EditKeyword &&
					this.passwordInput.value != string.Empty;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="isTakeover">Is takeover.</param>
	/// <param name="takeoverModel">Takeover model.</param>
	public void Initialize(SceneGUIController guiController, bool isTakeover, UserTakeoverModel takeoverModel = null)
	{
		// Both fields are stored before the private Initialize runs, because it reads
		// takeoverModel to choose between create and edit.
		this.guiController = guiController;
		this.takeoverModel = takeoverModel;

		Initialize(isTakeover);

		this.passcodeInput.onValidate = InputValidationUtil.Validate;
		this.passwordInput.onValidate = InputValidationUtil.Validate;
	}

	/// <summary>
	/// isTakeover gives Takeover; otherwise a null model gives CreateWord and a model gives
	/// EditKeyword.
	/// </summary>
	private void Initialize(bool isTakeover)
	{
		if (isTakeover)
		{
			this.viewState = ViewState.Takeover;
			InitializeForTakeover();
		}
		else
		{
			if (this.takeoverModel == null)
			{
				this.viewState = ViewState.CreateWord;
			}
			else
			{
				this.viewState = ViewState.EditKeyword;
			}

			UpdateVisualForEditWord();
		}
	}

	/// <summary>
	/// 合言葉とキーワードからデータ引継ぎモデルを取得する
	/// </summary>
	/// <param name="onFinish">On finish. Is called that was successful.</param>
	/// <param name="lockObject">Lock object.</param>
	public static IEnumerator GetTakeoverRoutine(Action<UserTakeoverModel> onFinish, GameObject lockObject)
	{
		// Holds the operation lock on lockObject for the whole request.
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(lockObject);

		UserTakeoverModel takeoverModel = null;
		var isComplete = false;

		UserTakeoverModel.GetTakeoverKeys(
			(UserTakeoverModel model) =>
			{
				takeoverModel = model;
				isComplete = true;
			},
			(HTTP _) =>
			{
				// On error the model stays null, so onFinish receives null. Returning true here
				// matches the other handlers that leave the message to the HTTP layer.
				isComplete = true;
				return true;
			});

		// Waits one frame per pass until either callback sets isComplete.
		while (!isComplete)
		{
			yield return 0;
		}

		// The lock is released on both success and error, before onFinish runs.
		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(lockObject);

		if (onFinish != null)
		{
			onFinish(takeoverModel);
		}
	}

	/// <summary>
	/// データ引継ぎ（送信側） 初期化
	/// </summary>
	private void InitializeForTakeover()
	{
		// 送信ボタンを無効化
		this.sendButton.isEnabled = false;

		// 「キーワード」表示を無効化
		this.passcodeLockObject.SetActive(false);

		// 「キーワード」インプット有効化
		this.passcodeEditObject.SetActive(true);

		// 「キーワード」デフォルトラベルをセット
		this.passcodeInput.label.text = Localization.Format(LocalizationKey.TakeoverPasscodeDefaultTitle);

		// 「合言葉」デフォルトラベルをセット
		this.passwordInput.label.text = Localization.Format(LocalizationKey.TakeoverPasswordDefaultTitle);

		// 送信ボタンデフォルトラベルをセット
		this.sendButtonLabel.text = Localization.Format(LocalizationKey.TakeoverSendButtonTitle);

		//初期値設定
		this.takeoverModel = new UserTakeoverModel();
		// Only the description text changes here; the send button stays disabled until
		// InputComplete enables it.
		UpdateVisualForTakeover();
	}

	/// <summary>
	/// 合言葉・キーワード編集状態 更新
	/// </summary>
	private void UpdateVisualForEditWord()
	{
		// 「キーワード」インプット無効
		this.passcodeEditObject.gameObject.SetActive(false);

		// 「キーワード」表示有効
		this.passcodeLockObject.gameObject.SetActive(true);

		// 「キーワード」インプット非表示
		this.passcodeInput.gameObject.SetActive(false);

		// 「合言葉」表示ラベルをセット
		this.passwordInput.label.text = Localization.Format(LocalizationKey.TakeoverPasswordDefaultMenu);

		// 合言葉・キーワード作成状態
		if (this.viewState == ViewState.CreateWord)
		{
			// In create mode the button starts disabled until a word is entered. Edit mode leaves
			// its current enabled state.
			this.sendButton.isEnabled = false;

			// 送信ボタンデフォルトラベルをセット
			this.sendButtonLabel.text = Localization.Format(LocalizationKey.TakeoverSendButtonTitle);

			// 「キーワード」デフォルト表示ラベルをセット
			this.passcodeLockLabel.text = Localization.Format(LocalizationKey.TakeoverPasscodeDefaultMenu);
		}
		else // 合言葉・キーワード編集状態
		{
			this.sendButtonLabel.text = Localization.Format(LocalizationKey.TakeoverChangeButtonTitle);
			// 「キーワード」デフォルト表示ラベルをセット
			this.passcodeLockLabel.text = Localization.Format(LocalizationKey.TakeoverPasscodeDefaultMenu);
		}
		this.passcodeCollider.enabled = false;

		this.descriptionLabel.text = Localization.Format(LocalizationKey.TakeoverForEditWord);

		// With no model, as in create mode, the default labels remain; otherwise the saved code is
		// shown and the word field is prefilled.
		if (this.takeoverModel == null)
		{
			return;
		}

		// 「キーワード」編集状態ラベルをセット
		this.passcodeLockLabel.text = this.takeoverModel.code;

		// 「合言葉」編集状態ラベルをセット
		this.passwordInput.value = this.takeoverModel.word;
	}

	/// <summary>
	/// データ引継ぎ（送信側） 更新
	/// </summary>
	private void UpdateVisualForTakeover()
	{
		// 説明文ラベル
		this.descriptionLabel.text = Localization.Format(LocalizationKey.TakeoverForPost);
	}

	/// <summary>
	/// 引き継ぎモデルを生成する
	/// </summary>
	private void CallCreateTakeoverKeys()
	{
		// The lock is released in both the success and the error callback.
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(gameObject);

		UserTakeoverModel.CreateTakeoverKeys(
			this.passwordInput.value,
			(UserTakeoverModel model) =>
			{
				// With a non-null model stored, Initialize(false) moves the view into EditKeyword.
				this.takeoverModel = model;

				// 完了メッセージを表示
				ConfirmDialog.Generate(
					this.guiController.navigationController,
					Localization.Format(LocalizationKey.TakeoverKeyCreateComplete),
					ConfirmDialog.ButtonStyle.Ok, false);

				// 合言葉キーワード編集状態に
				Initialize(false);

				SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);
			},
			(HTTP _) =>
			{
				// エラーメッセージはhttpのon_errorにて処理させる
				SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);
				return true;
			});
	}

	/// <summary>
	/// 引き継ぎモデルを変更する
	/// </summary>
	private void CallChangeTakeoverKeys()
	{
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(gameObject);

		UserTakeoverModel.ChangeTakeoverKeys(
			this.passwordInput.value,
			(UserTakeoverModel model) =>
			{
				// The state is already EditKeyword, so only the labels are refreshed.
				this.takeoverModel = model;

				// 完了メッセージを表示
				ConfirmDialog.Generate(
					this.guiController.navigationController,
					Localization.Format(LocalizationKey.TakeoverKeyChangeComplete),
					ConfirmDialog.ButtonStyle.Ok, false);

				UpdateVisualForEditWord();

				SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);
			},
			(HTTP _) =>
			{
				// エラーメッセージはhttpのon_errorにて処理させる
				SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);
				return true;
			});
	}

	private void CallTakeover()
	{
		// The model carries the passcode input as code and the password input as word.
		var model = new UserTakeoverModel();
		model.code = passcodeInput.value;
		model.word = passwordInput.value;

		if (model.code == string.Empty && model.word == string.Empty)
		{
			// エラーメッセージを表示
			ConfirmDialog.Generate(
				this.guiController.navigationController,
				Localization.Format(LocalizationKey.TakeoverConflict),
				ConfirmDialog.ButtonStyle.Ok, false);
		}

		// The takeover request is sent only after authentication, and the coroutine receives its
		// result.
		SingletonMonoBehaviour<GameController>.Instance.Authenticate(
			(bool isSuccess) =>
			{
				StartCoroutine(CallTakeoverRoutine(isSuccess, model));
			},
			null, true);
	}

	private IEnumerator CallTakeoverRoutine(bool isAuthSuccess, UserTakeoverModel model)
	{
		// Released in onError, and in the success callback after the completion dialog is created.
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(gameObject);

		Func<HTTP, bool> onError = (http) =>
		{
			SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);
			// A 409 shows the conflict dialog here and returns false. Any other error, or a null
			// http from an auth failure, returns true.
			if (http != null && http.response.StatusCode == 409)
			{
				ConfirmDialog.Generate(
					this.guiController.navigationController,
					Localization.Format(LocalizationKey.TakeoverConflict),
					ConfirmDialog.ButtonStyle.Ok, false);
				return false;
			}
			return true;
		};

		// A failed authentication goes through onError with null, so the lock is still released.
		if (!isAuthSuccess)
		{
			onError(null);
			yield break;
		}

		UserTakeoverModel.Takeover(
			model,
			(_) =>
			{
				// 完了メッセージを表示
				var dialog = ConfirmDialog.Generate(
					this.guiController.navigationController,
					Localization.Format(LocalizationKey.TakeoverComplete),
					ConfirmDialog.ButtonStyle.Ok, false);
				// Closing the completion dialog removes this view.
				dialog.onOk = (vc) =>
				{
					Remove();
				};

				SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);
			},
			(http) => onError(http)
		);
	}

	/// <summary>
	/// 送信ボタンが押下された際に呼ばれる
	/// </summary>
	public void OnClickSendButton()
	{
		// Each state sends its own request.
		switch (this.viewState)
		{
			case ViewState.CreateWord:
				CallCreateTakeoverKeys();
				break;
			case ViewState.EditKeyword:
				CallChangeTakeoverKeys();
				break;
			case ViewState.Takeover:
				CallTakeover();
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// ヘルプボタンが押下された際に呼ばれる
	/// </summary>
	public void OnClickHelpButton()
	{
		Action<ViewController> callback = (vc) =>
		{
			Destroy(vc.gameObject);
		};

		// A menu controller opens the help view and a title controller opens a web view dialog;
		// any other controller type does nothing.
		if (this.guiController is MenuSceneGUIController)
		{
			var gui = this.guiController as MenuSceneGUIController;
			gui.ShowHelpView(HelpUrlList.DataTransfer, null, callback);
		}
		else if (this.guiController is TitleSceneGUIController)
		{
			var gui = this.guiController as TitleSceneGUIController;
			gui.ShowWebViewDialog(HelpUrlList.DataTransfer, null, callback);
		}
	}

	/// <summary>
	/// インプットが入力された際に呼ばれる
	/// </summary>
	public void InputComplete()
	{
		//送信可能判定をする
		if (canTakeover || canCreateWord || canEditKeyword)
		{
			// Each can* property checks viewState, so only the current state's rule can enable the
			// button.
			sendButton.isEnabled = true;
		}
		else
		{
			sendButton.isEnabled = false;
		}
	}

	/// <summary>
	/// Clears the field without calling InputComplete, so the send button keeps its current state.
	/// </summary>
	public void InputInitialize(UIInput input)
	{
		input.value = string.Empty;
	}

	/// <summary>
	/// UIが消えた際に呼ばれる
	/// </summary>
	public override void DidDisappear()
	{
		// The view is destroyed once it has disappeared.
		base.DidDisappear();

		// ビューを削除
		Destroy(gameObject);
	}
}
