/*
 * Header of one ranking reward band. It shows a medal widget for a single rank from 1 to 3, a
 * number with a rank sprite for any other single rank, and start, wave and stop labels for a
 * range. It also exposes its reward container to the caller.
 */
using UnityEngine;

public class ScoreAttackEventRankingRewardContainerParts : ViewController {

	[SerializeField]
	private UIWidget first;
	[SerializeField]
	private UIWidget second;
	[SerializeField]
	private UIWidget third;

	[SerializeField]
	private UILabel startRank;
	[SerializeField]
	private UILabel wave;
	[SerializeField]
	private UILabel stopRank;
	[SerializeField]
	private UISprite rank;

	[SerializeField]
	private RewardContainer rewardContainer;

	public void Initialize(int startrank, int stoprank, ScoreAttackEventRankingRewardModel[] rewards)
	{
		// Everything is hidden first, so only the parts for this band end up active.
		first.gameObject.SetActive(false);
		second.gameObject.SetActive(false);
		third.gameObject.SetActive(false);
		startRank.gameObject.SetActive(false);
		wave.gameObject.SetActive(false);
		stopRank.gameObject.SetActive(false);
		rank.gameObject.SetActive(false);

		// Equal bounds mean a single rank. For example, 5 to 5 shows "5" with the rank sprite,
		// while 4 to 10 shows both numbers joined by the wave label.
		if (startrank == stoprank)
		{
			switch (startrank)
			{
			case 1:
				first.gameObject.SetActive(true);
				break;
			case 2:
				second.gameObject.SetActive(true);
				break;
			case 3:
				third.gameObject.SetActive(true);
				break;
			default:
				stopRank.gameObject.SetActive(true);
				stopRank.text = stoprank.ToString();
				rank.gameObject.SetActive(true);
				break;
			}
		}
		else
		{
			startRank.gameObject.SetActive(true);
			startRank.text = startrank.ToString();
			wave.gameObject.SetActive(true);
			stopRank.gameObject.SetActive(true);
			stopRank.text = stoprank.ToString();
			rank.gameObject.SetActive(true);
		}


	}

	/// <summary>
	/// Callers fill in the rewards themselves. Initialize accepts rewards but does not use them.
	/// </summary>
	public RewardContainer GetRewardContainer()
	{
		return rewardContainer;
	}
}
