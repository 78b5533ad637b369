/*
 * Owns two save files, stage progress and battle-start response, each written by its own
 * Serializer bound to one data object in the static constructor. Serialize writes both files.
 * Deserialize reads both and treats the pair as all or nothing: if either read fails, fromFile
 * becomes false and Clear deletes both files and resets both objects.
 */
using UnityEngine;
using System.IO;

public class SerializeManager
{
    static readonly string SERIALIZE_PATH_PROGRESS = Application.persistentDataPath + "/progress.dat";
    static readonly string SERIALIZE_PATH_RESPONSE = Application.persistentDataPath + "/response.dat";

    static Serializer progressSerializer = new Serializer();
    public static StageProgressSerializeData progressData = new StageProgressSerializeData();

    static Serializer responseSerializer = new Serializer();
    public static BattleStartAPISerializeData responseData = new BattleStartAPISerializeData();

    /// <summary>
    /// Each serializer holds a reference to the instance present at this point, so assigning a new
    /// object to progressData or responseData later would not change what gets saved.
    /// </summary>
    static SerializeManager(){
        progressSerializer.SerializeObjects = new ISerializeData[]{
            progressData
        };

        responseSerializer.SerializeObjects = new ISerializeData[]{
            responseData
        };
    }

    public static bool fromFile { get; private set; }
    
    public static void Serialize(){
        progressSerializer.SerializeToBinaryFile( SERIALIZE_PATH_PROGRESS, 0 );
        responseSerializer.SerializeToBinaryFile( SERIALIZE_PATH_RESPONSE, 0 );
    }

    public static void Deserialize(){
        bool completed = true;

        // Reset before reading so a read starts from defaults, and reset again on failure to
        // discard half-read values.
        responseData.Initialize();
        if( !responseSerializer.DeserializeFromBinaryFile( SERIALIZE_PATH_RESPONSE ) ) {
            responseData.Initialize();
            completed = false;
        }

        progressData.Initialize();
        if( !progressSerializer.DeserializeFromBinaryFile( SERIALIZE_PATH_PROGRESS ) ) {
            progressData.Initialize();
            completed = false;
        }
        fromFile = completed;

        if( !completed ){
            Clear();
        }
    }

    public static void Clear() {
        fromFile = false;

        File.Delete( SERIALIZE_PATH_PROGRESS );
		File.Delete( SERIALIZE_PATH_RESPONSE );

        progressData.Initialize();
        responseData.Initialize();
    }
}
