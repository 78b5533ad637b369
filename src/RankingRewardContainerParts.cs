/*
 * Shows one reward band row. It hides every rank widget, then shows a medal widget for a single
 * rank of 1, 2 or 3, a plain number with the rank sprite for any other single rank, or "start ～
 * stop" with the sprite for a range. It then hands the band's tiers to its RewardContainer.
 */
using UnityEngine;

/// <summary>
/// ランキング報酬パーツ
/// </summary>
public class RankingRewardContainerParts : ViewController
{

	/// <summary>
	/// 1位ウィジェット
	/// </summary>
	[SerializeField]
	private UIWidget first;

	/// <summary>
	/// 2位ウィジェット
	/// </summary>
	[SerializeField]
	private UIWidget second;

	/// <summary>
	/// 3位ウィジェット
	/// </summary>
	[SerializeField]
	private UIWidget third;

	/// <summary>
	/// 開始順位
	/// </summary>
	[SerializeField]
	private UILabel startRank;

	/// <summary>
	/// ～
	/// </summary>
	[SerializeField]
	private UILabel wave;

	/// <summary>
	/// ～以下
	/// </summary>
	[SerializeField]
	private UILabel stopRank;

	/// <summary>
	/// 位スプライト
	/// </summary>
	[SerializeField]
	private UISprite rank;

	/// <summary>
	/// 報酬
	/// </summary>
	[SerializeField]
	private RewardContainer rewardContainer;

	/// <summary>
	/// 順位によって文字の出し分け
	/// </summary>
	/// <param name="startrank">Startrank.</param>
	/// <param name="stoprank">Stoprank.</param>
	/// <param name="rewards">Rewards.</param>
	public void Initialize (int startrank, int stoprank, RankingRewardModel[] rewards)
	{
		// All seven widgets are reset first so only the ones chosen below are visible, whatever
		// state the instance held before.
		first.gameObject.SetActive (false);
		second.gameObject.SetActive (false);
		third.gameObject.SetActive (false);
		startRank.gameObject.SetActive (false);
		wave.gameObject.SetActive (false);
		stopRank.gameObject.SetActive (false);
		rank.gameObject.SetActive (false);

		if (startrank == stoprank) {
			switch (startrank) {
			case 1:
				first.gameObject.SetActive (true);
				break;
			case 2:
				second.gameObject.SetActive (true);
				break;
			case 3:
				third.gameObject.SetActive (true);
				break;
			// A single rank above 3, e.g. 7–7, fills only stopRank, so the row reads as that one
			// rank.
			default:
				stopRank.gameObject.SetActive (true);
				stopRank.text = stoprank.ToString ();
				rank.gameObject.SetActive (true);
				break;
			}
		} else {
			startRank.gameObject.SetActive (true);
			startRank.text = startrank.ToString ();
			wave.gameObject.SetActive (true);
			stopRank.gameObject.SetActive (true);
			stopRank.text = stoprank.ToString ();
			rank.gameObject.SetActive (true);
		}
		// The rewards are passed on after the labels are set; RewardContainer builds its cells and
		// sizes itself in its own Initialize.
		rewardContainer.Initialize (rewards);
	}

	public RewardContainer GetRewardContainer()
	{
		return rewardContainer;
	}


}
