/*
 * Opens the device mail client with a pre-filled support inquiry. Each of the three button
 * handlers builds the same body through CreateMessage and puts a category title after the shared
 * inquiry subject. It then passes the URL-encoded mailto link to Application.OpenURL. The handlers
 * differ only in the category localization key.
 */
using UnityEngine;
using System;

/**********************************************************************
/* 					お問い合わせメール処理
***********************************************************************/
public class MailLinkMainView : NavigationView {

	/// <summary>
	/// Every button handler overwrites these just before it builds the link, and only those
	/// handlers read them.
	/// </summary>
	private string subject;
	private string body;
	private string mail = "support@inquiry.example";

	// ダイヤ付与に関するお問い合わせ
	public void OnClickDiamondInformButton() {

		body = CreateMessage();

		subject = Localization.Format(LocalizationKey.InquirySubject) + Localization.Format(LocalizationKey.InquirySubject_CategoryDiaBuy);

		// Subject and body are URL encoded, so the spaces, newlines and any & or ?
		// in them are kept intact in the mailto link.
		var MAIL_URL = "mailto:" + mail + 
						"?subject=" + Uri.EscapeDataString(subject) +
						"&body=" + Uri.EscapeDataString(body);

		Application.OpenURL(MAIL_URL);
	}

	// ゲームへのご要望カテゴリ
	public void OnClickDemandForGameButton() {

		body = CreateMessage();

		subject = Localization.Format(LocalizationKey.InquirySubject) + Localization.Format(LocalizationKey.InquirySubject_CategoryGameDemand);

		var MAIL_URL = "mailto:" + mail + 
						"?subject=" + Uri.EscapeDataString(subject) +
						"&body=" + Uri.EscapeDataString(body);

		Application.OpenURL(MAIL_URL);
	}

	// その他カテゴリ
	public void OnClickOtherButton() {

		body = CreateMessage();

		subject = Localization.Format(LocalizationKey.InquirySubject) + Localization.Format(LocalizationKey.InquirySubject_CategoryOthers);

		var MAIL_URL = "mailto:" + mail + 
						"?subject=" + Uri.EscapeDataString(subject) +
						"&body=" + Uri.EscapeDataString(body);

		Application.OpenURL(MAIL_URL);
	}

	//本文を生成（UserID、OSバージョン、機種名）
	private string CreateMessage() {
		var text = string.Empty;
		var newLine = System.String.Empty;

		newLine = "\n";

		// The template text comes from the first entry of the master constants. Its line endings
		// are turned into \n so they match the newLine used for the appended lines.
		var text_body = Mst.Instance.mstConstants[0].contact_text;
		// \r\n must be replaced before a lone \r. Otherwise each CRLF would end up as two line
		// breaks.
		text_body = text_body.Replace("\r\n", "\n");
		text_body = text_body.Replace("\r", "\n");

		text = text_body + newLine;
		text += Localization.Format(LocalizationKey.UserInfo_ID) + SingletonMonoBehaviour<GameController>.Instance.user.code + newLine;
		text += Localization.Format(LocalizationKey.UserInfo_Version) + BundleInfo.Version + newLine;
		text += Localization.Format(LocalizationKey.UserInfo_OSVersion) + SystemInfo.operatingSystem + newLine;
		// The device line gets no trailing newline, so the body ends right after the model name.
		text += Localization.Format(LocalizationKey.UserInfo_DeviceName) + SystemInfo.deviceModel;
		return text;
	}
}
