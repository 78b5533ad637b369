/*
 * Holds stage area rows, each with a lap number and a button id. The lookups return the master
 * array elements directly, with no conversion or caching.
 */
using System;

using Newtonsoft.Json;

/// <summary>
/// マスタ：ステージエリア
/// </summary>
[Serializable]
public class MstStageArea : BaseModel
{
	public string name;
    public int lap;
    public int button_id;

	/// <summary>
	/// 指定IDのステージエリアマスタを探して返す
	/// 見つからなかった場合はnullが返る
	/// </summary>
	public static MstStageArea FindByID(int id)
	{
		return Array.Find(Mst.Instance.mstStageAreas, area => area.id == id);
	}

	/// <summary>
	/// 一番高い周回を取得する
	/// </summary>
	public static int FindLatestLap(int[] playableArea)
	{
		// Starts at 1, so an empty input or areas only on lap 1 or lower give 1; for example,
		// areas on laps 1 and 3 give 3. Ids with no row are ignored.
		int latestLap = 1;

		for (int i = 0; i < playableArea.Length; i++)
		{
			for (int j = 0; j < Mst.Instance.mstStageAreas.Length; j++) 
			{
				if (Mst.Instance.mstStageAreas[j].id == playableArea[i])
				{
					if (Mst.Instance.mstStageAreas[j].lap > latestLap)
					{
						latestLap = Mst.Instance.mstStageAreas[j].lap;
					}
					// Only the first row with a matching id is used.
					break;
				}
			}
		}
		return latestLap;
	}

	/// <summary>
	/// 指定周回のエリアを取得する
	/// </summary>
	public static MstStageArea[] FindAreasByLap(int lap)
	{
		// Returns every area on that lap in master order, or an empty array when none matches.
		return Array.FindAll(Mst.Instance.mstStageAreas, (MstStageArea area) => area.lap == lap);
	}
}
