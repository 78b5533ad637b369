/*
 * Fills a grid with one ranking cell per prefecture once the ranking array arrives, then sorts the
 * cells by rank ascending. A null array keeps the loading icon on, and calls after the first
 * non-null array change nothing.
 */
using UnityEngine;

public class PrefectureContentPanel : ViewController {

	[SerializeField] private UIGrid uiGrid;
	[SerializeField] private Prefab prefectureRankingCellPrefab;
	[SerializeField] private GameObject loadingIcon;

	private bool initialized;


	public void Initialize(RankingPrefectureModel[] prefectureRanking) {
		if (prefectureRanking == null) {
			loadingIcon.SetActive(true);
			return;
		}

		// Cells are built only once. A later call with data returns here, so the grid never gets a
		// second set of cells.
		if (initialized) {
			return;
		}
		initialized = true;

		loadingIcon.SetActive(false);

		foreach (RankingPrefectureModel ranking in prefectureRanking) {
			PrefectureRankingCell prefecturePlazaCell = InstantiateView(uiGrid.gameObject, prefectureRankingCellPrefab.gameObject) as PrefectureRankingCell;
			// A prefecture with no rank is shown last, as PrefectureButton shows it.
			prefecturePlazaCell.Initialize(ranking.rank.GetValueOrDefault(47), ranking.score, ranking.mst_prefecture_id);
		}

		// Reposition runs after the sort hook is set, so the grid lays the cells out by rank: rank
		// 1 first and unranked prefectures, shown as 47, at the end.
		uiGrid.onCustomSort = PrefectureContentPanel.SortByRankAsc;
		uiGrid.Reposition();
	}

	public void SetActiveLoadingIcon(bool isActive) {
		loadingIcon.SetActive(isActive);
	}

	public static int SortByRankAsc(Transform a, Transform b) {
		int aRank = a.GetComponent<PrefectureRankingCell>().rank;
		int bRank = b.GetComponent<PrefectureRankingCell>().rank;
		return aRank.CompareTo(bRank);
	}
}
