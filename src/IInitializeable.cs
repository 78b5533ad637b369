using System.Collections;

/// <summary>
/// A scene part that InitializeManager starts: its routine reports loadItemNum steps to the loading gauge.
/// </summary>
public interface IInitializeable
{
	int loadItemNum { get; }
	IEnumerator InitializeRoutine();
}
