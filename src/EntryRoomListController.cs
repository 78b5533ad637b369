/*
 * Fills a limited scroll list from a room array and gives each row's FriendButton its room and a
 * view mode: the CPU-room mode when the category is VsCpu, and the battle-room mode for any other
 * category.
 */
using System;
using UnityEngine;
using ZaldeTia;
using Domain;

public class EntryRoomListController : InfiniteScrollBase
{
	public Action<BaseModel> onClickItem;

	private MultiPlayController.Mode multiModeCategory;
	private RoomItemModel[] roomItems;

	public void Initialize (MultiPlayController.Mode initMultiModeCategory, RoomItemModel[] roomItemsList)
	{
		multiModeCategory = initMultiModeCategory;
		roomItems = roomItemsList;

		InitTotalItem (roomItems.Length, ScrollMode.LimitedMode);
	}

	override public void SetItemData (int row, GameObject obj)
	{
		RoomItemModel item = roomItems [row];
		FriendButton friendButton = obj.GetComponent<FriendButton> ();

		if (multiModeCategory == MultiPlayController.Mode.VsCpu) {
			friendButton.Initialize (FriendButton.ViewMode.MultiCpuRoom, item);
		} else {
			friendButton.Initialize (FriendButton.ViewMode.BattleRoom, item);
		}
		// Each row takes the handler that is current when the row is bound. EntryRoomListView
		// assigns onClickItem before calling Initialize, so rows receive it.
		friendButton.onClickItem = this.onClickItem;
	}
}
