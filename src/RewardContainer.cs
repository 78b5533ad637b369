/*
 * Fills a table with reward cells for one band. Each item or character tier gets its own cell,
 * while zeni and diamond amounts are summed into at most one cell each, added after the others. It
 * then resizes its own widget to fit the laid-out cells.
 */
using UnityEngine;

public class RewardContainer : ViewController
{
	private const int PADDING_HEIGHT = 24;


	[SerializeField]
	private Prefab itemConfirmCellPrefab;
	[SerializeField]
	private UITable table;
	[SerializeField]
	private UISprite bg;

	public void Initialize(RankingRewardModel[] rewards)
	{
		int zeni = 0;
		int diamond = 0;

		// Fields are checked in the order item, character, zeni, diamond, so a tier with several
		// of them set counts only the first.
		foreach (var reward in rewards) {
			if (reward.mst_item_id != null) {
				ItemConfirmCell cell = InstantiateView  (table.gameObject, itemConfirmCellPrefab.gameObject) as ItemConfirmCell;
				// A missing count counts as 1, and a count of 1 uses the overload that takes no
				// count.
				var count = 1;
				if (reward.count != null) {
					count = reward.count.Value;
				}
				if (count == 1){
					cell.SetMstItem (MstItem.FindByID (reward.mst_item_id.Value));
				}else{
					cell.SetMstItem (MstItem.FindByID (reward.mst_item_id.Value),count);
				}
			} else if (reward.mst_character_id != null) {
				ItemConfirmCell cell = InstantiateView  (table.gameObject, itemConfirmCellPrefab.gameObject) as ItemConfirmCell;
				var count = 1;
				if (reward.count != null) {
					count = reward.count.Value;
				}
				if (count == 1){
					cell.SetMstCharacter (MstCharacter.FindByID(reward.mst_character_id.Value));
				}else{
					cell.SetMstCharacter (MstCharacter.FindByID(reward.mst_character_id.Value),count);
				}
			} else if (reward.zeni != null) {
				zeni += reward.zeni.Value;
			} else if (reward.diamond != null) {
				diamond += reward.diamond.Value;
			}
		}

		// A total of zero or less adds no cell.
		if (zeni > 0) {
			ItemConfirmCell zeniCell = InstantiateView  (table.gameObject, itemConfirmCellPrefab.gameObject) as ItemConfirmCell;
			zeniCell.SetZeni (zeni);
		}
		if (diamond > 0) {
			ItemConfirmCell diamondCell = InstantiateView  (table.gameObject, itemConfirmCellPrefab.gameObject) as ItemConfirmCell;
			diamondCell.SetDiamond (diamond);
		}
		table.Reposition ();

		// Each child adds its widget height, if it has one, plus twice the vertical padding, then
		// 24 is added; e.g. two 100-high cells with padding.y 4 give 2 × 108 + 24 = 240. The width
		// is kept.
		float height = 0;
		foreach (Transform childTransform in table.GetChildList()) {
			UIWidget widget = childTransform.gameObject.GetComponent<UIWidget> ();
			if (widget != null) {
				height += widget.height;
			}
			height += table.padding.y * 2;
		}

		UIWidget tableWidget = base.GetComponent<UIWidget>();
		tableWidget.SetDimensions (tableWidget.width, (int)height + PADDING_HEIGHT);
	}
}
