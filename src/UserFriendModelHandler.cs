/*
 * Fetches the user's own friend list in one GET request. The parsed array goes to the success
 * callback and any HTTP error to the error callback, each only when Verified returns true for that
 * callback.
 */
using System;
using ZaldeTia;
using UnityEngine;

public class UserFriendModelHandler : BaseModelHandler {
	private const string FriendsResourcePath = "/api/user_friends/own";
	private Action<UserFriendModel[]> onSuccess;
	private Action<HTTP> onError;

	public UserFriendModelHandler(Action<UserFriendModel[]> _onSuccess, Action<HTTP> _onError) {
		onSuccess = _onSuccess;
		onError = _onError;
	}

	public void GetFriends() {
		Func<UserFriendModel[], bool> successCallback = delegate(UserFriendModel[] friends) {
			if(this.Verified(onSuccess)) {
				onSuccess(friends);
			}
			return true;
		};
		Net.HTTP.GetAndParse(FriendsResourcePath, null, successCallback, null, (HTTP error) => {
			if(this.Verified(onError)) {
				onError(error);
				return false;
			}
			return true;
		});
	}
}
