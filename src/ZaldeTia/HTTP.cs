using System;
using System.Collections.Generic;
using BestHTTP;
using UnityEngine;

namespace ZaldeTia
{
	/// <summary>
	/// One request to the server with its callbacks: sent once by Request or Get, and sent again as
	/// it is (same headers and body, no new before-send call) by Retry. A reply outside 2xx, or no
	/// reply at all, goes to onError; when that returns true the game's error dialog is shown.
	/// </summary>
	public class HTTP
	{
		public HTTPRequest request;
		public HTTPResponse response;
		public int retryCount;

		private Func<HTTP, bool> onSuccess;
		private Func<HTTP, bool> onError;
		private Func<HTTP, bool> onComplete;

		private static readonly List<HTTP> running = new List<HTTP>();

		/// <summary>Error body sent by the server: {"error":{"message":"..."}}.</summary>
		public class Error
		{
			public ErrorContent error;

			public class ErrorContent
			{
				public string message;
			}
		}

		/// <summary>The status codes the game reacts to.</summary>
		public class StatusCode
		{
			public const int SeeOther = 303;
			public const int Unauthorized = 401;
			public const int Conflict = 409;
			public const int TeaPot = 418;
			public const int AuthenticationTimeout = 419;
			public const int UpgradeRequired = 426;
			public const int ServiceUnavailable = 503;
		}

		/// <summary>Logs of the HTTP layer, shown in the game's log.</summary>
		public static class Debug
		{
			public static void Log(string message)
			{
				UnityEngine.Debug.Log("[HTTP] " + message);
			}
		}

		public static HTTP Get(Uri uri,
		                       WWWForm param = null,
		                       Func<HTTP, bool> onSuccess = null,
		                       Func<HTTP, bool> onError = null,
		                       Func<HTTP, bool> onBeforeSend = null,
		                       Func<HTTP, bool> onComplete = null,
		                       Action<int, int> onProgress = null)
		{
			return Request(uri, HTTPMethods.Get, param, onSuccess, onError, onBeforeSend, onComplete, onProgress);
		}

		/// <summary>
		/// The form goes in the body, except for GET and HEAD, which carry its fields in the query
		/// string. onBeforeSend runs once, before the first send, and may change the request; when it
		/// returns false the form is left out (the hook has set the body itself).
		/// </summary>
		public static HTTP Request(Uri uri,
		                           HTTPMethods method,
		                           WWWForm param = null,
		                           Func<HTTP, bool> onSuccess = null,
		                           Func<HTTP, bool> onError = null,
		                           Func<HTTP, bool> onBeforeSend = null,
		                           Func<HTTP, bool> onComplete = null,
		                           Action<int, int> onProgress = null)
		{
			var http = new HTTP() { onSuccess = onSuccess, onError = onError, onComplete = onComplete };
			bool inQuery = method == HTTPMethods.Get || method == HTTPMethods.Head;
			if (param != null && inQuery && param.data.Length > 0) {
				var builder = new UriBuilder(uri);
				string fields = System.Text.Encoding.UTF8.GetString(param.data);
				builder.Query = string.IsNullOrEmpty(builder.Query) ? fields : builder.Query.TrimStart('?') + "&" + fields;
				uri = builder.Uri;
			}
			http.request = new HTTPRequest(uri, method, http.OnFinished);
			if (onProgress != null) {
				http.request.OnProgress = (req, downloaded, length) => onProgress(downloaded, length);
			}
			bool addForm = (onBeforeSend == null) || onBeforeSend(http);
			if (param != null && !inQuery && addForm) {
				http.request.SetFields(param);
			}
			http.Send();
			return http;
		}

		/// <summary>Sends the same request again after the delay in seconds.</summary>
		public void Retry(double delay)
		{
			retryCount++;
			if (delay <= 0) {
				Send();
				return;
			}
			GameController.Instance.StartCoroutine(SendAfter(delay));
		}

		private System.Collections.IEnumerator SendAfter(double delay)
		{
			yield return new WaitForSeconds((float)delay);
			Send();
		}

		/// <summary>
		/// The caller's onError decides first; unless it returns false, the game's error dialog
		/// opens (retry is offered when there was no reply).
		/// </summary>
		public static void OnErrorAll(HTTP http, Func<HTTP, bool> onError)
		{
			if (onError != null && !onError(http)) {
				return;
			}
			Debug.Log("Error: " + (http == null || http.response == null ? "no response" : http.response.StatusCode + " " + http.response.DataAsText));
			ErrorMessageDialog.Generate(http);
		}

		public static void AbortAll()
		{
			foreach (var http in running.ToArray()) {
				http.request.Abort();
			}
		}

		/// <summary>Language of the device, two letters ("ja" where the system names none).</summary>
		public static string LanguageCode()
		{
			var culture = System.Globalization.CultureInfo.CurrentUICulture;
			return string.IsNullOrEmpty(culture.Name) ? "ja" : culture.TwoLetterISOLanguageName;
		}

		public static string GetAuthToken()
		{
			return Net.HTTP.GetAuthToken();
		}

		public override string ToString()
		{
			return request.MethodType + " " + request.Uri + " -> " + (response == null ? "no response" : response.StatusCode + " " + response.DataAsText);
		}

		private void Send()
		{
			response = null;
			running.Add(this);
			request.Send();
		}

		private void OnFinished(HTTPRequest req, HTTPResponse res)
		{
			running.Remove(this);
			response = res;
			if (req.State == HTTPRequestStates.Aborted) {
				return;
			}
			if (res != null && res.IsSuccess) {
				if (onSuccess != null) {
					onSuccess(this);
				}
			} else {
				OnErrorAll(this, onError);
			}
			if (onComplete != null) {
				onComplete(this);
			}
		}
	}
}
