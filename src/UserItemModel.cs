/*
 * Holds the user's count of each item, keyed by master item ID. GetUserItem fetches the user's own
 * list, and FindByItemID searches the items already held by GameController's user.
 * ParseMyPageItemModel builds records from positional rows: user ID, item ID, count, created,
 * updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class UserItemModel : BaseModel {
        public int user_id;
        public int mst_item_id;
        public int item_count;
        public string created_at;
        public string updated_at;

        private static readonly string ResourcePath = "/api/user_items";
        
	public static void GetUserItem(Action<UserItemModel[]> onSuccess, Action onError) {
		Func<UserItemModel[], bool> success = (model) => {
			// onSuccess is called without a null check, so callers must pass one; onError may be
			// null.
			onSuccess(model);
			return true;
		};
                Net.HTTP.GetAndParse<UserItemModel[]>( ResourcePath + "/own", null, success, null, (error) => {
			if (onError != null) onError();
			return true;
		});
	}
	
	public static UserItemModel FindByItemID(int itemID) {
		// Returns null when the user holds no record for that item ID, since Array.Find yields the
		// default value.
		return Array.Find(SingletonMonoBehaviour<GameController>.Instance.user.items, userItem => {
			return userItem.mst_item_id == itemID;
		});
	}

	public static UserItemModel[] ParseMyPageItemModel(object[][] data) {
		List<UserItemModel> parseData = new List<UserItemModel>();
		foreach (object[] obj in data) {
			UserItemModel item = new UserItemModel();
			item.user_id = int.Parse(obj[0].ToString());
			item.mst_item_id = int.Parse(obj[1].ToString());
			item.item_count = int.Parse(obj[2].ToString());
			item.created_at = obj[3].ToString();
			item.updated_at = obj[4].ToString();
			parseData.Add(item);
		}
		return parseData.ToArray();
	}
}
