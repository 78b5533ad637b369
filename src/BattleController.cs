using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;

/// <summary>
/// バトルの進行役. Builds the battle (BattleControllerInitialization, then one
/// BattleControllerStepInitialization per step) and runs its turns through Battle's states:
/// Selecting (the acting unit's player aims) -> Aiming (dragging) -> Shooting (the shot unit moves,
/// skills run) -> DeadUnitPenalty (units knocked down this turn faint or retreat, a fainted unit
/// costs its castle HP) -> TurnChanging (the next unit acts) or, when a side has won, GameClear /
/// GameOver (a step clear starts the next step). Input reaches it through the shooter and the
/// live battle reporter: every aim, shot and stop is broadcast and applied when it comes back, so
/// solo play runs the same path as multiplayer.
/// </summary>
public class BattleController : SingletonMonoBehaviour<BattleController>
{
	const float CUTIN_LIMIT_SECONDS = 3f;
	const float GAME_START_VIEW_SECONDS = 2f;
	const float COMPUTER_THINK_SECONDS = 0.5f;
	const float SELECT_TIME_LIMIT_SECONDS = 30f;
	const float WAIT_OTHER_PLAYER_SECONDS = 60f;

	[SerializeField] private BattleSceneGUIController guiController;
	[SerializeField] private ShooterController _shooter;
	[SerializeField] private LeaderSkillManager _leaderSkillManager;
	[SerializeField] private BattleCamera battleCamera;
	[SerializeField] private StageBattlePointController _battlePointController;

	[HideInInspector] public GameObject dropBoxEffect;
	[HideInInspector] public GameObject dropCoinEffect;

	public Battle battle { get; private set; }
	public MapInfo[] mapInfos { get; set; }
	public LiveBattleReporter liveBattleReporter { get; private set; }
	public ShooterController shooter { get { return _shooter; } }
	public LeaderSkillManager leaderSkillManager { get { return _leaderSkillManager; } }
	public StageBattlePointController battlePointController { get { return _battlePointController; } }

	public int combo { get; private set; }
	public int maxTurn { get; set; }
	public int remainTurn { get; set; }
	public float remainTurnRate { get { return maxTurn > 0 ? (float)remainTurn / maxTurn : 0f; } }

	public bool isScoreAttackEvent { get; private set; }
	public bool isCombinationEvent { get; private set; }
	public bool isOwnSideUnitWipeOut { get; set; }
	public bool isAntiSideUnitWipeOut { get; set; }
	public bool alreadyApplyCombinationBuff { get; set; }
	public bool noDead { get; set; }

	public float wallMoveDistanceRate { get; set; }
	public float gateMoveDistanceRate { get; set; }
	public float castleWallMoveDistanceRate { get; set; }
	private float unitMoveDistanceRate = 1f;

	public List<int> battlePointList { get; set; }
	public List<int[]> combinationLevelList { get; set; }
	public int stageTotalBattlePoint { get; set; }

	private BattleDataStore dataStore;
	private CompositeDisposable disposables = new CompositeDisposable();
	private int continueCount;
	private int runningUnitSkills;
	private bool bossBgmChanged;
	private bool countdownStarted;
	private float timeLimit;
	private bool battleEnded;
	private ReasonTypeId lastEndReason;

	#region Accessors
	public Battle.State state
	{
		get { return battle != null ? battle.state : Battle.State.Initializing; }
		private set
		{
			battle.state = value;
			// The GUI is set up within the first step's start, so it follows the states after it.
			if (value != Battle.State.StartStep) guiController.UpdateViewOnStateChanged();
		}
	}

	public Battle.Side side { get { return battle.side; } }

	public MapInfo currentMapInfo { get { return mapInfos[battle.currentStepIndex]; } }

	public MstStageStep currentMstStageStep { get { return CurrentMapSetting().mstStageStep; } }

	public UnitController focusedUnit
	{
		get { return battle != null && battle.turnFocus != null ? battle.turnFocus.focusedUnit : null; }
	}

	private BattleUser currentPlayer { get { return battle.currentPlayer; } }
	#endregion

	#region Unity
	protected override void Awake()
	{
		base.Awake();
		wallMoveDistanceRate = 1f;
		gateMoveDistanceRate = 1f;
		castleWallMoveDistanceRate = 1f;
		noDead = true;
		battlePointList = new List<int>();
	}

	void Start()
	{
		// The scene's store, looked up once every object of the scene is awake.
		dataStore = SingletonMonoBehaviour<BattleDataStore>.Instance;
		StartCoroutine(BattleRoutine());
	}

	void Update()
	{
		if (!countdownStarted || state != Battle.State.Selecting) return;
		if (Time.realtimeSinceStartup < timeLimit) return;
		countdownStarted = false;
		if (liveBattleReporter.IsResponsibleForThisTurn() && currentPlayer.isLocalPlayer)
		{
			liveBattleReporter.BroadcastSelectTimeUpSync();
		}
	}

	void OnDestroy()
	{
		disposables.Dispose();
		if (liveBattleReporter != null) liveBattleReporter.Dispose();
	}
	#endregion

	#region Setup
	public BattleDataReadable GetBattleDataReadable() { return dataStore.GetReadable(); }

	public BattleDataWritable GetBattleDataWritable() { return dataStore.GetWritable(); }

	public void SetBattleForInitialization(Battle battle)
	{
		this.battle = battle;
	}

	public BattleCamera GetBattleCamera() { return battleCamera; }

	private MapSetting CurrentMapSetting()
	{
		return battle.setting.stageSetting.mapSettings[battle.currentStepIndex];
	}

