/*
 * Shows friend-request buttons after a battle for helpers the user has neither befriended nor
 * already sent a request to, and leaves the result scene once no such helper remains. Each
 * Initialize overload stores where the helpers come from and calls UpdateFriendButton. That method
 * filters the helpers through FriendUtil and fills the serialized buttons in order. A button tap
 * runs OnClickRequestFriendButton, which either reports a full friend list or starts
 * GameController.RequestFriend. On success it shows a dialog whose OK reruns UpdateFriendButton.
 * EndView fades out, then returns to the menu through EndBattleToMenu when helperList has entries,
 * or by loading the "Menu" scene otherwise.
 */
using System.Collections.Generic;
using ZaldeTia;
using UnityEngine;

public class HelperFriendRequestView : NavigationView
{
	[SerializeField]
	private FriendButton[] friendButtons;

	public ResultSceneGUIController guiController;

	private HelperModel battleHelper;

	private List<HelperModel> helperList = new List<HelperModel>();

	public void Initialize(HelperModel battleHelper)
	{
		this.battleHelper = battleHelper;
		UpdateFriendButton();
	}

	public void Initialize(List<HelperModel> helpers)
	{
		helperList = helpers;
		UpdateFriendButton();
	}

	private void UpdateFriendButton()
	{
		// In Solo mode the single battle helper is appended to helperList. With no battle helper,
		// the method returns before any button is touched or EndView can run.
		if (SingletonMonoBehaviour<GameController>.Instance.battleSetting.questMode == QuestMode.Solo)
		{
			if (battleHelper == null)
			{
				return;
			}
			helperList.Add(battleHelper);
		}
		List<HelperModel> list = new List<HelperModel>();
		foreach (HelperModel helper in helperList)
		{
			if (!FriendUtil.isFriend(helper.id) && !FriendUtil.isFriendRequesting(helper.id))
			{
				list.Add(helper);
			}
		}
		// Candidates fill buttons by index. With three buttons and two candidates, buttons 0 and 1
		// show helpers and button 2 is hidden. Candidates beyond the button count get no button.
		for (int i = 0; i < friendButtons.Length; i++)
		{
			FriendButton friendButton = friendButtons[i];
			if (list.Count > i)
			{
				HelperModel helper2 = list[i];
				friendButton.onRequestFriend = OnClickRequestFriendButton;
				friendButton.Initialize(FriendButton.ViewMode.HelpreFriendRequest, helper2);
				friendButton.gameObject.SetActive(value: true);
			}
			else
			{
				friendButton.gameObject.SetActive(value: false);
			}
		}
		// An empty candidate list ends the view at once. This includes the refresh run from the
		// success dialog's OK.
		if (list.Count == 0)
		{
			EndView();
		}
	}

	private void OnClickRequestFriendButton(HelperModel helper)
	{
		if (FriendUtil.IsMaxFriend())
		{
			ConfirmDialog.Generate(guiController.navigationController, Localization.Format(LocalizationKey.ErrorTitle), Localization.Format(LocalizationKey.ErrorMessageFriendRequestAccept), ConfirmDialog.ButtonStyle.Ok, isForceShow: false);
		}
		else
		{
			// The three delegates handle success, a rejected request and any other failure, and
			// each one opens its own dialog.
			StartCoroutine(SingletonMonoBehaviour<GameController>.Instance.RequestFriend(helper.id, delegate(UserFriendRequestModel requestingFriend)
			{
				// A new list holding the old entries plus the new request is assigned to
				// userFriendsRequesting, rather than adding to the current list.
				List<UserFriendRequestModel> list = new List<UserFriendRequestModel>(SingletonMonoBehaviour<GameController>.Instance.userFriendsRequesting);
				list.Add(requestingFriend);
				SingletonMonoBehaviour<GameController>.Instance.userFriendsRequesting = list;
				ConfirmDialog obj = ConfirmDialog.Generate(guiController.navigationController, "申請完了", "友達申請を完了しました", ConfirmDialog.ButtonStyle.Ok, isForceShow: true);
				obj.onOk = delegate
				{
					UpdateFriendButton();
				};
			}, delegate
			{
				ConfirmDialog.Generate(guiController.navigationController, Localization.Format(LocalizationKey.ErrorTitle), Localization.Format(LocalizationKey.ErrorMessageFriendRequestAccept), ConfirmDialog.ButtonStyle.Ok, isForceShow: true);
			}, delegate
			{
				ConfirmDialog.Generate(guiController.navigationController, Localization.Format(LocalizationKey.ErrorTitle), Localization.Format(LocalizationKey.ErrorMessageUnknown), ConfirmDialog.ButtonStyle.Ok, isForceShow: true);
			}, base.gameObject));
		}
	}

	public void OnTapView()
	{
		EndView();
	}

	private void EndView()
	{
		guiController.FadeOut(delegate
		{
			if (helperList != null && helperList.Count > 0)
			{
				SingletonMonoBehaviour<GameController>.Instance.EndBattleToMenu();
			}
			else
			{
				SceneLoader.LoadLevelWithLoadingScene("Menu");
			}
		});
	}
}
