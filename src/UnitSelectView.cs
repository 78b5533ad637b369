/*
 * Two menu buttons that open the character list and the unit composition screen through
 * guiController.
 */
using UnityEngine;


public class UnitSelectView :  MenuNavigationView {

	public MenuSceneGUIController guiController;
	//キャラクター一覧
	public void onClickCharacterListButton(){

		guiController.ShowCharacterListView (null, null);
	}
	
	//キャラクター合成
	public void onClickUnitCompositButton(){

		guiController.ShowUnitCompositionView(null,null);
	
	}

}