	private IEnumerator BattleRoutine()
	{
		var readable = GetBattleDataReadable();
		var writable = GetBattleDataWritable();
		yield return StartCoroutine(new BattleControllerInitialization(this).Execute(readable, writable));

		liveBattleReporter = new LiveBattleReporter();
		SubscribeSyncs();
		SingletonMonoBehaviour<BattleLogController>.Instance.Initialize(readable);
		// A new battle is a score attack when its stage has a fame difficulty; a resumed one keeps what was saved.
		var mstStage = battle.setting.stageSetting.mstStage;
		isScoreAttackEvent = battle.setting.restart ? readable.GetSharedData().isScoreAttackEvent : mstStage.mst_fame_difficulty_id.HasValue;
		if (isScoreAttackEvent) battlePointController.Initialize(mstStage.mst_fame_difficulty_id.Value);
		guiController.battleContinue = () => ContinueBattle();
		guiController.returnToHome = () => RetireBattle();

		// A restarted battle goes on from the saved turn of the saved step.
		int currentTurn = battle.setting.restart ? readable.GetSharedData().currentTurn : 0;
		yield return StartCoroutine(StepRoutine(currentTurn));
		if (battle.setting.IsMultiPlay())
		{
			yield return StartCoroutine(WaitOtherPlayersRoutine(CommonTimingSync.Kind.StartingGate));
			// Every player has joined the ring: the host's start call of a versus or friend battle confirms it to the server.
			var multiPlay = SingletonMonoBehaviour<MultiPlayController>.Instance;
			if (battle.setting.IsHost() && battle.setting.multiPlayMode == MultiPlayController.Mode.VsPlayers) multiPlay.StartBattle_VsMultiPlayers();
			if (battle.setting.IsHost() && battle.setting.multiPlayMode == MultiPlayController.Mode.VsFriend) multiPlay.StartBattle_VsFriend();
		}

		if (TutorialManager.Instance != null && TutorialManager.Instance.inMainTutorial)
		{
			yield return StartCoroutine(WaitCallback(done => guiController.ShowTutorialGameStartView(done, GAME_START_VIEW_SECONDS), float.PositiveInfinity));
		}
		else
		{
			yield return StartCoroutine(WaitCallback(done => guiController.ShowGameStartView(done, GAME_START_VIEW_SECONDS), GAME_START_VIEW_SECONDS + 1f));
		}
		// The auto battle setting (SystemSettingContents): the computer plays the local player's turns until it is cancelled.
		if (PlayerPrefs.GetInt("BattleAutoEnable", 0) == 1)
		{
			foreach (var user in battle.match.GetOwnParty().users)
			{
				if (user.isLocalPlayer) user.userType = BattleUser.UserType.AutoLocalPlayer;
			}
			guiController.ShowAutoBattleCancelButton();
		}
		StartTurn();
	}

	/// <summary>
	/// Sets up the current step on its own map; the other steps' maps wait hidden.
	/// </summary>
	private IEnumerator StepRoutine(int currentTurn)
	{
		state = Battle.State.StartStep;
		for (int i = 0; i < mapInfos.Length; i++)
		{
			if (mapInfos[i] != null) mapInfos[i].gameObject.SetActive(i == battle.currentStepIndex);
		}
		combo = 0;
		runningUnitSkills = 0;
		yield return StartCoroutine(new BattleControllerStepInitialization(this, CurrentMapSetting(), currentTurn).Execute(guiController));

		// A step restarted from the resume data already has its log.
		var logController = SingletonMonoBehaviour<BattleLogController>.Instance;
		if (logController.GetStageLog().stepLogList.Count <= battle.currentStepIndex)
		{
			logController.OnStepStart(currentMstStageStep.id);
		}
		if (BgmManager.instance != null && !string.IsNullOrEmpty(currentMstStageStep.bgm_name))
		{
			BgmManager.instance.Play(currentMstStageStep.bgm_name);
		}
		GetBattleDataWritable().SaveTurn(this);
	}

	/// <summary>
	/// Hooks a new unit's events to the battle (called by BattleControllerUnitCreation).
	/// </summary>
	public void BindUnit(UnitController unit)
	{
		unit.onDamaged = OnUnitDamaged;
		unit.onHeal = OnUnitHeal;
		unit.onCollision = OnUnitCollision;
		unit.onPartyHit = OnUnitCollision;
		unit.unitControllerEvent.Subscribe(OnUnitControllerEvent).AddTo(disposables);
	}

	/// <summary>
	/// Takes in every gimmick of the current map, those the map spawned and those skills put.
	/// </summary>
	public void BindGimmicks()
	{
		var gimmicks = new List<GimmickController>(battle.fieldObjects);
		foreach (var gimmick in currentMapInfo.FindUnmanagedGimmicks(battle.fieldObjects))
		{
			gimmick.onBreaked = OnFieldObjectBreak;
			gimmick.onDamaged = OnFieldObjectDamaged;
			if (gimmick.statusView == null) guiController.AddStatusView(gimmick);
			gimmicks.Add(gimmick);
		}
		battle.fieldObjects = gimmicks.ToArray();
	}

	public GimmickController[] GetAllGimmicks()
	{
		return battle.fieldObjects;
	}

	private void SubscribeSyncs()
	{
		var reporter = liveBattleReporter;
		reporter.AimingSyncAsObservable.WhereSameStepTurnContinue(this).Subscribe(sync => shooter.driver.Execute(sync)).AddTo(disposables);
		reporter.ShootSyncAsObservable.WhereSameStepTurnContinue(this).Subscribe(OnShootSync).AddTo(disposables);
		reporter.StopMovingSyncAsObservable.Subscribe(sync => StartCoroutine(focusedUnit.ApplyStopMoving(sync.GetPosition(), sync.eulerAngleZ))).AddTo(disposables);
		reporter.TapStopSyncAsObservable.Subscribe(sync => focusedUnit.ApplyTapStop(sync.GetPosition(), sync.eulerAngleZ)).AddTo(disposables);
		reporter.ToggleSkillStandbySyncAsObservable.Subscribe(sync => focusedUnit.SetSkillStandbyToBe(sync.standby)).AddTo(disposables);
		reporter.SetUnitHealthSyncAsObservable.Subscribe(sync => {
			var target = battle.match.GetRawUnit(sync.target);
			var taunter = battle.match.GetRawUnit(sync.taunter);
			target.healthController.ApplyHealth(sync.GetUnitHealth(), taunter);
		}).AddTo(disposables);
		reporter.SelectTimeUpSyncAsObservable.WhereSameStepTurnContinue(this).Subscribe(_ => OnSelectTimeUp()).AddTo(disposables);
		reporter.InterruptSyncAsObservable.WhereSameStepTurnContinue(this).Subscribe(OnInterruptSync).AddTo(disposables);
		reporter.UserLeftSyncAsObservable.Subscribe(sync => OnUserLeft(sync.leftUserId)).AddTo(disposables);
	}

	// How often each waiting point has been passed.
	private readonly Dictionary<CommonTimingSync.Kind, int> timingRounds = new Dictionary<CommonTimingSync.Kind, int>();

