/*
 * Lets the player type a code, send it to the server and see the result in a dialog.
 * OnClickCodeSendButton rejects an empty field locally and otherwise starts SendCode. SendCode
 * holds the operation lock on this object while UserCouponModel.SendCode runs, and polls each
 * frame until either callback fires. It then releases the lock and passes any error to
 * ProcessResponse, which picks the dialog text.
 */
using System.Collections;
using System.Collections.Generic;
using ZaldeTia;
using UnityEngine;

public class CodeInputView : NavigationView {

	[SerializeField] UIInput	codeInput;



	// ------------------------------------------------------------------------------------
	// MonoBehaviour
	// ------------------------------------------------------------------------------------

	public CodeInputView() : base() {}



	// ------------------------------------------------------------------------------------
	// Public Methods
	// ------------------------------------------------------------------------------------

	public void Initialize( MenuSceneGUIController controller )
	{
		// From here on, text typed into the field is filtered by InputValidationUtil.Validate.
		codeInput.onValidate = InputValidationUtil.Validate;
	}



	// ------------------------------------------------------------------------------------
	// Input Event Handling
	// ------------------------------------------------------------------------------------

	public void OnClickCodeSendButton()
	{
		// コード未入力は、サーバに確認せず、ここで弾く
		if ( string.IsNullOrEmpty( codeInput.value ) ) {
			// An empty field never reaches the server; only the error dialog is shown.
			ShowConfirmDialog(
					Localization.Format( LocalizationKey.ErrorTitle ),
					Localization.Format( LocalizationKey.ErrorInputCodeEmpty ) );
			return;
		}

		StartCoroutine( SendCode() );
	}



	// ------------------------------------------------------------------------------------
	// Internal Methods
	// ------------------------------------------------------------------------------------

	IEnumerator SendCode()
	{
		// Both callbacks set isFinished, so the wait ends on success or failure, and requestError
		// stays null on success, which ProcessResponse reads as success.
		bool isFinished = false;
		ZaldeTia.HTTP requestError = null;

		// The lock is taken before the request and released only after a callback has run, so it
		// covers the whole round trip.
		SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock( gameObject );

		// The code sent is the label text, while the empty check above reads codeInput.value.
		UserCouponModel.SendCode(
				codeInput.label.text,
				( bool isSuccess ) => { isFinished = true; },
				( ZaldeTia.HTTP error ) => { requestError = error; isFinished = true; } );

		// Yields one frame per check until a callback has run.
		while ( !isFinished ) {
			yield return 0;
		}

		SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock( gameObject );

		ProcessResponse( requestError );
	}

	void ProcessResponse( ZaldeTia.HTTP error )
	{
		// Status 400 or 409 shows the message from the response body, and any other status shows
		// the generic unknown-error text.
		if ( error != null ) {
			// リクエストエラー処理
			if ( error.response.StatusCode == 400 || // パラメータエラー（コードの形式が不正など）
				 error.response.StatusCode == 409 ) { // 409:Conflict コードが連続していた場合など
				ShowConfirmDialog(
						Localization.Format( LocalizationKey.ErrorTitle ),
						GetFriendInvitationErrorMessage( error.response.DataAsText ) );
			} else {
				ShowConfirmDialog(
						Localization.Format( LocalizationKey.ErrorTitle ),
						Localization.Format( LocalizationKey.ErrorMessageUnknown ) );
			}

		} else {
			// 処理成功
			ShowConfirmDialog( string.Empty, Localization.Format( LocalizationKey.SuccessInputCodeSend ) );
		}
	}

	string GetFriendInvitationErrorMessage( string errorResponse )
	{
		// An empty body, or a body that deserializes to null, falls back to the generic
		// unknown-error message.
		if ( string.IsNullOrEmpty( errorResponse ) ) {
			return Localization.Format( LocalizationKey.ErrorMessageUnknown );
		}

		ZaldeTia.HTTP.Error error = Newtonsoft.Json.JsonConvert.DeserializeObject<ZaldeTia.HTTP.Error>( errorResponse );
		if ( error != null ) {
			return error.error.message;
		} else {
			return Localization.Format( LocalizationKey.ErrorMessageUnknown );
		}
	}

	void ShowConfirmDialog( string title, string message )
	{
		// Every dialog from this view uses the NotCloseOk style, and the success dialog is given
		// an empty title.
		ConfirmDialog dialog = ConfirmDialog.Generate(
					navigationController,
					title, message, ConfirmDialog.ButtonStyle.NotCloseOk );
		dialog.Show();
	}
}
