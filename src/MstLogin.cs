/*
 * Login bonus rows that link a day number to a login sheet. They are found by id, or all rows of
 * one sheet at once.
 */
using System;
using UnityEngine;

#region Plugin Classes

[Serializable]
public class MstLogin : BaseModel
{
	public int mst_login_sheet_id;
	public int day; // {1...}

	public MstLogin()
	{

	}

	public static MstLogin FindById(int id)
	{
		return System.Array.Find(Mst.Instance.mstLogins, login =>
		{
			return login.id == id;
		});
	}
	
	public static MstLogin[] FindAllBySheetId(int sheetId)
	{
		return System.Array.FindAll(Mst.Instance.mstLogins, login =>
		{
			return login.mst_login_sheet_id == sheetId;
		});
	}
}

#endregion