	/// <summary>
	/// マルチ: every player reports reaching the point, and play goes on once all connected players
	/// have (or after the wait's limit). The gateway hands on every sync received so far, so a point
	/// passed again (the next step's start) waits for as many reports from each player as its round.
	/// </summary>
	private IEnumerator WaitOtherPlayersRoutine(CommonTimingSync.Kind kind)
	{
		state = Battle.State.WaitOtherPlayer;
		int round = timingRounds[kind] = (timingRounds.TryGetValue(kind, out int passed) ? passed : 0) + 1;
		int me = SingletonMonoBehaviour<GameController>.Instance.user.id;
		var arrived = new Dictionary<int, int>();
		var subscription = liveBattleReporter.CommonTimingSyncAsObservable.Where(sync => sync.kind == kind)
			.Subscribe(sync => arrived[sync.userId] = (arrived.TryGetValue(sync.userId, out int n) ? n : 0) + 1);
		var view = guiController.ShowWaitOtherPlayerView();
		liveBattleReporter.BroadcastCommonTimingSync(kind);
		float end = Time.time + WAIT_OTHER_PLAYER_SECONDS;
		while (Time.time < end && battle.GetAllRealUsers().Any(user => user.id != me && !user.disconnected && (!arrived.TryGetValue(user.id, out int n) || n < round)))
		{
			yield return null;
		}
		subscription.Dispose();
		view.Remove();
	}

	/// <summary>
	/// A player left: the units pass to the side's other players, who are told who left and who took over.
	/// A side with nobody left loses.
	/// </summary>
	private void OnUserLeft(int userId)
	{
		foreach (var party in new[] { battle.match.former, battle.match.latter })
		{
			var user = party.users.Find(u => u.id == userId && !u.disconnected);
			if (user == null) continue;
			if (party.GetConnectingUsers().Count() > 1)
			{
				bool host = user == party.FindHost();
				int takeover = party.DisconnectUserAndReallocateUnits(userId);
				SingletonMonoBehaviour<UserDisconnectMessageViewController>.Instance.Enqueue(host ? UserDisconnectMessageData.CreateDataofDisconnectHost(userId) : UserDisconnectMessageData.CreateDataofDisconnectGuest(userId, takeover));
				continue;
			}
			user.Disconnect();
			if (!battleEnded && user.isRealPlayer)
			{
				EndStep(party != battle.match.GetOwnParty(), ReasonTypeId.Disconnected);
			}
		}
	}
	#endregion

	#region Turn
	/// <summary>
	/// The focused unit's turn begins: its side becomes the acting side and, after the side's
	/// cut-in, its player selects. A fainted unit revives once its respawn count is over; until
	/// then its turn passes.
	/// </summary>
	private void StartTurn()
	{
		StartCoroutine(StartTurnRoutine());
	}

	private IEnumerator StartTurnRoutine()
	{
		var unit = focusedUnit;
		battle.side = unit.side;
		combo = 0;
		guiController.UpdateComboGuage(combo);

		if (unit.unit.status.isStun)
		{
			if (!unit.unit.CanRevive())
			{
				StartCoroutine(TurnChangeRoutine());
				yield break;
			}
			unit.Revive(false);
			yield return StartCoroutine(WaitCoroutine(guiController.ShowReviveCutinView(unit), CUTIN_LIMIT_SECONDS));
		}

		yield return StartCoroutine(WaitCallback(done => guiController.ShowChangeSideView(unit, done), CUTIN_LIMIT_SECONDS));
		StartSelecting();
		// Logged once selecting has begun: a step's first turn starts while the step is still starting, when nothing is logged.
		SingletonMonoBehaviour<BattleLogController>.Instance.OnTurnStart(maxTurn - remainTurn, currentPlayer.id);
	}

	private void StartSelecting()
	{
		var unit = focusedUnit;
		shooter.focusUnit = unit;
		unit.TauntColorChangeCheck();
		state = Battle.State.Selecting;
		guiController.ShowUnitIndicator(unit);

		bool responsible = liveBattleReporter.IsResponsibleForThisTurn();
		bool playerControls = responsible && currentPlayer.isLocalPlayer;
		shooter.SwitchControllable(playerControls);

		countdownStarted = battle.setting.IsMultiPlay() && currentPlayer.isRealPlayer;
		timeLimit = Time.realtimeSinceStartup + SELECT_TIME_LIMIT_SECONDS;

		if (responsible && (currentPlayer.isComputer || currentPlayer.isAutoLocalPlayer))
		{
			StartCoroutine(ComputerTurnRoutine());
		}
	}

	/// <summary>
	/// 思考: the computer reads the battle's situation (TacticsStateAnalyzer, where its table is
	/// loaded), picks the best approach (TacticsIntelligence) and has the unit aim and shoot.
	/// </summary>
	private IEnumerator ComputerTurnRoutine()
	{
		yield return new WaitForSeconds(COMPUTER_THINK_SECONDS);
		if (state != Battle.State.Selecting) yield break;
		if (MstTacticsStateData.instance != null)
		{
			Debug.Log("BattleController : tactics state " + TacticsStateAnalyzer.Analyze(this));
		}
		// The tactics tables come only with the encrypted master bundle; without them the unit
		// shoots straight at the nearest enemy, or at the enemy castle when none is left.
		var approach = MstTacticsCharacterData.instance != null ? TacticsIntelligence.CalcApproach(this) : ApproachWithoutTables(focusedUnit);
		focusedUnit.intelligence.Run(approach, battle, shooter);
	}

	private ApproachCase ApproachWithoutTables(UnitController unit)
	{
		var nearest = GetNearyUnit(battle.match.GetPartyAtOppositeSideOf(unit.side), unit);
		if (nearest != null) return new ApproachCase(0, nearest, unit, TacticsPlan.AttackToUnitByDamage, ApproachCase.Behaviour.Shoot);
		return new ApproachCase(0, unit.side == Battle.Side.Former ? battle.latterCastle : battle.formerCastle, unit, TacticsPlan.AttackToCastle, ApproachCase.Behaviour.Shoot);
	}

	/// <summary>
	/// The shot comes back from the reporter: the unit leaves now, on every player's screen.
	/// </summary>
	private void OnShootSync(ShootSync sync)
	{
		var unit = focusedUnit;
		countdownStarted = false;
		state = Battle.State.Shooting;
		guiController.HideUnitIndicator();
		unit.randomNumber = sync.randomNumber;
		SingletonMonoBehaviour<RandomForDamage>.Instance.SetRange(sync.range);
		// Versus opponents see the field turned half round, so their shot is turned as their drag is.
		unit.ExecuteShoot(shooter.driver.RotateDragDirection(sync.ToVector3()));
		StartCoroutine(ShootingRoutine());
	}

