/*
 * Gets a session token for the device. Authenticate posts a form holding BundleInfo.Udid and adds
 * a Content-MD5 header built by Sign. It then reads the reply's JSON token field. The callbacks
 * run in a fixed order: onBeforeSend just before sending, then onToken or onError on the reply,
 * and onComplete last in every case.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using BestHTTP;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Signs the device in: POST /api/authentications with the vendor id, signed like every form
/// request (Content-MD5 = HMAC-MD5 over path + form, with no token yet), answered with
/// {"token":"..."}.
/// </summary>
public static class Authenticator
{
	private const string ResourcePath = "/api/authentications";

	private class TokenResponse
	{
		public string token;
	}

	public static void Authenticate(string baseUrl,
	                                string sharedSecret,
	                                Action<string> onToken,
	                                Action<HTTPRequest, HTTPResponse> onError,
	                                Action<HTTPRequest> onBeforeSend,
	                                Action<HTTPRequest, HTTPResponse> onComplete)
	{
		var form = new WWWForm();
		form.AddField("vendor_id", BundleInfo.Udid);
		var request = new HTTPRequest(new Uri(baseUrl + ResourcePath), HTTPMethods.Post, (HTTPRequest req, HTTPResponse res) => {
			string token = null;
			if (res != null && res.IsSuccess) {
				try {
					token = JsonConvert.DeserializeObject<TokenResponse>(res.DataAsText).token;
				} catch (Exception e) {
					Debug.LogError("Authentication reply: " + e.Message);
				}
			}
			// A null response, a failed status, unparsable JSON or a missing or empty token all
			// end here, in onError rather than onToken.
			if (!string.IsNullOrEmpty(token)) {
				// onToken is called with no null check, so callers must always pass one.
				onToken(token);
			} else if (onError != null) {
				onError(req, res);
			}
			if (onComplete != null) {
				onComplete(req, res);
			}
		});
		request.SetFields(form);
		request.SetHeader("Accept", "application/json");
		// The signature is taken after the form is complete, because it hashes form.data; a field
		// added after this line would not be covered by the header.
		request.SetHeader("Content-MD5", Sign(request.Uri.AbsolutePath, form.data, sharedSecret));
		if (onBeforeSend != null) {
			onBeforeSend(request);
		}
		request.Send();
	}

	/// <summary>
	/// Gives lowercase hex, two digits per byte, of the HMAC-MD5 keyed by the UTF-8 shared secret
	/// over the UTF-8 path bytes followed by the raw form bytes.
	/// </summary>
	private static string Sign(string path, byte[] body, string sharedSecret)
	{
		var message = new System.Collections.Generic.List<byte>(Encoding.UTF8.GetBytes(path));
		message.AddRange(body);
		using (var hmac = new HMACMD5(Encoding.UTF8.GetBytes(sharedSecret))) {
			var sb = new StringBuilder();
			foreach (byte b in hmac.ComputeHash(message.ToArray())) {
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}
}
