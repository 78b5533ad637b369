/*
 * Defines tactics-adjust entries and a scene-persistent singleton that finds them by id or by
 * state. GetAdjust returns 1 for every plan, SetAdjust stores nothing, and UpdateSpreadsheet
 * leaves the array as it is, so the entries come only from serialized data.
 */
using UnityEngine;
using System;

[Serializable]
public class MstTacticsAdjust
{
	public int id;

	public TacticsState state;

	[SerializeField] private float AttackToCastle;
	[SerializeField] private float AttackToUnit;
	[SerializeField] private float AttackToGimmick;

	public float GetAdjust( TacticsPlan plan )
	{
		return 1f;
	}

	public void SetAdjust( TacticsPlan plan, float adjust )
	{
	}

	public override string ToString ()
	{
		// The castle value is printed under the label AttackToHome.
		return string.Format ("[MstTacticsAdjust] AttackToHome={0}, AttacktoUnit={1}, AttacktoGimmick={2}", AttackToCastle, AttackToUnit, AttackToGimmick);
	}
}

public class MstTacticsAdjustData : MonoBehaviour
{
	public MstTacticsAdjust[] mstTacticsAdjusts;

	public static MstTacticsAdjustData instance { get; private set; }

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			// A second copy destroys its own GameObject.
			Destroy(gameObject);
		}
	}

	public void UpdateSpreadsheet(SpreadsheetWorkbook book)
	{
	}

	public static MstTacticsAdjust GetMstTacticsAdjust(int id)
	{
		// Returns the first entry with the id, or null.
		return Array.Find(instance.mstTacticsAdjusts, u => u.id == id);
	}

	public static MstTacticsAdjust GetTable( TacticsState tacticsState )
	{
		// Returns the first entry whose state matches, or null when none does.
		return Array.Find(instance.mstTacticsAdjusts, u => u.state == tacticsState);
	}

	private void Verify(MstTacticsAdjust mstTacticsAdjust)
	{
		if (mstTacticsAdjust.id <= 0)
		{
			Debug.LogError("MstTacticsAdjustData : 無効なIDが指定されています");
		}
	}
}
