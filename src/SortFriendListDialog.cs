/*
 * Lets the player pick a friend sort mode. Start binds the SortItemButtons under statusSortView,
 * in the order found, to the four modes in the array and marks the one matching
 * friendStatusSortMode; clicking a button stores that button's mode. Apply passes the stored mode
 * to onClickSortApplyButton, if set, then removes the view.
 */
using UnityEngine;

public class SortFriendListDialog : NavigationView
{
	public FriendStatusSortMode friendStatusSortMode;
	
	[SerializeField] private GameObject statusSortView;

	#pragma warning disable 0649		//宣言してるけどずっとnullやから警告でてまうから消した

	public System.Action<FriendStatusSortMode> onClickSortApplyButton;

	#pragma warning restore 0649

	private FriendStatusSortMode[] friendStatusSortModes = {FriendStatusSortMode.AddFriend, FriendStatusSortMode.LastLogin, FriendStatusSortMode.UserLevel, FriendStatusSortMode.UserPrefecture};
	private void Start()
	{
		var sortItemButtonList = statusSortView.GetComponentsInChildren<SortItemButton>();
		// With fewer buttons than modes, no button is bound.
		if (sortItemButtonList != null && sortItemButtonList.Length >= friendStatusSortModes.Length)
		{
			for (int roopCount = 0; roopCount < friendStatusSortModes.Length; roopCount++)
			{
				sortItemButtonList[roopCount].Initialize(friendStatusSortModes[roopCount]);
				sortItemButtonList[roopCount].isSelected = (friendStatusSortModes[roopCount] == friendStatusSortMode);
				sortItemButtonList[roopCount].onClickDelegate = (sortItemButton) =>{
					friendStatusSortMode = sortItemButton.friendStatusSortMode;
				};
			}
		}
	}


	public void OnClickSortApplyButton()
	{
		if (onClickSortApplyButton != null) 
		{
			onClickSortApplyButton(friendStatusSortMode);
		}
		Remove();
	}

}
