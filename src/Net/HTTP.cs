/*
 * Routes API calls and asset downloads through ZaldeTia.HTTP, with Authenticate and Request
 * sharing the static authToken. Authenticate stores the token, and each API request's before-send
 * hook writes it into the Authorization header and into the Content-MD5 input. Failures run
 * through Request's error hook in a fixed order, and some branches call Authenticate and then
 * resend, so a login can start from inside another request's failure. The ...AndParse methods wrap
 * Request's success path with JSON deserialization, while GetAssetBundle bypasses Request
 * entirely. Initialize only sets BestHTTP's global manager and cache options.
 */
using System;
using System.Text;
using BestHTTP;
using BestHTTP.Caching;
using System.Security.Cryptography;
using UnityEngine;
using Newtonsoft.Json;
using ZaldeTia;

namespace Net
{
	/// <summary>
	/// Static facade over ZaldeTia.HTTP: every request gets the auth token, client headers and an
	/// HMAC signature, and failed replies pass through the global conflict, update, maintenance,
	/// ban, review and re-auth handlers before reaching the caller.
	/// </summary>
	public class HTTP
	{
		protected static ZaldeTia.HTTP http;
		/// <summary>
		/// Holds the token shared by every request. It is null until an Authenticate call succeeds
		/// and is reset to null when one fails, and it feeds both the Authorization header and the
		/// Content-MD5 input.
		/// </summary>
		protected static string authToken = null;

		protected static string language;
		protected static string userAgent;
		protected static string version;
		
		/// <summary>
		/// Global hooks assigned by the app. Each is consulted only when non-null; otherwise the
		/// matching status falls through to the later checks and to the caller's onError.
		/// </summary>
		public static Action OnForceUpdateGlobal = null;
		public static Action<string> OnMaintenanceGlobal = null;
		public static Action<string> OnBannedGlobal = null;
		/// <summary>
		/// Receives the finished request and a continuation; RequestAndParse holds back the
		/// caller's onSuccess until this hook invokes that continuation.
		/// </summary>
		public static Action<ZaldeTia.HTTP,Action> onMasterUpdateGlobal = null;
				
		public static string BaseUrl { get; set; }
		public static string AssetBaseUrl { get; set; }

		/// <summary>
		/// Re-authentication is attempted while http.retryCount is at most this value. With 2,
		/// retry counts 0, 1 and 2 trigger Authenticate and a retry, and a count of 3 passes the
		/// error on to onError.
		/// </summary>
		private static int MAX_RETRIES = 2;
		
		
		/// <summary>
		/// These subclasses let callers write Net.HTTP.Error and Net.HTTP.StatusCode; the status
		/// checks below read their constants through StatusCode.
		/// </summary>
		public class Error : ZaldeTia.HTTP.Error {
										public Error (){}
		}

		public class StatusCode : ZaldeTia.HTTP.StatusCode {
			public StatusCode (){}
		}
		
		
		/// <summary>
		/// Runs once before the first member access and caches the URLs and client identity from
		/// ServerConfig and BundleInfo. Within this class, only the review-mode branch in Request
		/// reloads the URLs afterwards. userAgent takes the form Identifier/Version (operating
		/// system).
		/// </summary>
		static HTTP ()
		{
			BaseUrl = ServerConfig.ServerBaseUrl;
			AssetBaseUrl = ServerConfig.AssetBaseUrl;
			language = ZaldeTia.HTTP.LanguageCode();
			version = BundleInfo.Version;
			userAgent = BundleInfo.Identifier + "/" + version + " (" + SystemInfo.operatingSystem + ")";
		}

		public static string GetAuthToken() {
			return authToken;
		}

