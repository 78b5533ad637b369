/*
 * Describes a gacha offered to the user, with nullable cost fields and an optional stop time.
 * GetUserGacha fetches the active list, and ParseMyPageGachaModel rebuilds the same records from
 * positional rows. gachaViewMode maps the numeric category to the gacha screen's view mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class UserGachaModel : BaseModel {
        /// <summary>
        /// カテゴリID
        /// </summary>
        public enum CategoryID
        {
                /// <summary>
                /// ダイヤ
                /// </summary>
                Diamond = 1,

                /// <summary>
                /// 限定
                /// </summary>
                Limited = 2,

                /// <summary>
                /// フレンドポイント
                /// </summary>
                Friend = 3,

                /// <summary>
                /// チケット
                /// </summary>
                Ticket = 4,
        }

	public int mst_gacha_id;
	public int category_id;
	public string name;
	public int seq_count;
	/// <summary>
	/// The parser below sets these nullable fields to null whenever their row cell is null.
	/// </summary>
	public int? diamond;
	public int? friend_point;
	public int? mst_item_id;
	public int? item_count;
	public bool display_rare_rate;
	public DateTime start_at;
	public DateTime? stop_at;

	public UserGachaModel() {
	}

	private static readonly string ResourcePath = "/api/user_gachas";

	/// <summary>
	/// 有効なユーザガチャを取得
	/// </summary>
	public static void GetUserGacha(Action<UserGachaModel[]> onSuccess) {
		// リクエスト成功時にonSuccessを呼び出す
		Func<UserGachaModel[], bool> success = (model) => {
			if (onSuccess != null) onSuccess(model);
			return true;
		};

        // Only a success handler is passed, so this method offers the caller no error callback.
        Net.HTTP.GetAndParse<UserGachaModel[]>( ResourcePath + "/own/active", null, success );
	}

	public static UserGachaModel[] ParseMyPageGachaModel(object[][] data) {
		List<UserGachaModel> parseData = new List<UserGachaModel>();
		// Row columns: 0 gacha ID, 1 category, 2 name, 3 seq count, then 4–7 diamond, friend
		// point, item ID and item count (each may be null), 8 rare-rate flag, 9 start, 10 stop
		// (may be null).
		foreach (object[] obj in data) {
			UserGachaModel item = new UserGachaModel();
			item.mst_gacha_id = int.Parse(obj[0].ToString());
			item.category_id = int.Parse(obj[1].ToString());
			item.name = obj[2].ToString();
			item.seq_count = int.Parse(obj[3].ToString());
			if (obj[4] != null) {
				item.diamond = int.Parse(obj[4].ToString());
			} else {
				item.diamond = null;
			}
			if (obj[5] != null) {
				item.friend_point = int.Parse(obj[5].ToString());
			} else {
				item.friend_point = null;
			}
			if (obj[6] != null) {
				item.mst_item_id = int.Parse(obj[6].ToString());
			} else {
				item.mst_item_id = null;
			}
			if (obj[7] != null) {
				item.item_count = int.Parse(obj[7].ToString());
			} else {
				item.item_count = null;
			}
			// Convert.ToBoolean on a string accepts only "True" or "False" in any case; text such
			// as "1" throws FormatException.
			item.display_rare_rate = Convert.ToBoolean(obj[8].ToString());
			// DateTime.Parse reads the text with the current culture's format rules.
			item.start_at = DateTime.Parse(obj[9].ToString());
			if (obj[10] != null) {
				item.stop_at = DateTime.Parse(obj[10].ToString());
			} else {
				item.stop_at = null;
			}
			parseData.Add(item);
		}
		return parseData.ToArray();
	}

	/// <summary>
	/// カテゴリIDとガチャ種類の列挙型変換プロパティ
	/// </summary>
	/// <value>The gacha view mode.</value>
	public GachaMainView.GachaViewMode gachaViewMode {
		get {
			switch (category_id) {
			case ((int) CategoryID.Diamond):
				return GachaMainView.GachaViewMode.Diamond;
			case ((int) CategoryID.Friend):
				return GachaMainView.GachaViewMode.Friend;
			case ((int) CategoryID.Limited):
				return GachaMainView.GachaViewMode.Limited;
			case ((int) CategoryID.Ticket):
				return GachaMainView.GachaViewMode.Ticket;
			}
			// Any category_id outside 1–4, for example 0, falls back to the Diamond view.
			return GachaMainView.GachaViewMode.Diamond;
		}
	}
}
