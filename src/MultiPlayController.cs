/*
 * Runs a multiplayer session by pairing REST calls (RoomModel and the battle model classes) with a
 * real-time SocketIoManager on the same GameObject. The state field records progress from
 * Disconnected through Connected, JoinedRoom and WaitingMatching to RingSettingBegin and
 * JointedRing. The is* properties and Check* guards read that state to allow or drop every
 * broadcast and battle call. Incoming socket messages enter at OnUpdateRoomOrRingState, go to the
 * room or ring handler, lose echoes of this user's own broadcasts, and reach the game through the
 * public Action fields; battle syncs are queued instead. A node room can be joined only after
 * Connect finishes, and room broadcasts only after that join.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UniRx;
using UnityEngine.Rendering;
using ZaldeTia;

/// <summary>
/// Awake reads this required component into socket, so every socket call in the class depends on
/// Awake having run first.
/// </summary>
[RequireComponent(typeof(SocketIoManager))]
public class MultiPlayController : SingletonMonoBehaviour<MultiPlayController>
{
	//
	// Model
	//
	public enum PlayerType
	{ 
		Invalid = 0,
		Host = 1,
		Guest = 2,
	}

	/// <summary>
	/// CreateAndJoinRoom sends the integer value of this enum to RoomModel.Create through an (int)
	/// cast, so the numbers are part of the request.
	/// </summary>
	public enum Mode
	{
		Invalid = 0,
		VsCpu = 1,
		VsPlayers = 2,
		VsFriend = 3,
	}


	/// <summary>
	/// Both the create path and the join path map a status code of 400 to RoomNotFound and any
	/// other failure to Unknown; no path in this class reports TimeOut.
	/// </summary>
	public enum JoinError
	{
		Unknown = 0,
		RoomNotFound = 1,
		TimeOut = 2,
	}

	/// <summary>
	/// Assignments: WaitConnectionRoutine sets Connected, room creation sets CreatedRoom, a
	/// positive room_id or a cancelled matching sets JoinedRoom, a begin-matching message sets
	/// WaitingMatching, RingBeginSync sets RingSettingBegin, a successful JointRing sets
	/// JointedRing, and Disconnect sets Disconnected. ProcessStart is never assigned here.
	/// </summary>
	public enum State
	{
		Disconnected   = 0,
		ProcessStart   = 1,
		Connected      = 2,
		CreatedRoom    = 3, 
		JoinedRoom     = 4,
		JointedRing    = 5,
		WaitingMatching =6,
		RingSettingBegin =7,
	}

	public class UpdatedMember
	{
		public int   joinId;
		public int   leaveId;
		public int[] memberIds;
	}

	[SerializeField]
	string mstStageId;

	[SerializeField]
	string password;

	/// <summary>
	/// isConnected only tests this value against Disconnected, so CreatedRoom, which is set before
	/// the socket is established, already counts as connected.
	/// </summary>
	[ReadOnlyField]
	[SerializeField]
	State state;

	//
	// Sync with session
	//
	[SerializeField]
	int userId;

	[SerializeField]
	Mode _mode = Mode.VsCpu;
	public Mode currentMode
	{
		get
		{
			return _mode;
		}

		private set
		{
			_mode = value;
		}
	}

	/// <summary>
	/// Only OnMemberChanged reads this, and it drops member updates while the flag is true; the
	/// flag is set from outside the class.
	/// </summary>
	public bool IsApplicationPause { get; set; } = false;

	[SerializeField]
	int currentPartyId;

	//ホスト者かどうか
	[SerializeField]
	bool isHostUser;

	SocketIoManager socket;

	//ルームIDが更新されたタイミング
	[SerializeField]
	int _room_id;
	/// <summary>
	/// Setting a positive id also moves state to JoinedRoom. Setting 0 leaves state as it is, so
	/// every caller that clears the id also reaches Disconnect.
	/// </summary>
	public int room_id
	{
		get
		{
			return _room_id;
		}

		private set
		{
			_room_id = value;

			if(_room_id > 0) { 
				state = State.JoinedRoom;
			}
		}
	}

	/// <summary>
	/// Comes from the node join response in __JoinRoom; every room broadcast is sent on this
	/// channel.
	/// </summary>
	[SerializeField]
	string _roomChannel;
	public string roomChannel
	{
		get
		{
			return _roomChannel;
		}

		private set
		{
			_roomChannel = value;
		}
	}

	/// <summary>
	/// ringChannel, ring_id and node_id are filled only from a RingBeginSync and are cleared by
	/// LeaveRoomTimeOut.
	/// </summary>
	[SerializeField]
	string _ringChannel;
	public string ringChannel
	{
		get
		{
			return _ringChannel;
		}

		private set
		{
			_ringChannel = value;
		}
	}

	[SerializeField]
	string _ring_id;
	public string ring_id
	{
		get
		{
			return _ring_id;
		}

		private set
		{
			_ring_id = value;
		}
	}

	[SerializeField]
	string _node_id;
	public string node_id
	{
		get
		{
			return _node_id;
		}

		private set
		{
			_node_id = value;
		}
	}

	//ゲームへの通知系ペイロード
	public Action<RoomMembers>            onCreateAndJoinRoom;
	public Action<RoomMembers>            onJoinRoom;
	public Action                         onLeaveRoomOwn;
	public Action<MemberChangeSync.Data>  onUpdateRoomMember;
	public Action                         onBeginWaitingMatching;  // マッチング開始通知
	public Action<string, bool>           onCanceledWaitingMatching;  // マッチング待ちキャンセル通知(パーティーシリアライズデータ、キャンセルビットで受け取る)
	public Action<RoomStageBattleModel>   onBeginVsCpuBattle;
	public Action                         onBeginVsCpuBattleFail;
	public Action<RoomRingBattleModel, SocketIoManager.PlayersInRingModel> onBeginVsPlayersBattle;
	/// <summary>
	/// Fires in two places: after this client joins the ring in friend mode, and when another
	/// player's RingFriendBattleStartSync arrives.
	/// </summary>
	public Action<RoomFriendBattleModel, SocketIoManager.PlayersInRingModel> onBeginVsFriendBattle;
	public Action<int, bool>              onPreparedUesr;
	public Action<RoomPreparedUserSync.Data> onPreparedUsersSync;  // 背景Push通知で用いる
	public Action<string, RoomFriendBattleModel> onUpdatePartySync;  // ソケット再接続Reを用いて、最新の状態の取得
	public Action                         onDestroyedRoom;  // 部屋が解散された通知
	public Action<bool, Vector3>          onRecvShoot;
	public Action<bool, StageProgressData.SharedData> onRecvForceTurnSync;


	/// <summary>
	/// Needs both a live connection and a positive room_id, so after Disconnect this returns false
	/// even if room_id has not been reset yet.
	/// </summary>
	public bool isJoinedRoom
	{
		get
		{
			if(!isConnected) { 
				return false;
			}
			return ((room_id > 0));
		}
	}

	public bool isJointedRing
	{
		get
		{
			if(!isConnected) { 
				return false;
			}
			return (state == State.JointedRing);
		}
	}

	/// <summary>
	/// In VsCpu mode a battle counts as begun once a stage battle model is held (from a received
	/// start sync, Restart, Continue or Retire); in other modes it is the same as being in the
	/// ring.
	/// </summary>
	public bool isBeginedBattle
	{
		get
		{
			if(currentMode == Mode.VsCpu) {
				return stageBattleModel != null;
			}

			return isJointedRing;
		}
	}

	/// <summary>
	/// The room handler acts on Destroyed and Updated messages only in these states. Once state has
	/// moved to RingSettingBegin or back to Connected, room teardown and update messages are
	/// ignored.
	/// </summary>
	public bool canAcceptRoomStateChange
	{
		get
		{
			switch(state) {
				case State.JoinedRoom: //ルームIDが各メンバーにプッシュ通知されたタイミング
				case State.JointedRing:
				case State.WaitingMatching:  // マッチング待ち（募集状態はマッチング待ちにカウント）
					return true;
				default:
					return false;
			}
		}
	}

	//このモードのときは通信を行わない （ゲーム外でのルーム作成等など）
	// socket? に接続されているかどうか
	public bool isConnected
	{
		get
		{
			return !(state == State.Disconnected);
		}
	}

	public bool isWaitingMatching
	{
		get
		{
			if(!isConnected) { 
				return false;
			}
			return state == State.WaitingMatching;
		}
	}

	/// <summary>
	/// Every room broadcast method here follows the same pattern: a Check* guard (which logs and
	/// drops the call), then a sync object whose data goes out on roomChannel.
	/// </summary>
	public void PreparedBroadcastInRoom(int userId, bool isPrepared)
	{
		if(!CheckJoinedRoom()) { 
			return;
		}
			
		var p = new RoomSwitchPrepareSync();
		p.data.isPrepared = isPrepared;
		p.data.fromPlayer = userId;
		socket.BroadcastInRoom(this.roomChannel, p.data);
	}

	// 準備状態のユーザ情報リスト取得（背景Pushによる端末通信分断時の通知）
	public void PreparedUserSyncBroadcastInRoom(int[] preparedUserIDs, int fromPlayerID)
	{
		if(!CheckJoinedRoom()) { 
			return;
		}

		var p = new RoomPreparedUserSync(preparedUserIDs, fromPlayerID);
		socket.BroadcastInRoom(this.roomChannel, p.data);
	}

	// パーティーリストの更新
	public void UpdatePartySyncBroadcastInRoom(string serializedParty, int fromPlayerID)
	{
		if(!CheckJoinedRoom()) { 
			return;
		}
			
		var p = new RoomUpdatedPartySync(serializedParty, fromPlayerID);
		socket.BroadcastInRoom(this.roomChannel, p.data);
	}

	// マッチング通知
	private void BeginMatchingBroadcastInRoom(int userId)
	{  
		// マッチング中はすでにルームに入っているため、外す
		if (state == State.RingSettingBegin ||
			state == State.JointedRing ||
			!CheckJoinedRoom()) {
			return;
		}

		// Called only from the conflict callback of BeginBattle_VsMultiPlayers. Receivers move to
		// WaitingMatching and fire onBeginWaitingMatching.
		var p = new RoomBeginMatchingSync();
		p.data.isBeginMatching = true;
		socket.BroadcastInRoom(this.roomChannel, p.data);
	}

	public void CancelWaitingMatchingSyncBroadcastInRoom(string serializedParty, int fromPlayerId, bool isTimeout)
	{
		if(state == State.WaitingMatching || !CheckJoinedRoom()) { 
			return;
		}

		// Receivers other than the sender return to JoinedRoom and get the serialized party and
		// the timeout flag through onCanceledWaitingMatching.
		var p = new RoomWaitingMatchingCanceledSync(serializedParty, fromPlayerId, isTimeout);
		socket.BroadcastInRoom(this.roomChannel, p.data);
	}

	private void BeginVsCpuBroadcastInRoom(int userId, RoomStageBattleModel stageBattleModel)
	{
		if(!CheckJoinedRoom()) { 
			return;
		}

		// Receivers store the attached stage battle model in stageBattleModel. In VsCpu mode that
		// makes isBeginedBattle true, which the battle broadcasts require.
		var p = new RoomBeginVsCpuSync();
		p.data.isVsCpuStart = true;
		p.data.fromPlayer = userId;
		p.data.stageBattleModel = stageBattleModel;
		socket.BroadcastInRoom(this.roomChannel, p.data);
	}

	public void BeginVsCpuFailBroadcastInRoom(int userId)
	{
		if(!CheckJoinedRoom()) { 
			return;
		}

		var p = new RoomBeginVsCpuFailSync();
		p.data.isVsCpuFail = true;
		p.data.fromPlayer = userId;
		socket.BroadcastInRoom(this.roomChannel, p.data);
	}

	/// <summary>
	/// Needs both room membership and a begun battle, so in VsCpu mode nothing is sent until a
	/// stage battle model has been received or set.
	/// </summary>
	public void BroadcastInRoomBattle(BattleSync.Data payload)
	{
		if(!CheckJoinedRoom()) { 
			return;
		}

		if(!CheckBeginedBattle()) { 
			return;
		}

		socket.BroadcastInRoom(this.roomChannel, payload);
	}

	/// <summary>
	/// The ring counterpart of the room version: it needs the JointedRing state and sends on
	/// ringChannel through BroadcastInRing.
	/// </summary>
	public void BroadcastInRingBattle(BattleSync.Data payload)
	{
		if(!CheckJointedRing()) { 
			return;
		}

		if(!CheckBeginedBattle()) { 
			return;
		}

		socket.BroadcastInRing(this.ringChannel, payload);
	}

	public void PreparedBroadcastInRing(int userId, bool isPrepared)
	{
		if(!CheckJointedRing()) { 
			return;
		}

		if(!CheckBeginedBattle()) { 
			return;
		}
			
		var p = new RoomSwitchPrepareSync();
		p.data.isPrepared = isPrepared;
		p.data.fromPlayer = userId;
		socket.BroadcastInRing(this.ringChannel, p.data);
	}

	// パーティーリストの更新
	public void UpdatePartySyncBroadcastInRing(string serializedParty, RoomFriendBattleModel roomFriendBattle, int fromPlayerID)
	{
		if(!CheckJoinedRoom()) { 
			return;
		}

		if(!CheckBeginedBattle()) { 
			return;
		}
			
		var p = new RingUpdatedPartySync(serializedParty, roomFriendBattle, fromPlayerID);
		socket.BroadcastInRing(this.ringChannel, p.data);
	}

	public void FriendBattleHostStart(RoomFriendBattleModel roomFriendBattle, SocketIoManager.PlayersInRingModel players, int fromPlayerId)
	{
		if(!CheckJoinedRoom()) { 
			return;
		}

		if(!CheckBeginedBattle()) { 
			return;
		}

		// Receivers other than the sender fire onBeginVsFriendBattle with the model and player
		// list carried in this message.
		var p = new RingFriendBattleStartSync(roomFriendBattle, players, fromPlayerId);
		socket.BroadcastInRing(this.ringChannel, p.data);
	}


	protected override void Awake()
	{
		// Runs the base singleton setup first, then caches the required SocketIoManager.
		base.Awake();
		socket = gameObject.GetComponent<SocketIoManager>();
	}

	void Start()
	{
	}


	/// <summary>
	/// These three models hold the server's battle state for each mode. ResetBeginBattleRes clears
	/// all three before each host Begin call, and RingBeginSync fills the ring and friend models.
	/// </summary>
	RoomStageBattleModel stageBattleModel { get; set; }

	RoomRingBattleModel ringBattleModel { get; set; }

	RoomFriendBattleModel friendBattleModel { get; set; }

	static Action<RoomRingBattleModel> OnBeginVsPlayersBattleContinue;
	static Action<RoomFriendBattleModel> OnBeginVsFriendBattleContinue;

	//
	//ガード節
	//
	bool CheckJoinedRoom()
	{
		if(!isJoinedRoom) { 
			Debug.LogError("Should join room.");
		}
		return isJoinedRoom;
	}
	bool CheckJointedRing()
	{
		if(!isJointedRing) { 
			Debug.LogError("Should joint ring.");
		}
		return isJointedRing;
	}

	bool CheckBeginedBattle()
	{
		if(!isBeginedBattle) { 
			Debug.LogError("Should begin battle.");
		}
		return isBeginedBattle;
	}

	bool CheckCurrentMode(Mode mode)
	{
		var r = (currentMode == mode);
		if(!r) { 
			Debug.LogError("Shoud use MultiPlay.Mode as " + currentMode.ToString());
		}
		return r;
	}

	bool CheckIsHostUser()
	{
		if(!isHostUser) { 
			Debug.LogError("Shoud be host user.");
		}
		return isHostUser;
	}

	//
	// Connect (Join, Matching) to room
	// RoomModelを介して新規に部屋作成/参加となった場合は通信の確率を行う
	//

	void Connect(int userId, string node_id, Action onInitialized = null)
	{
		this.userId = userId;

		//コネクト前に受信時コールバックを登録しておく
		socket.Initialize(userId, node_id, OnUpdateRoomOrRingState);

		socket.Authenticate(() => {
			
			StartCoroutine( WaitConnectionRoutine(onInitialized) );
		});
	}


	/// <summary>
	/// Checks IsEstablished once per frame with no frame limit. state becomes Connected, and
	/// onInitialized runs, only after that check passes.
	/// </summary>
	IEnumerator WaitConnectionRoutine(Action onInitialized = null)
	{
		socket.Connect();

		//コネクト完了まで待機
		while(!socket.IsEstablished) {
			yield return 0;
		}

		state = State.Connected;
		if(onInitialized != null) {
			onInitialized();
		}
		Debug.Log("Socket initialize completed");
	}

	/// <summary>
	/// Setting Disconnected at once makes isConnected, isJoinedRoom and isJointedRing false,
	/// whatever room_id and the channels still hold.
	/// </summary>
	public void Disconnect()
	{
		socket.Close();
		state = State.Disconnected;
	}

	/// <summary>
	/// Each subscriber gets every incoming sync after the room or ring handler has processed it,
	/// including syncs with the Invalid model name.
	/// </summary>
	public IObservable<NodeSync> OnUpdateRoomOrRingStateAsObservable()
	{
		return Observable.FromEvent<NodeSync>(h => onUpdateRoomOrRingState += h, h => onUpdateRoomOrRingState -= h);
	}

	Action<NodeSync> onUpdateRoomOrRingState;


	// ルームモデル更新専用のコールバック
	void OnUpdateRoomOrRingState(NodeSync sync)
	{
		// ソースに応じたハンドリング
		switch(sync.modelName) { 
		case NodeSync.ModelName.Room:
			OnUpdateRoomState(sync);
			break;
		case NodeSync.ModelName.Ring:
			OnUpdateRingState(sync);
			break;
		case NodeSync.ModelName.Invalid:
		default:
			break;
		}
	
		if(onUpdateRoomOrRingState != null) {
			onUpdateRoomOrRingState(sync);
		}
	}

	/// <summary>
	/// Played messages are told apart by their runtime type, and a remote copy of this user's own
	/// message is dropped. Destroyed disconnects, and Updated forwards member changes.
	/// </summary>
	void OnUpdateRingState(NodeSync nodeSync)
	{
		switch(nodeSync.state) {
		case NodeSync.State.Played:
			if(nodeSync is BattleSync) {
			        var battleSync = nodeSync as BattleSync;
				// Battle ownership is checked against the GameController user id, not against the
				// userId field that the other filters use.
				var userId = SingletonMonoBehaviour<GameController>.Instance.user.id;
				if(nodeSync.fromRemote && battleSync.data.IsOwner(userId)) { 
					return; //耐久の影響や、エネミーの発射を除いて受け取らない
				}
				OnUpdateBattle(battleSync);
			}
			else if(nodeSync is RoomSwitchPrepareSync) {
				OnPreparedUser(nodeSync);
			} else if(nodeSync is RingUpdatedPartySync) {
				var ringUpdatedPartySync = nodeSync as RingUpdatedPartySync;
				if(nodeSync.fromRemote && ringUpdatedPartySync.data.fromPlayer == this.userId) { 
					return; //最初からUDPで情報は来ているのでそっちの値を採用する
				}

				if(onUpdatePartySync != null) {
					onUpdatePartySync(ringUpdatedPartySync.data.serializedParty, ringUpdatedPartySync.data.roomFriendBattle);
				}
			} 
			else if(nodeSync is RingFriendBattleStartSync) {
				var ringFriendBattleStartSync = nodeSync as RingFriendBattleStartSync;
				if(nodeSync.fromRemote && ringFriendBattleStartSync.data.fromPlayerId == this.userId) { 
					return; //自分のブロードキャストを無視する
				}

				if(onBeginVsFriendBattle != null) {
					onBeginVsFriendBattle(ringFriendBattleStartSync.data.roomFriendBattle, ringFriendBattleStartSync.data.friendBattlePlayers);
				}
			}
			else {
				Debug.LogError("Undefined case.");
			}
			break;
		case NodeSync.State.Destroyed:
			if(nodeSync is RingDestroySync) { 
				// onDestroyedRoom is raised only in VsFriend mode, but a RingDestroySync
				// disconnects in every mode.
				if(onDestroyedRoom != null && currentMode == MultiPlayController.Mode.VsFriend) { 
					onDestroyedRoom();
				}
				//部屋が削除されたので強制切断
				this.Disconnect();
			}
			break;

		case NodeSync.State.Started:
			break;
		case NodeSync.State.Updated:
			if(nodeSync is MemberChangeSync) { 
				var memberChangeSync = nodeSync as MemberChangeSync;
				OnMemberChanged(memberChangeSync);
			}
			break;
		default:
			Debug.LogError("socket : Invalid room sync state.");
			return;
		}
	}


	void OnUpdateRoomState(NodeSync nodeSync)
	{
		switch(nodeSync.state) {
		case NodeSync.State.Destroyed:
			//マッチング終了等で通信モードが切り替わっている場合は未処理
			if(!canAcceptRoomStateChange) { 
				return;
			}

			if(nodeSync is RoomDestroySync) { 
				this.Disconnect();
				room_id = 0;

				if(onDestroyedRoom != null) { 
					onDestroyedRoom();
				}
			}
			break;
		case NodeSync.State.Updated:
			//マッチング終了等で通信モードが切り替わっている場合は未処理
			if(!canAcceptRoomStateChange) { 
				return;
			}

			// The room Updated case either hands the session over to a ring (RingBeginSync) or
			// forwards member changes.
			if(nodeSync is RingBeginSync) { 
				//マッチング完了のタイミングで、マルチ招集ホストのみが受け取る
				var ringBeginSync = nodeSync as RingBeginSync;
				this.state = State.RingSettingBegin;

				Debug.Log(" Get the ring channel!! :  " + ringBeginSync.data.channel);
				ringChannel = ringBeginSync.data.channel;
				ring_id = ringBeginSync.data.ring_id;
				node_id = ringBeginSync.data.node_id;
				ringBattleModel = ringBeginSync.data.room_ring_battle;

				// The shared ring fields from the message are copied into whichever of the ring or
				// friend models came with it; a model that came as null stays null.
				if(ringBattleModel != null) { 
					ringBattleModel.user = ringBeginSync.data.friend_requests;
					ringBattleModel.room_characters = ringBeginSync.data.joined_user_characters;
					ringBattleModel.host = ringBeginSync.data.host;
					ringBattleModel.party = ringBeginSync.data.party;
					ringBattleModel.ranking = ringBeginSync.data.ranking;
					ringBattleModel.mstRing = ringBeginSync.data.mst_ring;
					ringBattleModel.mstRingGimmickIds = ringBeginSync.data.mst_ring_gimmick_ids;
				}

				friendBattleModel = ringBeginSync.data.room_friend_battle;
				if(friendBattleModel != null) { 
					friendBattleModel.user = ringBeginSync.data.friend_requests;
					friendBattleModel.room_characters = ringBeginSync.data.joined_user_characters;
					friendBattleModel.host = ringBeginSync.data.host;
					friendBattleModel.party = ringBeginSync.data.party;
					friendBattleModel.ranking = ringBeginSync.data.ranking;
					friendBattleModel.mstRing = ringBeginSync.data.mst_ring;
					friendBattleModel.mstRingGimmickIds = ringBeginSync.data.mst_ring_gimmick_ids;
				}

				//グループに入る
				LeaveNodeRoom((SocketIoManager.NodeRoomRes entryState) => {
				Connect(userId, node_id, () => {

						Debug.Log("Try ring joint");
						socket.JointRing(ring_id, (SocketIoManager.NodeRoomRes entryState2) => {
							state = State.JointedRing;
								Debug.Log ("Successful ring joint");
							// Only VsPlayers and VsFriend have a begin callback here; in any other
							// mode the ring is joined but only an error is logged.
							switch(currentMode) { 
							case Mode.VsPlayers:
								if(onBeginVsPlayersBattle != null) {
									onBeginVsPlayersBattle(ringBattleModel, entryState2.body.players);
								}
								break;
							case Mode.VsFriend:
								if(onBeginVsFriendBattle != null) {
									onBeginVsFriendBattle(friendBattleModel, entryState2.body.players);
								}
								break;
							default:
								Debug.LogError("Invalid sequence.");
								break;
							}

						});
					});
				});
			} else if( nodeSync is MemberChangeSync) { 
				var memberChangeSync = nodeSync as MemberChangeSync;
				OnMemberChanged(memberChangeSync);
			}
			break;
		case NodeSync.State.Played:
			// バトル用同期コールバック
			if(nodeSync is RoomSwitchPrepareSync) {
				OnPreparedUser(nodeSync);

			} else if(nodeSync is RoomPreparedUserSync) {
				var roomPreparedUsersSync = nodeSync as RoomPreparedUserSync;
				if(nodeSync.fromRemote && roomPreparedUsersSync.data.fromPlayer == this.userId) { 
					return; //自分のブロードキャストを無視する
				}

				if(onPreparedUsersSync != null) {
					onPreparedUsersSync(roomPreparedUsersSync.data);
				}
			
			} else if(nodeSync is RoomUpdatedPartySync) {
				OnUpdatedPartySync(nodeSync);

			} else if(nodeSync is RoomBeginVsCpuSync) {
				var roomBeginVsCpuSync = nodeSync as RoomBeginVsCpuSync;
				if(nodeSync.fromRemote && roomBeginVsCpuSync.data.fromPlayer == this.userId) { 
					return; //同上
				}

				stageBattleModel = roomBeginVsCpuSync.data.stageBattleModel;
				if(this.onBeginVsCpuBattle != null) {
					this.onBeginVsCpuBattle(stageBattleModel);
				}
				
			} else if(nodeSync is RoomBeginVsCpuFailSync) {
				var roomBeginVsCpuFailSync = nodeSync as RoomBeginVsCpuFailSync;
				if(nodeSync.fromRemote && roomBeginVsCpuFailSync.data.fromPlayer == this.userId) { 
					return; //同上
				}

				if(this.onBeginVsCpuBattleFail != null) {
					this.onBeginVsCpuBattleFail();
				}

			} else if(nodeSync is RoomBeginMatchingSync) {
				var roomBeginMatchingSync = nodeSync as RoomBeginMatchingSync;
				// A message with isBeginMatching false is accepted but changes nothing.
				if(roomBeginMatchingSync.data.isBeginMatching) {
					// マッチング中状態
					state = State.WaitingMatching;

					// マッチング開始通知
					if (onBeginWaitingMatching != null) {
						onBeginWaitingMatching();
					}
				}
			} else if(nodeSync is RoomWaitingMatchingCanceledSync) {
				var roomPartyUpdateSerializeSync = nodeSync as RoomWaitingMatchingCanceledSync;
				if(nodeSync.fromRemote && roomPartyUpdateSerializeSync.data.fromPlayerID == this.userId) { 
					return; //同上
				}

				// Resetting to JoinedRoom makes room Destroyed and Updated messages acceptable
				// again through canAcceptRoomStateChange.
				state = State.JoinedRoom;

				// マッチング再起動キャンセル通知
				if (onCanceledWaitingMatching != null) {
					onCanceledWaitingMatching(roomPartyUpdateSerializeSync.data.serializedRoomParty, roomPartyUpdateSerializeSync.data.isWaitingTimeoutMatchingCanceled);
				}
			} else if(nodeSync is BattleSync) {
				var bSync = nodeSync as BattleSync;
				OnUpdateBattle(bSync);
			}
			break;
		default:
			Debug.LogError("socket : Invalid room sync state.");
			return;
		}
		
	}

	/// <summary>
	/// A positive leave id is first reported to the server with MissedRoom. The sync data is
	/// forwarded to onUpdateRoomMember whether that report succeeds or fails. A leave id of 0 (for
	/// example, a join-only update) is forwarded at once.
	/// </summary>
	void OnMemberChanged(MemberChangeSync sync)
	{
		//戦闘中はルーム状態を変更しない
		if (IsApplicationPause) {
			return;
		}

		var missedId = sync.data.leave;
		if (missedId > 0) {
			RoomModel.MissedRoom(room_id, missedId, (RoomMembers members) => {
				Debug.Log ("report missed user rails : " + members.ToString ());
				if (onUpdateRoomMember != null) {
					onUpdateRoomMember(sync.data);
				}
			
			}, () => {
				Debug.Log ("report missed res : already user leaved.");
				if (onUpdateRoomMember != null) {
					onUpdateRoomMember(sync.data);
				}
			});
		} else {
			if (onUpdateRoomMember != null) {
				onUpdateRoomMember(sync.data);
			}
		}
	
	
	}

	void OnPreparedUser(NodeSync nodeSync)
	{
		// This cast is applied to whatever message is passed in; both callers pass it only a
		// RoomSwitchPrepareSync.
		var roomSwitchPrepareSync = nodeSync as RoomSwitchPrepareSync;
		if(nodeSync.fromRemote && roomSwitchPrepareSync.data.fromPlayer == this.userId) { 
			return; //自分のブロードキャストを無視する
		}

		if(onPreparedUesr != null) {
			onPreparedUesr(roomSwitchPrepareSync.data.fromPlayer, roomSwitchPrepareSync.data.isPrepared);
		}
	}

	void OnUpdatedPartySync(NodeSync nodeSync)
	{
		var roomUpdatedPartySync = nodeSync as RoomUpdatedPartySync;
		if(nodeSync.fromRemote && roomUpdatedPartySync.data.fromPlayer == this.userId) { 
			return; //自分のブロードキャストを無視する
		}
			
		if(onUpdatePartySync != null) {
			// A room-level party update carries no friend battle model, so the second argument is
			// null. The ring-level RingUpdatedPartySync supplies one.
			onUpdatePartySync(roomUpdatedPartySync.data.serializedParty, null);
		}
	}

	/// <summary>
	/// Battle syncs from both room and ring are queued here rather than handled when they arrive.
	/// </summary>
	void OnUpdateBattle(BattleSync battleSync)
	{
		battleQueue.Enqueue(battleSync);
	}

	Queue<BattleSync> battleQueue = new Queue<BattleSync>();

	//
	// RoomModel wrapper methods
	//

	public void ShowRoomList(Mode mode, string password, Action<RoomItemModel[]> onSuccess = null, Action<HTTP> onError = null)
	{
		RoomModel.ShowRooms(mode, password, onSuccess, onError);
	}

	/// <summary>
	/// Order: REST create, state CreatedRoom, connect the socket on the node derived from the room
	/// id, then _JoinRoom (REST join, then node join). Only after that are isHostUser and
	/// currentMode set and onCreateAndJoinRoom fired. Create and join HTTP failures are both mapped
	/// to JoinError.
	/// </summary>
	public void CreateAndJoinRoom(Mode mode, int userId, int partyID, int? mstStageId, 
		string password = null,
		UserCharacterModel helper = null,
		Action<JoinError> onError = null)
	{
		if(isJoinedRoom) { 
			Debug.LogError("Already joined room.");
			return;
		}

		Debug.Log ("mp : try create room ");


		//ルーム作成はAPIのみで行う
		currentPartyId = partyID;

		RoomModel.Create(
			(int)mode,
			mstStageId, 
			password, 
			helper,
			(RoomModel room) => {
				Debug.Log ("mp : create room : " + room.ToString ());
				state = MultiPlayController.State.CreatedRoom;

				var n_id = SocketIoManager.RoomIdToNodeId(room.id);

				Connect(userId, n_id, () => {
					Debug.Log ("mp : sock connect successful.");

					_JoinRoom(mode, userId, room.id, (RoomMembers members) => {
                        isHostUser = true;
                        currentMode = mode;

						if(onCreateAndJoinRoom != null) {
							onCreateAndJoinRoom(members);
						}
					}, (HTTP http) => {
					   	var e = MultiPlayController.JoinError.Unknown;
					   	// A 400 from the API is reported as RoomNotFound and any other status as
					   	// Unknown. http.response may be null on this path, so it is checked first.
					   	if(http.response != null && http.response.StatusCode == 400) { 
							e = MultiPlayController.JoinError.RoomNotFound;
					   	}

					   	if (onError != null) {
							onError(e);
					   	}
					});
				});
			}, 
			(HTTP http) => {
				var e = MultiPlayController.JoinError.Unknown;
				if(http.response != null && http.response.StatusCode == 400) { 
					e = MultiPlayController.JoinError.RoomNotFound;
				}
				if (onError != null) {
					onError(e);
				}
			}
		);
	}

	/// <summary>
	/// Joins an existing room as a guest. If the node rejects the join, the client disconnects,
	/// asks the server to close the room, and reports an error mapped from the node's status code
	/// once CloseRoom succeeds.
	/// </summary>
	public void JoinRoom(Mode mode, int userId, int partyID, int roomId, 
		Action<JoinError> onError = null
	)
	{

		if(isJoinedRoom) { 
			Debug.LogError("Already joined room.");
			return;
		}

		currentPartyId = partyID;
		_JoinRoom(mode, userId, roomId, (RoomMembers members) => {
                isHostUser = false;
			if(onJoinRoom != null) {
				onJoinRoom(members);
			}

		}, (HTTP http) => {
		   var e = MultiPlayController.JoinError.Unknown;
           if (http.response != null && http.response.StatusCode == 400) { 
				e = MultiPlayController.JoinError.RoomNotFound;
		   }

		   if (onError != null) {
				onError(e);
		   }
		}, (int statusCode) => {

			//ノード側に存在しない場合は playSequenceId: 5560 の状態なので
			//切断しつつ id を破棄
			Disconnect();
			RoomModel.CloseRoom(roomId, () => {

				var e = MultiPlayController.JoinError.Unknown;
				if(statusCode == 400) { 
					e = MultiPlayController.JoinError.RoomNotFound;
				}

				if (onError != null) {
					onError(e);
				}

			}, (HTTP responce) => {
				
			});
		});
	}

	/// <summary>
	/// When disconnected, connects first to the node derived from roomId and sets currentMode after
	/// a successful join. When already connected, it joins the room channel directly and leaves
	/// currentMode as it was.
	/// </summary>
	void _JoinRoom(Mode mode, int userId, int roomId, 
		Action<RoomMembers> onJoinRoom, 
		Action<HTTP> onError = null,
		Action<int> onNodeError = null)
	{
		//現在非接続状態
		if(!isConnected) { 

				var node_id = SocketIoManager.RoomIdToNodeId(roomId);
			
				Connect(userId, node_id, () => {
					__JoinRoom(userId, roomId, (RoomMembers members) => {
						currentMode = mode;

						if(onJoinRoom != null) {
							onJoinRoom(members);
						}
					}, onError, onNodeError);
				});
			}
		else { 
			//接続済みの場合は対象のルームのチャンネルに参加する
			__JoinRoom(userId, roomId, (RoomMembers members) => {
				if(onJoinRoom != null) {
					onJoinRoom(members);
				}
			}, onError, onNodeError);
		}
	}

	/// <summary>
	/// The REST join comes first, then the node join. roomChannel is set before room_id, so by the
	/// time state moves to JoinedRoom the channel for broadcasts is already in place.
	/// </summary>
	void __JoinRoom(int userId, int roomId, 
		Action<RoomMembers> onJoinRoom = null,
		Action<HTTP> onError = null,
		Action<int> onNodeError = null
	)
	{
		Debug.Log ("mp : will rails join : " + roomId);
		RoomModel.JoinRoom(
			roomId, 
            currentPartyId,
			(RoomMembers members) => {
			Debug.Log (" mp : will join node room :" + members.ToString ());

			socket.JoinRoom(roomId, (SocketIoManager.NodeRoomRes res) => {
				roomChannel = res.body.channel;
				room_id = roomId;
				Debug.Log ("mp : joined : " + members.ToString ());

				if(onJoinRoom != null) {
					onJoinRoom(members);
				}					
			}, (int statusCode) => {
				if(onNodeError != null) {
					onNodeError(statusCode);
				}
			});
		}, onError);
	}

	/// <summary>
	/// REST leave, then node leave. room_id and roomChannel are cleared before onLeaveRoomOwn runs,
	/// and LeaveNodeRoom disconnects after that. A REST failure has no handler, so the local state
	/// is kept.
	/// </summary>
	public void LeaveRoom()
	{
		if(!CheckJoinedRoom()) { 
			return;
		}

		Debug.Log(" will leave rails room");
		RoomModel.LeaveRoom(room_id, (RoomMembers text) => {
			Debug.Log("leave rails room successful : " + text);

			LeaveNodeRoom((SocketIoManager.NodeRoomRes entryState) => {
				room_id = 0;
				roomChannel = null;

				if(onLeaveRoomOwn != null) {
					onLeaveRoomOwn();
				}
			});

		}, null);
	}


	// マッチング待機キャンセルルーム
	public void CancelWaitingMatchingRoom(Action<RoomMembers> onSuccess, Action<HTTP> onError)
	{
		if (!isWaitingMatching) {
			return;
		}

		// Runs only in WaitingMatching. On success, onSuccess runs before state is reset to
		// JoinedRoom, so that callback still sees WaitingMatching.
		RoomModel.CancelWaitingMatchingRoom(_room_id, 
			                                (RoomMembers roomMembers) => {
			if (onSuccess != null) {
				onSuccess(roomMembers);
			}
			// マルチプレイ状態のリセット
			state = MultiPlayController.State.JoinedRoom;
		}, 
			                                (HTTP error) => {
			if (onError != null) {
				onError(error);
			}
		});
	}

	// マルチプレイ終了処理（通信タイムアウト処理用）
	// 切断モードに戻し、idをリセットする
	public void LeaveRoomTimeOut()
	{
		// The guard depends on the mode: VsCpu and VsPlayers need a joined room, and VsFriend
		// needs a joined ring. Mode.Invalid passes with no guard.
		if(currentMode == Mode.VsCpu || currentMode == Mode.VsPlayers) { 
			if(!CheckJoinedRoom()) { 
				return;
			}
		}
		if(currentMode == Mode.VsFriend) { 
			if(!CheckJointedRing()) { 
				return;
			}
		}

		//initedStageModelは必要
		this.room_id = 0;
		this.ring_id = null;

		this.roomChannel = null;
		this.ringChannel = null;
		this.node_id = null;
		this.Disconnect();
	}

	/// <summary>
	/// The callback runs before Disconnect, so code inside it still sees a connected state and the
	/// current channel values.
	/// </summary>
	void LeaveNodeRoom(Action<SocketIoManager.NodeRoomRes> onLeaveRoomOwn = null)
	{
		socket.LeaveRoom((SocketIoManager.NodeRoomRes entryState) => {
			Debug.Log("leave node room successful : " + entryState.ToString());

			if(onLeaveRoomOwn != null) {
				onLeaveRoomOwn(entryState);
			}

			this.Disconnect();
		});
	}
		
	//
	// バトル開始（コイン消費）、全滅復活でのバトル再開（参加上限の兼ね合いで無料）、ギブアップ終了、略正規終了を行います
	//
	void ResetBeginBattleRes()
	{
		this.stageBattleModel = null;
		this.ringBattleModel  = null;
		this.friendBattleModel = null;
	}

	/// <summary>
	/// Host-only, VsCpu mode, inside a room. The server's new battle model is filled with the given
	/// users, characters, castle HP and spawn positions: slots 1 to 3 from the party's characters
	/// and slot 4 from the helper. It is then broadcast to the room rather than stored here.
	/// </summary>
	public void BeginBattle_VsCpu(int mstStageId, 
		RoomSlotModel.User[] users,
		UserCharacterModel[] characters,
		int castleHP,
		UserPartyModel party,
		Action<HTTP> onError = null
	)
	{
		if(!CheckJoinedRoom()) { 
			return;
		}

		if(!CheckCurrentMode(Mode.VsCpu)) { 
			return;
		}

		if(!CheckIsHostUser()) { 
			return;
		}

		ResetBeginBattleRes();

		RoomStageBattleModel.Begin(room_id, mstStageId, (RoomStageBattleModel battleModel) => {
			battleModel.users = users;
			battleModel.characters = characters;
			battleModel.mstStageID = mstStageId;
			battleModel.castleHP = castleHP;
			battleModel.spownPos1X = party.character1_position_x;
			battleModel.spownPos1Y = party.character1_position_y;
			battleModel.spownPos2X = party.character2_position_x;
			battleModel.spownPos2Y = party.character2_position_y;
			battleModel.spownPos3X = party.character3_position_x;
			battleModel.spownPos3Y = party.character3_position_y;
			battleModel.spownPos4X = party.helper_character_position_x;
			battleModel.spownPos4Y = party.helper_character_position_y;

			//ルーム全員に開始メッセージを送信
			BeginVsCpuBroadcastInRoom(userId, battleModel);

		}, onError);
	}

	//ルーム参加メンバー全員に開始メッセージの送信する

	//その後、gameControllerに渡してバトル自体を行う
	public void RestartBattle_VsCpu(BattleSetting battleSetting)
	{ 
		// Sets the model locally and starts the battle through GameController at once. Nothing is
		// broadcast, so only this client restarts.
		stageBattleModel = battleSetting.roomStageBattle;
		SingletonMonoBehaviour<GameController>.Instance.BeginBattle(battleSetting);

		//本人のみ受け取る
	}

	public void ContinueBattle_VsCpu(Action<RoomStageBattleModel> onSuccess = null, Action<HTTP> onError = null)
	{
		// Reads stageBattleModel.id, so a model must already be held. The server's reply replaces
		// it.
		RoomStageBattleModel.Continue(stageBattleModel.id, (RoomStageBattleModel battle) => {
			stageBattleModel = battle;

			if(onSuccess != null) { 
				onSuccess(battle);
			}
		}, onError);
	}
		
	public void RetireBattle_VsCpu(BattleReport body, Action<RoomStageBattleModel> onSuccess = null, Action<HTTP> onError = null)
	{
		RoomStageBattleModel.Retire(stageBattleModel.id, body, (RoomStageBattleModel battle) => {
			stageBattleModel = battle;
			if(onSuccess != null) { 
				onSuccess(battle);
			}
		}, onError);
	}

	/// <summary>
	/// Reports the result and passes it to onSuccess. The battle model and the connection are left
	/// as they are.
	/// </summary>
	public void EndBattle_VsCpu(BattleReport body, Action<UserStageResultModel> onSuccess = null, Action<HTTP> onError = null)
	{
		if(!CheckCurrentMode(Mode.VsCpu)) { 
			return;
		}

		if(!CheckBeginedBattle()) { 
			return;
		}

		RoomStageBattleModel.End(stageBattleModel.id, body, (UserStageResultModel r) => {

			Debug.Log("report : vsCpuBattleEnd. ");
			if(onSuccess != null) { 
				onSuccess(r);
			}

			//終了時のステータス、報酬を踏まえて通信終了、loginProxyモードに戻す
			//モジュールの終了処理内で行われる

		}, onError);
	}
		

	//マルチモード
	public void BeginBattle_VsMultiPlayers(Action<HTTP> onError = null)
	{
		if(!CheckJoinedRoom()) { 
			return;
		}

		if(!CheckCurrentMode(Mode.VsPlayers)) { 
			return;
		}

		if(!CheckIsHostUser()) { 
			return;
		}

		ResetBeginBattleRes();
            
		// The success callback does nothing. The second callback is the conflict case, and it
		// broadcasts begin-matching so room members enter WaitingMatching. The ring itself arrives
		// later as a RingBeginSync.
		RoomRingBattleModel.Begin(room_id, battleModel => {
			// HOST
		}, text => {

			//トランザクション失敗したってことだよ
			Debug.Log("Matching conflict : will Broadcast to room : " + text);
			BeginMatchingBroadcastInRoom(userId);
		}, onError);
	}


	public void StartBattle_VsMultiPlayers(Action<SocketIoManager.PlayersInRingModel> onSuccess = null, Action onError = null)
	{
		if(!CheckJointedRing()) { 
			return;
		}

		if(!CheckCurrentMode(Mode.VsPlayers)) { 
			return;
		}

		if(!CheckIsHostUser()) { 
			return;
		}

		//参加ユーザーがリングの所属リストに参加し終わっていることを、クラッシュを出さず確認できる
		RoomRingBattleModel.Start(ringBattleModel.id, onSuccess, http => { if (onError != null) onError(); });
	}

	public void EndBattle_VsMultiPlayers(
		bool isOwnWin,
		ReasonTypeId? reason,
		int clearTurn,
		BattleStageLog log,
		UnitController[] ownUnits,
		Action<RoomRingResultModel> onSuccess = null, 
		Action<HTTP> onError = null
	)
	{
		if(!CheckCurrentMode(Mode.VsPlayers)) { 
			return;
		}

		//バトルの履歴情報を送るための情報
		var result = BattleResultEnum.OwnLose;
		if(isOwnWin) { 
			result = BattleResultEnum.OwnWin;
		}

		ringBattleModel.result_type_id = (int)result;;
		ringBattleModel.clearTurn = clearTurn;

		ringBattleModel.chara1 = log.GetMultiBattleUnitLog(ownUnits[0]);
		if(ownUnits.Length > 1) {
			ringBattleModel.chara2 = log.GetMultiBattleUnitLog(ownUnits[1]);
		}
		if(ownUnits.Length > 2) {
			ringBattleModel.chara3 = log.GetMultiBattleUnitLog(ownUnits[2]);
		}
		if(ownUnits.Length > 3) {
			ringBattleModel.chara4 = log.GetMultiBattleUnitLog(ownUnits[3]);
		}





		RoomRingBattleModel.End(ringBattleModel, reason, (RoomRingResultModel r) => {

			Debug.Log("report : end of MultiBattle. ");
			if(onSuccess != null) {
				onSuccess(r);
			}

			//終了時のステータス、報酬を踏まえて通信終了、loginProxyモードに戻す
			//モジュールの終了処理内で行われる

		}, onError);
	}

	public void IrregularEndBattle_VsMultiPlayers(Action onSuccess = null, Action<HTTP> onError = null)
	{
		// Unlike the other end methods this one has no guards; it uses whatever ringBattleModel
		// holds.
		RoomRingBattleModel.IrregularEnd(ringBattleModel, () => {

			Debug.Log ("report : end of MultiBattle. ");
			if(onSuccess != null) {
				onSuccess();
			}

			//終了時のステータス、報酬を踏まえて通信終了、loginProxyモードに戻す
			//モジュールの終了処理内で行われる

		}, onError);
	}

	//フレンドバトルモード
	public void BeginBattle_VsFriend(int opponentRoomId, Action<HTTP> onError = null)
	{
		if(!CheckJoinedRoom()) { 
			return;
		}

		if(!CheckCurrentMode(Mode.VsFriend)) { 
			return;
		}

		if(!CheckIsHostUser()) { 
			return;
		}

		ResetBeginBattleRes();

		// The success callback does nothing. Players enter the ring later, when the RingBeginSync
		// handover arrives.
		RoomFriendBattleModel.Begin(room_id, opponentRoomId, (RoomFriendBattleModel battleModel) => {
		}, onError);
	}

	public void PreStartBattle_VsFriend(Action<RoomFriendBattleModel> onSuccess = null, Action<HTTP> onError = null)
	{
		if(!CheckJointedRing()) { 
			return;
		}

		if(!CheckCurrentMode(Mode.VsFriend)) { 
			return;
		}

		if(!CheckIsHostUser()) { 
			return;
		}
			
		//たたかう。を押して、ブロードキャストに参加→参加者みんなが押されてない準備完了ボタンを押して準備完了→ホストが有効化
		//参加ユーザーがリングの所属リストに参加し終わっていることを、クラッシュを出さず確認できる
		RoomFriendBattleModel.PreStart(friendBattleModel.id, onSuccess, onError);
	}

	public void StartBattle_VsFriend(Action<SocketIoManager.PlayersInRingModel> onSuccess = null, Action onError = null)
	{
		if(!CheckJointedRing()) { 
			return;
		}

		if(!CheckCurrentMode(Mode.VsFriend)) { 
			return;
		}

		if(!CheckIsHostUser()) { 
			return;
		}

		//参加ユーザーがリングの所属リストに参加し終わっていることを、クラッシュを出さず確認できる
		RoomFriendBattleModel.Start(friendBattleModel.id, onSuccess, http => { if (onError != null) onError(); });
	}


	public void EndBattle_VsFriend(
		bool isOwnWin, 
		ReasonTypeId? reason, 
		int clearTurn, 
		BattleStageLog log, 
		UnitController[] ownUnits, 
		Action onSuccess = null, 
		Action<HTTP> onError = null
	)
	{
		if(!CheckCurrentMode(Mode.VsFriend)) { 
			return;
		}

		//バトルの履歴情報を送るための情報
		var result = BattleResultEnum.OwnLose;
		if(isOwnWin) { 
			result = BattleResultEnum.OwnWin;
		}

		friendBattleModel.result_type_id = (int)result;
		friendBattleModel.clearTurn = clearTurn;

		// As on the VsPlayers path, slots 2 to 4 are filled only when present.
		friendBattleModel.chara1 = log.GetMultiBattleUnitLog(ownUnits[0]);
		if(ownUnits.Length > 1) {
			friendBattleModel.chara2 = log.GetMultiBattleUnitLog(ownUnits[1]);
		}
		if(ownUnits.Length > 2) {
			friendBattleModel.chara3 = log.GetMultiBattleUnitLog(ownUnits[2]);
		}
		if(ownUnits.Length > 3) {
			friendBattleModel.chara4 = log.GetMultiBattleUnitLog(ownUnits[3]);
		}

		RoomFriendBattleModel.End(friendBattleModel, reason, (string text) => {

			Debug.Log("report : FriendBattle won. ");
			if(onSuccess != null) {
				onSuccess();
			}

			//終了時のステータス、報酬を踏まえて通信終了、loginProxyモードに戻す
			//モジュールの終了処理内で行われる

		}, onError);
	}

	public void IrregularEndBattle_VsFriend(Action onSuccess = null, Action<HTTP> onError = null)
	{
		// No guards. friendBattleModel must have been filled by an earlier RingBeginSync.
		RoomFriendBattleModel.IrregularEnd(friendBattleModel, () => {

			Debug.Log("report : end of FriendBattle. ");
			if(onSuccess != null) {
				onSuccess();
			}
		}, onError);
	}

    /// <summary>
    /// Unity calls this on pause and resume. It stops the socket heartbeat on pause and starts it
    /// again on resume, and does nothing when the socket is not established.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
		if(!SingletonMonoBehaviour<SocketIoManager>.Instance.IsEstablished) { 
			return;
		}
		if (pause) {
			//バトル中もここは実行されるため、タイムアウトはクリア
	       SingletonMonoBehaviour<SocketIoManager>.Instance.client.StopHeartBeat();
	    } else {
	       SingletonMonoBehaviour<SocketIoManager>.Instance.client.StartHeartBeat(true);
	    }
    }

}