		public static void Initialize ()
		{
			// Cookies and keep-alive are off by default, with at most four connections per server
			// and a 10-second connect timeout inside a one-minute overall request timeout.
			HTTPManager.IsCookiesEnabled = false;
			HTTPManager.KeepAliveDefaultValue = false;
			HTTPManager.MaxConnectionPerServer = 4;
			HTTPManager.ConnectTimeout = TimeSpan.FromSeconds(10);
			HTTPManager.RequestTimeout = TimeSpan.FromMinutes(1);
			HTTPManager.MaxConnectionIdleTime = TimeSpan.FromSeconds(10);

			// Assigned before Setup runs, so setup sees Unity's temporary cache path as the root
			// cache folder.
			HTTPManager.RootCacheFolderProvider = () => {
				return Application.temporaryCachePath;
			};
			HTTPManager.Setup();

			// Maintenance removes cached entries older than seven days and trims the cache toward
			// 1024*1024*100 = 104,857,600 bytes. Caching is turned off for new requests only after
			// this has started on the existing cache.
			var param = new HTTPCacheMaintananceParams(TimeSpan.FromDays (7), 1024 * 1024 * 100);
			HTTPCacheService.BeginMaintainence (param);
			HTTPManager.IsCachingDisabled = true;

		}

		/// <summary>
		/// Get, Head, Post, Patch, Put and Delete differ only in the HTTPMethods value they pass.
		/// All other arguments go to Request unchanged, so each verb gets the same headers, signing
		/// and error chain.
		/// </summary>
		public static ZaldeTia.HTTP Get (string path,
		                           WWWForm param = null,
		                           Func<ZaldeTia.HTTP, bool> onSuccess = null,
		                           Action<string> onConflict = null,
		                           Func<ZaldeTia.HTTP, bool> onError = null,
		                           Func<ZaldeTia.HTTP, bool> onBeforeSend = null,
		                           Func<ZaldeTia.HTTP, bool> onComplete = null,
		                                     Action<int, int> onProgress = null)
		{
			return Request(path, HTTPMethods.Get, param, onSuccess, onConflict, onError, onBeforeSend, onComplete, onProgress);
		}

		public static ZaldeTia.HTTP Head (string path,
		                           WWWForm param = null,
		                           Func<ZaldeTia.HTTP, bool> onSuccess = null,
		                           Action<string> onConflict = null,
		                           Func<ZaldeTia.HTTP, bool> onError = null,
		                           Func<ZaldeTia.HTTP, bool> onBeforeSend = null,
		                           Func<ZaldeTia.HTTP, bool> onComplete = null,
		                                  Action<int, int> onProgress = null)
		{
			return Request(path, HTTPMethods.Head, param, onSuccess, onConflict, onError, onBeforeSend, onComplete, onProgress);
		}

		public static ZaldeTia.HTTP Post (string path,
		                            WWWForm param = null,
		                            Func<ZaldeTia.HTTP, bool> onSuccess = null,
		                            Action<string> onConflict = null,
		                            Func<ZaldeTia.HTTP, bool> onError = null,
		                            Func<ZaldeTia.HTTP, bool> onBeforeSend = null,
		                            Func<ZaldeTia.HTTP, bool> onComplete = null, 
		                                     Action<int, int> onProgress = null)
		{
			return Request(path, HTTPMethods.Post, param, onSuccess, onConflict, onError, onBeforeSend, onComplete, onProgress);
		}

		public static ZaldeTia.HTTP Patch (string path,
		                             WWWForm param = null,
		                             Func<ZaldeTia.HTTP, bool> onSuccess = null,
		                             Action<string> onConflict = null,
		                             Func<ZaldeTia.HTTP, bool> onError = null,
		                             Func<ZaldeTia.HTTP, bool> onBeforeSend = null,
		                             Func<ZaldeTia.HTTP, bool> onComplete = null,
		                                   Action<int, int> onProgress = null)
		{
			return Request(path, HTTPMethods.Patch, param, onSuccess, onConflict, onError, onBeforeSend, onComplete, onProgress);
		}

		public static ZaldeTia.HTTP Put (string path,
		                           WWWForm param = null,
		                           Func<ZaldeTia.HTTP, bool> onSuccess = null,
		                           Action<string> onConflict = null,
		                           Func<ZaldeTia.HTTP, bool> onError = null,
		                           Func<ZaldeTia.HTTP, bool> onBeforeSend = null,
		                           Func<ZaldeTia.HTTP, bool> onComplete = null,
		                                 Action<int, int> onProgress = null)
		{
			return Request(path, HTTPMethods.Put, param, onSuccess, onConflict, onError, onBeforeSend, onComplete, onProgress);
		}

