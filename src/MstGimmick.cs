/*
 * Gimmick master rows with a name, a description and an optional fence flag, found by id.
 */
using UnityEngine;

#region Plugin Classes

[System.Serializable]
public class MstGimmick : BaseModel
{
	public string name;					/// 名前
	public string description;			/// 説明
	public bool? fence;					/// フェンス
	
	public MstGimmick()
	{
		
	}
	
	public static MstGimmick FindByID(int id)
	{
		return System.Array.Find(Mst.Instance.mstGimmicks, gimmick => 
		{
			return gimmick.id == id;
		});
	}

	public void ReplaceLineFeedCode()
	{
		if(!string.IsNullOrEmpty(description)){
			// Replaces carriage returns with line feeds in place, so a CRLF pair becomes two line
			// feeds. Null or empty descriptions are left alone.
			description = description.Replace("\r","\n");
		}
	}
}

#endregion
