/*
 * Routes battle sync messages either over the multiplayer connection or through a local Subject,
 * and exposes everything received as one observable. In multiplayer mode, incoming BattleSync
 * messages are merged with locally pushed ones and replayed. A watcher on socket errors and
 * network reachability then runs a one-time disconnect flow. Broadcast chooses remote or local
 * delivery on each call and falls back to local once DestroyMultiplay has been called. Dispose
 * releases both the replay connection and the watcher.
 */
using System;
using System.Linq;
using UniRx;

/// <summary>
/// 送受信(ローカル or マルチ)に関わるイベントをまとめておく
/// </summary>
public class ProductionBattleEventGateway : BattleEventGateway, IDisposable
{
    /// <summary>
    /// Counts heartbeat_timeout errors from the moment the watcher subscribes. With 2, the first
    /// timeout is ignored and the second triggers disconnection.
    /// </summary>
    public const int HEARTBEAT_TIMEOUT_COUNT_TO_DISCONNECT = 2;

    /// <summary>
    /// Holds the Replay connection for the gateway's whole lifetime. The disconnect watcher lives
    /// in a separate container so it can be torn down and rebuilt without touching the connection.
    /// </summary>
    CompositeDisposable resouces = new CompositeDisposable();
    CompositeDisposable selfDisconnectionResources = new CompositeDisposable();

    /// <summary>
    /// 受信時の通知(ローカル/マルチ)
    /// </summary>
    IObservable<BattleSync> battleSyncAsObservable;

    /// <summary>
    /// 送信時に使用(ローカルの場合)
    /// </summary>
    Subject<BattleSync> localBattleSyncSubject = new Subject<BattleSync>();

    public ProductionBattleEventGateway(bool multiplay)
    {
        // 受信時の通知の作成
        if (multiplay)
        {
            var multiplayReceived = SingletonMonoBehaviour<MultiPlayController>.Instance
                .OnUpdateRoomOrRingStateAsObservable()
                .Where(sync => sync is BattleSync)
                .Select(sync => sync as BattleSync);
            
            // Replay buffers every message since Connect, so a subscriber that attaches later
            // still receives all earlier syncs. Connecting immediately starts collecting messages
            // before anyone subscribes.
            var observable = multiplayReceived.Merge(localBattleSyncSubject).Replay();
            battleSyncAsObservable = observable;
            observable.Connect().AddTo(resouces);

            // 切断通知は戦闘終了まで購読を終了しない
            ListenAndNotifySelfDisconnectionAsUserLeftEvent();
        }
        else
        {
            // Offline, only locally broadcast messages arrive and nothing is buffered, so a late
            // subscriber misses earlier ones.
            battleSyncAsObservable = localBattleSyncSubject;
        }
    }

    /// <summary>
    /// action()すると通信を切断する為の登録処理
    /// </summary>
    void ListenAndNotifySelfDisconnectionAsUserLeftEvent()
    {
        //受信中にErrorMessageDialogが二重に表示される問題を防ぐためにサーバ切断受信用のストリームを全てStream.Merge後、購読が解除されるまで受信処理を行わないように変更

        networkReachability = (int)UnityEngine.Application.internetReachability;

        // 回線の状況によって受信時に発生するエラー
        var read_error = SingletonMonoBehaviour<SocketIoManager>.Instance.ClientErrorAsObservable()
            .Where(e => e.Message.Contains("An exception has occurred while receiving a message"))
            .Select(_ => UniRx.Unit.Default);

        // 回線の状況と接続先サーバからのメッセージによって発生するエラー
        var connection_check_error = SingletonMonoBehaviour<SocketIoManager>.Instance.ClientErrorAsObservable()
            .Where(e => e.Message == "heartbeat_timeout")
            .Scan(0, (count, _) => count + 1)
            .Where(count => count >= HEARTBEAT_TIMEOUT_COUNT_TO_DISCONNECT)
            .Select(_ => UniRx.Unit.Default);

        // Polls every frame and fires whenever reachability differs from the value captured when
        // the watcher was set up. Because the difference persists, it would fire every frame if
        // Take(1) did not stop it.
        var change = UniRx.Observable.EveryUpdate()
            .Select(_ => UniRx.Unit.Default)
            .Where(_ => networkReachability != (int)UnityEngine.Application.internetReachability)
            .Do(_ => UnityEngine.Debug.LogWarning("connectStateChange"));

        // Any of the three sources triggers the flow. Take(1) below ensures it runs at most once
        // per subscription, and ObserveOnMainThread keeps the dialog work on Unity's main thread.
        var selfDisconnection = read_error.Merge(connection_check_error, change);

        selfDisconnection
            .Take(1)
            .ObserveOnMainThread()
            .Subscribe(_ =>
            {
                // ゲームに戻った時多重切断処理を防ぐためにDestroyMultiplayをする
                DestroyMultiplay();

                // ネットワークから切断
                SingletonMonoBehaviour<MultiPlayController>.Instance.Disconnect();

                // タイトルに戻る
                string message = "ネットワークから切断されました。\nタイトル画面に戻ります";
                var errorDialog = ErrorMessageDialog.Generate(ErrorMessageDialog.DialogType.NetworkOKError, message);
                // タイトルへ戻る
                errorDialog.onOk = () => SingletonMonoBehaviour<GameController>.Instance.ReturnToTitleWithFade();
            })
            .AddTo(selfDisconnectionResources);
    }

