/*
 * Feeds an infinite scroll list with helper entries. Initialize stores the helpers and the quest
 * context and sets the item count. SetItemData configures the FriendButton of each row it is
 * given. Before display, each helper's friendType is set from the quest mode and its friend point
 * is recomputed, then scaled by the campaign coefficient when that is positive. Tapping a row
 * opens the party selection view, initialized with the tapped helper and the stored quest mode,
 * room mode and stage id.
 */
using System;
using ZaldeTia;
using UnityEngine;

public class HelperListController : InfiniteScrollBase
{
	private HelperModel[] helpers;

	private QuestMode questMode;

	private float campaignHelperCoefficient;

	private MenuSceneGUIController guiController;

	private RoomMode roomMode;

	private int mstStageId;

	public void Initialize(MenuSceneGUIController guiController, HelperModel[] helpersList, QuestMode initQuestMode, RoomMode initRoomMode, int initMstStageId, float initCampaignHelperCoefficient)
	{
		helpers = helpersList;
		questMode = initQuestMode;
		this.guiController = guiController;
		roomMode = initRoomMode;
		mstStageId = initMstStageId;
		campaignHelperCoefficient = initCampaignHelperCoefficient;
		InitTotalItem(helpers.Length, ScrollMode.LimitedMode);
	}

	public override void SetItemData(int row, GameObject obj)
	{
		HelperModel helperModel = helpers[row];
		FriendButton component = obj.GetComponent<FriendButton>();
		// Only Solo maps to SoloQuestHelper. Every other quest mode, Multi included, uses
		// SoloBattleHelper.
		if (questMode == QuestMode.Solo)
		{
			helperModel.friendType = MstFriendPoint.Type.SoloQuestHelper;
		}
		else
		{
			helperModel.friendType = MstFriendPoint.Type.SoloBattleHelper;
		}
		helperModel.SetFriendPoint();
		// A coefficient of zero or below leaves the point as SetFriendPoint set it.
		if (campaignHelperCoefficient > 0f)
		{
			helperModel.SetFriendPointCoefficient(campaignHelperCoefficient);
		}
		component.onLongPressCharacterIcon = guiController.OnCharacterLongPress;
		component.onClickItem = delegate(BaseModel data)
		{
			HelperModel helperData = data as HelperModel;
			Action<ViewController> loadCompleted = delegate(ViewController vc)
			{
				(vc as QuestPartySelectView).Initialize(questMode, guiController, roomMode, mstStageId, helperData);
			};
			// onTransitionView is set before ChangeView so the transition opens the party
			// selection view, which loadCompleted then initializes.
			guiController.onTransitionView = guiController.ShowQuestPartySelectionView;
			guiController.ChangeView(loadCompleted);
		};
		component.Initialize(FriendButton.ViewMode.QuestHelper, helperModel);
	}
}
