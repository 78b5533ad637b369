// Stand-in for the game's Unity scenes: for each scene the code loads, the root objects and components it starts with.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GamePlayer
{
	public static class Scenes
	{
		// Scene name -> its root objects, each the components one root GameObject carries (named after the first).
		public static readonly Dictionary<string, string[][]> Roots = new Dictionary<string, string[][]>
		{
			["Title"] = new[]
			{
				new[] { "GameController" },
				new[] { "TitleController" },
				new[] { "TitleSceneGUIController" },
				new[] { "OperationLockManager" },
				new[] { "AssetBundleManager" },
				new[] { "AssetBundlePreloadManager" },
				new[] { "SharedPrefabCommon" },
				new[] { "BgmManager" },
				new[] { "SeManager" },
				new[] { "CyPushManager" },
				new[] { "OmotenashiManager" },
				new[] { "Camera", "UICamera" },
			},
			["Load"] = new[]
			{
				new[] { "SceneLoader" },
				new[] { "NowLoadingGUIController" },
			},
			["Menu"] = new[]
			{
				new[] { "InitializeManager", "Buildinfo" },
				new[] { "MstDataInitializer" },
				new[] { "TutorialManager" },
				new[] { "MenuController" },
				new[] { "MenuSceneGUIController" },
				new[] { "Camera", "UICamera" },
				new[] { "OperationLockManager" },
				new[] { "NowLoadingGUIController" },
				new[] { "UIAssetBundleTextureLoader" },
				new[] { "TutorialPreloadAssetsSelecter" },
				new[] { "MultiPlayController", "SocketIoManager" },
				new[] { "BattleEventGatewayController" },
			},
			["Tutorial"] = new[]
			{
				new[] { "InitializeManager", "Buildinfo" },
				new[] { "TutorialManager" },
				new[] { "TutorialSceneGUIController" },
				new[] { "TutorialParameter" },
				new[] { "OperationLockManager" },
				new[] { "NowLoadingGUIController" },
				new[] { "TutorialPreloadAssetsSelecter" },
			},
			["Gacha"] = new[]
			{
				new[] { "InitializeManager", "Buildinfo" },
				new[] { "GachaController" },
				new[] { "GachaSceneGUIController" },
				new[] { "TutorialManager" },
				new[] { "OperationLockManager" },
				new[] { "NowLoadingGUIController" },
			},
			["Battle"] = new[]
			{
				new[] { "BattleController" },
				new[] { "BattleSceneGUIController" },
				new[] { "TutorialManager" },
				new[] { "OperationLockManager" },
				new[] { "NowLoadingGUIController" },
				new[] { "SharedPrefabBattle" },
				new[] { "GameParameter" },
				new[] { "RandomForDamage" },
				new[] { "BattleEventGatewayController" },
				new[] { "BattleLogController" },
				new[] { "BattleDataStore" },
				new[] { "ViewportConverter" },
				new[] { "UserDisconnectMessageViewController" },
				// The action display (heals, buffs).
				new[] { "BattleActionDispController" },
			},
			["Result"] = new[]
			{
				new[] { "InitializeManager", "Buildinfo" },
				new[] { "BattleResultController" },
				new[] { "ResultSceneGUIController" },
				new[] { "TutorialManager" },
				new[] { "OperationLockManager" },
				new[] { "NowLoadingGUIController" },
			},
		};

		// InitializeManager.initializers of each scene, in the order they run.
		public static readonly Dictionary<string, string[]> Initializers = new Dictionary<string, string[]>
		{
			["Menu"] = new[] { "MstDataInitializer", "TutorialManager", "MenuController" },
			["Tutorial"] = new[] { "TutorialManager", "TutorialSceneGUIController" },
			["Gacha"] = new[] { "GachaController" },
			["Result"] = new[] { "BattleResultController" },
		};

		// Singletons whose dontDestroyOnLoad box is ticked: they live on from the scene that made them.
		public static readonly HashSet<string> Persistent = new HashSet<string>
		{
			"AssetBundleManager", "AssetBundlePreloadManager", "SharedPrefabCommon", "MultiPlayController", "SocketIoManager",
			"BattleEventGatewayController",
		};

		// The prefab fields whose view is not the field's name less "Prefab" ("Class.field" or "field" -> view).
		public static readonly Dictionary<string, string> Views = new Dictionary<string, string>
		{
			["titleViewPrefab"] = "TitleMainView",
			["otherMenuViewPrefab"] = "OtherMenuDialog",
			["InfiniteScrollBase._prefab"] = "FriendButton",
			["connectionWaitViewPrefab"] = "OperationLockView",
			["mailLinkViewPrefab"] = "MailLinkMainView",
			["userDataInheritDialogPrefab"] = "DataTakeoverDialog",
			["announcementsItem"] = "AnnouncementsItemView",
			["bonusCharacterPrefab"] = "LoginBonusCharacter",
			["bonusItemNamePrefab"] = "LoginBonusItemLabel",
			["loginBonusRewardPrefab"] = "LoginBonusRewardDialog",
			["GimmickDetailDialogPrefab"] = "GimmickDetialDialog",
			["activeUnitIndicatorPrefab"] = "FollowView",
			["battleConversationViewPrefab"] = "BattleConversationDialog",
			["castleAttackPromotionCutinViewPrefab"] = "CutinView",
			["matchCutinWinViewPrefab"] = "CutinView",
			["matchCutinLoseViewPrefab"] = "CutinView",
			["characterListViewPrefab"] = "CharacterListStatusView",
			["combinationBattleEventFriendBoadLevelViewPrefab"] = "FriendBondLevelView",
			["continuePurchaseDialogPrefab"] = "ShopPurchaseView",
			["contributionRankingCellPrefab"] = "ContributionRankingWidget",
			["entryRoomListPrefab"] = "EntryRoomListView",
			["gachaResultWidgetPrefab"] = "GachaResultWidgetController",
			["gameClearViewPrefab"] = "StageClearDialog",
			["giveupConfirmViewPrefab"] = "GiveupConfirmDialog",
			["levelupResultAnimationPrefab"] = "LevelupResultDialog",
			["matchRankAnimationViewPrefab"] = "MatchRankUpAnimationView",
			["matchRequestInfomationViewPrefab"] = "MatchRequestInfomation",
			["partyItemViewPrefab"] = "QuestPartyItemView",
			["partyMenbersWidgetPrefab"] = "PartyMembersWidget",
			["pictureBookViewPrefab"] = "PictureBookMainView",
			["prefectureIconSlotPrefab"] = "TutorialPrefectureIconSlot",
			["purchaseButtonPrefab"] = "DiamondPurchaseButton",
			["purchaseButtonSmallPrefab"] = "DiamondPurchaseButton",
			["questPartySelectionViewPrefab"] = "QuestPartySelectView",
			["rankingButtonPrefab"] = "TrainingRankingButton",
			["scoreAttackEventRewardListButtonPrefab"] = "ScoreAttackEventRankingRewardListButton",
			["settingViewPrefab"] = "SystemSettingView",
			["shopViewPrefab"] = "ShopMainView",
			["statusViewPrefab"] = "GimmickStatusView",
			["tradeLowDialogPrefab"] = "SpecifiedCommercialTransactionsDialog",
			["tutorialGachaFocusViewPrefab"] = "TutorialSlideShowView",
			["unitCutinViewPrefab"] = "SkillCutinView",
			["unitSubWindowPrefab"] = "UIUnitSubWindowController",
			["canHitFilter"] = "LeaderSkillCanHitFilter",
			["hittableFilter"] = "LeaderSkillHittableFilter",
			["leaderSkillDetailPrefab"] = "MenuLeaderSkillDialog",
			["BattleSceneGUIController.leaderSkillDetailPrefab"] = "LeaderSkillDetailView",
			["turnCutinViewPrefab"] = "NewCutinView",
			["smashPrefab"] = "SkillBehaviour",
			["TutorialPrefectureSelectView.prefectureButtonPrefab"] = "TutorialPrefectureButton",
			["guideLinePrefab"] = "LineRenderer",
			["faintViewPrefab"] = "FollowView",
			["CharacterListController.iconSlotPrefab"] = "CharacterIconSlot",
			["QuestResultView.iconSlotPrefab"] = "CharacterIconSlot",
			["TutorialGachaView.gachaItemViewPrefab"] = "TutorialGachaItemView",
			["gameOverViewPrefab"] = "BattleEndView",
			["stepClearViewPrefab"] = "BattleEndView",
			["interruptViewPrefab"] = "BattleEndView",
			["faintCuntinViewPrefab"] = "NewCutinView",
			["reviveCuntinViewPrefab"] = "NewCutinView",
			["retreatCuntinViewPrefab"] = "NewCutinView",
			["ownColumnPrefab"] = "BattleActionColumn",
			["enemyColumnPrefab"] = "BattleActionColumn",
			["characterIconslotPrefab"] = "CharacterIconSlot",
			["characterIconPrefab"] = "CharacterIconSlot",
			["loginNextDayBonusPrefab"] = "LoginNextDayBonusItem",
			["entryReceptionItemPrefab"] = "EntryReceptionItemView",
			["FormStepItemController.itemPrefab"] = "BattleStepItemViewController",
			["matchBattleResultPlayerItemPrefab"] = "MatchBattleResultUserItem",
			["matchBattleResultEnemyItemPrefab"] = "MatchBattleResultUserItem",
			["systemSettingContentPrefab"] = "SystemSettingContents",
			["footerIconSlotPrefab"] = "FooterIconSlotController",
			["leaderConfirmViewPrefab"] = "TutorialLeaderConfirmView",
			["messageViewPrefab"] = "UserDisconnectMessageView",
			["debugWindowPrefab"] = "UIDebugWindowController",
			["CharacterListStatusView.scrollView"] = "CharacterListController", ["UnitSaleView.scrollView"] = "CharacterListController",
		};

		// Arrays the inspector fills that the code looks entries up in ("Class.field" -> entries, "name=View" or "View").
		public static readonly Dictionary<string, string[]> Lists = new Dictionary<string, string[]>
		{
			["SharedPrefabCommon.windows"] = new[] { "ConfirmDialog", "ErrorMessageDialog", "TempInputDialog" },
			["TipsContainer.tips"] = new[] { "" },
			["PrefecturePlazaView.prefectureRankingCharacterView"] = Numbered("RankingCharacter", 3),
			["PrefectureRankingCharacterView.characterNameBgColor"] = Numbered("RegionColor", 8),
			["PrefectureRankCutInView.rankBackgroundTextures"] = Numbered("RankBackground", 4),
			// Auras and particles per rarity, the former side's six then the latter's; the effects the code emits by name.
			["SharedPrefabBattle.auras"] = Numbered("aura", 12),
			["SharedPrefabBattle.perticles"] = Numbered("particle", 12),
			["SharedPrefabBattle.effects"] = new[]
			{
				"autocure", "blessing", "castleDamage", "castleExplosion", "death", "invincibleShield", "normalHit", "penetrateHit",
				"piyo", "revive", "shot", "skillmove", "skillstandby", "tap", "vitality", "wallHit",
			},
			["UIDB.uis"] = new[]
			{
				"Tutorial_01=TutorialSlideShowView", "Tutorial_02=TutorialAreaSelectView", "Tutorial_03=TutorialPrefectureSelectView",
				"Tutorial_04=TutorialLeaderSelectView", "Tutorial_05=TutorialSlideShowView", "Tutorial_06=TutorialSlideShowView",
				"Tutorial_07=TutorialSlideShowView",
			},
			["GachaMainView.gachaViewList"] = new[] { "Diamond", "Limited", "Friend", "Ticket" },
			["SoulResonanceAnimationView.beforeCharacterSprites"] = Numbered("Before", 3), ["SoulResonanceAnimationView.beforeFullCharacterSprites"] = Numbered("BeforeFull", 2),
			["SoulResonanceAnimationView.afterCharacterSprites"] = Numbered("After", 2), ["SoulResonanceAnimationView.afterFullCharacterSprites"] = Numbered("AfterFull", 2),
			["MenuHomeView.characterNameBgColor"] = Numbered("RegionColor", 8),
			["CompositionAnimationView.iconSlots"] = Numbered("Material", 10),
			["UnitEvolutionView.materialCharacterSlots"] = Numbered("/Material", 5), ["UnitEvolutionView.materialCharacterNumberSlots"] = Numbered("/Number", 5),
			["UnitEvolutionView.materialCharacterNumberLabels"] = Numbered("Number", 5), ["EvolutionAnimationView.iconSlots"] = Numbered("Material", 5),
			["UnitPositionEditView.characterIconWidgets"] = Numbered("IconWidget", 3), ["UnitPositionEditView.partyCharacters"] = Numbered("Member", 3),
			["MenuHomeCharaMove.unitList"] = Numbered("Unit", 3),
			["AreaSelectView.areaSpritesWidgetList"] = Numbered("AreaMap", 1),
			["StageButton.iconSprites"] = Numbered("Icon", 3),
			["QuestPartyItemView.iconSlotControllerList"] = Numbered("Slot", 4),
			["EventCharactersWidget.iconSlotParents"] = Numbered("Slot", 3),
			["EntryReceptionView.fourPlayerSlots"] = Numbered("/Slot", 4),
			["EntryReceptionView.twoPlayerSlots"] = Numbered("/Slot", 2),
			["CharacterDetailView.detailStatusWidgetList"] = Numbered("DetailPage", 5), ["CharacterDetailView.skillEmitGuideIcons"] = Numbered("SkillGuide", 2),
			["CharacterListStatusView.characterNameBgColor"] = Numbered("RegionColor", 8), ["CharacterDetailView.characterNameBgColor"] = Numbered("RegionColor", 8),
			["EventQuestButton.frameBGColor"] = Numbered("Type", 6), ["EventQuestButton.keyInfoBGColor"] = Numbered("Type", 6),
			["PartyMembersWidget.partyMembers"] = Numbered("Member", 3),
			["CharacterDetailView.secondLaterWidget"] = Numbered("SecondLater", 2), ["CharacterDetailView.secondLaterName"] = Numbered("SecondLaterName", 2),
			["CharacterDetailView.secondLaterPoint"] = Numbered("SecondLaterPoint", 2), ["HelperFriendRequestView.friendButtons"] = Numbered("Friend", 3),
		};

		// Outside components whose inspector references are filled as the game's are (an input field's label).
		public static readonly HashSet<string> OutsideFilled = new HashSet<string> { "UIInput" };

		// Values the inspector sets on the views' prefabs: overlays keep the view below them shown (and running).
		public static readonly Dictionary<string, string> Values = new Dictionary<string, string>
		{
			["OperationLockView.viewColliderMode"] = "CollisionCover",
			["*Dialog.viewColliderMode"] = "CollisionCover",
			["TutorialSlideShowView.nextViewState"] = "AreaSelect",
			["TutorialLeaderConfirmView.viewColliderMode"] = "CollisionCover",
			["MenuHomeCharaMove.degreeValue"] = "4",
		};

		// The handler a toggle's or button's own list calls, as the inspector wires it ("Class.field" -> the owner's method).
		public static readonly Dictionary<string, string> Handlers = new Dictionary<string, string>
		{
			["CharacterDetailView.characterLockOnOffToggle"] = "OnClickCharacterLockButton",
			["SystemSettingContents.bgmSlider"] = "OnValueChangeBGMSlider", ["SystemSettingContents.seSlider"] = "OnValueChangeSESlider",
			["SystemSettingContents.turnCutinOwnToggle"] = "OnValueChange_TurnCutinOwn", ["SystemSettingContents.skillCutinOwnToggle"] = "OnValueChange_SkillCutinOwn",
			["SystemSettingContents.deadCutinOwnToggle"] = "OnValueChange_DeadCutinOwn", ["SystemSettingContents.reviveCutinOwnToggle"] = "OnValueChange_ReviveCutinOwn",
			["SystemSettingContents.turnCutinAntiToggle"] = "OnValueChange_TurnCutinAnti", ["SystemSettingContents.skillCutinAntiToggle"] = "OnValueChange_SkillCutinAnti",
			["SystemSettingContents.deadCutinAntiToggle"] = "OnValueChange_DeadCutinAnti", ["SystemSettingContents.reviveCutinAntiToggle"] = "OnValueChange_ReviveCutinAnti",
			["SystemSettingContents.autoBattleToggle"] = "OnValueChange_AutoBattle",
			["SystemSettingContents.pushNotifyToggle"] = "OnValueChange_AndroidNotificationToggle", ["SystemSettingContents.pushNotifyDialogToggle"] = "OnValueChange_AndroidNotificationDialogToggle",
		};

		// What a placeholder of these components (or the blank object of a "Class.field") carries besides them, as the scene's object would.
		public static readonly Dictionary<string, string[]> Extras = new Dictionary<string, string[]>
		{
			["EMTransitionHelper"] = new[] { "MeshRenderer", "/Camera" },
			["ViewController"] = new[] { "UIWidget" },
			["BaseView"] = new[] { "UIPanel" },
			["GachaItemListView.listViewContentArea"] = new[] { "UIGrid" },
			["DiamondPurchaseButton"] = new[] { "UIDragScrollView" },
			["BgmManager"] = new[] { "AudioSource" },
			["SeManager"] = new[] { "AudioSource" },
			["HomeBannerController"] = new[] { "BoxCollider" },
			["SortFriendListDialog.statusSortView"] = new[] { "/SortItemButton", "/SortItemButton", "/SortItemButton", "/SortItemButton" },
			["CharacterIconSlot"] = new[] { "BoxCollider" },
			["ShooterArrow"] = new[] { "Animator" },
			["ShooterStartPoint"] = new[] { "Animator" },
			["ComboGauge.contents"] = new[] { "UISprite" },
			["AreaSelectView"] = new[] { "/AreaNameView", "/AreaNameView", "/AreaNameView", "/AreaNameView", "/AreaNameView", "/AreaNameView" },
			["AreaBannerController"] = new[] { "UITexture" },
			["Animator"] = new[] { "AnimationEventCaller" },
			["UnitPositionEditView.spawnerBase"] = new[] { "UIWidget" },
			// The objects whose tutorial handlers TutorialManager reaches through SendMessage.
			["TutorialSlideShowView"] = new[] { "TutorialEventReceiver" }, ["TutorialAreaSelectView"] = new[] { "TutorialEventReceiver" },
			["TutorialPrefectureSelectView"] = new[] { "TutorialEventReceiver", "/AreaBannerController" }, ["TutorialLeaderSelectView"] = new[] { "TutorialEventReceiver" },
			["TutorialGachaView"] = new[] { "TutorialEventReceiver" }, ["TutorialNameInputView"] = new[] { "TutorialEventReceiver" },
			["MenuController"] = new[] { "TutorialEventReceiver" }, ["GachaController"] = new[] { "TutorialEventReceiver" },
			["SortListDialog.statusSortUITable"] = Numbered("/SortItemButton", 10, false), ["SortListDialog.orderSortUITable"] = Numbered("/SortItemButton", 3, false),
			["SortItemButton"] = new[] { "UIButton", "UIToggle" }, ["CharacterDetailView"] = new[] { "RarityGauge" }, ["TrainingRankingButton"] = new[] { "PrefectureNameWidget" },
			["CharacterListController"] = new[] { "UIScrollView" }, ["CharacterListController.listViewContentArea"] = new[] { "UIGrid" },
			["BattleCamera"] = new[] { "Camera" }, ["BattleSceneGUIController"] = new[] { "UIRoot" }, ["NumberView"] = new[] { "Animator" },
			["FooterIconSlotController"] = new[] { "Animator" }, ["BattleBottomMenuView"] = new[] { "Animator", "AnimationEventCaller" },
		};

		// Blank entries Name1..NameN, for arrays the code indexes (by rarity, by side).
		static string[] Numbered(string name, int count, bool numbered = true)
		{
			var names = new string[count];
			for (int i = 0; i < count; i++) names[i] = numbered ? name + (i + 1) : name;
			return names;
		}

		// Builds the named scene's roots: inactive while their fields are filled, then woken in order.
		public static void Build(string scene)
		{
			string[][] roots;
			if (!Roots.TryGetValue(scene, out roots))
			{
				Debug.LogError("Player: no scene '" + scene + "'");
				return;
			}
			var built = new List<Component>();
			var objects = new List<GameObject>();
			foreach (var root in roots)
			{
				var go = new GameObject(root[0]);
				go.SetActive(false);
				foreach (var name in root)
				{
					var type = Placeholders.GameType(name);
					if (type == null) { Debug.LogWarning("Player: scene " + scene + ": no type " + name + " in the build"); continue; }
					built.Add(go.GetComponent(type) ?? go.AddComponent(type));
					Placeholders.Carry(go, type);
				}
				objects.Add(go);
			}
			Placeholders.SceneObjects = built;
			try
			{
				foreach (var c in built)
				{
					Placeholders.SetPersistent(c);
					Placeholders.Fill(c, 0);
					Placeholders.SetValues(c);
				}
				string[] initializers;
				if (Initializers.TryGetValue(scene, out initializers)) Placeholders.SetInitializers(built, initializers);
			}
			finally { Placeholders.SceneObjects = null; }
			// Each SetActive runs that root's Awake and OnEnable at once, so roots wake in the
			// order Roots lists them, whereas a scene loaded by Unity sets no Awake order across
			// objects beyond Script Execution Order.
			foreach (var go in objects) go.SetActive(true);
		}
	}
}
