using UnityEngine;

/// <summary>
/// Reports a client-side failure to the server (POST /api/client_errors). The report never opens
/// an error dialog, whatever the reply.
/// </summary>
public static class ClientErrorToServer
{
	private const string ResourcePath = "/api/client_errors";

	public static void Send(string message, string stackTrace)
	{
		Debug.LogError(message + "\n" + stackTrace);
		var form = new WWWForm();
		form.AddField("message", message);
		form.AddField("stack_trace", stackTrace);
		Net.HTTP.Post(ResourcePath, form, null, null, (ZaldeTia.HTTP http) => false);
	}
}