	/// <summary>
	/// The shot is over when every unit has come to rest (idle, fainted or retreated, or waiting to
	/// faint or retreat) and no combo skill or smash is still running.
	/// </summary>
	private IEnumerator ShootingRoutine()
	{
		yield return null;
		while (!IsShootingEnd())
		{
			yield return null;
		}
		yield return StartCoroutine(DeadUnitPenaltyRoutine());
		JudgeAfterTurn();
	}

	private bool IsShootingEnd()
	{
		if (runningUnitSkills > 0) return false;
		foreach (var unit in battle.allUnits)
		{
			var s = unit.unit.status;
			if (!(s.isIdle || s.isStun || s.isRetreat || s.isWillStun || s.isWillRetreat)) return false;
		}
		return true;
	}

	/// <summary>
	/// 戦闘不能ペナルティ: each unit knocked down this turn faints (and its castle loses the
	/// unit's share of HP) or retreats, with its cut-in.
	/// </summary>
	private IEnumerator DeadUnitPenaltyRoutine()
	{
		state = Battle.State.DeadUnitPenalty;
		foreach (var unit in battle.allUnits)
		{
			if (unit.unit.status.isWillStun)
			{
				yield return StartCoroutine(WaitCoroutine(guiController.ShowFaintCutinView(unit), CUTIN_LIMIT_SECONDS));
				unit.OnEndStunCutin();
				guiController.UpdateFaintStatusOnFooterCharacter(unit);
				if (!unit.isEnemy) noDead = false;
				var castle = battle.GetCastle(unit.side);
				if (!castle.isDestroyed && unit.unit.character.stunCastleDamageRate > 0)
				{
					castle.ApplyDamage(UnitController.CalcDamage_CastleOnDying(castle.castle.maxHp, unit.unit.character.stunCastleDamageRate * 0.01f, 1f));
				}
			}
			else if (unit.unit.status.isWillRetreat)
			{
				yield return StartCoroutine(WaitCoroutine(guiController.ShowRetreatCutinView(unit), CUTIN_LIMIT_SECONDS));
				unit.OnEndRetreatCutin();
				if (!unit.isEnemy) noDead = false;
			}
		}
		isOwnSideUnitWipeOut = battle.match.GetPartyAtSide(battle.setting.ownSide).GetAliveUnits().Count == 0;
		isAntiSideUnitWipeOut = battle.match.GetPartyAtSide(battle.setting.antiSide).GetAliveUnits().Count == 0;
		guiController.UpdateViewAfterAttack();
	}

	/// <summary>
	/// After each turn: a side that met its win condition ends the step, otherwise the next unit
	/// acts.
	/// </summary>
	private void JudgeAfterTurn()
	{
		bool formerWins = IsWin(Battle.Side.Former);
		bool latterWins = IsWin(Battle.Side.Latter);
		if (formerWins || latterWins)
		{
			// When both sides have won at once, the side that acted takes it.
			var winner = formerWins && latterWins ? battle.side : (formerWins ? Battle.Side.Former : Battle.Side.Latter);
			EndStep(winner == battle.setting.ownSide, ReasonOf(winner));
			return;
		}
		StartCoroutine(TurnChangeRoutine());
	}

	private bool IsWin(Battle.Side side)
	{
		var winCondition = currentMapInfo.GetWinCondition(side);
		var anti = Battle.GetAntiSide(side);
		if (winCondition.IsActive(WinCondition.State.KillCastle) && battle.GetCastle(anti).isDestroyed) return true;
		if (winCondition.IsActive(WinCondition.State.KillUnitAll) && battle.match.GetPartyAtSide(anti).IsRetreatAllUnits()) return true;
		return false;
	}

	private ReasonTypeId ReasonOf(Battle.Side winner)
	{
		return battle.GetCastle(Battle.GetAntiSide(winner)).isDestroyed ? ReasonTypeId.KillCastle : ReasonTypeId.KillUnitAll;
	}

	/// <summary>
	/// ターン切り替え: every unit, gimmick and leader skill counts the turn, the per-turn effects
	/// apply, and the next unit in the order comes to the front. When the turns run out the step
	/// ends by the step's rule.
	/// </summary>
	private IEnumerator TurnChangeRoutine()
	{
		state = Battle.State.TurnChanging;
		shooter.SwitchControllable(false);
		remainTurn--;

		foreach (var unit in battle.allUnits)
		{
			unit.OnChangeTurn();
			if (unit.unit.status.isStun || unit.unit.status.isRetreat) continue;
			unit.healthController.ApplyPoisonAilmentHealthEffect();
			unit.healthController.ApplyVitalityAilmentHealthEffect();
			unit.healthController.ApplyEveryTurnDamageHealthEffect();
			unit.healthController.ApplyEveryTurnHealHealthEffect();
			if (unit.unit.isStayOwnDefenceArea)
			{
				float rate = unit.side == Battle.Side.Former ? currentMstStageStep.user_own_area_character_heal_hp_rate : currentMstStageStep.enemy_own_area_character_heal_hp_rate;
				unit.HealByRegulerEvent((int)(unit.unit.bufferedMaxHp * rate * 0.01f));
			}
		}
		foreach (var gimmick in battle.allNonDestroyGimmicks)
		{
			gimmick.AdvanceTurn();
		}

		battle.turnFocus.Next();
		battle.side = battle.turnFocus.focusedUnit.side;
		leaderSkillManager.OnChangeTurn(battle.turnFocus.focusedUnit.side);
		yield return StartCoroutine(WaitCallback(done => guiController.UpdateViewOnTurnChanged(done), CUTIN_LIMIT_SECONDS));
		guiController.UpdateTurnWaitView();
		guiController.UpdateStatusView();

		if (remainTurn <= 0)
		{
			var winner = TurnOverWinner();
			EndStep(winner == battle.setting.ownSide, ReasonTypeId.TurnOver);
			yield break;
		}
		GetBattleDataWritable().SaveTurn(this);
		StartTurn();
	}

