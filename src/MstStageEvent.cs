/*
 * Holds one stage-event row with its day, item and time window. FindByID searches the cached
 * Mst.Instance.mstStageEvents, while GetActiveEventMst fetches active rows from the server.
 */
using UnityEngine;
using System;
using ZaldeTia;

/// <summary>
/// DBで管理しているマスタデータと1対1に対応し、MST更新時に更新されるデータクラス。
/// </summary>
[System.Serializable]
public class MstStageEvent : BaseModel {
	public int			type_id;
	public int?			day_of_week_id;
	public int?			mst_item_id;
	public int?			item_count;
	public int			image_id;
	public int			start_hour;
	public int			start_minute;
	public int			stop_hour;
	public int			stop_minute;
	public string		start_at;
	public string		stop_at;

	public static MstStageEvent FindByID(int id)
	{
		return Array.Find(Mst.Instance.mstStageEvents, delegate(MstStageEvent stageEvent) {
			return stageEvent.id == id;
		});
	}

	public static void GetActiveEventMst(Action<MstStageEvent[]> onSuccess)
	{
		// Adapts the Action to the Func that GetAndParse takes; a null onSuccess is skipped and
		// true is still returned.
		var onSuccessAction = new Func<MstStageEvent[], bool>(model => {
			if (onSuccess != null) onSuccess(model);
			return true;
		});

		Net.HTTP.GetAndParse<MstStageEvent[]>("/api/mst_stage_events/active", null, onSuccessAction);
	}
}
