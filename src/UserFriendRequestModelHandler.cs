/*
 * Fetches either the friend requests the user has sent or the ones received, each from its own GET
 * path. Both methods report through the single onSuccess given to the constructor, so the callback
 * gets no sign of which list arrived. Callers that need to tell them apart can use one handler per
 * list.
 */
using System;
using ZaldeTia;
using UnityEngine;

public class UserFriendRequestModelHandler : BaseModelHandler {
	private const string RequestingListResourcePath = "/api/user_friend_requests/own/request";
	private const string RequestReceivingListResourcePath = "/api/user_friend_requests/own/receive";
	private Action<UserFriendRequestModel[]> onSuccess;
	private Action<HTTP> onError;

	public UserFriendRequestModelHandler(Action<UserFriendRequestModel[]> _onSuccess, Action<HTTP> _onError) {
		onSuccess = _onSuccess;
		onError = _onError;
	}

	public void GetRequestingList() {
		Func<UserFriendRequestModel[], bool> successCallback = delegate(UserFriendRequestModel[] requestingList) {
			if(this.Verified(onSuccess)) {
				onSuccess(requestingList);
			}
			return true;
		};
		Net.HTTP.GetAndParse(RequestingListResourcePath, null, successCallback, null, (HTTP error) => {
			if(this.Verified(onError)) {
				onError(error);
				return false;
			}
			return true;
		});
	}

	public void GetReceiveRequestingList() {
		Func<UserFriendRequestModel[], bool> successCallback = delegate(UserFriendRequestModel[] receivingRequestList) {
			if(this.Verified(onSuccess)) {
				onSuccess(receivingRequestList);
			}
			return true;
		};
		// Errors take the same route as for the sent list: the shared onError runs only when
		// Verified returns true for it.
		Net.HTTP.GetAndParse(RequestReceivingListResourcePath, null, successCallback, null, (HTTP error) => {
			if(this.Verified(onError)) {
				onError(error);
				return false;
			}
			return true;
		});
	}
}