	/// <summary>
	/// The step's rule when the turns run out: a fixed winner, or the side with more castle HP,
	/// unit HP or units left. A draw goes to the latter side, the defender.
	/// </summary>
	private Battle.Side TurnOverWinner()
	{
		float former = 0f;
		float latter = 0f;
		switch (currentMstStageStep.limitTurnEndtype)
		{
		case MstStageStep.LimitTurnEndType.FormerWin:
			return Battle.Side.Former;
		case MstStageStep.LimitTurnEndType.CastleHPRate:
			former = battle.formerCastle.castle.CalcHpRate();
			latter = battle.latterCastle.castle.CalcHpRate();
			break;
		case MstStageStep.LimitTurnEndType.UnitHPRate:
			former = UnitController.GetUnitsTotalHpRate(battle.match.former);
			latter = UnitController.GetUnitsTotalHpRate(battle.match.latter);
			break;
		case MstStageStep.LimitTurnEndType.UnitCount:
			former = battle.match.former.GetAliveUnits().Count;
			latter = battle.match.latter.GetAliveUnits().Count;
			break;
		}
		return former > latter ? Battle.Side.Former : Battle.Side.Latter;
	}
	#endregion

	#region End
	/// <summary>
	/// The own side won the step: the next step follows, or the battle is cleared on the last one.
	/// The own side lost: game over.
	/// </summary>
	private void EndStep(bool ownWin, ReasonTypeId reason)
	{
		shooter.SwitchControllable(false);
		countdownStarted = false;
		lastEndReason = reason;
		if (!ownWin)
		{
			StartCoroutine(GameOverRoutine(reason));
			return;
		}
		SingletonMonoBehaviour<BattleLogController>.Instance.OnStepClear(maxTurn - remainTurn);
		if (battle.currentStepIndex + 1 < mapInfos.Length)
		{
			StartCoroutine(StepClearRoutine());
			return;
		}
		StartCoroutine(GameClearRoutine(reason));
	}

	private IEnumerator StepClearRoutine()
	{
		state = Battle.State.GameClear;
		yield return StartCoroutine(WaitCallback(done => guiController.ShowStepClearView(null, done), CUTIN_LIMIT_SECONDS));
		AddStepBattlePoint();
		GetBattleDataWritable().SaveNextStep(this);
		battle.SwitchNextStep();
		yield return StartCoroutine(StepRoutine(0));
		if (battle.setting.IsMultiPlay())
		{
			yield return StartCoroutine(WaitOtherPlayersRoutine(CommonTimingSync.Kind.StartingGate));
		}
		StartTurn();
	}

	private IEnumerator GameClearRoutine(ReasonTypeId reason)
	{
		state = Battle.State.GameClear;
		if (IsVsCPU())
		{
			yield return StartCoroutine(WaitCallback(done => guiController.ShowGameClearView(null, done), CUTIN_LIMIT_SECONDS));
		}
		else
		{
			yield return StartCoroutine(WaitCallback(done => guiController.ShowMatchWinView(done), CUTIN_LIMIT_SECONDS));
		}
		AddStepBattlePoint();
		ReportEnd(true, reason);
	}

	private IEnumerator GameOverRoutine(ReasonTypeId reason)
	{
		state = Battle.State.GameOver;
		SingletonMonoBehaviour<BattleLogController>.Instance.OnGameover(maxTurn - remainTurn);
		if (IsVsCPU())
		{
			yield return StartCoroutine(WaitCallback(done => guiController.ShowGameOverView(null, done), CUTIN_LIMIT_SECONDS));
			ShowGameOver(GetBattleDataReadable(), GetBattleDataWritable());
			yield break;
		}
		yield return StartCoroutine(WaitCallback(done => guiController.ShowMatchLoseView(done), CUTIN_LIMIT_SECONDS));
		ReportEnd(false, reason);
	}

	/// <summary>
	/// ゲームオーバー: the player may continue for diamonds; one without enough diamonds is offered
	/// the shop, which comes back here when closed. The tutorial continues for free.
	/// </summary>
	public void ShowGameOver(BattleDataReadable battleDataReadable, BattleDataWritable battleDataWritable)
	{
		state = Battle.State.Suspend;
		if (TutorialManager.Instance != null && TutorialManager.Instance.inMainTutorial)
		{
			ApplyContinue();
			return;
		}
		int needDiamond = Mst.Instance.mstConstants[0].continue_need_diamond;
		var navigation = guiController.navigationController;
		if (SingletonMonoBehaviour<GameController>.Instance.user.totalDiamond >= needDiamond)
		{
			ConfirmDialog.Generate(navigation, Localization.Format(LocalizationKey.QuestContinueConfirmMessage, needDiamond),
				ConfirmDialog.ButtonStyle.YesNo, true, () => ContinueBattle(), () => RetireBattle());
		}
		else
		{
			ConfirmDialog.Generate(navigation, Localization.Format(LocalizationKey.QuestContinueDiamondNotEnoughMessage, needDiamond),
				ConfirmDialog.ButtonStyle.YesNo, true,
				() => guiController.ShowShopPurchaseDialog(battleDataReadable, battleDataWritable), () => RetireBattle());
		}
	}

	/// <summary>
	/// コンティニュー: the server takes the diamonds, then the own units come back at full HP, the
	/// own castle is repaired and the step's turns start again.
	/// </summary>
	private void ContinueBattle()
	{
		// The user is reloaded for the diamonds the continue spent, which a later game over reads.
		Action reload = () => SingletonMonoBehaviour<GameController>.Instance.user.Reload(ApplyContinue);
		if (battle.setting.IsMultiPlay())
		{
			SingletonMonoBehaviour<MultiPlayController>.Instance.ContinueBattle_VsCpu(_ => reload());
			return;
		}
		UserStageBattlesModel.BattleContinue(battle.setting.userStageBattle.id, _ => reload());
	}

	private void ApplyContinue()
	{
		continueCount++;
		foreach (var unit in battle.match.GetOwnParty().units)
		{
			unit.Continue();
		}
		var castle = battle.GetOwnCastle();
		castle.castle.hp = castle.castle.maxHp;
		// The turn that lost goes on to the next unit; after a turn-over the next unit is in front.
		if (lastEndReason != ReasonTypeId.TurnOver) battle.turnFocus.Next();
		remainTurn = maxTurn;
		isOwnSideUnitWipeOut = false;
		guiController.UpdateViewAfterAttack();
		guiController.UpdateTurnWaitView();
		GetBattleDataWritable().SaveTurn(this);
		StartTurn();
	}

