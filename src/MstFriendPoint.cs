/*
 * Friend point master rows keyed by a cooperation type. Each row gives optional point amounts
 * split by same or different prefecture and by friend or non-friend.
 */
using System;
using UnityEngine;

#region Plugin Classes

[Serializable]
public class MstFriendPoint : BaseModel
{
	/// <summary>
	/// Values start at 1 and count up in order to match type_id in the rows. FindByTypeId takes an
	/// int, so cast a Type value before calling it.
	/// </summary>
	public enum Type
	{
		SoloQuestHelper = 1,			// 協力クエスト(ソロ)
		SoloBattleHelper,				// 協力バトル(ソロ)
		MultiQuestUnited,				// 共闘クエスト(マルチ)
		MultiBattleUnited,				// 共闘バトル(マルチ)
	}
	
	public int type_id;
	public int? same_prefecture_friend_point;
	public int? same_prefecture_not_friend_point;
	public int? diff_prefecture_friend_point;
	public int? diff_prefecture_not_friend_point;
	
	public MstFriendPoint()
	{
		
	}

	public static MstFriendPoint FindByID(int id)
	{
		return System.Array.Find(Mst.Instance.mstFriendPoints, friendPoint =>
		{
			return friendPoint.id == id;
		});
	}
	
	public static MstFriendPoint FindByTypeId(int typeId)
	{
		return System.Array.Find(Mst.Instance.mstFriendPoints, friendPoint =>
		{
			return friendPoint.type_id == typeId;
		});
	}
}

#endregion