		public static ZaldeTia.HTTP Delete (string path,
		                              WWWForm param = null,
		                              Func<ZaldeTia.HTTP, bool> onSuccess = null,
		                              Action<string> onConflict = null,
		                              Func<ZaldeTia.HTTP, bool> onError = null,
		                              Func<ZaldeTia.HTTP, bool> onBeforeSend = null,
		                              Func<ZaldeTia.HTTP, bool> onComplete = null,
		                                    Action<int, int> onProgress = null)
		{
			return Request(path, HTTPMethods.Delete, param, onSuccess, onConflict, onError, onBeforeSend, onComplete, onProgress);
		}

		/// <summary>
		/// Obtains a token through Authenticator using BaseUrl and the shared secret, and stores it
		/// in authToken on success. Its failure chain is shorter than Request's: it checks
		/// conflict, maintenance and ban only, with no force-update, review-mode or re-auth step,
		/// and then calls ZaldeTia.HTTP.OnErrorAll.
		/// </summary>
		public static void Authenticate (Action onSuccess = null,
		                                 Action<string> onConflict = null,
		                                 Action<HTTPRequest> onBeforeSend = null,
		                                 Action<HTTPRequest, HTTPResponse> onComplete = null,
		                                 Func<ZaldeTia.HTTP, bool> onError = null)
		{

			string vendorId = BundleInfo.Udid;
			// Without a device identifier no login is attempted, and onError receives null instead
			// of a request wrapper, so error handlers passed here must accept null.
			if (vendorId == null) {
				if (onError != null) {
					onError(null);
				}
				return;
			}

			Authenticator.Authenticate (BaseUrl, ServerConfig.sharedSecret, (string token) => {
				ZaldeTia.HTTP.Debug.Log ("Authenticated.\nToken: " + token);
				authToken = token;
				if (onSuccess != null) {
					onSuccess ();
				}
			}, (HTTPRequest req, HTTPResponse res) => {
				// res is null when no response arrived, which is logged as a timeout. Each check
				// below also returns false for a null response, so such failures reach OnErrorAll.
				var responseString = (res != null) ? res.DataAsText : "Network Timeout";
				ZaldeTia.HTTP.Debug.Log ("Authentication Error: " + responseString);
				// Clearing the token means later requests send an empty token value, since null
				// concatenates as empty, until authentication succeeds again.
				authToken = null;

				if (onConflict != null && isConflicting(res)) {
					// A conflict body is parsed as ZaldeTia.HTTP.Error, and only its nested
					// error.message reaches the handler.
					var error = JsonConvert.DeserializeObject<ZaldeTia.HTTP.Error>(res.DataAsText);
					onConflict(error.error.message);
					return;
				}

				if (OnMaintenanceGlobal != null && IsMaintenance(res)) {
					OnMaintenanceGlobal(res.DataAsText);
					return;
				}

				if (OnBannedGlobal != null && IsBannedUser(res)) {
					// Unlike in Request, a ban here always ends handling, whatever
					// bannedUserMailLink holds.
					OnBannedGlobal(res.DataAsText);
					return;
				}

				// The raw request and response are wrapped in a fresh ZaldeTia.HTTP so the shared
				// error handling can treat a login failure like any other request.
				ZaldeTia.HTTP.OnErrorAll(new ZaldeTia.HTTP(){request = req, response=res}, onError);
			}, (HTTPRequest req) => {
				ZaldeTia.HTTP.Debug.Log ("Logging into " + BaseUrl + ".");
				// The From header is built as deviceName@deviceModel. The caller's onBeforeSend
				// runs after these defaults, so it can replace any of them.
				req.SetHeader ("From", SystemInfo.deviceName + "@" + SystemInfo.deviceModel);
				req.SetHeader ("User-Agent", userAgent);
				req.SetHeader ("X-Client-Version", version);
				req.SetHeader ("X-Vendor-Id", vendorId);
				if (onBeforeSend != null) {
					onBeforeSend(req);
				}
			}, (HTTPRequest req, HTTPResponse res) => {
				if (onComplete != null) {
					onComplete(req, res);
				}
			});
		}
		
		
		
		
		/// <summary>
		/// Fetches raw bytes from AssetBaseUrl by calling ZaldeTia.HTTP.Get directly, so the
		/// request carries none of Request's auth header, signature or global error handling.
		/// onSuccess is given response.Data, and its bool result becomes the success handler's
		/// result.
		/// </summary>
		public static void GetAssetBundle (string path,
		                                   Func<byte[],bool> onSuccess,
		                                   Func<ZaldeTia.HTTP,bool> onError = null,
		                                   Func<ZaldeTia.HTTP,bool> onComplete = null) {
		    Func<ZaldeTia.HTTP,bool> successCompFunc = (ZaldeTia.HTTP http) => onSuccess(http.response.Data );

		    ZaldeTia.HTTP.Get (
				new System.Uri (AssetBaseUrl + path), 
				null, 
				successCompFunc, 
				onError,
				(ZaldeTia.HTTP http) => {
					// Returning false from this before-send hook is taken as-is by ZaldeTia.HTTP;
					// Request returns true from the same hook.
					http.request.IsKeepAlive = true;
					// Caching is disabled per request, and the 30-second timeout replaces the
					// one-minute default set in Initialize.
					http.request.DisableCache = true;
					http.request.Timeout = System.TimeSpan.FromSeconds(30);
					return false;
		    }, 
				onComplete,
				null);
		}
		
		
		
		
		
		
		
		
		/// <summary>
		/// The URI is BaseUrl + path with no separator added. The error hook returns false whenever
		/// this class handles the failure itself; otherwise it returns the caller's onError result,
		/// or true when there is no onError.
		/// </summary>
		protected static ZaldeTia.HTTP Request (string path,
		                                  HTTPMethods method,
		                                  WWWForm param = null,
		                                  Func<ZaldeTia.HTTP, bool> onSuccess = null,
		                                  Action<string> onConflict = null,
		                                  Func<ZaldeTia.HTTP, bool> onError = null,
		                                  Func<ZaldeTia.HTTP, bool> onBeforeSend = null,
		                                  Func<ZaldeTia.HTTP, bool> onComplete = null,
		                                  Action<int, int> onProgress = null)
		{
			return ZaldeTia.HTTP.Request (new Uri (BaseUrl + path), method, param, onSuccess, (ZaldeTia.HTTP http) => {
				// Conflicts are checked first, and only when the caller passed onConflict; without
				// one, a conflict continues through the global checks to onError.
				if ( onConflict != null && isConflicting(http.response)) {
					var error = JsonConvert.DeserializeObject<ZaldeTia.HTTP.Error>(http.response.DataAsText);
					onConflict(error.error.message);
					return false;
				}

				// エラーハンドリング
				if (OnForceUpdateGlobal != null && IsForceUpdate(http.response)) {
					OnForceUpdateGlobal();
					return false;
				}
				if (OnMaintenanceGlobal != null && IsMaintenance(http.response)) {
					OnMaintenanceGlobal(http.response.DataAsText);
					return false;
				}
				// If GameController.Instance.bannedUserMailLink is set, a ban does not end
				// handling here: after OnBannedGlobal runs, the response continues through the
				// review, re-auth and onError steps.
				if (OnBannedGlobal != null && IsBannedUser(http.response)) {
					OnBannedGlobal(http.response.DataAsText);
				    if (!GameController.Instance.bannedUserMailLink) return false;
				}

				// ReviewMode is set before re-authenticating, so while it stays set the reissued
				// request cannot enter this branch again. For example, a SeeOther reply in normal
				// mode flips the flag, reloads both URLs, logs in again and sends a brand-new
				// Request with the original arguments; the failed request itself is not retried.
				if(IsReviewVersion(http.response) && !ServerConfig.ReviewMode){
					Debug.Log("try reconnrct to rev.");
					//Review　のみで返ってくるレスポンスは初回のコールで来たレスポンスに含まれていればリトライを行う
					ServerConfig.ReviewMode = true;
					// Both URLs were cached by the static constructor, so they are read again
					// after the flag changes.
					BaseUrl = ServerConfig.ServerBaseUrl;
					AssetBaseUrl = ServerConfig.AssetBaseUrl;	
					// The caller's onError is handed to Authenticate as the error handler for this
					// re-login.
					Func<ZaldeTia.HTTP, bool> e = onError;
					Authenticate(()=>
					             {
						Debug.Log(ServerConfig.LogString());
						Request(path, method, param, onSuccess,onConflict, onError, onBeforeSend, onComplete, onProgress);
					},null,null,null,e);

					return false;
				}


				// Re-authentication reuses the same request object. Once a new token is stored,
				// the Authorization and Content-MD5 headers are rebuilt, because the signature
				// includes the token, and then http.Retry is called.
				if (shouldReAuthenticate(http)) {
					Func<ZaldeTia.HTTP, bool> e = onError;
					Authenticate (()=>{
						reconstructHeadersForRetry(http, param); http.Retry(0);
					},null,null,null,e);
					return false;
				}

				
				// Any failure not handled above goes to the caller.
				if (onError != null) {
					return onError (http);
				}

				return true;
			}, (ZaldeTia.HTTP http) => {
				// Every API request gets these headers. Accept-DateTime is the current time in the
				// R format, which is RFC 1123 in GMT.
				http.request.SetHeader ("Accept", "application/json");
				http.request.SetHeader ("Accept-DateTime", DateTimeOffset.Now.ToUniversalTime().ToString ("R"));
				http.request.SetHeader ("Accept-Language", language);
				http.request.SetHeader ("Authorization", "Token token=\"" + authToken + "\"");
				// The signature is computed here, once the URI and method are fixed, and only for
				// bodies that shouldUseContentMD5 accepts.
				if (shouldUseContentMD5 (http, param)) {
					http.request.SetHeader ("Content-MD5", generateContentMD5 (http, param));
				}
				http.request.SetHeader ("User-Agent", userAgent);
				http.request.SetHeader ("X-Client-Version", version);
                http.request.UseAlternateSSL = true;
				if (ServerConfig.ProxyUrl !=null) {
          http.request.Proxy = new HTTPProxy(new System.Uri(ServerConfig.ProxyUrl));
				}
				
				// The caller's hook runs last, so it can override these headers, and its return
				// value becomes this hook's result.
				if (onBeforeSend != null) {
					return onBeforeSend (http);
				}
				return true;
			}, onComplete, onProgress);
		}
		
