/*
 * Fills the result grid with one GachaResultWidgetController per drawn result and passes each the
 * gacha scene's GUI controller.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ガチャの結果を表示するコントローラー
/// </summary>
public class GachaResultView : NavigationView 
{
	[SerializeField] private Prefab gachaResultWidgetPrefab;
	[SerializeField] private UIGrid iconSlotGrid;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="resultList"></param>
	public void Initialize(List<GachaResultModel> resultList, GachaSceneGUIController guiController)
	{
		// A null list leaves the grid empty.
		if (resultList != null)
		{
			foreach (GachaResultModel result in resultList)
			{
				GachaResultWidgetController widget = (GachaResultWidgetController)(InstantiateView(iconSlotGrid.gameObject, gachaResultWidgetPrefab.gameObject));
				widget.Initialize(result, guiController);
			}
		}
	}
}
