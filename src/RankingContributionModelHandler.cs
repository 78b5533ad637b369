/*
 * Fetches one page of the contribution ranking: GetRankPage sends a GET with the page number,
 * parses a RankingContributionModel array and forwards it to the stored success callback unless
 * the handler is suspended or that callback is null.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using ZaldeTia;

public class RankingContributionModelHandler : BaseModelHandler
{
	private const string ResourcePath = "/api/ranking_contributions/";
	
	private Action<RankingContributionModel[]> onSuccess;
	private Action<HTTP> onError;
	
	public RankingContributionModelHandler(Action<RankingContributionModel[]> _onSuccess, Action<HTTP> _onError)
	{
		onSuccess = _onSuccess;
		onError = _onError;
	}
	
	public void GetRankPage(int rankingPage)
	{
		Func<RankingContributionModel[], bool> onSuccessWrap = (models) =>
		{
			if (Verified(onSuccess)) {
				onSuccess(models);
			}
			return true;
		};

		// The page goes in the query string, so rankingPage 3 requests
		// "/api/ranking_contributions/?page=3"; the number is sent as given, with no range check.
		Net.HTTP.GetAndParse<RankingContributionModel[]>("/api/ranking_contributions/?page=" + rankingPage.ToString(), null, onSuccessWrap,
		                                          onError: (error) =>
		                                                      {
			                                                      // False when the caller's error callback ran, true
			                                                      // when it was suppressed.
			                                                      if (Verified(onError)) {
				                                                      onError(error);
				                                                      return false;
			                                                      }
			                                                      return true;
		                                                      });
	}
}
