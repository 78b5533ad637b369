using System.IO;

/// <summary>
/// A text record that LogSerializer writes to a file; Verify checks a written copy.
/// </summary>
public interface ILogSerializeData
{
	void Serialize(StreamWriter writer);
	bool Verify(StreamReader reader);
}
