using UnityEngine;

public class AreaIntroduceDetailDialog : NavigationView
{
	public MenuSceneGUIController guiController;
	
	/// <summary>
	/// 都道府県画像
	/// </summary>
	[SerializeField]
	private UISprite prefectureSprite;
	
	/// <summary>
	/// 都道府県名
	/// </summary>
	[SerializeField]
	private UILabel prefectureDetailLabel;
	
	/// <summary>
	/// 県の紹介文
	/// </summary>
	[SerializeField]
	private UILabel serifLabel;

	// Use this for initialization
	void Start () {
		
		// Sprite and prefecture name are fixed values; every detail dialog shows the same content.
		prefectureSprite.spriteName = "BattleStatus_bg_player";
		prefectureDetailLabel.text = "北海道";
		
		//都道府県の紹介文読み込み
		serifLabel.text = "県の紹介文";
	}

	/// <summary>
	/// すごろく選択画面に戻るボタン
	/// </summary>
	public void CloseButtonTapped()
	{
		// Closes only this dialog and returns to the previous screen.
		Remove();
	}
}
