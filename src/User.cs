/// <summary>
/// Holds a user's numeric id and name as public fields.
/// </summary>
public class User
{
	public int id;
	public string name;
	private void Func() {
	}
}
