/*
 * Wraps any master record as an id plus its JSON text. CreateModelArray serializes each record
 * with the shared Mst.serializerSettings. For MstStageCharacterEventSerif arrays it takes
 * mst_stage_character_event_id instead of the record's own id, so several lines can share one id.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

[System.Serializable]
// 要らないフィールドの定義消すだけでは、クライアントがDeserialize出来ないので通信OBJから切り出した軽量モデルを用意
public class StorageModelLight : BaseModel
{
    public StorageModelLight()
    { }

    public StorageModelLight(int id, string data)
    {
        this.id = id;
        this.data = data;
    }

    public string data;

    public static StorageModelLight[] CreateModelArray<T>(T[] models) where T : BaseModel
    {
        List<StorageModelLight> records = new List<StorageModelLight>();

        // The check uses the runtime array type, so T may be a base type as long as the array was
        // created as MstStageCharacterEventSerif[] or a derived array type.
        if (models is MstStageCharacterEventSerif[])
        {
            foreach (var record in models)
            {
                StorageModelLight data = new StorageModelLight(
                    (record as MstStageCharacterEventSerif).mst_stage_character_event_id,
                    JsonConvert.SerializeObject(record, Formatting.None, Mst.serializerSettings));

                records.Add(data);
            }
        } else
        {
            foreach (var record in models)
            {
                StorageModelLight data = new StorageModelLight(
                    record.id,
                    JsonConvert.SerializeObject(record, Formatting.None, Mst.serializerSettings)
                );
                records.Add(data);
            }
        }

        return records.ToArray();
    }
}
