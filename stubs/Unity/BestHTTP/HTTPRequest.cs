// Stand-in for BestHTTP's HTTPRequest: really sends over HttpClient on a worker thread; the callback runs on the frame loop.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
	public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, int downloaded, int downloadLength);

	public enum HTTPRequestStates { Initial, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

	public class HTTPRequest
	{
		public Uri Uri { get; set; }
		public HTTPMethods MethodType { get; set; }
		/// <summary>The body as given; when set, it is sent instead of the form.</summary>
		public byte[] RawData { get; set; }
		public TimeSpan Timeout { get; set; }
		/// <summary>
		/// ConnectTimeout is stored but nothing in this stub reads it, so only Timeout limits a
		/// request, while BestHTTP applies it to the connection phase.
		/// </summary>
		public TimeSpan ConnectTimeout { get; set; }
		public HTTPProxy Proxy { get; set; }
		public bool DisableCache { get; set; }
		public bool IsKeepAlive { get; set; }
		/// <summary>
		/// UseAlternateSSL is ignored here, and HttpClient always uses the platform TLS, while
		/// BestHTTP switches to its own TLS handler.
		/// </summary>
		public bool UseAlternateSSL { get; set; }
		public OnRequestFinishedDelegate Callback { get; set; }
		/// <summary>
		/// This stub calls OnProgress once, just before Callback, with both counts equal to the
		/// body length, while BestHTTP reports progress as data arrives.
		/// </summary>
		public OnDownloadProgressDelegate OnProgress { get; set; }
		public HTTPResponse Response { get; private set; }
		public HTTPRequestStates State { get; private set; }
		public Exception Exception { get; private set; }

		readonly Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
		byte[] formData;
		CancellationTokenSource cancel;

		public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, null) { }

		public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			Uri = uri;
			MethodType = methodType;
			Callback = callback;
			Timeout = HTTPManager.RequestTimeout;
			ConnectTimeout = HTTPManager.ConnectTimeout;
			IsKeepAlive = HTTPManager.KeepAliveDefaultValue;
			DisableCache = HTTPManager.IsCachingDisabled;
		}

		public void AddHeader(string name, string value)
		{
			List<string> values;
			if (!headers.TryGetValue(name, out values)) {
				headers[name] = values = new List<string>();
			}
			values.Add(value);
		}

		public void SetHeader(string name, string value)
		{
			headers[name] = new List<string> { value };
		}

		public List<string> GetHeaderValues(string name)
		{
			List<string> values;
			return headers.TryGetValue(name, out values) ? values : null;
		}

		/// <summary>The form's url-encoded fields become the body.</summary>
		public void SetFields(WWWForm form)
		{
			formData = form == null ? null : form.data;
		}

		/// <summary>Sends the request; it may be sent again once its callback has run.</summary>
		public HTTPRequest Send()
		{
			State = HTTPRequestStates.Processing;
			Response = null;
			Exception = null;
			cancel = new CancellationTokenSource();
			var message = BuildMessage();
			var client = HTTPManager.GetClient(Proxy);
			var token = cancel.Token;
			EngineHost.BeginWork();
			Task.Run(async () => {
				HTTPResponse response = null;
				HTTPRequestStates state;
				Exception error = null;
				using (var timeout = new CancellationTokenSource(Timeout))
				using (var linked = CancellationTokenSource.CreateLinkedTokenSource(token, timeout.Token)) {
					try {
						using (var reply = await client.SendAsync(message, linked.Token)) {
							byte[] data = await reply.Content.ReadAsByteArrayAsync(linked.Token);
							response = new HTTPResponse(reply, data);
						}
						state = HTTPRequestStates.Finished;
					} catch (Exception e) {
						error = e;
						state = token.IsCancellationRequested ? HTTPRequestStates.Aborted
							: timeout.IsCancellationRequested ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error;
					}
				}
				message.Dispose();
				EngineHost.PostAndEndWork(() => Finish(response, state, error));
			});
			return this;
		}

		public void Abort()
		{
			if (cancel != null && State == HTTPRequestStates.Processing) {
				cancel.Cancel();
			}
		}

		void Finish(HTTPResponse response, HTTPRequestStates state, Exception error)
		{
			Response = response;
			State = state;
			Exception = error;
			if (response != null && OnProgress != null) {
				OnProgress(this, response.Data.Length, response.Data.Length);
			}
			if (Callback != null) {
				Callback(this, response);
			}
		}

		HttpRequestMessage BuildMessage()
		{
			var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
			byte[] body = RawData ?? formData;
			if (body != null && MethodType != HTTPMethods.Get && MethodType != HTTPMethods.Head) {
				message.Content = new ByteArrayContent(body);
				if (RawData == null && GetHeaderValues("Content-Type") == null) {
					message.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
			}
			message.Headers.ConnectionClose = !IsKeepAlive;
			if (DisableCache) {
				message.Headers.TryAddWithoutValidation("Cache-Control", "no-cache");
			}
			foreach (var header in headers) {
				// HttpClient writes the length from the body itself.
				if (header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
				if (message.Headers.TryAddWithoutValidation(header.Key, header.Value)) continue;
				if (message.Content == null) {
					message.Content = new ByteArrayContent(new byte[0]);
				}
				message.Content.Headers.Remove(header.Key);
				message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
			}
			return message;
		}
	}

	public class HTTPResponse
	{
		public int StatusCode { get; private set; }
		public string Message { get; private set; }
		public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }
		public byte[] Data { get; private set; }
		public Dictionary<string, List<string>> Headers { get; private set; }

		public string DataAsText {
			get { return Data == null ? string.Empty : System.Text.Encoding.UTF8.GetString(Data); }
		}

		internal HTTPResponse(HttpResponseMessage reply, byte[] data)
		{
			StatusCode = (int)reply.StatusCode;
			Message = reply.ReasonPhrase;
			Data = data;
			Headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
			foreach (var h in reply.Headers) Headers[h.Key] = new List<string>(h.Value);
			foreach (var h in reply.Content.Headers) Headers[h.Key] = new List<string>(h.Value);
		}

		public string GetFirstHeaderValue(string name)
		{
			List<string> values;
			return Headers.TryGetValue(name, out values) && values.Count > 0 ? values[0] : null;
		}
	}
}