		/// <summary>
		/// GetAndParse, PostAndParse, PatchAndParse, PutAndParse and DeleteAndParse only fix the
		/// method passed to RequestAndParse; there is no Head variant.
		/// </summary>
		public static ZaldeTia.HTTP GetAndParse <T>(string path,
		                                             WWWForm param = null,
		                                             Func<T, bool> onSuccess = null,
		                                             Action<string> onConflict = null,
		                                             Func<ZaldeTia.HTTP, bool> onError = null,
		                                             Func<ZaldeTia.HTTP, bool> onBeforeSend = null,
		                                             Func<ZaldeTia.HTTP, bool> onComplete = null,
		                                             Action<int, int> onProgress = null)
		{
			return RequestAndParse <T>(path, HTTPMethods.Get, param, onSuccess,onConflict, onError, onBeforeSend, onComplete, onProgress);
		}
		
		public static ZaldeTia.HTTP PostAndParse <T>(string path,
		                                              WWWForm param = null,
		                                              Func<T, bool> onSuccess = null,
		                                              Action<string> onConflict = null,
		                                              Func<ZaldeTia.HTTP, bool> onError = null,
		                                              Func<ZaldeTia.HTTP, bool> onBeforeSend = null,
		                                              Func<ZaldeTia.HTTP, bool> onComplete = null,
		                                              Action<int, int> onProgress = null)
		{
			return RequestAndParse <T>(path, HTTPMethods.Post, param, onSuccess,onConflict, onError, onBeforeSend, onComplete, onProgress);
		}
		
