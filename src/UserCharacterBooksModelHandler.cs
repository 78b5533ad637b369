/*
 * Fetches the current user's own character book entries in one GET request. The parsed array goes
 * to the success callback and any HTTP error to the error callback, each only after Verified
 * returns true for that callback.
 */
using System;
using ZaldeTia;
using UnityEngine;

public class UserCharacterBooksModelHandler : BaseModelHandler {
	private const string ResourcePath = "/api/user_character_books/own";
	private Action<UserCharacterBooksModel[]> onSuccess;
	private Action<HTTP> onError;

	public UserCharacterBooksModelHandler(Action<UserCharacterBooksModel[]> _onSuccess, Action<HTTP> _onError) {
		onSuccess = _onSuccess;
		onError = _onError;
	}

	public void GetCharacterBooks() {
		Func<UserCharacterBooksModel[], bool> successCallback = delegate(UserCharacterBooksModel[] models) {
			if(this.Verified(onSuccess)) {
				onSuccess(models);
			}
			return true;
		};
		Net.HTTP.GetAndParse(ResourcePath, null, successCallback, null, (HTTP error) => {
			if(this.Verified(onError)) {
				onError(error);
				return false;
			}
			return true;
		});
	}
}
