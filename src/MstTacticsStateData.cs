/*
 * Reads tactics-state rows from sheet 0 into a scene-persistent singleton, and finds them by id or
 * by subject. Each row holds a subject, a fact range, and one min/max range for each TacticsState,
 * placed in that state's slot through SetAdjust. Readers fetch a slot back with GetAdjust.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Rangef
{
	/// <summary>
	/// Fields are declared max then min, but UpdateSpreadsheet fills min from the earlier column.
	/// </summary>
	public float max;
	public float min;
}

[Serializable]
public class StateRange : Rangef
{
	public TacticsState state;
}

[Serializable]
public class MstTacticsState
{
	public int id;

	public TacticsStateSubject subject;
	public Rangef fact;

	[SerializeField] private StateRange Normal;
	[SerializeField] private StateRange AntiCastle_NearDeath;
	[SerializeField] private StateRange AntiUnits_FewRemaining;
	[SerializeField] private StateRange AntiUnits_IncludeNearDeath;

	/// <summary>
	/// Any state not listed falls back to the Normal range.
	/// </summary>
	public StateRange GetAdjust( TacticsState state )
	{
		switch( state )
		{
		case TacticsState.AntiCastle_NearDeath:
			return AntiCastle_NearDeath;
		case TacticsState.AntiUnits_FewRemaining:
			return AntiUnits_FewRemaining;
		case TacticsState.AntiUnits_IncludeNearDeath:
			return AntiUnits_IncludeNearDeath;
		default:
			return Normal;
		}
	}

	/// <summary>
	/// A state outside the four cases is ignored, so its range is dropped.
	/// </summary>
	public void SetAdjust( TacticsState state, StateRange range )
	{
		switch( state )
		{
		case TacticsState.AntiCastle_NearDeath:
			AntiCastle_NearDeath = range;
			break;
		case TacticsState.AntiUnits_FewRemaining:
			AntiUnits_FewRemaining = range;
			break;
		case TacticsState.AntiUnits_IncludeNearDeath:
			AntiUnits_IncludeNearDeath = range;
			break;
		case TacticsState.Normal:
			Normal = range;
			break;
		}
	}
}

public class MstTacticsStateData : MonoBehaviour
{
	public MstTacticsState[] mstTacticsStates;

	public static MstTacticsStateData instance { get; private set; }

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public void UpdateSpreadsheet(SpreadsheetWorkbook book)
	{
		List<MstTacticsState> mstTacticsStateList = new List<MstTacticsState>();
		
		// Reads from row index 2. "#" rows are skipped and "[EOF]" stops the read. Columns 0–3 are
		// id, subject name, fact min and fact max.
		for (int i = 2, last = book.GetRowCount(0); i < last; i++)
		{
			if (book.GetString(0, i, 0).StartsWith("#")) continue;
			if (book.GetString(0, i, 0).StartsWith("[EOF]")) break;
			
			int dataIndex = 0;
			MstTacticsState mstTacticsState = new MstTacticsState();
			
			mstTacticsState.id = book.GetInteger(0, i, dataIndex++);
			mstTacticsState.subject = (TacticsStateSubject)Enum.Parse(typeof(TacticsStateSubject), book.GetString(0, i, dataIndex++));
			mstTacticsState.fact = new Rangef();
			mstTacticsState.fact.min = book.GetFloat(0, i, dataIndex++);
			mstTacticsState.fact.max = book.GetFloat(0, i, dataIndex++);

			// Two columns per state follow in Enum.GetNames order: the state at position k reads
			// columns 4+2k and 5+2k. With four names, for example, they fill columns 4–11.
			// Reordering the enum shifts which column goes with which state.
			string[] names = Enum.GetNames( typeof(TacticsState) );
			foreach(string stateName in names)
			{
				// Each name is parsed back to its value so the range can record its state.
				TacticsState state = (TacticsState)Enum.Parse(typeof(TacticsState), stateName);

				StateRange range = new StateRange();
				range.state = state;
				range.min = book.GetFloat(0, i, dataIndex++);
				range.max = book.GetFloat(0, i, dataIndex++);

				mstTacticsState.SetAdjust( state, range );
			}

			// いらない情報
			dataIndex++;
			
			// チェック
			Verify(mstTacticsState);
			
			// リストに登録
			mstTacticsStateList.Add(mstTacticsState);
		}
		
		// The array is replaced only after every row parsed.
		mstTacticsStates = mstTacticsStateList.ToArray();
	}

	public static MstTacticsState GetMstTacticsState(int id)
	{
		return Array.Find(instance.mstTacticsStates, u => u.id == id);
	}

	public static MstTacticsState GetTable(TacticsStateSubject subject)
	{
		// Returns the first row with the subject, or null if none matches.
		return Array.Find(instance.mstTacticsStates, u => u.subject == subject);
	}

	private void Verify(MstTacticsState mstTacticsState)
	{
		// Verify only logs, so a row with a bad id is still added.
		if (mstTacticsState.id <= 0)
		{
			Debug.LogError("MstTacticsStateData : 無効なIDが指定されています");
		}
	}
}
