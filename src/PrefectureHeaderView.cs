/*
 * Fills the plaza header from the shared MenuController and GameController instances: the user's
 * place in the contribution ranking, the user's contribution_ranking value, and the user's own
 * prefecture button.
 */
using UnityEngine;

public class PrefectureHeaderView : ViewController {
	
	[SerializeField] private UILabel prefectureRankOutLabel;
	[SerializeField] private UILabel contributionLabel;
	[SerializeField] private PrefectureButton prefectureButton;

	public void Initialize() {
		UpdateRank();
		prefectureButton.Initialize(MenuController.Instance.myPrefectureRankingData);
	}

	private void UpdateRank() {
		RankingContributionModel[] rankingContribution = MenuController.Instance.rankingContributions;
		if (rankingContribution == null) {
			prefectureRankOutLabel.text = Localization.Format(LocalizationKey.OutsideTheRange);
		} else {
			// Scans every entry for the current user. If the user is absent, the label keeps its
			// previous text; if the user appears more than once, the last match wins.
			foreach (RankingContributionModel ranking in rankingContribution) {
				if (ranking.user_id == GameController.Instance.user.id) {
					prefectureRankOutLabel.text = Localization.Format(LocalizationKey.PrefecturePlazaRank, ranking.rank.ToString());
				}
			}
		}

		// A null contribution_ranking is shown as 0.
		int contributionRanking = 0;
		if (GameController.Instance.user.contribution_ranking != null) {
			contributionRanking = (int)GameController.Instance.user.contribution_ranking;
		}
		contributionLabel.text = contributionRanking.ToString();
	}
}
