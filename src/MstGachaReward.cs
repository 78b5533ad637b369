/*
 * Fetches a gacha's reward rows from the server rather than from local master data. It sends
 * mst_gacha_id to a fixed API path and parses the response as an array.
 */
using System;
using UnityEngine;

#region Plugin Classes

[Serializable]
public class MstGachaReward
{
	public int id;
	public int mst_gacha_id;
	public int mst_character_id;

	public MstGachaReward()
	{
		
	}

	private static string ResourcePath = "/api/mst_gacha_rewards";

	public static void GetGachaReward(
		int gachaID,
		Action<MstGachaReward[]> onSuccess,
		Action<ZaldeTia.HTTP> onError) {
		var parameter = new WWWForm();

		parameter.AddField("mst_gacha_id", gachaID);

		// Both callbacks are optional. Each handler returns true after forwarding its result, and
		// the remaining handler slots of GetAndParse are passed as null.
		Func<ZaldeTia.HTTP, bool> errorFunc = http => {
			if (onError != null) { onError(http); }

			return true;
		};

		Net.HTTP.GetAndParse<MstGachaReward[]>(
			ResourcePath,
			parameter,
			model => {
				if (onSuccess != null) { onSuccess(model); }

				return true;
			},
			null,
			errorFunc,
			null,
			null,
			null);
	}
}

#endregion
