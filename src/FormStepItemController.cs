/*
 * Builds a row of step markers laid out by a UIGrid and hands them out by step index. Initalize
 * must run before getStepItem, which returns null for every step until the list is filled.
 */
using UnityEngine;
using System.Collections.Generic;

public class FormStepItemController : ViewController {
	[SerializeField]
	UIGrid grid;
	[SerializeField]
	Prefab itemPrefab;

	// プレハブから生成されたゲームオブジェクトを格納しておくリスト
	private List<BattleStepItemViewController> battleStepItemViewList = new List<BattleStepItemViewController>();

	/// <summary>
	/// maxStep counts the step points, so maxStep - 1 cells span drawStepWidth. For example, 5
	/// steps over 400 gives four cells, each 100 wide, with item indices 0 to 3. Fewer than two
	/// steps creates nothing.
	/// </summary>
	public void Initalize(int maxStep, float drawStepWidth) {
		if (maxStep < 2) {
			return;
		}

		float cellWidth = drawStepWidth / (maxStep - 1);
		grid.cellWidth = cellWidth;

		for (int i = 0; i < maxStep - 1; i++) {
			var obj = Util.InstantiateTo(transform, this.itemPrefab);
			obj.transform.eulerAngles = Vector3.zero;
			BattleStepItemViewController item = obj.GetComponent<BattleStepItemViewController>();
			item.Iniitialize(i);

			//生成したプレファブを格納しているリストに追加
			this.battleStepItemViewList.Add(item);
		}

		this.grid.Reposition();
	}

	/// <summary>
	/// An index at or past the count returns null, while a negative index is clamped to the first
	/// item.
	/// </summary>
	public BattleStepItemViewController getStepItem(int step) {
		// step　はlist.count未満
		if (step >= this.battleStepItemViewList.Count) { return null; }

		// step　は0以上
		if (step < 0) { step = 0; }

		return this.battleStepItemViewList[step];
	}

}