		public static ZaldeTia.HTTP PatchAndParse <T>(string path,
		                                               WWWForm param = null,
		                                               Func<T, bool> onSuccess = null,
		                                               Action<string> onConflict = null,
		                                               Func<ZaldeTia.HTTP, bool> onError = null,
		                                               Func<ZaldeTia.HTTP, bool> onBeforeSend = null,
		                                               Func<ZaldeTia.HTTP, bool> onComplete = null,
		                                               Action<int, int> onProgress = null)
		{
			return RequestAndParse <T>(path, HTTPMethods.Patch, param, onSuccess,onConflict, onError, onBeforeSend, onComplete, onProgress);
		}
		
		public static ZaldeTia.HTTP PutAndParse <T>(string path,
		                                             WWWForm param = null,
		                                             Func<T, bool> onSuccess = null,
		                                             Action<string> onConflict = null,
		                                             Func<ZaldeTia.HTTP, bool> onError = null,
		                                             Func<ZaldeTia.HTTP, bool> onBeforeSend = null,
		                                             Func<ZaldeTia.HTTP, bool> onComplete = null,
		                                             Action<int, int> onProgress = null)
		{
			return RequestAndParse <T>(path, HTTPMethods.Put, param, onSuccess, onConflict, onError, onBeforeSend, onComplete, onProgress);
		}
		