	/// <summary>
	/// リタイア (game over declined, or giving up from the pause menu): reported, then back to the
	/// menu.
	/// </summary>
	private void RetireBattle()
	{
		if (battleEnded) return;
		battleEnded = true;
		state = Battle.State.GameOver;
		var setting = battle.setting;
		if (!setting.IsMultiPlay())
		{
			if (TutorialManager.Instance != null && TutorialManager.Instance.inMainTutorial)
			{
				SingletonMonoBehaviour<GameController>.Instance.EndBattleToMenu();
				return;
			}
			UserStageBattlesModel.BattleRetire(setting.userStageBattle.id, CreateBattleReport(), _ => SingletonMonoBehaviour<GameController>.Instance.EndBattleToMenu());
			return;
		}
		switch (setting.multiPlayMode)
		{
		case MultiPlayController.Mode.VsCpu:
			SingletonMonoBehaviour<MultiPlayController>.Instance.RetireBattle_VsCpu(CreateBattleReport(), _ => SingletonMonoBehaviour<GameController>.Instance.EndBattleToMenu());
			break;
		default:
			battleEnded = false;
			ReportEnd(false, ReasonTypeId.Retire);
			break;
		}
	}

	/// <summary>
	/// The end of the battle goes to the server; its answer is the result scene's BattleResult.
	/// </summary>
	private void ReportEnd(bool ownWin, ReasonTypeId reason)
	{
		if (battleEnded) return;
		battleEnded = true;
		var setting = battle.setting;
		var log = SingletonMonoBehaviour<BattleLogController>.Instance.GetStageLog();
		var ownUnits = battle.match.GetOwnParty().units.ToArray();
		if (!setting.IsMultiPlay())
		{
			if (TutorialManager.Instance != null && TutorialManager.Instance.inMainTutorial)
			{
				// The tutorial battle's end is the tutorial's check point 20; the user is reloaded at it.
				// It leaves no battle to resume.
				SerializeManager.Clear();
				UserTutorialStatusModel.Update(TutorialManager.TutorialState.CHECK_POINT_2, onSuccess: _ =>
					SingletonMonoBehaviour<GameController>.Instance.user.Reload(() => ToResult(BattleResult.CreateDataForTutorial(setting.userStageBattle))));
				return;
			}
			var stepPoints = battlePointList.ToArray();
			int noDeadBonus = isScoreAttackEvent ? battlePointController.GetNoDeadBonusPoint(noDead) : 0;
			UserStageBattlesModel.BattleEnd(setting.userStageBattle.id, CreateBattleReport(), result => ToResult(new BattleResult(battle, result, stepPoints, noDeadBonus)), null);
			return;
		}
		var multiPlay = SingletonMonoBehaviour<MultiPlayController>.Instance;
		state = Battle.State.MultiBattleEnd;
		switch (setting.multiPlayMode)
		{
		case MultiPlayController.Mode.VsCpu:
			multiPlay.EndBattle_VsCpu(CreateBattleReport(), result => ToResult(new BattleResult(battle, result)));
			break;
		case MultiPlayController.Mode.VsPlayers:
			multiPlay.EndBattle_VsMultiPlayers(ownWin, reason, maxTurn - remainTurn, log, ownUnits, result => ToResult(new BattleResult(battle, result)));
			break;
		case MultiPlayController.Mode.VsFriend:
			multiPlay.EndBattle_VsFriend(ownWin, reason, maxTurn - remainTurn, log, ownUnits, () => ToResult(new BattleResult(battle)));
			break;
		}
	}

	private void ToResult(BattleResult result)
	{
		SingletonMonoBehaviour<GameController>.Instance.battleResult = result;
		SceneLoader.LoadLevelWithLoadingScene(GameController.RESULT_SCENE_NAME);
	}

	/// <summary>
	/// The solo and co-op end report: the stage log's counts, the own units, and per step the turn
	/// it was cleared in, the enemy positions and gimmicks destroyed.
	/// </summary>
	private BattleReport CreateBattleReport()
	{
		var log = SingletonMonoBehaviour<BattleLogController>.Instance.GetStageLog();
		var report = new BattleReport();
		report.not_hp0_clear = noDead;
		report.tap_count = log.GetTapCount();
		report.good_count = log.GetAdvantageHitCount();
		report.cut_count = log.GetInterruptCount();
		report.fence_count = log.GetDestroyFenceCount();

		var units = battle.match.GetOwnParty().rawUnits;
		var unitLogs = new StageUnitLog[4];
		for (int i = 0; i < units.Count && i < unitLogs.Length; i++)
		{
			if (units[i] != null) unitLogs[i] = log.GetStageUnitLog(units[i]);
		}
		report.chara1 = unitLogs[0];
		report.chara2 = unitLogs[1];
		report.chara3 = unitLogs[2];
		report.chara4 = unitLogs[3];

		report.steps = new StageReport();
		var destroy = battle.battleDestoryData;
		for (int step = 0; step < log.stepLogList.Count && step <= battle.currentStepIndex; step++)
		{
			var stepLog = log.stepLogList[step];
			var stepReport = new StepReport();
			stepReport.clear_turn = stepLog.clearedTurn;
			for (int position = 0; position < MapSetting.LATTER_MAX_COUNT; position++)
			{
				stepReport.SetPositionInfo(position, destroy.IsDestroyedEnemy(step, position));
			}
			stepReport.gimmicks = destroy.destroyedGimmicks[step];
			var stepUnitLogs = new StepUnitLog[4];
			for (int i = 0; i < units.Count && i < stepUnitLogs.Length; i++)
			{
				if (units[i] != null) stepUnitLogs[i] = stepLog.GetStepUnitLog(units[i]);
			}
			stepReport.chara1 = stepUnitLogs[0];
			stepReport.chara2 = stepUnitLogs[1];
			stepReport.chara3 = stepUnitLogs[2];
			stepReport.chara4 = stepUnitLogs[3];
			report.steps.SetStepDropInfo(step, stepReport);
		}
		report.fame_point = stageTotalBattlePoint;
		return report;
	}

	/// <summary>
	/// Score attack: the damage dealt in the step is the step's battle point.
	/// </summary>
	private void AddStepBattlePoint()
	{
		if (!isScoreAttackEvent) return;
		int point = battlePointController.totalDamage;
		battlePointList.Add(point);
		stageTotalBattlePoint += point;
		battlePointController.totalStapBattlePoint = point;
		battlePointController.totalDamage = 0;
		guiController.UpdateBattlePointCount(stageTotalBattlePoint);
	}
	#endregion

	#region Shooter handlers
	public void OnShooterDragStart()
	{
		state = Battle.State.Aiming;
		guiController.HideUnitIndicator();
	}

	public void OnShooterCancel(BattleDataReadable battleDataReadable, BattleDataWritable battleDataWritable)
	{
		state = Battle.State.Selecting;
		guiController.ShowUnitIndicator(focusedUnit);
	}

