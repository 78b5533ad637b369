/// <summary>
/// Stage progress is stored in a binary stream as one JSON string: Serialize writes it and
/// Deserialize reads and parses it for version 0. Verify compares the next string with the JSON
/// text from the last Serialize or Deserialize on this instance.
/// </summary>
public class StageProgressSerializeData : ISerializeData
{
    private string json;

    public StageProgressSerializeData()
    {
        Initialize();
    }
    public StageProgressData progress { set; get; }

    #region ISerializeData implementation

    public void Initialize()
    {
        progress = new StageProgressData();
    }
    public void Deserialize(System.IO.BinaryReader reader, int version)
    {
        switch (version)
        {
            case 0:
                json = reader.ReadString();
                UnityEngine.Debug.Log(json);
                progress = Newtonsoft.Json.JsonConvert.DeserializeObject<StageProgressData>(json);
                break;
        }
    }

    public bool Verify(System.IO.BinaryReader reader, int version)
    {
        switch (version)
        {
            case 0:
                // If neither has run yet, json is null and this returns false.
                return json == reader.ReadString();
        }
        // Other versions pass without reading from the stream.
        return true;
    }


    public void Serialize(System.IO.BinaryWriter writer)
    {
        json = Newtonsoft.Json.JsonConvert.SerializeObject(progress);
        UnityEngine.Debug.Log(json);
        writer.Write(json);
    }


    #endregion


}
