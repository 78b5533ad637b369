/*
 * Fills one row of a ranking reward table from a rank band and its reward. Every optional widget
 * is hidden first, and then only the ones that fit the band are turned on. A single rank from 1 to
 * 3 gets a medal, any other single rank gets a lone number, and a wider band gets a start, wave
 * and stop range. A start rank of 100000 marks the extra row for players outside the ranking.
 */
using UnityEngine;

public class ScoreAttackEventRankingRewardListButton : ViewController
{
	[SerializeField] private UILabel fameNumLabel;
	[SerializeField] private UILabel rankLabel;
	[SerializeField] private UIWidget first;
	[SerializeField] private UIWidget second;
	[SerializeField] private UIWidget third;
	[SerializeField] private UILabel startRank;
	[SerializeField] private UILabel wave;
	[SerializeField] private UILabel stopRank;
	[SerializeField] private UISprite rank;
		
	public void Initialize(int startrank, int stoprank, ScoreAttackEventRankingRewardModel rewards)
	{
		first.gameObject.SetActive(false);
		second.gameObject.SetActive(false);
		third.gameObject.SetActive(false);
		startRank.gameObject.SetActive(false);
		wave.gameObject.SetActive(false);
		stopRank.gameObject.SetActive(false);
		rank.gameObject.SetActive(false);
		
		// Example: (5,5) shows stopRank "5" with the rank sprite, and (4,10) shows "4", the wave
		// and "10".
		if(startrank == stoprank)
		{
			switch(startrank)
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
		else if(startrank != 100000)
		{
			startRank.gameObject.SetActive(true);
			startRank.text = startrank.ToString();
				
			wave.gameObject.SetActive(true);
				
			stopRank.gameObject.SetActive(true);
			stopRank.text = stoprank.ToString();
				
			rank.gameObject.SetActive(true);
		}

		if(startrank != 100000)
		{
			fameNumLabel.text = rewards.count.ToString();
		}
		else
		{
			rankLabel.text = "ランキング外";
			fameNumLabel.text = "1";
		}
	}
}
