/*
 * Owns the single log file path and one LogSerializeData instance. The static constructor
 * registers that instance with a LogSerializer, so Serialize writes it and Clear deletes the file
 * and resets the data.
 */
using System.IO;
using UnityEngine;

public class LogSerializeManager
{
	private static readonly string SERIALIZE_PATH_LOG 	= Application.persistentDataPath + "/" + "battleLog.txt";

	private static LogSerializer logSerializer;
	public static LogSerializeData logData;

    static LogSerializeManager()
	{
		logSerializer = new LogSerializer();
		logData = new LogSerializeData();

		logSerializer.SerializeObjects = new ILogSerializeData[]
		{
			logData
		};
	}

	public static void Serialize()
	{
		logSerializer.SerializeToFile(SERIALIZE_PATH_LOG);
	}

	public static void Clear()
	{
		File.Delete(SERIALIZE_PATH_LOG);
		logData.Initialize();
	}

}
