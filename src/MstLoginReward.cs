/*
 * Login reward rows held as MstLoginRewardBase in Mst.Instance.mstLoginRewards and replaced in
 * place by MstLoginReward when looked up. The single-row finder caches through
 * CreateFromBaseAndCaching. The array finders filter the base rows, then CreateArrayFromBase
 * returns cached instances and converts any that are not yet derived. The sheet and day filters
 * resolve each reward's login row through MstLogin.
 */
using System.Collections.Generic;
using UnityEngine;

#region Plugin Classes

[System.Serializable]
public class MstLoginRewardBase : BaseModel
{
	public int mst_login_id;
	public int? mst_character_id;
	public int? mst_item_id;
	public int? character_level;
	public int? count;
	public int? zeni;
	public int? diamond;
	public int? friend_point;
	
	public MstLoginRewardBase()
	{
	}
}

[System.Serializable]
public class MstLoginReward : MstLoginRewardBase
{
	public MstLoginReward()
	{
	}

	[Newtonsoft.Json.JsonIgnore]
	public MstLogin mstLogin
	{
		get
		{
			return MstLogin.FindById(mst_login_id);
		}
	}

	public static MstLoginReward FindById(int id)
	{
		var index = System.Array.FindIndex(Mst.Instance.mstLoginRewards, reward =>reward.id == id);

		return CreateFromBaseAndCaching(index);
	}

	public static MstLoginReward[] FindAllByLoginId(int id)
	{
		var baseModels = System.Array.FindAll(Mst.Instance.mstLoginRewards, reward => reward.mst_login_id == id);

		return CreateArrayFromBase(baseModels);
	}

	public static MstLoginReward[] FindAllByLoginSheetId(int id)
	{
		// Each reward's login row is found by its own linear scan, so the cost grows with the
		// number of rewards times the number of logins.
		var baseModels = System.Array.FindAll(Mst.Instance.mstLoginRewards, reward => MstLogin.FindById(reward.mst_login_id).mst_login_sheet_id == id);

		return CreateArrayFromBase(baseModels);
	}

	public static MstLoginReward[] FindAllByBonusDay(int id, int day)
	{
		// Both the sheet id and the day must match, and the login row is looked up twice for each
		// reward.
		var baseModels = System.Array.FindAll(Mst.Instance.mstLoginRewards, reward => MstLogin.FindById(reward.mst_login_id).mst_login_sheet_id == id && MstLogin.FindById(reward.mst_login_id).day == day);

		return CreateArrayFromBase(baseModels);
	}

	public static MstLoginReward CreateFromBase(MstLoginRewardBase baseModel)
	{
		return new MstLoginReward()
		{
			id = baseModel.id,
			mst_login_id = baseModel.mst_login_id,
			mst_character_id = baseModel.mst_character_id,
			mst_item_id = baseModel.mst_item_id,
			character_level = baseModel.character_level,
			count = baseModel.count,
			zeni = baseModel.zeni,
			diamond = baseModel.diamond,
			friend_point = baseModel.friend_point,
		};
	}

	static MstLoginReward CreateFromBaseAndCaching(int index)
	{
		if(index < 0 || Mst.Instance.mstLoginRewards.Length <= index)
		{
			return null;
		}
		
		if(!(Mst.Instance.mstLoginRewards[index] is MstLoginReward))
		{
			Mst.Instance.mstLoginRewards[index] = CreateFromBase(Mst.Instance.mstLoginRewards[index]);
		}
		
		return (MstLoginReward)Mst.Instance.mstLoginRewards[index];
	}

	static MstLoginReward[] CreateArrayFromBase(MstLoginRewardBase[] baseModels)
	{
		List<MstLoginReward> rewardList = new List<MstLoginReward>();
		foreach(MstLoginRewardBase reward in baseModels)
		{
			// Entries already derived are reused as they are; the others go through FindById,
			// which replaces their array slot. The output keeps the filter's order.
			if(reward is MstLoginReward)
			{
				rewardList.Add((MstLoginReward) reward);
			}
			else
			{
				// The lookup goes by id, so if two rows share an id, the first row's slot is the
				// one converted and returned, for both.
				rewardList.Add(FindById(reward.id));
			}
		}
		return rewardList.ToArray();
	}
}

#endregion
