/*
 * Fetches the user's currently active gachas with one GET request. The parsed array goes to the
 * success callback, or the HTTP error to the error callback, each only when Verified returns true
 * for that callback.
 */
using System;
using ZaldeTia;
using UnityEngine;

public class UserGachaModelHandler : BaseModelHandler {
	private const string ActiveGachasResourcePath = "/api/user_gachas/own/active";
	private Action<UserGachaModel[]> onSuccess;
	private Action<HTTP> onError;

	public UserGachaModelHandler(Action<UserGachaModel[]> _onSuccess, Action<HTTP> _onError) {
		onSuccess = _onSuccess;
		onError = _onError;
	}

	public void GetActiveGachas() {
		Func<UserGachaModel[], bool> successCallback = delegate(UserGachaModel[] activeGachas) {
			if(this.Verified(onSuccess)) {
				onSuccess(activeGachas);
			}
			return true;
		};
		Net.HTTP.GetAndParse(ActiveGachasResourcePath, null, successCallback, null, (HTTP error) => {
			if(this.Verified(onError)) {
				onError(error);
				return false;
			}
			return true;
		});
	}
}
