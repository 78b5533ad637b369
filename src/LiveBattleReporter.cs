/*
 * Bridges the battle to the multiplayer event gateway. Broadcast* calls wrap game events in sync
 * messages and send them, and each *AsObservable property filters the gateway's incoming stream
 * down to one message type. Frame-stamped messages carry the local fixed-frame count since the
 * last shot. On receipt, many of them are held by LiveState until the local count reaches that
 * frame or movement has stopped. Sending or receiving a shoot restarts the count, and
 * IsResponsibleForThisTurn decides whether this client acts and logs for the current turn.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class LiveBattleReporter : IDisposable
{
	/// <summary>
	/// Holds liveState, so disposing this SerialDisposable in Dispose disposes the LiveState as
	/// well.
	/// </summary>
	private SerialDisposable fixedUpdatesSinceShotDisposable;
	private LiveState liveState;
	private CompositeDisposable disposables = new CompositeDisposable();

	public LiveBattleReporter()
	{
		fixedUpdatesSinceShotDisposable = new SerialDisposable();
		liveState = new LiveState();
		fixedUpdatesSinceShotDisposable.Disposable = liveState;
	}

	public IObservable<ShootSync> ShootSyncAsObservable
	{
		get
		{
			// Incoming shoots are collected and released at fixed-update ticks where the local
			// shooter is in Shot status, and only the first sync of each released batch is passed
			// on. Passing it on restarts the frame count, so later frame-stamped syncs are
			// measured from this shot.
			return SelectSync<ShootSync>(BattleSyncAsObservable).Buffer(from _ in Observable.EveryFixedUpdate()
			                                                             where SingletonMonoBehaviour<BattleController>.Instance != null
			                                                                                   && SingletonMonoBehaviour<BattleController>.Instance.shooter.shootStatus == ShooterController.ShootStatus.Shot
			                                                             select UniRx.Unit.Default).Select(
				(IList<ShootSync> syncList) => syncList[0]).Do(_ => RestartFixedUpdateSinceShotObservable());
		}
	}
	public IObservable<UnitDamageSync> UnitDamageSyncAsObservable
	{
		get
		{
			// Damage syncs are delayed until the local frame count reaches the sender's frame, or
			// until movement has stopped.
			return SyncToFixedFrame(SelectSync<UnitDamageSync>(BattleSyncAsObservable));
		}
	}

	public IObservable<CastleDamageSync> CastleDamageSyncAsObservable
	{
		get
		{
			return SyncToFixedFrame(SelectSync<CastleDamageSync>(BattleSyncAsObservable));
		}
	}

	public IObservable<GimmickDamageSync> GimmickDamageSyncAsObservable
	{
		get
		{
			return SyncToFixedFrame(SelectSync<GimmickDamageSync>(BattleSyncAsObservable));
		}
	}

	public IObservable<TapStopSync> TapStopSyncAsObservable
	{
		get
		{
			// Besides the frame delay, tap-stop syncs wait for a fixed-update tick where the
			// focused unit is not idle, and only the first sync of each batch passes.
			return SyncToFixedFrame(SelectSync<TapStopSync>(BattleSyncAsObservable)).Buffer(from _ in Observable.EveryFixedUpdate()
			                                                                           where SingletonMonoBehaviour<BattleController>.Instance != null
			                                                                                                     && SingletonMonoBehaviour<BattleController>.Instance.focusedUnit != null
			                                                                                                     && SingletonMonoBehaviour<BattleController>.Instance.focusedUnit.unit.status.isNotIdle
			                                                                           select UniRx.Unit.Default).Select(
				(IList<TapStopSync> syncs) => syncs[0]);
		}
	}

	public IObservable<StopMovingSync> StopMovingSyncAsObservable
	{
		get
		{
			// Same gating as tap-stop: the frame delay, then release on a tick where the focused
			// unit is not idle, first of the batch only.
			return SyncToFixedFrame(SelectSync<StopMovingSync>(BattleSyncAsObservable)).Buffer(from _ in Observable.EveryFixedUpdate()
			                                                                                where SingletonMonoBehaviour<BattleController>.Instance != null
			                                                                                                          && SingletonMonoBehaviour<BattleController>.Instance.focusedUnit != null
			                                                                                                          && SingletonMonoBehaviour<BattleController>.Instance.focusedUnit.unit.status.isNotIdle
			                                                                                select UniRx.Unit.Default).Select(
				(IList<StopMovingSync> syncs) => syncs[0]);
		}
	}

	public IObservable<ForceTurnSync> ForceTurnSyncAsObservable
	{
		get
		{
			// Delivered as soon as it arrives, without the frame delay.
			return SelectSync<ForceTurnSync>(BattleSyncAsObservable);
		}
	}

	public IObservable<DestroyListSync> DestroyListSyncAsObservable
	{
		get
		{
			return SelectSync<DestroyListSync>(BattleSyncAsObservable);
		}
	}
	public IObservable<EmitComboSkillSync> EmitComboSkillSyncAsObservable
	{
		get
		{
			return SyncToFixedFrame(SelectSync<EmitComboSkillSync>(BattleSyncAsObservable));
		}
	}

	public IObservable<ToggleSkillStandbySync> ToggleSkillStandbySyncAsObservable
	{
		get
		{
			return SelectSync<ToggleSkillStandbySync>(BattleSyncAsObservable);
		}
	}

	public IObservable<UnitHealSync> UnitHealSyncAsObservable
	{
		get
		{
			return SyncToFixedFrame(SelectSync<UnitHealSync>(BattleSyncAsObservable));
		}
	}
	public IObservable<CastleHealSync> CastleHealSyncAsObservable
	{
		get
		{
			// Castle heals are not frame-delayed, unlike unit and gimmick heals; the sync carries
			// a timing value instead.
			return SelectSync<CastleHealSync>(BattleSyncAsObservable);
		}
	}

	public IObservable<GimmickHealSync> GimmickHealSyncAsObservable
	{
		get
		{
			return SyncToFixedFrame(SelectSync<GimmickHealSync>(BattleSyncAsObservable));
		}
	}

	public IObservable<ContinueSync> ContinueSyncAsObservable
	{
		get
		{
			return SelectSync<ContinueSync>(BattleSyncAsObservable);
		}
	}

	public IObservable<GameStartSync> GameStartSyncAsObservable
	{
		get
		{
			return SelectSync<GameStartSync>(BattleSyncAsObservable);
		}
	}

	public IObservable<SelectTimeUpSync> SelectTimeUpSyncAsObservable
	{
		get
		{
			return SelectSync<SelectTimeUpSync>(BattleSyncAsObservable);
		}
	}

	public IObservable<CommonTimingSync> CommonTimingSyncAsObservable
	{
		get
		{
			return SelectSync<CommonTimingSync>(BattleSyncAsObservable);
		}
	}
	public IObservable<InterruptSync> InterruptSyncAsObservable
	{
		get
		{
			return SelectSync<InterruptSync>(BattleSyncAsObservable);
		}
	}

	public IObservable<UserLeftSync> UserLeftSyncAsObservable
	{
		get
		{
			return SelectSync<UserLeftSync>(BattleSyncAsObservable);
		}
	}
	public IObservable<AimingSync> AimingSyncAsObservable
	{
		get
		{
			return SelectSync<AimingSync>(BattleSyncAsObservable);
		}
	}

	public IObservable<UniRx.Unit> MultiplayDestroyedAsObservable
	{
		get
		{
			// Comes straight from the gateway rather than from the BattleSync stream.
			return Gateway().OnDestroyedRoomAsObservable;
		}
	}

	public IObservable<RingDestroySync.Data> RingDestroyedAsObservable
	{
		get
		{
			return Gateway().RingDestroyedAsObservable;
		}
	}

	public IObservable<SetUnitHealthSync> SetUnitHealthSyncAsObservable
	{
		get
		{
			return SyncToFixedFrame(SelectSync<SetUnitHealthSync>(BattleSyncAsObservable));
		}
	}

	private IObservable<BattleSync> BattleSyncAsObservable
	{
		get
		{
			// Each access fetches the gateway from the singleton, so reading any property builds a
			// new pipeline.
			return SingletonMonoBehaviour<BattleEventGatewayController>.Instance.Gateway.BattleSyncAsObservable();
		}
	}

	private IObservable<T> SelectSync<T>(IObservable<BattleSync> source) where T : BattleSync.Data
	{
		// Unwraps each BattleSync to its payload and keeps only payloads of type T; other types
		// are dropped.
		return source.Select(bs => bs.data).OfType<BattleSync.Data, T>();
	}

	private IObservable<T> SyncToFixedFrame<T>(IObservable<T> source) where T : LiveSync
	{
		// Delegates to liveState so all delayed streams share one frame counter.
		return liveState.SyncToFixedFrame(source);
	}

	public void BroadcastShoot(ShootSync shootSync)
	{
		// The counter restarts before sending, so syncs broadcast during this shot carry frames
		// counted from it, matching the restart receivers perform in ShootSyncAsObservable.
		RestartFixedUpdateSinceShotObservable();
		this.Broadcast(shootSync);
	}

	private void RestartFixedUpdateSinceShotObservable()
	{
		// Reset puts progress back to Initial, then StartFrameCounting marks Shooting and replaces
		// the counting subscription, so a new shot clears any Stopped state.
		liveState.Reset();
		liveState.StartFrameCounting();
	}

	public void BroadcastUnitDamage(SideAndUnitIndex sideIndex, int baseDamage)
	{
		// Stamped with the local frame count since the shot, which reads -1 before the first shot.
		Broadcast(new UnitDamageSync(liveState.CurrentFrameSinceShot, baseDamage, sideIndex));
	}

	public void BroadcastCastleDamage(int baseDamage, Battle.Side side)
	{
	    Broadcast(new CastleDamageSync(liveState.CurrentFrameSinceShot, baseDamage, side));
	}

	public void BroadcastGimmickDamage(int baseDamage, int targetIndex, SideAndUnitIndex attacker)
	{
		Broadcast(new GimmickDamageSync(liveState.CurrentFrameSinceShot, baseDamage, targetIndex, attacker));
	}

	public void BroadcastTapStop(Vector2 position, float eulerAngleZ)
	{
		Broadcast(new TapStopSync(position, eulerAngleZ, liveState.CurrentFrameSinceShot));
	}

	public void BroadcastStopMoving(Vector2 position, float eulerAngleZ)
	{
		Broadcast(new StopMovingSync(position, eulerAngleZ, liveState.CurrentFrameSinceShot));
	}

	public void ForceSyncTurn(UserModel user, int turn, BattleDataReadable data, ForceTurnSync.Timing timing)
	{
		Broadcast(ForceTurnSync.Create(user, turn, data, timing));
	}

	public void BroadcastDestroyList(UserModel user, BattleDataReadable data)
	{
		Broadcast(DestroyListSync.Create(user, data));
	}

	public void BroadcastEmitComboSkill(SideAndUnitIndex selfIndex, SideAndUnitIndex touchingIndex)
	{
		Broadcast(new EmitComboSkillSync(selfIndex, touchingIndex, liveState.CurrentFrameSinceShot));
	}

	public void BroadcastToggleSkillStandbyToBe(bool standby)
	{
		Broadcast(new ToggleSkillStandbySync(standby));
	}

	public void BroadcastUnitHeal(int heal, SideAndUnitIndex target, bool vitality, bool isCombo)
	{
		Broadcast(new UnitHealSync(target, heal, vitality, isCombo, liveState.CurrentFrameSinceShot));
	}

	public void BroadcastCastleHeal(int amount, Battle.Side side, CastleHealSync.Timing timing, bool showEffect)
	{
		Broadcast(new CastleHealSync(amount, side, timing, showEffect));
	}

	public void BroadcastGimmickHeal(int heal, int targetIndex)
	{
		Broadcast(new GimmickHealSync(heal, liveState.CurrentFrameSinceShot, targetIndex));
	}

	public void BroadcastContinue(ContinueSync.Type type, int freshStartCount, int playerID)
	{
		Broadcast(new ContinueSync(type, freshStartCount, playerID));
	}

	public void BroadcastCommonTimingSync(CommonTimingSync.Kind kind)
	{
		// Tags the timing signal with the local user's id.
		Broadcast(new CommonTimingSync(kind, SingletonMonoBehaviour<GameController>.Instance.user.id));
	}

	public void BroadcastGameStartSync()
	{
		Broadcast(new GameStartSync());
	}

	public void BroadcastSelectTimeUpSync()
	{
		Broadcast(new SelectTimeUpSync());
	}

	public void BroadcastInterrupt(SideAndUnitIndex target, int penalty)
	{
		Broadcast(new InterruptSync(target, penalty));
	}

	public void BroadcastAiming(AimingSync sync)
	{
		Broadcast(sync);
	}

	public void BroadcastSetUnitHealth(UnitController target, UnitHealth health, UnitController taunter)
	{
		var battle = SingletonMonoBehaviour<BattleController>.Instance.battle;

		// Converts target and taunter to raw side-and-unit indexes and serializes the health with
		// the target's side, so the message carries indexes instead of controller references.
		Broadcast(new SetUnitHealthSync(battle.match.GetSideAndUnitRawIndex(target),
			UnitHealth.CreateSeriarizeData(health, target.side),
			battle.match.GetSideAndUnitRawIndex(taunter),
			liveState.CurrentFrameSinceShot
		));
	}

	private void Broadcast(BattleSync.Data sync)
	{
		Gateway().Broadcast(sync);
	}

	private ProductionBattleEventGateway Gateway()
	{
		return SingletonMonoBehaviour<BattleEventGatewayController>.Instance.Gateway;
	}

	public bool IsResponsibleForThisTurn()
	{
		// Checks run in order. Local or auto-local players always own the turn, and remote players
		// never do. Computer turns belong to the game master in multiplay and to this client
		// otherwise. A player matching none of these flags throws UnityException.
		BattleUser currentPlayer = SingletonMonoBehaviour<BattleController>.Instance.battle.currentPlayer;
		if (currentPlayer.isLocalPlayer || currentPlayer.isAutoLocalPlayer)
		{
			return true;
		}
		if (currentPlayer.isRemotePlayer)
		{
			return false;
		}
		if (currentPlayer.isComputer)
		{
			if (IsMultiPlay())
				return SingletonMonoBehaviour<BattleController>.Instance.battle.match.GetLocalPlayer().IsGameMaster();
			return true;
		}
		throw new UnityException();
	}

	public bool IsMultiPlay()
	{
		return SingletonMonoBehaviour<BattleController>.Instance.battle.setting.IsMultiPlay();
	}

	public void Dispose()
	{
		// Disposing the serial disposable disposes the LiveState it holds, which stops frame
		// counting.
		fixedUpdatesSinceShotDisposable.Dispose();
		disposables.Dispose();
	}
}
