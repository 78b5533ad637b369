using UnityEngine;

public class AreaIntroduceDialog : NavigationView
{
	/// <summary>
	/// 画面遷移
	/// </summary>
	public MenuSceneGUIController guiController;
	public Sprite map;

	/// <summary>
	/// ナビキャラ
	/// </summary>
	[SerializeField]
	private UISprite naviCharaSprite;
	
	/// <summary>
	/// セリフ
	/// </summary>
	[SerializeField]
	private UILabel SerifLabel;

	/// <summary>
	/// Character sprite and line are fixed values set once on Start.
	/// </summary>
	void Start()
	{
		
		//ナビキャラ
		naviCharaSprite.spriteName = "Chara_sam";

		//ナビキャラのセリフ
		SerifLabel.text = "セリフ";
	}

	/// <summary>
	/// すごろく選択画面に戻るボタン
	/// </summary>
	public void CloseButtonTapped()
	{
		Remove();
	}

	/// <summary>
	/// 県の紹介画面へのボタン
	/// </summary>
	public void DetailButtonTapped()
	{
		// Set before ChangeView so the transition opens the detail dialog; the old view is
		// destroyed on leaving.
		guiController.onTransitionView = guiController.ShowAreaIntroduceDetailDialog;

		guiController.ChangeView(null, vc => Destroy(vc.gameObject), false);
	}
}
