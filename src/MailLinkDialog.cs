/*
 * Opens the device mail client with a support inquiry whose subject depends on which category
 * button was pressed. A button press records the category, then Boot authenticates. On success the
 * operation lock is held while constants and the user model are fetched, and the first constant's
 * contact text plus the user code fill the body. If authentication or the constants request fails,
 * a localized fallback body without a user ID is used, so an inquiry can still be sent. The view
 * destroys its own game object once it disappears.
 */
using System;
using UnityEngine;

public class MailLinkDialog : NavigationView {

	public TitleSceneGUIController guiController;
	string mail = "support@mail.example";
	/// <summary>
	/// Set by the button handlers before Boot runs, and read later by ContactMailerBoot to pick the
	/// subject suffix.
	/// </summary>
	private ContactCategory category;
	private string subject;
	private string body;

	private enum ContactCategory
	{
		DiamondInform = 0,
		DemandForGame,
		Others }

	;

	public void OnClickDiamondInformButton()
	{
		category = ContactCategory.DiamondInform;
		Boot ();
	}

	public void OnClickDemandForGameButton()
	{
		category = ContactCategory.DemandForGame;
		Boot ();
	}

	public void OnClickOtherButton()
	{
		category = ContactCategory.Others;
		Boot ();
	}

	void Boot ()
	{
		// The flag is set before authenticating, and of the paths here only the constants-request
		// failure clears it again.
		GameController.Instance.bannedUserMailLink = true;
		//オーセン証を得る
		GameController.Instance.Authenticate (delegate(bool isSuccess) {
			ReceiveFromServer (isSuccess);
		});
	}

	private void ReceiveFromServer (bool isAuthSuccess)
	{
		if (isAuthSuccess) {
			OperationLockManager.Instance.RequestOperationLock (gameObject);

			//認証が成功した状態でAPI通信を行う
			Func<MstConstant[], bool> onSuccess = delegate(MstConstant[] mstData) {
				MstConstant[] mstDataResult = mstData;
				UserModel.Show (delegate(UserModel userModel) {
					OperationLockManager.Instance.UnrequestOperationLock (gameObject);
					// The body text comes from the contact_text of the first constants entry.
					ContactMailerBoot (mstDataResult[0].contact_text, userModel);
				}, null);
				return true;
			};

			Net.HTTP.GetAndParse<MstConstant[]> ("/api/mst_constants", null, onSuccess, null, delegate(ZaldeTia.HTTP http) {
				OperationLockManager.Instance.UnrequestOperationLock (gameObject);
				//通信失敗でも、問い合わせ自体を拒否は不親切なので
				ContactMailerBoot(Localization.Format(LocalizationKey.UserInfo_Body), null);
				GameController.Instance.bannedUserMailLink = false;
				return false;
			});	
		} else {
			//認証が失敗してもそのまま処理は続行
			ContactMailerBoot(Localization.Format(LocalizationKey.UserInfo_Body), null);
		}

	}

	private void ContactMailerBoot(string bodyMessage, UserModel user)
	{
		body = CreateMessage(bodyMessage, user);

		//件名の設定
		switch(category){
		case ContactCategory.DiamondInform:
			subject = Localization.Format(LocalizationKey.InquirySubject) + Localization.Format(LocalizationKey.InquirySubject_CategoryDiaBuy);
			break;
		case ContactCategory.DemandForGame:
			subject = Localization.Format(LocalizationKey.InquirySubject) + Localization.Format(LocalizationKey.InquirySubject_CategoryGameDemand);
			break;
		case ContactCategory.Others:
			subject = Localization.Format(LocalizationKey.InquirySubject) + Localization.Format(LocalizationKey.InquirySubject_CategoryOthers);
			break;
		// Reached only for values outside the three categories, and uses the Others subject.
		default:
			subject = Localization.Format(LocalizationKey.InquirySubject) + Localization.Format(LocalizationKey.InquirySubject_CategoryOthers);
			break;
		}

		// Subject and body are percent-encoded before being appended.
		string url = "mailto:" + mail + "?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body);
		Application.OpenURL(url);
	}

	private string CreateMessage(string bodyMessage, UserModel user)
	{
		string message = string.Empty;
		string reSymbol = "\n";
		string bodyReplace = bodyMessage;

		//クロスプラットフォーム対応のために置換しておく
		bodyReplace = bodyReplace.Replace("\r\n", "\n");
		bodyReplace = bodyReplace.Replace("\r", "\n");

		message = bodyReplace + reSymbol;

		//ログイン失敗しているならIDではなく名前を表示
		if(user != null)
		{
			// With a user model, the ID line carries user.code; without one (failed authentication
			// or a failed request), only the name label line is written.
			message = message + Localization.Format(LocalizationKey.UserInfo_ID) + user.code + reSymbol;
		}
		else
		{
			message = message + Localization.Format(LocalizationKey.UserInfo_Name) + reSymbol;
		}

		// The version, OS and device lines follow, each ending in a newline except the last, so
		// the result reads body, ID or name, version, OS, device.
		message = message + Localization.Format(LocalizationKey.UserInfo_Version) + BundleInfo.Version + reSymbol;
		message = message + Localization.Format(LocalizationKey.UserInfo_OSVersion) + SystemInfo.operatingSystem + reSymbol;
		message = message + Localization.Format(LocalizationKey.UserInfo_DeviceName) + SystemInfo.deviceModel;

		return message;
	}

	public override void DidDisappear(){
		base.DidDisappear();
		Destroy(gameObject);
	}
}
