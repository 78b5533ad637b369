using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewUrlParser
{
	private const string UNITY_PROTOCOL = "unity://";

	public const string RESPONSE_STATUS_UNKNOWN = "unknown";
	public const string RESPONSE_STATUS_REQUEST = "request";
	public const string RESPONSE_STATUS_CLOSE = "close";
	public const string RESPONSE_STATUS_ERROR = "error";

	public const string ERROR_SESSION_TIMEOUT = "session_timeout";

	public const string REQUEST_USER = "user";
	
	//include query
	public string url { get; private set; }
	public string responseStatus {get; private set; }
	
	public string error { get; private set; }
	public string request { get; private set; }
	public Dictionary<string, string> requestParams { get; private set; }
	
	public WebViewUrlParser(string rawUrl)
	{
		url = rawUrl;
		responseStatus = RESPONSE_STATUS_UNKNOWN;
		requestParams = new Dictionary<string, string>();
		
		// The scheme only needs to appear somewhere in the string, not at its start.
		if (!string.IsNullOrEmpty(rawUrl) && rawUrl.Contains(UNITY_PROTOCOL))
		{
			parseUrl(rawUrl);
		}
	}

	private void parseUrl(string url)
	{
		string rawUrl = url.TrimStart(UNITY_PROTOCOL.ToCharArray());

		if (string.IsNullOrEmpty(rawUrl))
		{
			return;
		}

		string[] params_path = rawUrl.Split('/');
		string rawResponseStatus = params_path[0];

		if (rawResponseStatus.Equals(RESPONSE_STATUS_REQUEST))
		{
			responseStatus = RESPONSE_STATUS_REQUEST;

			string rawParams = params_path[1];
			//Params Exists
			if (rawParams.Contains("?"))
			{
				// For "user?id=5" the request is "user" and "id=5" goes to parseParams.
				request = rawParams.Split('?')[0];
				parseParams(rawParams.Split('?')[1]);
			}
			else
			{
				request = rawParams;
			}
		}
		else if (rawResponseStatus.Equals(RESPONSE_STATUS_ERROR))
		{
			responseStatus = RESPONSE_STATUS_ERROR;
			error = params_path[1];
		}
		else if (rawResponseStatus.Equals(RESPONSE_STATUS_CLOSE))
		{
			responseStatus = RESPONSE_STATUS_CLOSE;
		}
		else
		{
			responseStatus = RESPONSE_STATUS_UNKNOWN;
		}
	}

	private void parseParams(string paramsPath)
	{
		if (string.IsNullOrEmpty(paramsPath))
		{
			return;
		}
		
		if (paramsPath.Contains("&"))
		{
			string[] tmpParamsAry = paramsPath.Split('&');
			
			foreach (string tmpParams in tmpParamsAry)
			{
				// Pieces without '=' are skipped; a repeated key makes Dictionary.Add throw, and
				// "a=b=c" keeps only "b".
				if (!string.IsNullOrEmpty(tmpParams) && tmpParams.Contains("="))
				{
					string[] tmp = tmpParams.Split('=');
					requestParams.Add(tmp[0], tmp[1]);
				}
			}
		}
		else
		{
			string[] tmp = paramsPath.Split('=');
			requestParams.Add(tmp[0], tmp[1]);
		}
	}
}
