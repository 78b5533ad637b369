/*
 * Holds skill rows read from sheet 0 of a workbook, and looks them up by id through a static
 * instance that survives scene loads. GetMstSkill needs mstSkills filled, either from the
 * inspector or by UpdateSpreadsheet.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class MstSkill
{
	[Serializable]
	public enum TriggerType
	{
		OnShot,			// 玉に対して発動
		OnTouch,		// 味方ユニットに対して発動
		OnTap,			// タップで発動 ( 超高コストのスキル用 )
	}

	public int id;
	public string name;
	public TriggerType trigger_type;
	public int max_emit;
	public float power;
	public int duration;
}

public class MstSkillData : MonoBehaviour
{
	public MstSkill[] mstSkills;

	public static MstSkillData instance { get; private set; }

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			// Any later copy destroys its own GameObject, keeping the first instance.
			Destroy(gameObject);
		}
	}

	public void UpdateSpreadsheet(SpreadsheetWorkbook book)
	{
		List<MstSkill> mstSkillList = new List<MstSkill>();
		
		// Reads from row index 2. "#" rows are skipped and "[EOF]" stops the read. Columns 0–5 are
		// id, name, trigger name, max_emit, power and duration.
		for (int i = 2, last = book.GetRowCount(0); i < last; i++)
		{
			if (book.GetString(0, i, 0).StartsWith("#")) continue;
			if (book.GetString(0, i, 0).StartsWith("[EOF]")) break;
			
			int dataIndex = 0;
			MstSkill mstSkill = new MstSkill();
			
			mstSkill.id = book.GetInteger(0, i, dataIndex++);
			mstSkill.name = book.GetString(0, i, dataIndex++);
			// Enum.Parse throws on a trigger name not in TriggerType, which aborts the update
			// before mstSkills is replaced.
			mstSkill.trigger_type = (MstSkill.TriggerType)Enum.Parse(typeof(MstSkill.TriggerType), book.GetString(0, i, dataIndex++));
			
			mstSkill.max_emit = book.GetInteger(0, i, dataIndex++);
			
			mstSkill.power = book.GetFloat(0, i, dataIndex++);
			
			mstSkill.duration = book.GetInteger(0, i, dataIndex++);
			
			// いらない情報
			dataIndex++;
			
			// チェック
			Verify(mstSkill);
			
			// リストに登録
			mstSkillList.Add(mstSkill);
		}
		
		mstSkills = mstSkillList.ToArray();
	}

	public static MstSkill GetMstSkill(int id)
	{
		// Returns the first row with the id, or null if none matches.
		return Array.Find(instance.mstSkills, u => u.id == id);
	}

	private void Verify(MstSkill mstSkill)
	{
		// Verify only logs, so invalid rows are still kept.
		if (mstSkill.id <= 0)
		{
			Debug.LogError("MstSkillData : 無効なIDが指定されています");
		}
		if (string.IsNullOrEmpty(mstSkill.name))
		{
			Debug.LogError("MstSkillData : 名前がありません id:" + mstSkill.id);
		}
	}
}
