/*
 * Stores a BattleSettingData in a binary stream as one JSON string: Serialize writes response as
 * JSON, Deserialize reads it back for version 0, and Verify checks a stored string against the
 * last JSON held.
 */
using System.IO;

/// <summary>
/// バトルセットアップAPIから取得するシリアライズデータ
/// </summary>
public class BattleStartAPISerializeData : ISerializeData
{
    #region Field
    /// <summary>バトル開始APIからのjson</summary>
    private string json;
    #endregion


    #region ISerializeData PublicMethod
    /// <summary>
    /// 初期化
    /// </summary>
    public BattleStartAPISerializeData()
    {
        Initialize();
    }
    #endregion

    #region ISerializeData PublicProperty
    public BattleSettingData response{ get; set; }
    #endregion

    #region ISerializeData PublicMethod
    public void Initialize()
    {
        response = new BattleSettingData();
    }
    public void Deserialize(BinaryReader reader, int version)
    {
        // Any version other than 0 reads nothing and leaves response as it was.
        switch (version)
        {
            case 0:
                json = reader.ReadString();
                UnityEngine.Debug.Log(json);
                //jsonを変換
                response = Newtonsoft.Json.JsonConvert.DeserializeObject<BattleSettingData>(json);
                break;
        }
    }

    public bool Verify(BinaryReader reader, int version)
    {
        switch (version)
        {
            case 0:
                // json is null until Serialize or Deserialize has run, so this fails before then.
                return json == reader.ReadString();
        }
        // Unknown versions pass without reading from the stream.
        return true;
    }

    public void Serialize(BinaryWriter writer)
    {
        // Refreshes json so a later Verify compares against exactly what was written.
        json = Newtonsoft.Json.JsonConvert.SerializeObject(response);
        UnityEngine.Debug.Log(json);
        writer.Write(json);
    }
    #endregion
}
