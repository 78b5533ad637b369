/*
 * Shows the detail dialog for one message. Start fills the title and delivery-date labels with
 * fixed text, and the receive button logs its index. Both back buttons remove the dialog.
 */
using UnityEngine;

/**********************************************************************
/* メッセージの詳細表示
***********************************************************************/
public class MessageDetailDialog : NavigationView {

	//メッセージタイトル
	[SerializeField]
	private UILabel messageTitleLabel;

	//配信日時
	[SerializeField]
	private UILabel deliveryDateTimeLabel;

	private void Start() {

		Initialize();
	}


	private void Initialize() {

		//仮
		messageTitleLabel.text = "200万DL突破記念";
		deliveryDateTimeLabel.text = "2014年11月22日";
	}


	//ボタンタップ(data添字取得して処理)
	public void OnClickReceiveButton(int value) {

		// The tapped index is only written to the console.
		Debug.Log(value);
	}

	 //戻るボタン(メッセージ選択画面に戻る)
	public void OnClickBackMessageBoxButton() {
		Remove();
	}
	//戻るボタン(Home画面に戻る)
	public void OnClickBackButton() {
		Remove();
	}
}
