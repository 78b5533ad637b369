/*
 * Fills one mission row with the mission text, a receive button that is enabled only once the
 * mission is cleared, and reward icons. Clicks on that button go back to the owner together with
 * the row's mission. When any reward carries a character, the row shows only the character icon.
 * Otherwise each reward goes into the item slot at its index.
 */
using System.Linq;
using UnityEngine;

public class MissionListButton : ViewController {
	[SerializeField]
	private UIButton receiveButton;
	[SerializeField]
	private UIWidget[] receiveItems;
	[SerializeField]
	private IconSlot charaIcon;
	[SerializeField]
	private UILabel missionLabel;
	
	private UserMissionModel missionModel;
	private System.Action<UserMissionModel> onClickButton;
	
	public void Initialize(UserMissionModel missionModel, MonoBehaviour runner, System.Action<UserMissionModel> onClickButton) {
		this.missionModel = missionModel;
		this.onClickButton = onClickButton;
		
		receiveButton.isEnabled = missionModel.cleared;
		missionLabel.text = missionModel.body;
		MissionReward[] rewards = missionModel.rewards;
		
		//キャラクターが含まれるかどうか
		MissionReward charaReward = rewards.FirstOrDefault(reward => reward.mst_character_id.HasValue);
		if (charaReward != null) {
			charaIcon.gameObject.SetActive(true);
			charaIcon.iconType = IconSlot.IconType.Character;
			charaIcon.characterIconSlot.LoadIconForDeactive(runner, 
				new Character(MstCharacter.FindByID(charaReward.mst_character_id.Value)), null);
			// A character reward hides every item slot, so any other rewards in the same mission
			// are not displayed.
			foreach (UIWidget view in receiveItems) {
				view.gameObject.SetActive(false);
			}
		} else {
			charaIcon.gameObject.SetActive(false);
			for (int i = 0; i < receiveItems.Length; i++) {
				UIWidget view = receiveItems[i];
				// Slots past the reward count are hidden. With 3 slots and 2 rewards, slot 2 is
				// hidden, and rewards beyond the slot count are never shown.
				if (i >= rewards.Length) {
					view.gameObject.SetActive(false);
					continue;
				}
				
				view.gameObject.SetActive(true);
				MissionReward reward = rewards[i];
				UILabel rewardLabel = view.GetComponentInChildren<UILabel>();
				// Stays 1 when an item reward has no count, so the label reads "×1".
				int value = 1;
				IconSlot icon = view.GetComponentInChildren<IconSlot>();
				// Fields are checked in the order item, zeni, diamond, friend points, and the
				// first one that is set decides the icon and the number.
				if (reward.mst_item_id.HasValue) {
					if (reward.count.HasValue) {
						value = reward.count.Value;
					}
					icon.iconType = IconSlot.IconType.Item;
					icon.itemIconSlot.LoadIconForDeactive(runner, MstItem.FindByID(reward.mst_item_id.Value),null);
				} else if (reward.zeni.HasValue) {
					value = reward.zeni.Value;
					icon.iconType = IconSlot.IconType.Zeni;
				} else if (reward.diamond.HasValue) {
					value = reward.diamond.Value;
					icon.iconType = IconSlot.IconType.Diamond;
				} else if (reward.friend_point.HasValue) {
					value = reward.friend_point.Value;
					icon.iconType = IconSlot.IconType.FriendPoint;
				}
				rewardLabel.text = "×" + value.ToString();
			}
		}
	}

	public void OnClickReceiveButton() {
		if (onClickButton != null) {
			onClickButton(missionModel);
		}
	}
}
