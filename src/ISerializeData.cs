using System.IO;

/// <summary>
/// A record that Serializer writes to a file and reads back; Verify checks a written copy.
/// </summary>
public interface ISerializeData
{
	void Serialize(BinaryWriter writer);
	void Deserialize(BinaryReader reader, int version);
	bool Verify(BinaryReader reader, int version);
}
