/*
 * Forwards each menu button press to guiController to open one screen, passing nulls for the
 * optional arguments.
 */
using UnityEngine;

public class OtherMenuView :  MenuNavigationView {

	public MenuSceneGUIController guiController;

	//プロフィール
	public void onClickProfileButton(){
		// The profile view is the only one here that takes a third argument, passed as false.
		guiController.ShowPlayerProfileView(null,null,false);
	}
	
	//設定
	public void onClickSettingButton(){
		guiController.ShowSettingView(null,null);
	}
	
	//ショップ
	public void onClickShopButton(){
		guiController.ShowShopView(null,null);
	}
	
	//フレンド一覧
	public void onClickFriendButton(){
		guiController.ShowFriendMainView(null,null);
	}

	//図鑑
	public void onClickPictureBookButton()
	{
		guiController.ShowPictureBookView(null,null);
	}


}