	public void OnShooterShot()
	{
		leaderSkillManager.OnShoot();
		SingletonMonoBehaviour<BattleLogController>.Instance.OnShot(focusedUnit);
	}

	public void OnShooterDrag_EnterCancelArea()
	{
		shooter.SpecialSkillCancel();
	}

	public void OnShooterDrag_LeaveCancelArea()
	{
		shooter.UpdateSpecialSkillArea();
	}

	public void ShooterStateToIdol()
	{
		shooter.ChangeShootStatusToIdle();
	}
	#endregion

	#region GUI handlers
	/// <summary>
	/// 割り込み: a unit of the acting side takes the turn from the focused unit, for a share of its
	/// HP.
	/// </summary>
	public void OnInterrupt(TurnWaitView turnWaitView, UnitController unit)
	{
		if (state != Battle.State.Selecting || unit == null || unit == focusedUnit) return;
		if (unit.side != battle.side || unit.unit.status.isStun || unit.unit.status.isRetreat) return;
		if (!liveBattleReporter.IsResponsibleForThisTurn()) return;
		int penalty = (int)(unit.unit.bufferedMaxHp * Mst.Instance.mstConstants[0].interruptHpRate);
		liveBattleReporter.BroadcastInterrupt(battle.match.GetSideAndUnitRawIndex(unit), penalty);
	}

	private void OnInterruptSync(InterruptSync sync)
	{
		var unit = battle.match.GetRawUnit(sync.target);
		StartCoroutine(WaitCallback(done => guiController.StartInterrupt(done), CUTIN_LIMIT_SECONDS));
		unit.DealFixedDamage(sync.penalty, true, true, true);
		battle.turnFocus.Interrupt(unit);
		SingletonMonoBehaviour<BattleLogController>.Instance.OnInterrupt();
		guiController.UpdateTurnWaitView();
		StartSelecting();
	}

	public void OnShowSubWindow()
	{
		guiController.HideUnitIndicator();
	}

	/// <summary>
	/// The auto battle stops: the local player plays again from the next turn.
	/// </summary>
	public void OnClickAutoCancelButton()
	{
		foreach (var user in battle.match.GetOwnParty().users)
		{
			if (user.isAutoLocalPlayer) user.userType = BattleUser.UserType.LocalPlayer;
		}
		guiController.HideAutoBattleCancelButton();
	}

	/// <summary>
	/// The selecting time ran out: the shot is dropped and the computer plays the local player's
	/// turns until the auto battle is cancelled.
	/// </summary>
	private void OnSelectTimeUp()
	{
		if (state != Battle.State.Selecting && state != Battle.State.Aiming) return;
		shooter.ApplyTimeUp();
		state = Battle.State.Selecting;
		if (currentPlayer.isLocalPlayer)
		{
			currentPlayer.userType = BattleUser.UserType.AutoLocalPlayer;
			guiController.ShowAutoBattleCancelButton();
		}
		if (liveBattleReporter.IsResponsibleForThisTurn() && !currentPlayer.isRemotePlayer)
		{
			StartCoroutine(ComputerTurnRoutine());
		}
	}

	/// <summary>
	/// A tap on the field while the shot unit moves stops it there (タップストップ).
	/// </summary>
	public void OnTapField(GameObject tapped)
	{
		if (state != Battle.State.Shooting || focusedUnit == null) return;
		if (!liveBattleReporter.IsResponsibleForThisTurn() || !currentPlayer.isLocalPlayer) return;
		focusedUnit.TapStop();
	}

	void OnTap(TapGesture gesture)
	{
		OnTapField(gesture.Selection);
	}

	public GameObject zeniEndPositionTarget()
	{
		return guiController.ZeniEndPositionTarget();
	}

	public void UpdateDropItemInfomation()
	{
		guiController.UpdateDropItemInfomation();
	}

	public float GetTimeLimit() { return timeLimit; }

	public bool IsCountdownStarted() { return countdownStarted; }
	#endregion

	#region Unit, castle and gimmick handlers
	private void OnUnitDamaged(UnitController unit, int damage, NumberView.NumberType numberType)
	{
		guiController.ShowDamageView(unit.transform, damage, numberType);
		guiController.UpdateStatusView();
		leaderSkillManager.OnDamage();
	}

	private void OnUnitHeal(UnitController unit, int heal)
	{
		guiController.ShowHealView(unit.transform, heal);
		guiController.UpdateStatusView();
	}

	/// <summary>
	/// Every hit of the moving unit counts in the combo.
	/// </summary>
	private void OnUnitCollision(UnitController unit, UnitController other)
	{
		combo++;
		guiController.UpdateComboGuage(combo);
		leaderSkillManager.OnHit(unit, other);
		leaderSkillManager.OnComboChange();
	}

	private void OnUnitControllerEvent(UnitController.EventEnum e)
	{
		switch (e)
		{
		case UnitController.EventEnum.ComboSkillEmitted:
		case UnitController.EventEnum.SmashEmitted:
			runningUnitSkills++;
			break;
		case UnitController.EventEnum.ComboSkillEnd:
		case UnitController.EventEnum.SmashEnd:
			runningUnitSkills = Mathf.Max(0, runningUnitSkills - 1);
			break;
		}
	}

	public void OnBaseDamaged(CastleController castle, int damage)
	{
		guiController.ShowDamageView(castle.transform, damage, NumberView.NumberType.Damage_Normal);
		guiController.UpdateViewAfterAttack();
		leaderSkillManager.OnChangeCastleHp();
	}

	public void OnBaseHeal(CastleController castle, int heal)
	{
		guiController.ShowHealView(castle.transform, heal);
		guiController.UpdateViewAfterAttack();
		leaderSkillManager.OnChangeCastleHp();
	}

	private void OnFieldObjectDamaged(GimmickController gimmick, int damage)
	{
		guiController.ShowDamageView(gimmick.transform, damage, NumberView.NumberType.Damage_Normal);
	}

	public void OnFieldObjectBreak(GimmickController gimmick)
	{
		if (gimmick.statusView != null)
		{
			gimmick.statusView.Remove();
			gimmick.statusView = null;
		}
		leaderSkillManager.OnChangeGimmickCount();
	}

	public void ChangeBGM_BossHPLower()
	{
		if (bossBgmChanged || BgmManager.instance == null) return;
		bossBgmChanged = true;
		BgmManager.instance.Play(Mst.Instance.mstConstants[0].boss_hp_decrease_bgm_name);
	}
	#endregion

