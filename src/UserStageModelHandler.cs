/*
 * Fetches the user's own event stage data with one GET request. The parsed array or the HTTP error
 * goes to the matching constructor callback when Verified returns true for it.
 */
using System;
using ZaldeTia;
using UnityEngine;

public class UserStageModelHandler : BaseModelHandler {
	private const string EventResourcePath = "/api/user_stages/own/event";
	private Action<UserStagesModel[]> onSuccess;
	private Action<HTTP> onError;


	public UserStageModelHandler(Action<UserStagesModel[]> _onSuccess, Action<HTTP> _onError) {
		onSuccess = _onSuccess;
		onError = _onError;
	}

	public void GetEventStages() {
		Func<UserStagesModel[], bool> successCallback = delegate(UserStagesModel[] stageData) {
			if(this.Verified(onSuccess)) {
				onSuccess(stageData);
			}
			return true;
		};
		Net.HTTP.GetAndParse(EventResourcePath, null, successCallback, null, (HTTP error) => {
			if(this.Verified(onError)) {
				onError(error);
				return false;
			}
			return true;
		});
	}
}
