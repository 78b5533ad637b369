/*
 * Shows one prefecture's rank and score and sets its background from the prefecture's region. The
 * stored rank is the key PrefectureContentPanel sorts the grid by.
 */
using UnityEngine;

public class PrefectureRankingCell : ViewController {

	[SerializeField] private PrefectureBackgroundController prefectureBackgroundController;
	[SerializeField] private UILabel scoreLabel;
	[SerializeField] private UILabel rankLabel;

	/// <summary>
	/// Set only by Initialize.
	/// </summary>
	public int rank { get; private set; }

	public void Initialize(int rank, int score, int prefectureID) {
		this.rank = rank;
		MstPrefectureRegion region = MstPrefectureRegion.FindRegion(MstPrefecture.FindByID(prefectureID));
		rankLabel.text = rank.ToString();
		scoreLabel.text = score.ToString();
		prefectureBackgroundController.Initialize(region, prefectureID);
	}
	
}