    /// <summary>
    /// Reachability snapshot taken each time the watcher is subscribed, then compared on every
    /// frame.
    /// </summary>
    private int networkReachability;




    // 受信

    /// <summary>
    /// 受信
    /// </summary>
    /// <returns>The async.</returns>
    public IObservable<BattleSync> BattleSyncAsObservable()
    {
        // Returns the same instance on every call. In multiplayer mode this is the replayed
        // stream, so each subscriber receives the full history.
        return battleSyncAsObservable;
    }
    public IObservable<MemberChangeSync.Data> OnUpdateRoomMemberAsObservable
    {
        get { return SingletonMonoBehaviour<MultiPlayController>.Instance.OnUpdateRoomMemberAsObservable(); }
    }

    public IObservable<UniRx.Unit> OnDestroyedRoomAsObservable
    {
        get { return SingletonMonoBehaviour<MultiPlayController>.Instance.OnDestroyedRoomAsObservable(); }
    }

    public IObservable<RingDestroySync.Data> RingDestroyedAsObservable
    {
        // Reads from SocketIoManager directly rather than the MultiPlayController stream used in
        // the constructor. It keeps only RingDestroySync messages and unwraps their data.
        get { return SingletonMonoBehaviour<SocketIoManager>.Instance.OnUpdateRoomOrRingStateAsObservable().OfType<NodeSync, RingDestroySync>().Select(a => a.data); }
    }




    // リセット

    /// <summary>
    /// 切断通知の購読を初期化
    /// </summary>
    public void ResubscribeSelfDisconnectionEvent()
    {
        // A fresh CompositeDisposable is required because a disposed one immediately disposes
        // anything added later. The new watcher also re-captures reachability and restarts the
        // heartbeat count from zero.
        selfDisconnectionResources.Dispose();
        selfDisconnectionResources = new CompositeDisposable();
        ListenAndNotifySelfDisconnectionAsUserLeftEvent();
    }




    // 検証画面へ移動するための機能を登録

    public void RegisterVerifyEvent(Action<string, string> onVerifyFailed)
    {
        SingletonMonoBehaviour<SocketIoManager>.Instance.SetVerifyFailedCallback(onVerifyFailed);
    }

    public void ReleaseVerifyEvent()
    {
        SingletonMonoBehaviour<SocketIoManager>.Instance.ClearVerifyFailedCallback();
    }




    // 送信

    /// <summary>
    /// 送信
    /// </summary>
    /// <param name="payload">Payload.</param>
    public void Broadcast(BattleSync.Data payload)
    {
        // マルチモードが変わらないうちは一貫して送信先の変更を行わない
        if (ShouldBroadcastToRemote())
        {
            // VsCpu uses the room broadcast; every other multiplayer mode uses the ring broadcast.
            if (SingletonMonoBehaviour<BattleController>.Instance.battle.setting.multiPlayMode == MultiPlayController.Mode.VsCpu)
            {
                SingletonMonoBehaviour<MultiPlayController>.Instance.BroadcastInRoomBattle(payload);
            }
            else
            {
                SingletonMonoBehaviour<MultiPlayController>.Instance.BroadcastInRingBattle(payload);
            }
        }
        else
        {
            // The payload is wrapped in a BattleSync and pushed to the local subject. In
            // multiplayer mode this subject also feeds the merged, replayed stream, so subscribers
            // see it there too.
            localBattleSyncSubject.OnNext(new BattleSync { data = payload });
        }
    }




    //  各処理で参照する部分

    /// <summary>
    /// マルチプレイ情報を破棄する
    /// </summary>
    public void DestroyMultiplay()
    {
        // This flag is one-way and nothing in this class resets it. After this call, every
        // Broadcast is delivered locally for the rest of the gateway's life.
        multiplayDestroyed = true;
    }

    /// <summary>
    /// <返却値にマルチプレイ情報を破棄したかどうか
    /// </summary>
    bool multiplayDestroyed = false;
    bool ShouldBroadcastToRemote()
    {
        // マルチプレイ情報を破棄しているかどうか
        if (multiplayDestroyed)
        {
            return false;
        }

        // Otherwise the battle setting decides, and it is rechecked on every call.
        return SingletonMonoBehaviour<BattleController>.Instance.battle.setting.IsMultiPlay();
    }

    /// <summary>
    /// マルチプレイ情報を破棄したかどうか
    /// </summary>
    /// <returns><c>true</c> if is multiplay destroyed; otherwise, <c>false</c>.</returns>
    public bool IsMultiplayDestroyed()
    {
        return multiplayDestroyed;
    }




    public void Dispose()
    {
        // Disconnecting the replay stops delivery of remote messages. Disposing the watcher
        // ensures no disconnect dialog can appear afterward.
        resouces.Dispose();
        selfDisconnectionResources.Dispose();
    }
}
