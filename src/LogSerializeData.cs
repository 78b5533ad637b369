using UnityEngine;

public class LogSerializeData : ILogSerializeData {
	public string log { get; set; } 										// override any data to serialize here 
	public LogSerializeData() {
		Initialize();
	}
	public void Initialize() {
	}
	//override string input to check 
	public bool Verify(System.IO.StreamReader reader) {
		// Compares exactly against everything left in the stream, so a null log never matches.
		return log == reader.ReadToEnd();
	}
	//override data to put into log file here
	public void Serialize(System.IO.StreamWriter writer) {
		writer.Write(log);
	}
}