		public static ZaldeTia.HTTP DeleteAndParse <T>(string path,
		                                                WWWForm param = null,
		                                                Func<T, bool> onSuccess = null,
		                                                Action<string> onConflict = null,
		                                                Func<ZaldeTia.HTTP, bool> onError = null,
		                                                Func<ZaldeTia.HTTP, bool> onBeforeSend = null,
		                                                Func<ZaldeTia.HTTP, bool> onComplete = null,
		                                                Action<int, int> onProgress = null)
		{
			return RequestAndParse <T>(path, HTTPMethods.Delete, param, onSuccess, onConflict, onError, onBeforeSend, onComplete, onProgress);
		}

		
		
		/// <summary>
		/// Replaces the success callback with one that deserializes the body into T with Json.NET
		/// before calling onSuccess. Conflicts, errors and headers are handled by Request exactly
		/// as for untyped calls.
		/// </summary>
		protected static ZaldeTia.HTTP RequestAndParse <T>(string path,
		                                                    HTTPMethods method,
		                                                    WWWForm param = null,
		                                                    Func<T, bool> onSuccess = null,
		                                                    Action<string> onConflict = null,
		                                                    Func<ZaldeTia.HTTP, bool> onError = null,
		                                                    Func<ZaldeTia.HTTP, bool> onBeforeSend = null,
		                                                    Func<ZaldeTia.HTTP, bool> onComplete = null,
		                                                    Action<int, int> onProgress = null)
		{
			return Request (path, method, param, (ZaldeTia.HTTP http) => {
				// With no onSuccess, the body is never parsed and the hook returns true.
				if (onSuccess != null) {

					T models;
					try{
						models = JsonConvert.DeserializeObject<T> (http.response.DataAsText);
					} catch (System.Exception ex) {
						// A body that fails to parse is logged with its text and answered with
						// true; neither onSuccess nor onError is called here.
						string error = "[HTTP responce parse error] message : " + ( (ex.Message != null) ? ex.Message : "null") + "\nresponse : " + http.response.DataAsText;
						Debug.LogError(error);
						return true;
					}
					// マスターデータ更新が走っている場合は、完了を待ってからコールバック
					if (onMasterUpdateGlobal != null && IsMasterUpdate(http.response, http.request.Uri.LocalPath))
					{
						// When GameController reports a master-data update for this path,
						// onSuccess is deferred until the global hook runs the continuation. This
						// hook then returns true at once, and onSuccess's own result is discarded.
						onMasterUpdateGlobal(http, ()=>{
							onSuccess (models);
						});
						return true;
					}
                    return onSuccess (models);
				}

				return true;
			}, onConflict, onError, onBeforeSend, onComplete, onProgress);
		}
		
