/*
 * Drives the battle scene's on-screen UI: Initialize binds a BattleController and MapInfo,
 * rebuilds the per-unit status views and indicators, and then the battle logic calls the public
 * Show and Update methods as the fight goes on. Most transient views, such as dialogs and cut-ins,
 * are instantiated from serialized prefabs and destroy themselves in their DidDisappearDelegate
 * before running the caller's callback, so the caller goes on only after the view is gone. The
 * battle and battleController fields are set in Initialize and read by most later methods, so
 * Initialize has to run before them. Initialize also installs a global FingerGestures touch filter
 * that drops touches over NGUI objects, and OnDestroy removes it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleSceneGUIController : SceneGUIController
{
	/// Callbacks
	public System.Action battleContinue;
	/// <summary>
	/// Invoked when the OK button of the give-up dialog is pressed; if nothing is assigned,
	/// pressing OK does nothing here.
	/// </summary>
	public System.Action returnToHome;

	/// Dynamic ui elements
	private UIUnitSubWindowController unitSubWindowController;
	/// <summary>
	/// Works as a guard in the same way as unitSubWindowController: set while the leader skill
	/// window is open and cleared when it disappears.
	/// </summary>
	private LeaderSkillDetailView leaderSkillDetailController;
	/// <summary>
	/// Destroyed and recreated on each Initialize, then only toggled with SetActive by
	/// ShowUnitIndicator and HideUnitIndicator.
	/// </summary>
	private FollowView activeUnitIndicator;
	/// <summary>
	/// Recreated on each Initialize, like activeUnitIndicator.
	/// </summary>
	private UnitThumbnailView thumbnailViewController;
	private BattleController battleController;
	private Battle battle;

	/// Views
	[SerializeField] private Prefab gameStartViewPrefab;
	[SerializeField] private Prefab	matchingDialogPrefab;
	[SerializeField] private Prefab gameOverViewPrefab;
	[SerializeField] private Prefab gameClearViewPrefab;
	[SerializeField] private Prefab interruptViewPrefab;
	[SerializeField] private Prefab stepClearViewPrefab;
	[SerializeField] private Prefab unitCutinViewPrefab;
	[SerializeField] private Prefab turnCutinViewPrefab;
	[SerializeField] private Prefab faintCuntinViewPrefab;
	[SerializeField] private Prefab reviveCuntinViewPrefab;
	[SerializeField] private Prefab retreatCuntinViewPrefab;
	[SerializeField] private Prefab castleAttackPromotionCutinViewPrefab;
	[SerializeField] private Prefab matchCutinWinViewPrefab;
	[SerializeField] private Prefab matchCutinLoseViewPrefab;
	[SerializeField] private Prefab	unitStatusViewPrefab;
	[SerializeField] private Prefab	activeUnitIndicatorPrefab;
	[SerializeField] private Prefab faintViewPrefab;
	[SerializeField] private Prefab	statusViewPrefab;
	[SerializeField] private Prefab unitThumbnailViewPrefab;
	[SerializeField] private Prefab unitSerifViewPrefab;
	/// <summary>
	/// Parent object for the world-following views: status bars, indicator, thumbnail, serif, faint
	/// and gimmick views.
	/// </summary>
	[SerializeField] private GameObject	statusView;
	[SerializeField] private Prefab tapNavigationViewPrefab;
	[SerializeField] private Prefab	unitSubWindowPrefab;
	[SerializeField] private Prefab leaderSkillDetailPrefab;
	[SerializeField] private Prefab giveupConfirmViewPrefab;
	[SerializeField] private Prefab battleConversationViewPrefab;
	[SerializeField] private Prefab numberViewPrefab;
	/// <summary>
	/// Parent for the damage and heal numbers, kept apart from statusView.
	/// </summary>
	[SerializeField] private UIPanel numberViewPanel;
	[SerializeField] private Prefab GimmickDetailDialogPrefab;
	[SerializeField] private Prefab pauseMenuDialogPrefab;
	[SerializeField] private Prefab systemSettingViewPrefab;

	/// UI Elements
	[SerializeField] private BattleStatusView	battleStatusViewController;
	[SerializeField] private ComboGauge	comboGauge;
	[SerializeField] private TurnWaitView turnWaitViewController;
	[SerializeField] private BattleBottomMenuView battleBottomMenuController;
	[SerializeField] private Prefab	waitOtherPlayerView;
	[SerializeField] private Prefab	tutorialDescriptionDialog;
	[SerializeField] private Prefab playerGateTextPrefab;
	[SerializeField] private Prefab	enemyGateTextPrefab;
	[SerializeField] private Prefab battleEndViewPrefab;
	[SerializeField] private UIButton autoBattleCancelButton;
	[SerializeField] private Prefab continuePurchaseDialogPrefab;

	/// <summary>
	/// One entry per unit in battle.allUnits, destroyed and rebuilt by Initialize; UpdateStatusView
	/// and UpdateStatusViewByAilmentHealth walk it.
	/// </summary>
	private List<UnitStatusView> unitStatusViewList = new List<UnitStatusView>();
	private List<GimmickStatusView> statusViewList = new List<GimmickStatusView>();
	/// <summary>
	/// Holds the most recently shown serif view, so RemoveSetifView can destroy it.
	/// </summary>
	private UnitSerifView serifView = null;

	/// <summary>
	/// Layers that ShouldProcessTouch raycasts against; a hit on these layers blocks the touch.
	/// </summary>
	[SerializeField] private LayerMask NGUILayer;
	/// <summary>
	/// Set in SetupGlobalTouchFilter and used by ShouldProcessTouch to turn screen points into
	/// rays.
	/// </summary>
	private Camera NGUICamera;


#region public functions

	public BattleSceneGUIController() {}

	/// <summary>
	/// The UI camera stays off from Awake until Initialize turns it on, so nothing in this UI
	/// renders before battle data is bound.
	/// </summary>
	protected override void Awake() 
	{
		base.Awake();

		uiCamera.enabled = false;
	}

	/// <summary>
	/// May be called more than once: each object it rebuilds is destroyed first. The battle field
	/// must be assigned before UpdateTurnWaitView, the unit loop and SetCastleGateText, since all
	/// three read it.
	/// </summary>
	public void Initialize(BattleController battleController, MapInfo mapInfo)
	{
		base.Initialize();

		// Ends the loading screen only if it is still active in the hierarchy.
		if (NowLoadingGUIController.Instance.gameObject.activeInHierarchy) {
			NowLoadingGUIController.Instance.LoadEnd();
		}

		this.battleController = battleController;
		this.battle = battleController.battle;

		uiCamera.enabled = true;

		SetupGlobalTouchFilter();

		// 行動者アイコン関連のセットアップ
		if (activeUnitIndicator != null) {
			Destroy (activeUnitIndicator.gameObject);
		}
		// Must come before HideUnitIndicator, which calls SetActive on this object.
		activeUnitIndicator = InstantiateView(statusView, activeUnitIndicatorPrefab.gameObject) as FollowView;
		HideUnitIndicator();

		if (thumbnailViewController != null) {
			Destroy(thumbnailViewController.gameObject);
		}
		thumbnailViewController = InstantiateView(statusView, unitThumbnailViewPrefab.gameObject) as UnitThumbnailView;

		// 各表示ビューへのBattle代入
		battleStatusViewController.Initialize(battleController, this);
		UpdateTurnWaitView();

		// ユニットステータス表示関連のセットアップ
		if (unitStatusViewList != null) {
			foreach (UnitStatusView uView in unitStatusViewList) {
				Destroy (uView.gameObject);
			}
			unitStatusViewList.Clear();
		}

		// Example: if the Latter side's win condition KillUnitAll is active, each Former unit gets
		// hideFlag true and its view gets isHideUnitDead; Latter units are treated the same
		// against the Former condition.
		foreach(UnitController uController in battle.allUnits) {

			// 全滅勝利条件の場合は敵が倒れた後、味方のHPとバーストゲージを非表示にします。
			bool hideFlag = false;
			if (uController.side == Battle.Side.Former && mapInfo.latterWinCondition.IsActive(WinCondition.State.KillUnitAll)) {
				hideFlag = true;
			}
			if (uController.side == Battle.Side.Latter && mapInfo.formerWinCondition.IsActive(WinCondition.State.KillUnitAll)) {
				hideFlag = true;
			}
			UnitStatusView uView = AddUnitStatusView(uController, hideFlag);
			unitStatusViewList.Add(uView);
		}

		// ギミックステータス表示関連のセットアップ
		if (statusViewList != null) {
			foreach (GimmickStatusView sView in statusViewList) {
				Destroy (sView.gameObject);
			}
			statusViewList.Clear();
		}

		// Routes clicks on the auto-battle cancel button to the battle controller.
		EventDelegate.Add(autoBattleCancelButton.onClick, battleController.OnClickAutoCancelButton);

		// 城の門の文字追加
		SetCastleGateText(mapInfo);
	}

	/// <summary>
	/// Stored on the turn wait view, which raises it when a unit interrupts.
	/// </summary>
	public void SetInterruptDelegate(System.Action<TurnWaitView, UnitController> action)
	{
		turnWaitViewController.OnUnitInterrupt = action;
	}

	public void SetShowSubWindowDelegate(System.Action action)
	{
		turnWaitViewController.OnShowSubWindow = action;
	}

	/// <summary>
	/// The bottom menu shows only in the Selecting state; every other state fades it out.
	/// </summary>
	public void UpdateViewOnStateChanged() {
		turnWaitViewController.UpdateViewOnStateChanged();

		// 行動選択バトルメニュー制御
		if (battle.state == Battle.State.Selecting) {
			battleBottomMenuController.FadeInStart(null);
		}
		else {
			battleBottomMenuController.FadeOutStart(null);
		}
	}

	/// <summary>
	/// Refreshes the status header and fades the menu in whatever the battle state is.
	/// </summary>
	public void UpdateViewAfterAttack() {
		battleStatusViewController.UpdateView();
		battleBottomMenuController.FadeInStart(null);
	}

	public void UpdateViewOnTurnChanged(System.Action onFinishedTurnChange = null)
	{
		turnWaitViewController.StartTurnChange(onFinishedTurnChange);
	}

	public void UpdateFaintStatusOnFooterCharacter(UnitController unitController, float waitTime = 0)
	{
		turnWaitViewController.UpdateFaintStatusView(unitController, waitTime);
	}

	public void ShowFaintLabelOnFooterCharacter(UnitController unitController)
	{
		turnWaitViewController.UpdateFaintLabel(unitController);
	}

	/// <summary>
	/// Created through the navigation controller and anchored to operationView; onDisappeared runs
	/// after the view has been destroyed.
	/// </summary>
	public void ShowGameStartView(Action onDisappeared, float dispTime)
	{
		var viewController = navigationController.InstantiateView(gameStartViewPrefab) as GameStartView;
		viewController.DidDisappearDelegate = (ViewController vc) => {
			Destroy(vc.gameObject);
			if (onDisappeared != null) {
				onDisappeared();
			}
		};
		viewController.SetAnchorsTransform(operationView);
		viewController.Initialize(dispTime);
		viewController.Show();
	}

	public void ShowTutorialGameStartView(Action onDisappeared, float dispTime)
	{
		var viewController = navigationController.InstantiateView(tutorialDescriptionDialog) as TutorialDescriptionDialog;
		viewController.DidDisappearDelegate = (ViewController vc) => {
			Destroy(vc.gameObject);
			if (onDisappeared != null) {
				onDisappeared();
			}
		};

		// This local battle comes from the BattleController singleton and hides the field of the
		// same name.
		var	battle = SingletonMonoBehaviour<BattleController>.Instance.battle;
		int	currentStepIndex = battle.currentStepIndex;

		// Step 0 shows the attack texture and step 2 the castle gate texture, both in One mode.
		// Any other index, for example 1 or 3, uses Multiple mode with the special skill and combo
		// stop textures. texList always has two slots, and in One mode the second stays at its
		// default.
		TutorialDescriptionDialog.StepViewMode stepViewMode;
		TutorialTextureList[] texList = new TutorialTextureList[2];
		if (currentStepIndex == 0 || currentStepIndex == 2) {
			stepViewMode = TutorialDescriptionDialog.StepViewMode.One;
			if (currentStepIndex == 0) {
				texList[0] = TutorialTextureList.AttackTexture;
			}
			else if (currentStepIndex == 2) {
				texList[0] = TutorialTextureList.CastleGateTexture; 
			}
		}
		else {
			// 複数表示
			stepViewMode = TutorialDescriptionDialog.StepViewMode.Multiple;
			texList[0] = TutorialTextureList.SpecialSkillTexture;
			texList[1] = TutorialTextureList.ComboStopTexture;
		}

		// ビギナーティーチングの第#2ステップの画面で必殺技表示が出るようにする
		if (currentStepIndex == 1) {
			// This changes battle state, not just the UI: each non-enemy unit of the former party
			// gets skillRemainTurn 0 before the dialog is initialized.
			var	units = battle.match.former.units;
			foreach(var	v in units) {
				if (v.isEnemy == false) {
					v.unit.status.skillRemainTurn = 0;
				}
			}
		}

		viewController.SetAnchorsTransform(operationView);
		viewController.Initialize(stepViewMode, texList);
		viewController.Show();
	}

	public void ShowMatchingDialog(Action onDisappeared)
	{
		var viewController = navigationController.InstantiateView(matchingDialogPrefab) as MatchingDialog;
		viewController.DidDisappearDelegate = (ViewController vc) => {
			Destroy(vc.gameObject);
			if (onDisappeared != null) {
				onDisappeared();
			}
		};
		viewController.SetAnchorsTransform(operationView);
		viewController.Initialize();
		viewController.Show();
	}

	/// <summary>
	/// Picks the cut-in variant: Enemy for enemy units, Player when this client is responsible for
	/// the turn, and Friend for other non-enemy units.
	/// </summary>
	public void ShowChangeSideView(UnitController unitController, System.Action onDisappeared)
	{
		var viewController = InstantiateView(gameObject, turnCutinViewPrefab.gameObject) as NewCutinView;

		var playerKind = NewCutinView.PlayerKind.Player;
		if (unitController.isEnemy) {
			playerKind = NewCutinView.PlayerKind.Enemy;
		}
		else if (!battleController.liveBattleReporter.IsResponsibleForThisTurn()) {
			playerKind = NewCutinView.PlayerKind.Friend;
		}

		viewController.Initialize(unitController.unit, playerKind);
		viewController.DidDisappearDelegate = (ViewController vc) => {
			Destroy(vc.gameObject);
			if (onDisappeared != null) {
				onDisappeared();
			}
		};
		// In Solo quests or VsCpu play, only Former-side units speak a serif line; in every other
		// mode, every unit does.
		if (battle.setting.questMode == QuestMode.Solo || battle.setting.multiPlayMode == MultiPlayController.Mode.VsCpu) {
			if (unitController.side == Battle.Side.Former) {
				ShowSerifView(unitController);
			}
		}
		else {
			ShowSerifView(unitController);
		}
	}

	/// <summary>
	/// Applies the same serif rule as ShowChangeSideView but plays no cut-in.
	/// </summary>
	public void ShowChangeSideView_Cut( UnitController unitController )
	{
		if (battle.setting.questMode == QuestMode.Solo || battle.setting.multiPlayMode == MultiPlayController.Mode.VsCpu) {
			if (unitController.side == Battle.Side.Former) {
				ShowSerifView(unitController);
			}
		}
		else {
			ShowSerifView(unitController);
		}
	}

	/// <summary>
	/// Hides the combo gauge first; onAppeared runs once the view has appeared, and onDisappeared
	/// runs after it has been destroyed.
	/// </summary>
	public void ShowGameOverView(Action onAppeared, Action onDisappeared)
	{
		comboGauge.Hide();
		var	viewController = InstantiateView(gameObject, gameOverViewPrefab.gameObject);
		viewController.DidAppearDelegate = (ViewController vc) => {
			if (onAppeared != null) {
				onAppeared();
			}
		};
		viewController.DidDisappearDelegate = (ViewController vc) => {
			Destroy(vc.gameObject);
			if (onDisappeared != null) {
				onDisappeared();
			}
		};

		viewController.Show();
	}

	public void ShowStepClearView(Action onAppeared, Action onDisappeared)
	{
		comboGauge.Hide();
		var viewController = InstantiateView(gameObject, stepClearViewPrefab.gameObject);
		viewController.DidAppearDelegate = (ViewController vc) => {
			if (onAppeared != null) {
				onAppeared();
			}
		};
		viewController.DidDisappearDelegate = (ViewController vc) => {
			Destroy(vc.gameObject);
			if (onDisappeared != null) {
				onDisappeared();
			}
		};
		viewController.Show();
	}

	public void ShowGameClearView(Action onAppeared, Action onDisappeared)
	{
		comboGauge.Hide();
		// onDisappeared is also given to the dialog as onFinishedAnimation, so the dialog can
		// invoke it when its animation ends.
		var viewController = InstantiateView(gameObject, gameClearViewPrefab.gameObject) as StageClearDialog;
		viewController.DidAppearDelegate = (ViewController vc) => {
			if (onAppeared != null) {
				onAppeared();
			}
		};
		viewController.DidDisappearDelegate = (ViewController vc) => {
			Destroy(vc.gameObject);
			if (onDisappeared != null) {
				onDisappeared();
			}
		};
		viewController.onFinishedAnimation = onDisappeared;
		viewController.Show();
	}

	/// <summary>
	/// Takes focus away from the turn wait view, fades the menu out and plays the interrupt view.
	/// Its disappear delegate runs onDisappeared first and then restores focus and the menu.
	/// onFinishedInterrupt is handed to FadeInStart instead of being called directly.
	/// </summary>
	public void StartInterrupt(System.Action onDisappeared, System.Action onFinishedInterrupt = null)
	{
		turnWaitViewController.SwitchFocus(false);
		battleBottomMenuController.FadeOutStart(null);
		TapNavigationView(false);
		var	viewController = InstantiateView(gameObject, interruptViewPrefab.gameObject);
		viewController.DidDisappearDelegate = (ViewController vc) => {
			Destroy(vc.gameObject);
			if (onDisappeared != null) {
				onDisappeared();
			}
			turnWaitViewController.SwitchFocus(true);
			battleBottomMenuController.FadeInStart(onFinishedInterrupt);
			TapNavigationView(true);
		};
	}

	public void ShowCutinView(UnitController unitController, System.Action onDisappeared)
	{
		var viewController = InstantiateView(gameObject, unitCutinViewPrefab.gameObject) as SkillCutinView;
		// A unit without a special skill plays no cut-in; the callback runs at once so the
		// caller's flow still goes on.
		if (unitController.specialSkill == null) {
			if (onDisappeared != null) {
				onDisappeared();
			}
			return;
		}
		var	unit = unitController.unit;
		var skill = unitController.specialSkill.mstSpecialSkill;
		viewController.Initialize(unit, skill);
		viewController.DidDisappearDelegate = (ViewController vc) => {
			Destroy(vc.gameObject);
			if (onDisappeared != null) {
				onDisappeared();
			}
		};
	}

	public void ShowCastleAttackPromotionView(Action onDisappeared)
	{
		var viewController = InstantiateView(gameObject, castleAttackPromotionCutinViewPrefab.gameObject) as CutinView;
		viewController.DidDisappearDelegate = (ViewController vc) => {
			Destroy(vc.gameObject);
			if (onDisappeared != null) {
				onDisappeared();
			}
		};
	}

	public void ShowMatchWinView(Action onDisappeared)
	{
		// Clears the navigation stack first, so no dialog stays on top of the result cut-in.
		navigationController.ClearViewControllers();
		var viewController = InstantiateView(gameObject, matchCutinWinViewPrefab) as CutinView;
		viewController.DidDisappearDelegate = (ViewController vc) => {
			Destroy(vc.gameObject);
			if (onDisappeared != null) {
				onDisappeared();
			}
		};
	}

	public void ShowMatchLoseView(Action onDisappeared)
	{
		navigationController.ClearViewControllers();
		var viewController = InstantiateView(gameObject, matchCutinLoseViewPrefab) as CutinView;
		viewController.DidDisappearDelegate = (ViewController vc) => {
			Destroy(vc.gameObject);
			if (onDisappeared != null) {
				onDisappeared();
			}
		};
	}

	/// <summary>
	/// Returns the Coroutine so a caller can yield on it until the cut-in has disappeared.
	/// </summary>
	public Coroutine ShowFaintCutinView(UnitController unitController) 
	{
		return StartCoroutine(NewCutinRoutine(unitController, faintCuntinViewPrefab.gameObject, GetPlayerKind(unitController)));
	}

	public Coroutine ShowRetreatCutinView(UnitController unitController)
	{
		return StartCoroutine(NewCutinRoutine(unitController, retreatCuntinViewPrefab.gameObject, GetPlayerKind(unitController)));
	}

	public Coroutine ShowReviveCutinView(UnitController unitController)
	{
		return StartCoroutine(NewCutinRoutine(unitController, reviveCuntinViewPrefab.gameObject, GetPlayerKind(unitController)));
	}

	/// <summary>
	/// NewCutinView.PlayerKindの算出
	/// </summary>
	/// <param name="unit"></param>
	/// <returns></returns>
	private NewCutinView.PlayerKind GetPlayerKind(UnitController unit)
	{
		// Unlike ShowChangeSideView, this never returns Friend: any non-enemy unit is Player.
		return unit.isEnemy ? NewCutinView.PlayerKind.Enemy : NewCutinView.PlayerKind.Player;
	}

	/// <summary>
	/// Yields one frame at a time until the view's disappear delegate has destroyed it and set the
	/// flag.
	/// </summary>
	private IEnumerator CutinRoutine(UnitController unitController, GameObject cutinPrefab)
	{
		var viewController = InstantiateView(gameObject, cutinPrefab) as CutinView;
		viewController.Initialize(unitController.unit);

		bool isDessapeared = false;
		viewController.DidDisappearDelegate = (ViewController vc) => {
			Destroy(vc.gameObject);
			isDessapeared = true;
		};

		while (!isDessapeared) {
			yield return 0;
		}
	}

	/// <summary>
	/// Same wait loop as CutinRoutine, but for NewCutinView, which also takes a PlayerKind.
	/// </summary>
	private IEnumerator NewCutinRoutine(UnitController unitController, GameObject cutinPrefab, NewCutinView.PlayerKind playerKind)
	{
		var viewController = InstantiateView(gameObject, cutinPrefab) as NewCutinView;
		viewController.Initialize(unitController.unit, playerKind);

		bool isDessapeared = false;
		viewController.DidDisappearDelegate = (ViewController vc) => {
			Destroy(vc.gameObject);
			isDessapeared = true;
		};
		while (!isDessapeared) {
			yield return 0;
		}
		yield break;
	}

	/// <summary>
	/// The new view follows the gimmick's transform. It is returned and also stored on
	/// foController.statusView, where the gimmick controller keeps its own reference.
	/// </summary>
	public GimmickStatusView AddStatusView(GimmickController foController)
	{
		var viewController = InstantiateView(statusView, statusViewPrefab.gameObject) as GimmickStatusView;
		viewController.Initialize(foController.gimmick);
		viewController.target = foController.transform;
		viewController.offset = new Vector3(0f, 0.6f, 0f);
		viewController.DidDisappearDelegate = (ViewController vc) => {
			Destroy(vc.gameObject);
		};
		foController.statusView = viewController;
		return viewController;
	}

	/// <summary>
	/// The view follows the unit's transform with a y offset of 0.6; hideFlag is passed on as
	/// isHideUnitDead.
	/// </summary>
	private UnitStatusView AddUnitStatusView(UnitController unitController, bool hideFlag)
	{
		// ユニットのステータス表示
		var viewController = InstantiateView(statusView, unitStatusViewPrefab.gameObject) as UnitStatusView;
		viewController.unit = unitController.unit;
		viewController.isHideUnitDead = hideFlag;

		viewController.target = unitController.transform;
		viewController.offset = new Vector3(0f, 0.6f, 0f);
		return viewController;
	}

	public void UpdateStatusView()
	{
		foreach (UnitStatusView uView in unitStatusViewList)
		{
			uView.UpdateView();
		}
	}

	public void UpdateStatusViewByAilmentHealth()
	{
		foreach (UnitStatusView uView in unitStatusViewList)
		{
			uView.UpdateAilmentHealthView();
		}
	}

	// HPの減算
	public void ShowDamageView(Transform target, int damage, NumberView.NumberType numberType)
	{
		ShowNumberView(target, damage, numberType);
	}

	// HPの加算
	public void ShowHealView(Transform target, int heal)
	{
		ShowNumberView(target, heal, NumberView.NumberType.Heal);
	}

	/// <summary>
	/// Numbers are parented to numberViewPanel and get a y offset of -0.6, the opposite sign of the
	/// status views' 0.6.
	/// </summary>
	private	void	ShowNumberView(Transform target, int numberValue, NumberView.NumberType numberType)
	{
		var	viewController = InstantiateView(numberViewPanel.gameObject, numberViewPrefab.gameObject) as NumberView;
		viewController.numberType = numberType;
		viewController.number = numberValue;
		viewController.target = target;
		viewController.offset = new Vector3(0f, -0.6f, 0f);
	}

	/// <summary>
	/// 戦闘不能表示 華遊なし
	/// </summary>
	/// <param name="target"></param>
	public void ShowFaintView(Transform target)
	{
		// Uses the same -0.6 y offset as the number views; the view is not tracked, so nothing
		// here removes it.
		var viewController = InstantiateView(statusView, faintViewPrefab.gameObject) as FollowView;
		viewController.target = target;
		viewController.offset = new Vector3(0f, -0.6f, 0f);
	}


	public void UpdateComboGuage(int combo) {
		comboGauge.UpdateCombo(combo);
	}

	public void ShowUnitThumbnailView(UnitController unitController)
	{
		// The thumbnail position comes from the BattleController singleton's shooter, not from the
		// unit.
		thumbnailViewController.Show(unitController, SingletonMonoBehaviour<BattleController>.Instance.shooter.unitThumbnailPosition);
	}

	public void HideUnitThumbnailView()
	{
		thumbnailViewController.Hide();
	}

	public void ShowSerifView(UnitController unitController)
	{
		serifView = InstantiateView(statusView, unitSerifViewPrefab.gameObject) as UnitSerifView;
		serifView.target = unitController.transform;
		serifView.offset = new Vector3(0f, 0.5f, 0f);
		// The flag is true when the unit's world x is at most 0: for example x = -1.2 gives true
		// and x = 0.5 gives false. It is passed to Initialize along with the serif text and skill
		// availability.
		bool flag = unitController.transform.position.x <= 0 ? true : false;
		serifView.Initialize(unitController.unit.serif, flag, unitController.unit.isSpecialSkillAvailable);
	}

	public void RemoveSetifView()
	{
		if (serifView != null)
		{
			Destroy(serifView.gameObject);
			serifView = null;
		}
	}

	public void ShowBattleConversationView(System.Action<ViewController> onAppear)
	{
		TapNavigationView(false);
		// The navigation stack is cleared before the conversation is pushed; onAppear is passed
		// straight through as the appear delegate.
		navigationController.ClearViewControllers();

		var	viewController = navigationController.InstantiateView(battleConversationViewPrefab) as BattleConversationDialog;
		viewController.DidAppearDelegate = onAppear;
		viewController.DidDisappearDelegate = (ViewController viewController1) => {
			Destroy(viewController1.gameObject);
			viewController = null;
			TapNavigationView(true);
		};
		viewController.SetAnchorsTransform(operationView);
		viewController.Show();
	}

	/// <summary>
	/// Re-initializes the turn wait view and bottom menu from the current battle, and wires the
	/// menu button to hide the active-unit indicator before opening the pause menu.
	/// </summary>
	public void UpdateTurnWaitView()
	{
		turnWaitViewController.Initialize(battle, this);
		battleBottomMenuController.Initialize(battle);
		battleBottomMenuController.onClickBattleMenuButton = () =>
		{
			HideUnitIndicator();
			ShowPauseMenuDialog();
		};
	}

	/// <summary>
	/// バーストゲージタップ
	/// </summary>
	/// <param name="unitController"></param>
	public void ShowUnitSubWindow(UnitController unitController, bool activeInterrupt, Action<UIUnitSubWindowController> onUnitInterrupt)
	{
		if (unitSubWindowController != null) {
			return;
		}

		TapNavigationView(false);
		unitSubWindowController = navigationController.InstantiateView(unitSubWindowPrefab) as UIUnitSubWindowController;
		unitSubWindowController.unit = unitController.unit;
		unitSubWindowController.activeInterrupt = activeInterrupt;
		unitSubWindowController.unitController = unitController;
		// The background flag is true only when the unit's side equals this client's own side from
		// the battle settings.
		if (unitController.unit.status.side == SingletonMonoBehaviour<BattleController>.Instance.battle.setting.ownSide) {
			unitSubWindowController.isBackgroundChangeFlag = true;
		}
		else {
			unitSubWindowController.isBackgroundChangeFlag = false;
		}
		unitSubWindowController.DidDisappearDelegate = (ViewController viewController) => {
			Destroy(viewController.gameObject);
			unitSubWindowController = null;
			TapNavigationView(true);
		};
		unitSubWindowController.OnInterrupt = onUnitInterrupt;
		unitSubWindowController.Show();
}

	public void ShowLeaderSkillDetailWindow(Battle.Side side, bool myOwnFlag, Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		if (leaderSkillDetailController != null) {
			return;
		}
		leaderSkillDetailController = navigationController.InstantiateView(leaderSkillDetailPrefab) as LeaderSkillDetailView;
		leaderSkillDetailController.DidAppearDelegate = onAppeared;
		Unit unit = null;
		// unit stays null when the side's party has no leader; Initialize is still called with it.
		if (battle.match.GetPartyAtSide(side).leaderUnit != null) {
			unit = battle.match.GetPartyAtSide(side).leaderUnit.unit;
		}
		leaderSkillDetailController.Initialize(side, unit, myOwnFlag);
		// The caller's onDisappeared sees the view before the field is cleared and the object
		// destroyed.
		leaderSkillDetailController.DidDisappearDelegate = (ViewController viewController) => {
			if (onDisappeared != null) {
				onDisappeared(viewController);
			}
			leaderSkillDetailController = null;
			Destroy(viewController.gameObject);
		};
		leaderSkillDetailController.Show();
	}

	public void ShowGimmickDetailDialog(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		var viewController = navigationController.InstantiateView(GimmickDetailDialogPrefab) as GimmickDetialDialog;
		viewController.DidDisappearDelegate = (ViewController vc) => {
			Destroy(vc.gameObject);
			if (onDisappeared != null) {
				onDisappeared(vc);
			}
		};
		viewController.DidAppearDelegate = onAppeared;
		viewController.Show();
	}

	public void ShowGiveUpDialog()
	{
		var viewController = navigationController.InstantiateView(giveupConfirmViewPrefab) as GiveupConfirmDialog;
		viewController.DidDisappearDelegate = (ViewController viewController1) => {
			Destroy(viewController1.gameObject);
		};
		// The OK button forwards to returnToHome.
		viewController.onOKButtonClick = () => {
			if (returnToHome != null) {
				returnToHome();
			}
		};
		viewController.SetAnchorsTransform(operationView);
		viewController.Initialize ();
		viewController.Show();
	}

	public void ShowPauseMenuDialog()
	{
		var	viewController = navigationController.InstantiateView(pauseMenuDialogPrefab) as PauseMenuDialog;

		viewController.DidDisappearDelegate = (ViewController vc) => {
			Destroy(vc.gameObject);
		};

		// Closing the pause menu shows the indicator on the focused unit again, except while
		// waiting for another player.
		viewController.onClickCloseButton = () => {
			if (battleController.state != Battle.State.WaitOtherPlayer) {
				ShowUnitIndicator (battle.turnFocus.focusedUnit);
			}
		};

		viewController.onClickGiveUpButton = () =>
		{
			ShowGiveUpDialog();
		};

		viewController.onClickSettingButton = () =>
		{
			// The settings view gets the pause dialog it was opened from.
			ShowSystemSettingView(viewController);
		};
		viewController.SetAnchorsTransform(operationView);
		viewController.Initialize ();
		viewController.Show ();
	}

	public void ShowBattleEndView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		var viewController = navigationController.InstantiateView(battleEndViewPrefab) as BattleEndView;
		viewController.DidAppearDelegate = onAppeared;
		viewController.DidDisappearDelegate = (ViewController vc) => {
			if (onDisappeared != null) {
				onDisappeared(vc);
			}
			Destroy(vc.gameObject);
		};
		viewController.SetAnchorsTransform(operationView);
		viewController.Show();
	}

	public void ShowSystemSettingView(PauseMenuDialog pauseMenuDialog)
	{
		var viewController = navigationController.InstantiateView(systemSettingViewPrefab) as SystemSettingView;
		viewController.DidDisappearDelegate = (ViewController vc) => {
			Destroy(vc.gameObject);
		};
		viewController.SetAnchorsTransform(operationView);
		viewController.Initialize(SystemSettingView.ViewType.Battle, pauseMenuDialog);
		viewController.Show();
	}

	/// <summary>
	/// Returns the view so the caller can keep hold of it and dismiss it later.
	/// </summary>
	public NavigationView ShowWaitOtherPlayerView()
	{
		var viewController = navigationController.InstantiateView(waitOtherPlayerView) as WaitOtherPlayerView;
		viewController.DidDisappearDelegate = (ViewController vc) => {
			Destroy(vc.gameObject);	
		};
		viewController.Show();

		return viewController;
	}

	public void ShowShopPurchaseDialog(BattleDataReadable battleDataReadable, BattleDataWritable battleDataWritable)
	{
		var viewController = navigationController.InstantiateView(continuePurchaseDialogPrefab) as ShopPurchaseView;
		// Once the purchase dialog disappears, the game over flow always starts with both battle
		// data objects, whatever the dialog's outcome.
		viewController.DidDisappearDelegate = (ViewController vc) =>
		{
			Destroy(vc.gameObject);
			battleController.ShowGameOver(battleDataReadable, battleDataWritable);
		};
		viewController.SetAnchorsTransform(operationView);
		viewController.Initialize(GetComponent<BattleSceneGUIController>(), true);
		viewController.Show();
	}

	public void ShowAutoBattleCancelButton()
	{
		autoBattleCancelButton.gameObject.SetActive(true);
	}

	public void HideAutoBattleCancelButton()
	{
		autoBattleCancelButton.gameObject.SetActive(false);
	}

	public void ShowUnitIndicator(UnitController unitController)
	{
		activeUnitIndicator.gameObject.SetActive(true);
		// With a null unit the indicator is only activated and keeps its previous target and
		// offset.
		if (unitController != null) {
			activeUnitIndicator.target = unitController.transform;
			activeUnitIndicator.offset = Vector3.zero;		
		}
	}

	public void HideUnitIndicator()
	{
		activeUnitIndicator.gameObject.SetActive(false);
	}

	public void HideComboGauge()
	{
		comboGauge.Hide();
	}

	public void TapNavigationView(bool enable)
	{
		// BattleEnd時にTap判定を消さないように。
	}

	public void UpdateDropItemInfomation()
	{
		// ドロップアイテム情報の更新
		battleBottomMenuController.ShowDropItemInfomation();
	}

	/// <summary>
	/// ゼニーエンドポジションターゲット
	/// </summary>
	/// <returns>The end position target.</returns>
	public GameObject ZeniEndPositionTarget()
	{
		// Defers to the bottom menu, which owns the target object.
		return battleBottomMenuController.ZeniEndPositionTarget(); 
	}

	public void UpdateBattlePointCount(int point)
	{
		battleBottomMenuController.UpdateBattlePointCount(point);
	}

#endregion

	/// <summary>
	/// 城の門の文字追加メソッド
	/// </summary>
	/// <param name="mapInfo">Map info.</param>
	private void SetCastleGateText(MapInfo mapInfo){
		// 門からの表示距離を調整するための変数
		float offsetY = 0.9f;

		// PvP is true only for Multi quests in VsPlayers or VsFriend mode where this client is on
		// the Latter side. In that case the own gate text goes to y = -offsetY and the enemy's to
		// +offsetY, both with the non-identity rotation. Otherwise the own text sits at +offsetY
		// and the enemy's at -offsetY with identity rotation. For example, with offsetY 0.9 the
		// own text in PvP is at local (0, -0.9, 0).
		bool PvP = (battle.setting.questMode == QuestMode.Multi && 
            (battle.setting.multiPlayMode == MultiPlayController.Mode.VsPlayers || battle.setting.multiPlayMode == MultiPlayController.Mode.VsFriend) && 
            battle.setting.ownSide == Battle.Side.Latter);

		// A castle without a gate gets no text.
		if (battle.GetOwnCastle().hasCastleGate) {
			if (PvP) {
				//player
				InstantiateCastleTextView ( battle.GetOwnCastle().gameObject, playerGateTextPrefab.gameObject , new Vector3(0 , -offsetY, 0) , new Quaternion(0,0,180,0));
			} else {
				InstantiateCastleTextView ( battle.GetOwnCastle().gameObject, playerGateTextPrefab.gameObject , new Vector3(0 , offsetY, 0) , Quaternion.identity);
			}

		}
		if (battle.GetEnemyCastle().hasCastleGate) {
			if (PvP) {
				// enemy
				InstantiateCastleTextView ( battle.GetEnemyCastle().gameObject, enemyGateTextPrefab.gameObject , new Vector3(0 , offsetY, 0) , new Quaternion(0,0,180,0));
			} else {
				InstantiateCastleTextView ( battle.GetEnemyCastle().gameObject, enemyGateTextPrefab.gameObject , new Vector3(0 , -offsetY, 0) , Quaternion.identity);
			}

		}
	}

	// 指定された城の門の文字を表示登録する
	private void InstantiateCastleTextView( GameObject parent , GameObject  castleText , Vector3 offset , Quaternion rotation){
		// Returns without creating anything when either object is missing.
		if (parent == null || castleText == null) {
			return;
		}

		var	viewController = Instantiate (castleText) as GameObject;
		// Copies the castle's layer so the text renders with the same camera as the castle, and
		// sets position and rotation locally so the text moves with the castle.
		viewController.layer = parent.layer;
		viewController.transform.parent = parent.transform;
		viewController.transform.localPosition = offset;
		viewController.transform.localRotation = rotation;
	}

	// GUIの他NGUIのタップに反応しないようにする
	// 反応するとCastleResurrectionLineのタッチ判定がなくなるため
	private bool ShouldProcessTouch(int fingerIndex, Vector2 position)
	{
		// Returns false when a ray from the NGUI camera through the touch point hits anything on
		// NGUILayer at any distance, so FingerGestures ignores that touch.
		Ray ray = NGUICamera.ScreenPointToRay(position);
		return !Physics.Raycast(ray, Mathf.Infinity, NGUILayer);
	}
	private void SetupGlobalTouchFilter() {
		// The camera must be found before the filter is installed, because ShouldProcessTouch
		// reads NGUICamera on every touch.
		NGUICamera = UICamera.FindCameraForLayer(5).camera;
		FingerGestures.GlobalTouchFilter = ShouldProcessTouch;
	}
	private void OnDestroy() {
		// The global filter points at this instance's method, so it is cleared when this object is
		// destroyed.
		FingerGestures.GlobalTouchFilter = null;
	}
}
