/*
 * Holds one ranking schedule's start and stop times and formats them as a display range, such as
 * "3/5 9:00～3/12 21:30".
 */
using System;

/// <summary>
/// リングランキング開催時間モデル
/// </summary>
[Serializable]
public class MstRankingSchedulesActive : BaseModel
{
    private const string ResourcePath = "/api/mst_ranking_schedules/active/";

	public DateTime start_at;
	public DateTime stop_at;

	public string ActiveRankingScheduleText()
	{
		return start_at.ToString("M/d H:mm") + "～" + stop_at.ToString("M/d H:mm");
	}
}
