/*
 * Shows the helpers a player can choose from for a quest, fetching them when GameController has
 * none cached. Initialize stores the quest context. It then either uses GameController.helpers
 * directly, or shows a loading icon and starts the GetHelpers coroutine. That coroutine waits on a
 * HelperModelHandler, caches a non-empty result in GameController and calls UpdateView. UpdateView
 * orders the helpers, friends first in Solo and near-level helpers first otherwise, and passes
 * them with the campaign coefficient to HelperListController. The handler and coroutine are kept
 * in fields so the help view and OnDestroy can suspend or stop a pending fetch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZaldeTia;
using UnityEngine;

public class HelperSelectView : NavigationView
{
	private MenuSceneGUIController guiController;

	[SerializeField]
	private HelperListController helperListController;

	[SerializeField]
	private GameObject loadingIcon;

	private HelperModel[] helpersList;

	private QuestMode questMode;

	private int mstStageId;

	private RoomMode roomMode;

	private MultiPlayController.Mode multiModeCategory;

	private IEnumerator getHelperCoroutine;

	private HelperModelHandler helperModelHandler;

	public void OnClickBackButton()
	{
		guiController.onTransitionView = guiController.BackPreviousView;
		guiController.ChangeView();
	}

	public void OnClickHelpButton()
	{
		// Opening help suspends any pending helper fetch. Closing it destroys the help view and
		// reruns Initialize when no helpers were loaded, which reuses the GameController cache or
		// fetches again.
		Action<ViewController> loadCompleted = delegate(ViewController vc)
		{
			if (helperModelHandler != null)
			{
				helperModelHandler.Suspend();
			}
		};
		Action<ViewController> backButtonTapped = delegate(ViewController vc)
		{
			UnityEngine.Object.Destroy(vc.gameObject);
			if (helpersList == null || helpersList.Length <= 0)
			{
				Initialize();
			}
		};
		if (questMode == QuestMode.Solo)
		{
			guiController.ShowHelpView(HelpUrlList.Supporter, loadCompleted, backButtonTapped);
		}
		else
		{
			guiController.ShowHelpView(HelpUrlList.HelperBattle, loadCompleted, backButtonTapped);
		}
	}

	public void Initialize(MenuSceneGUIController guiController, QuestMode questMode, int mstStageId, RoomMode roomMode, MultiPlayController.Mode multiModeCategory)
	{
		this.guiController = guiController;
		this.questMode = questMode;
		this.mstStageId = mstStageId;
		this.roomMode = roomMode;
		this.multiModeCategory = multiModeCategory;
		Initialize();
	}

	private void Initialize()
	{
		// A cached array skips the fetch. GetHelpers sets the cache only when a fetch returns at
		// least one helper.
		if (SingletonMonoBehaviour<GameController>.Instance.helpers != null)
		{
			helpersList = SingletonMonoBehaviour<GameController>.Instance.helpers;
			UpdateView(mstStageId, helpersList, roomMode, multiModeCategory);
			return;
		}
		loadingIcon.SetActive(value: true);
		getHelperCoroutine = GetHelpers();
		StartCoroutine(getHelperCoroutine);
	}

	private void UpdateView(int mstStageId, HelperModel[] helpers, RoomMode roomMode, MultiPlayController.Mode multiModeCategory)
	{
		loadingIcon.SetActive(value: false);
		// This local hides the field, so the reordered array goes only to the list controller, and
		// the field keeps the order it was given.
		HelperModel[] helpersList;
		// Both branches keep the original order within each group. Friends A and C with non-friend
		// B, given in order A, B, C, become A, C, B.
		if (questMode == QuestMode.Solo)
		{
			List<HelperModel> friendsFirst = new List<HelperModel>();
			List<HelperModel> otherHelpers = new List<HelperModel>();
			foreach (HelperModel helperModel in helpers)
			{
				if (helperModel.friend)
				{
					friendsFirst.Add(helperModel);
				}
				else
				{
					otherHelpers.Add(helperModel);
				}
			}
			friendsFirst.AddRange(otherHelpers);
			helpersList = friendsFirst.ToArray();
		}
		else
		{
			List<HelperModel> nearLevelFirst = new List<HelperModel>();
			List<HelperModel> farLevelHelpers = new List<HelperModel>();
			int level = SingletonMonoBehaviour<GameController>.Instance.user.level;
			foreach (HelperModel helperModel in helpers)
			{
				// Near means within ten levels, inclusive. At user level 30, helpers of level 20
				// to 40 come first.
				if (level - 10 <= helperModel.level && helperModel.level <= level + 10)
				{
					nearLevelFirst.Add(helperModel);
				}
				else
				{
					farLevelHelpers.Add(helperModel);
				}
			}
			nearLevelFirst.AddRange(farLevelHelpers);
			helpersList = nearLevelFirst.ToArray();
		}
		float campaignHelperCoefficient = CampaignUtil.GetCampaignHelperCoefficient(questMode, multiModeCategory);
		helperListController.Initialize(guiController, helpersList, questMode, roomMode, mstStageId, campaignHelperCoefficient);
	}

	private IEnumerator GetHelpers()
	{
		HelperModel[] helpers = null;
		bool isFinished = false;
		// Both callbacks set isFinished. The failure callback leaves helpers null, which the check
		// below treats as a communication error.
		helperModelHandler = new HelperModelHandler(delegate(HelperModel[] list)
		{
			isFinished = true;
			helpers = list;
		}, delegate
		{
			isFinished = true;
		});
		helperModelHandler.GetHelpers();
		// Polls once per frame until either callback has run.
		while (!isFinished)
		{
			yield return 0;
		}
		if (helpers != null && helpers.Length > 0)
		{
			SingletonMonoBehaviour<GameController>.Instance.helpers = helpers;
			helpersList = helpers;
			UpdateView(mstStageId, helpersList, roomMode, multiModeCategory);
		}
		else
		{
			// A failed or empty fetch leaves the loading icon shown and the cache unset, so a
			// later Initialize fetches again.
			ConfirmDialog.Generate(base.navigationController, Localization.Format(LocalizationKey.ErrorTitle), Localization.Format(LocalizationKey.ErrorMessageCommunication), ConfirmDialog.ButtonStyle.Ok, isForceShow: false);
		}
	}

	private void OnDestroy()
	{
		// Both fields are null unless GetHelpers ran, which happens only when Initialize found no
		// cache.
		if (helperModelHandler != null)
		{
			helperModelHandler.Suspend();
		}
		if (getHelperCoroutine != null)
		{
			StopCoroutine(getHelperCoroutine);
		}
	}
}