		public static void AbortAll ()
		{
			ZaldeTia.HTTP.AbortAll ();
		}

		
		private static bool shouldUseContentMD5(ZaldeTia.HTTP http, WWWForm param) {
			// Signing applies only to POST, PATCH, PUT and DELETE with a non-null form whose
			// encoded data is non-empty, so GET and HEAD are never signed. The same test runs
			// again before a re-auth retry.
			if (param==null || param.data.Length <= 0) {
				return false;
			}
			
			HTTPMethods method = http.request.MethodType;
			if (method.Equals(HTTPMethods.Post) ||
			    method.Equals(HTTPMethods.Patch) ||
			    method.Equals(HTTPMethods.Put) ||
			    method.Equals(HTTPMethods.Delete) ) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// The value is an HMAC-MD5 keyed with ServerConfig.sharedSecret over the URI's absolute
		/// path, the UTF-8 form body and the current authToken, joined with no separators. A null
		/// token appends nothing.
		/// </summary>
		private static string generateContentMD5(ZaldeTia.HTTP http, WWWForm param) {
			StringBuilder sb = new StringBuilder();
			sb.Append (http.request.Uri.AbsolutePath);
			sb.Append (System.Text.Encoding.UTF8.GetString(param.data));
			sb.Append (authToken);
			
			var f = System.Text.Encoding.UTF8.GetBytes (sb.ToString());
			var hmacmd5 = new HMACMD5(System.Text.Encoding.UTF8.GetBytes(ServerConfig.sharedSecret));
			var b = hmacmd5.ComputeHash(f);
			// The builder is reused for the hex output. Each byte becomes lowercase hex padded to
			// two digits (byte 10 gives "a", padded to "0a"), so the 16-byte MAC yields 32
			// characters.
			sb.Length = 0;
			for (int i = 0; i < b.Length; i++)
				sb.Append(Convert.ToString(b[i], 16).PadLeft(2, '0'));
			return sb.ToString().PadLeft(32, '0');
		}

		public static bool isConflicting(HTTPResponse res) {
			// Each status test here returns false for a null response, so a missing response never
			// matches a special case and falls to the generic handling.
			if (res == null) {
				return false;
			}
			return (res.StatusCode == (int)StatusCode.Conflict);
		}

		public static bool IsReviewVersion(HTTPResponse res) {
			if (res == null) {
				return false;
			}
			return (res.StatusCode == (int)StatusCode.SeeOther);
		}

		public static bool IsForceUpdate(HTTPResponse res) {
			if (res == null) {
				return false;
			}
			return (res.StatusCode == (int)StatusCode.UpgradeRequired);
		}

		public static bool IsMaintenance(HTTPResponse res) {
			if (res == null) {
				return false;
			}
			return (res.StatusCode == (int)StatusCode.ServiceUnavailable);
		}
		
		public static bool IsMasterUpdate(HTTPResponse res, string uriLocalPath) {
			if (res == null) {
				return false;
			}
			// Unlike the other tests, the master-update test is delegated to GameController with
			// the request's local path rather than decided from the status code.
			return GameController.IsUpdateMasterVersion(res, uriLocalPath);
		}

        public static bool IsBannedUser(HTTPResponse res)
        {
            if (res == null)
            {
                return false;
            }
            return (res.StatusCode == (int)StatusCode.TeaPot);
        }




		private static bool shouldReAuthenticate (ZaldeTia.HTTP http) {
			// Re-auth is considered only for a real response within the retry budget whose status
			// is StatusCode.Unauthorized or StatusCode.AuthenticationTimeout.
			if (http.response == null) {
				return false;
			}
			if (http.retryCount > MAX_RETRIES) {
				return false;
			}
			return (http.response.StatusCode == (int)StatusCode.Unauthorized || http.response.StatusCode == (int)StatusCode.AuthenticationTimeout || http.response.StatusCode == (int)StatusCode.AuthenticationTimeout);
		}

		private static void reconstructHeadersForRetry (ZaldeTia.HTTP http, WWWForm param) {
			// Only the two token-dependent headers are reset here.
			http.request.SetHeader ("Authorization", "Token token=\"" + authToken + "\"");
			if (shouldUseContentMD5 (http, param)) {
				http.request.SetHeader ("Content-MD5", generateContentMD5 (http, param));
			}
		}
	}
}
