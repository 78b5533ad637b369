/*
 * Holds leader-skill rows read from sheet 0 of a workbook, and looks them up by id through a
 * static instance that survives scene loads. The first object to wake becomes the instance.
 * GetMstLeaderSkill needs mstLeaderSkills filled, either from the inspector or by
 * UpdateSpreadsheet.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class MstLeaderSkill
{
	[Serializable]
	public enum LeaderSkillType
	{
		CastleAttackOnDying,
	}

	public int id;
	public string name;
	public LeaderSkillType leader_skill_type;
	public float power;
}

public class MstLeaderSkillData : MonoBehaviour
{
	public MstLeaderSkill[] mstLeaderSkills;

	public static MstLeaderSkillData instance { get; private set; }

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			// Later copies destroy their own GameObject, so the instance stays the first one.
			Destroy(gameObject);
		}
	}

	public void UpdateSpreadsheet(SpreadsheetWorkbook book)
	{
		List<MstLeaderSkill> mstLeaderSkillList = new List<MstLeaderSkill>();
		
		// Reads from row index 2. Rows whose first cell starts with "#" are skipped, and a row
		// starting with "[EOF]" stops the read. Columns 0–3 are id, name, type name and power.
		for (int i = 2, last = book.GetRowCount(0); i < last; i++)
		{
			if (book.GetString(0, i, 0).StartsWith("#")) continue;
			if (book.GetString(0, i, 0).StartsWith("[EOF]")) break;
			
			// Enum.Parse throws on a type name that is not in LeaderSkillType, which stops the
			// whole update.
			int dataIndex = 0;
			MstLeaderSkill mstLeaderSkill = new MstLeaderSkill();
			mstLeaderSkill.id = book.GetInteger(0, i, dataIndex++);
			mstLeaderSkill.name = book.GetString(0, i, dataIndex++);
			
			// 適用される関数名に登録
			mstLeaderSkill.leader_skill_type = (MstLeaderSkill.LeaderSkillType)Enum.Parse(typeof(MstLeaderSkill.LeaderSkillType), book.GetString(0, i, dataIndex++));
			
			// 適応される関数に渡す数値
			mstLeaderSkill.power = book.GetFloat(0, i, dataIndex++);
			
			// いらない情報
			dataIndex++;
			
			// チェック
			Verify(mstLeaderSkill);
			
			// リストに登録
			mstLeaderSkillList.Add(mstLeaderSkill);
		}
		
		// The array is replaced only after every row parsed.
		mstLeaderSkills = mstLeaderSkillList.ToArray();
	}

	public static MstLeaderSkill GetMstLeaderSkill(int id)
	{
		// Returns the first row with the id, or null when none matches.
		return Array.Find(instance.mstLeaderSkills, u => u.id == id);
	}

	private void Verify(MstLeaderSkill mstLeaderSkill)
	{
		// Verify only logs; a row with a bad id or an empty name is still added.
		if (mstLeaderSkill.id <= 0)
		{
			Debug.LogError("MstLeaderSkillData : 無効なIDが指定されています");
		}
		if (string.IsNullOrEmpty(mstLeaderSkill.name))
		{
			Debug.LogError("MstLeaderSkillData : 名前がありません id:" + mstLeaderSkill.id);
		}
	}
}
