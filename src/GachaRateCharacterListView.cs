/*
 * Builds one rarity block of the rate dialog: a star label and gauge plus one row per character.
 * It then resizes its own widget to fit the rows.
 */
using UnityEngine;

/// <summary>
/// ガチャの★毎の目玉のキャラクターリストを表示するコントローラー。
/// </summary>
public class GachaRateCharacterListView : ViewController
{
	private const int PADDING_HEIGHT = 24;

	[SerializeField] private Prefab gachaRateCharacterViewPrefab;
	[SerializeField] private UILabel starLabel;
	[SerializeField] private UITable uiTable;

	public void Initialize(int star, MstCharacter[] mstCharacters)
	{
		starLabel.text = string.Format("{0:D}", star);
		RarityGauge gauge = gameObject.GetComponent<RarityGauge>();
		if (gauge != null) {
			gauge.gaugeValue = star;
		}

		foreach (MstCharacter character in mstCharacters) {
			GachaRateCharacterView characterView = (GachaRateCharacterView)(InstantiateView(uiTable.gameObject, gachaRateCharacterViewPrefab.gameObject));
			characterView.Initialize (character);
		}

		uiTable.Reposition ();

		// 作っておいたリストの高さから、余白を増減する
		float sumHeight = 0.0f;
		foreach (var child in uiTable.GetChildList ()) {
			UIWidget widget = child.gameObject.GetComponent<UIWidget> ();
			if (widget != null) {
				sumHeight += widget.height;
			}
			sumHeight += uiTable.padding.y * 2;
		}
		UIWidget viewWidget = gameObject.GetComponent<UIWidget> ();
		if (viewWidget != null){
			viewWidget.SetDimensions (viewWidget.width, (int)sumHeight + PADDING_HEIGHT);
		}
	}
}
