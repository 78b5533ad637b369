/*
 * Requests the active ranking schedule with a GET, parses it as one MstRankingSchedulesActive and
 * passes it to the stored success callback; the inherited Verified check drops either callback
 * after Suspend or when it is null.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using ZaldeTia;


public class MstRankingSchedulesActiveHandler : BaseModelHandler
{
	private const string ResourcePath = "/api/mst_ranking_schedules/active/";
	
	private Action<MstRankingSchedulesActive> onSuccess;
	private Action<HTTP> onError;
	
	public MstRankingSchedulesActiveHandler(Action<MstRankingSchedulesActive> _onSuccess, Action<HTTP> _onError)
	{
		onSuccess = _onSuccess;
		onError = _onError;
	}
	
	public void GetMstRankingSchedulesActive()
	{
		Func<MstRankingSchedulesActive, bool> onSuccessWrap = (model) =>
		{
			if (Verified(onSuccess)) {
				onSuccess(model);
			}
			// The success wrapper reports true even when the callback was dropped.
			return true;
		};
		
		Net.HTTP.GetAndParse<MstRankingSchedulesActive>(ResourcePath, null, onSuccessWrap,
		                                          onError: (error) =>
		    {
			    if (Verified(onError)) {
				    onError(error);
				    return false;
			    }
			    return true;
		    });
	}
}
