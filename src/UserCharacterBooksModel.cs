/*
 * Holds one user's record for one master character, with its status id and timestamp strings.
 */
using UnityEngine;

public class UserCharacterBooksModel : BaseModel
{
	public int user_id;
	public int mst_character_id;
	public int status_id;
	public string created_at;
	public string updated_at;
}