	#region Movement
	/// <summary>
	/// A unit that stopped on top of another is moved off it (UnitController.OverlapBreak); this
	/// finds the first unit it overlaps.
	/// </summary>
	public UnitController OverlapCheck(UnitController unitController)
	{
		foreach (var other in battle.allUnits)
		{
			if (other == unitController || other.unit.status.isRetreat || !other.gameObject.activeInHierarchy) continue;
			float distance = ((Vector2)(other.transform.position - unitController.transform.position)).magnitude;
			if (distance < other.wallCollider.radius + unitController.wallCollider.radius)
			{
				return other;
			}
		}
		return null;
	}

	public void SetUnitMoveDistanceRate(float rate)
	{
		unitMoveDistanceRate = rate;
	}

	/// <summary>
	/// What a bounce leaves of the moving unit's distance: a unit's own coefficient, the field
	/// walls', a castle gate's or a castle wall's, as the step sets them.
	/// </summary>
	public float GetMoveDistanceRate(Collider2D collider)
	{
		if (collider.sharedMaterial != null && collider.sharedMaterial.name.Equals("Unit"))
		{
			return unitMoveDistanceRate;
		}
		switch (collider.gameObject.layer)
		{
		case (int)Def.Layer.Unit0:
			return wallMoveDistanceRate;
		case (int)Def.Layer.Unit1:
		case (int)Def.Layer.Unit2:
			var castle = collider.GetComponentInParent<CastleController>();
			if (castle != null && castle.gateObject != null && collider.transform.IsChildOf(castle.gateObject.transform))
			{
				return gateMoveDistanceRate;
			}
			return castleWallMoveDistanceRate;
		}
		return 1f;
	}

	public bool IsVsCPU()
	{
		return !battle.setting.IsMultiPlay() || battle.setting.multiPlayMode == MultiPlayController.Mode.VsCpu;
	}

	/// <summary>
	/// A co-op battle restarted alone: the other players' units pass to this player.
	/// </summary>
	public void TransitToSoloMode()
	{
		var party = battle.match.former;
		foreach (var user in party.users.ToArray())
		{
			if (user.isRemotePlayer && !user.disconnected)
			{
				party.DisconnectUserAndReallocateUnits(user.id);
			}
		}
	}

	public StepAndTurnAndContinue GetStepTurnContinue()
	{
		if (battle == null)
		{
			return new StepAndTurnAndContinue(new StepAndTurn(0, 0), continueCount);
		}
		return new StepAndTurnAndContinue(new StepAndTurn(battle.currentStepIndex, maxTurn - remainTurn), continueCount);
	}
	#endregion

	#region Skill effects
	public void UnitOutSkillArea()
	{
		foreach (var unit in battle.allUnits)
		{
			unit.inSkillArea = false;
		}
	}

	/// <summary>
	/// A skill's field-wide effect, shown over the field in view.
	/// </summary>
	public void ShowSkillFieldEffect(GameObject effectPrefab, Vector3 cameraPosition)
	{
		var effect = currentMapInfo.InstantiateToMap(effectPrefab, cameraPosition, Quaternion.identity);
		DestroyLater(effect);
	}

	/// <summary>
	/// A skill's effect at the centre of its area, turned as the area is.
	/// </summary>
	public void ShowSkillCenterEffect(GameObject effectPrefab, Vector3 position, SkillArea area, Vector3 rotation)
	{
		var effect = currentMapInfo.InstantiateToMap(effectPrefab, position, Quaternion.Euler(rotation));
		DestroyLater(effect);
	}

	/// <summary>
	/// A skill's effect fixed to the camera.
	/// </summary>
	public void ShowSkillCameraEffect(GameObject effectPrefab, Vector3 cameraPosition)
	{
		var effect = (GameObject)Instantiate(effectPrefab, cameraPosition, Quaternion.identity);
		effect.transform.parent = battleCamera.transform;
		DestroyLater(effect);
	}

	private void DestroyLater(GameObject effect)
	{
		if (effect.GetComponent<DestroyAtTime>() == null)
		{
			effect.AddComponent<DestroyAtTime>().destroyTime = CUTIN_LIMIT_SECONDS;
		}
	}
	#endregion

	#region Static
	/// <summary>
	/// The party's unit nearest to the target that can still act, or null.
	/// </summary>
	public static UnitController GetNearyUnit(Party party, Component target)
	{
		UnitController result = null;
		float nearest = float.MaxValue;
		foreach (var unit in party.GetAliveUnits())
		{
			if (unit == target) continue;
			float distance = (unit.transform.position - target.transform.position).sqrMagnitude;
			if (distance < nearest)
			{
				nearest = distance;
				result = unit;
			}
		}
		return result;
	}

	/// <summary>
	/// The nearest unit the filter lets the unit at from hit, or null.
	/// </summary>
	public static Transform GetNearyTarget(Battle battle, SkillHitFilter hitFilter, Transform from)
	{
		var owner = from.GetComponentInParent<UnitController>();
		Transform result = null;
		float nearest = float.MaxValue;
		foreach (var unit in battle.allUnits)
		{
			if (unit == owner || unit.unit.status.isStun || unit.unit.status.isRetreat) continue;
			if (owner != null && !SkillHitFilter.CanHitUnit(unit, hitFilter, owner.side)) continue;
			float distance = (unit.transform.position - from.position).sqrMagnitude;
			if (distance < nearest)
			{
				nearest = distance;
				result = unit.transform;
			}
		}
		return result;
	}
	#endregion

	/// <summary>
	/// Waits for a cut-in's coroutine, or until the limit has passed.
	/// </summary>
	private IEnumerator WaitCoroutine(Coroutine coroutine, float limitSeconds)
	{
		bool done = false;
		StartCoroutine(WaitThen(coroutine, () => done = true));
		float end = Time.time + limitSeconds;
		while (!done && Time.time < end)
		{
			yield return null;
		}
	}

	private IEnumerator WaitThen(Coroutine coroutine, Action then)
	{
		yield return coroutine;
		then();
	}

	/// <summary>
	/// Runs a view that reports its end through a callback, going on when it does or when the
	/// limit has passed (an animation that never reports).
	/// </summary>
	private IEnumerator WaitCallback(Action<Action> show, float limitSeconds)
	{
		bool done = false;
		show(() => done = true);
		float end = Time.time + limitSeconds;
		while (!done && Time.time < end)
		{
			yield return null;
		}
	}
}
