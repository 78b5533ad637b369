/*
 * Account-takeover requests around a code and a word. GetTakeoverKeys reads the current key with a
 * GET, CreateTakeoverKeys and ChangeTakeoverKeys send a chosen word to the same keys path by POST
 * and PUT, and Takeover posts a code and word to a separate path without parsing the reply. Each
 * call wraps the caller's optional error function so that its absence counts as true.
 */
using System;
using UnityEngine;
using ZaldeTia;

#region POST and PATH Parameter Class

[Serializable]
public class UserTakeoverModel : BaseModel {
	public string code;
	public string word;

	public UserTakeoverModel() {
		// ここで変数を初期化することで null代入しているコードが生成されないようにする
		this.code = string.Empty;
		this.word = string.Empty;
	}

	private static readonly string ResourcePathPost   = "/api/user_takeovers/own";
	private static readonly string ResourcePathKeys = "/api/user_takeover_keys/own";

	public static void GetTakeoverKeys(Action<UserTakeoverModel> onSuccess, Func<HTTP, bool> onError = null) {
		Func<UserTakeoverModel, bool> onSuccessWrap = (model) => {
			if (onSuccess != null) {
				onSuccess(model);
			}
			return true;
		};

		Net.HTTP.GetAndParse<UserTakeoverModel>(ResourcePathKeys, null, onSuccessWrap, onError: (http) => {
			// Returns true when no onError is given; otherwise the caller's own result is passed
			// back to Net.HTTP.
			return onError == null || onError(http);
		});
	}

	public static void CreateTakeoverKeys(string keyword, Action<UserTakeoverModel> onSuccess, Func<HTTP, bool> onError = null) {
		var body = new WWWForm();
		body.AddField("word", keyword);

		Func<HTTP, bool> onErrorWrap = (http) => {
			return onError == null || onError(http);
		};

		Net.HTTP.PostAndParse<UserTakeoverModel>(ResourcePathKeys, body, (model) => {
			if (onSuccess != null) {
				onSuccess(model);
			}
			return true;
		}, onError: onErrorWrap);
	}

	public static void ChangeTakeoverKeys(string keyword, Action<UserTakeoverModel> onSuccess, Func<HTTP, bool> onError = null) {
		var body = new WWWForm();
		body.AddField("word", keyword);

		Func<HTTP, bool> onErrorWrap = (http) => {
			return onError == null || onError(http);
		};

		Net.HTTP.PutAndParse<UserTakeoverModel>(ResourcePathKeys, body, (model) => {
			if (onSuccess != null) {
				onSuccess(model);
			}
			return true;
		}, onError: onErrorWrap);
	}

	/// <summary>
	/// inputModel must be non-null; onSuccess receives the raw HTTP object, since this call uses
	/// Post rather than PostAndParse.
	/// </summary>
	public static void Takeover(UserTakeoverModel inputModel, Action<HTTP> onSuccess, Func<HTTP, bool> onError) {
		var body = new WWWForm();
		body.AddField("code", inputModel.code);
		body.AddField("word", inputModel.word);

		Func<HTTP, bool> onErrorWrap = (http) => {
			return onError == null || onError(http);
		};

		Net.HTTP.Post(ResourcePathPost, body, (http) => {
			if (onSuccess != null) { 
				onSuccess(http);
			}
			return true;
		}, onError: onErrorWrap);
	}
}

#endregion
