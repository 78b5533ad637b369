/*
 * Shows one rank's reward cell: the rank, its required points, and either a single character
 * reward or up to receiveItems.Length item and currency rewards.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankRewardButton : ViewController
{
	[SerializeField]
	private UIWidget[] receiveItems;

	[SerializeField]
	private IconSlot charaIcon;
	[SerializeField]
	private UILabel rankLabel;
	[SerializeField]
	private UILabel rankNeedLabel;

	public int rank;

	public void Initialize(List<MstRingRankUpReward> rewards)
	{
		// rewards must be non-empty. Every entry is taken to share this rank, as RankRewardView
		// groups them by rank.
		MstRingRankUp m = rewards [0].mstRingRankUp;

		this.rank = m.rank;

		this.rankLabel.text = this.rank.ToString ();
		this.rankNeedLabel.text = m.need_rank_point.ToString ();

		foreach (MstRingRankUpReward r in rewards)
		{
			//キャラをもらえるのは最初の一個のみなので、strinIDが存在しているものは一つしかない
			if(r.mst_character_id == null)
			{
				continue;
			}

			// The first character reward wins: all item widgets are hidden and the rest of the
			// list is skipped.
			this.charaIcon.gameObject.SetActive(true);
            this.charaIcon.character = new Character(MstCharacter.FindByID(r.mst_character_id.Value));

			foreach(UIWidget w in receiveItems)
			{
				w.gameObject.SetActive (false);
			}
			return;
		}

		this.charaIcon.gameObject.SetActive (false);
		for(int i=0; i<this.receiveItems.Length; i++)
		{
			UIWidget w = this.receiveItems [i];	 
			// Widgets beyond the reward count are hidden, and rewards beyond the widget count are
			// not shown.
			if(i>=rewards.Count)
			{
				w.gameObject.SetActive(false);
				continue;
			}

			w.gameObject.SetActive (true);
			MstRingRankUpReward reward = rewards[i];
			UILabel label = w.GetComponentInChildren<UILabel>();
			// Defaults to 1, so an item without a count, or a reward with no type set, reads ×1.
			int count = 1;
			IconSlot icon = w.GetComponentInChildren<IconSlot>();
			if(reward.mst_item_id != null)
			{
				if(reward.count != null)
				{
					count = (int)reward.count;
				}
				icon.item = MstItem.FindByID((int)reward.mst_item_id);

			}else if(reward.zeni!=null){
				count = (int)reward.zeni;
				icon.iconType = IconSlot.IconType.Zeni;
			}else if(reward.diamond!=null){
				count = (int)reward.diamond;
				icon.iconType = IconSlot.IconType.Diamond;
			} else if(reward.friend_point!=null){
				count = (int)reward.friend_point;
				icon.iconType = IconSlot.IconType.FriendPoint;
			}

			label.text = "×" + count.ToString();
		}
    }
}
