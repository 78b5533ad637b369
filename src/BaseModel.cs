/*
 * Base for models keyed by an integer id: serializes the instance to indented JSON, builds
 * "path/id/action" endpoint strings, and treats a null model or an id of zero or less as invalid.
 */
using Newtonsoft.Json;

public abstract class BaseModel {

	public int id;

	public virtual string Serialize() {

		return JsonConvert.SerializeObject(this, Formatting.Indented);
	}
	
	public class Result
	{
		public bool result;
	}
	
	public class Error
	{
	}
	
	#region endpoint
	
	public virtual string EntryPoint()
	{
		var ep = "/";
		
		return ep;
	}
	
	public string EntryPoint(string resourcePath, string action)
	{
		return EntryPoint(resourcePath, this.id, action);
	}
	
	/// <summary>
	/// For example, ("a", 5, "b") gives "a/5/b".
	/// </summary>
	public static string EntryPoint(string resourcePath, int resourceID, string action)
	{
		var ep = string.Format("{0}/{1}/{2}", resourcePath, resourceID, action);
		
		return ep;
	}
	
	#endregion

	#region null or empty check
	
	public static bool IsInvalid(BaseModel model)
	{
		if (model == null) {
			return true;
		}
		
		if (model.id <= 0) {
			return true;
		}
		
		return false;
	}
	
	#endregion
}
