/*
 * Login sheet master rows, found by id with a linear search of Mst.Instance.mstLoginSheets that
 * returns null when nothing matches.
 */
using System;
using UnityEngine;

#region Plugin Classes

[Serializable]
public class MstLoginSheet : BaseModel
{
	public int mst_login_sheet_id;

	public MstLoginSheet()
	{
		
	}

	public static MstLoginSheet FindById(int id)
	{
		return System.Array.Find(Mst.Instance.mstLoginSheets, sheet =>
		{
			return sheet.id == id;
		});
	}
}

#endregion
