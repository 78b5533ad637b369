/*
 * Fetches the current user's helpers with a GET to a fixed path, parses the body as a HelperModel
 * array and hands it to the success callback stored at construction. Both responses go through
 * wrappers that skip the caller's callback when the handler is suspended or the callback is null.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using ZaldeTia;

public class HelperModelHandler : BaseModelHandler
{
	private const string GetResourcePath = "/api/users/own/helper";

	private Action<HelperModel[]> onSuccess;
	private Action<HTTP> onError;
	
	public HelperModelHandler(Action<HelperModel[]> _onSuccess, Action<HTTP> _onError)
	{
		onSuccess = _onSuccess;
		onError = _onError;
	}

	public void GetHelpers()
	{
		Func<HelperModel[], bool> onSuccessWrap = (helpers) =>
		{
			if (Verified(onSuccess)) {
				onSuccess(helpers);
			}
			return true;
		};

		Net.HTTP.GetAndParse<HelperModel[]>(GetResourcePath, null, onSuccessWrap,
			                                onError: (error) =>
			                                         {
				                                         // Returns false to Net.HTTP when the caller's error
				                                         // callback ran and true when it was skipped.
				                                         if (Verified(onError)) {
					                                         onError(error);
					                                         return false;
				                                         }
				                                         return true;
			                                         });
	}
}
