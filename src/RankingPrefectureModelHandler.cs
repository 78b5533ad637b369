/*
 * Requests the prefecture ranking with a GET to a fixed path and passes the parsed
 * RankingPrefectureModel array to the stored success callback. Both wrappers consult the inherited
 * Verified check, so a suspended handler or a null callback receives nothing.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using ZaldeTia;

public class RankingPrefectureModelHandler : BaseModelHandler
{
	private const string RankingPrefectureResourcePath = "/api/ranking_prefectures/";
	
	private Action<RankingPrefectureModel[]> onSuccess;
	private Action<HTTP> onError;
	
	public RankingPrefectureModelHandler(Action<RankingPrefectureModel[]> _onSuccess, Action<HTTP> _onError)
	{
		onSuccess = _onSuccess;
		onError = _onError;
	}
	
	public void GetPrefectureRanking()
	{
		Func<RankingPrefectureModel[], bool> onSuccessWrap = (models) =>
		{
			if (Verified(onSuccess)) {
				onSuccess(models);
			}
			return true;
		};

		// No query parameters are sent; the body is parsed as one array of models.
		Net.HTTP.GetAndParse<RankingPrefectureModel[]>(RankingPrefectureResourcePath, null, onSuccessWrap,
		                                          onError: (error) =>
		                                              {
			                                              // Returns false once the error callback has run and
			                                              // true when it was skipped.
			                                              if (Verified(onError)) {
				                                              onError(error);
				                                              return false;
			                                              }
			                                              return true;
		                                              });
	}
}
