/*
 * Wraps MultiPlayController's callback events as UniRx observables and builds request-style
 * observables on top of them. The event wrappers use Observable.FromEvent, so the handler is
 * attached on subscribe and detached when the subscription is disposed. Each Ext method subscribes
 * the observer to the matching event before issuing its request, so a reply raised during the call
 * is not missed. Request failures end the stream with OnError.
 */
using System;
using UniRx;

/// <summary>
/// MultiPlayController クラスのデフォルト機能を拡張する
/// IObservable を返すメソッドを定義する
/// </summary>
public static class MultiPlayControllerExtensionAsObservable
{
    /// <summary>
    /// type=room を作成・参加,リアルタイムverで使用
    /// </summary>
    /// <returns>The and join room async.</returns>
    /// <param name="multiPlay">Multi play.</param>
    public static IObservable<RoomMembers> OnCreateAndJoinRoomAsObservable(this MultiPlayController multiPlay)
    {
        return Observable.FromEvent<RoomMembers>(
            h => multiPlay.onCreateAndJoinRoom += h,
            h => multiPlay.onCreateAndJoinRoom -= h
        );
    }

    /// <summary>
    /// type=room に参加(推奨verで使用)
    /// </summary>
    /// <returns>The room async.</returns>
    /// <param name="multiPlay">Multi play.</param>
    public static IObservable<RoomMembers> OnJoinRoomAsObservable(this MultiPlayController multiPlay)
    {
        return Observable.FromEvent<RoomMembers>(
            h => multiPlay.onJoinRoom += h,
            h => multiPlay.onJoinRoom -= h
        );
    }

    /// <summary>
    /// 誰かのルームへの参加状態が変わったら通知する
    /// </summary>
    /// <returns></returns>
    /// <param name="multiPlay">Multi play.</param>
    public static IObservable<MemberChangeSync.Data> OnUpdateRoomMemberAsObservable(this MultiPlayController multiPlay)
    {
        return Observable.FromEvent<MemberChangeSync.Data>(
            h => multiPlay.onUpdateRoomMember += h,
            h => multiPlay.onUpdateRoomMember -= h
        );
    }

    /// <summary>
    /// VS CPUの開始
    /// </summary>
    public static IObservable<RoomStageBattleModel> OnBeginVsCpuBattleAsObservable(this MultiPlayController multiPlay)
    {
        return Observable.FromEvent<RoomStageBattleModel>(
            h => multiPlay.onBeginVsCpuBattle += h,
            h => multiPlay.onBeginVsCpuBattle -= h
        );
    }

    /// <summary>
    /// 誰かが「ルーム退室」しルーム破壊イベントを発生させたら作動
    /// </summary>
    public static IObservable<UniRx.Unit> OnDestroyedRoomAsObservable(this MultiPlayController multiPlay)
    {
        // The non-generic FromEvent turns a parameterless event into a stream of Unit values.
        return Observable.FromEvent(
            h => multiPlay.onDestroyedRoom += h,
            h => multiPlay.onDestroyedRoom -= h
        );
    }

    public static IObservable<RoomMembers> CreateAndJoinRoomExt(this MultiPlayController multiPlay, MultiPlayController.Mode mode, int userId, int partyId, int? mstStageId, string password = null, UserCharacterModel helper = null)
    {
        return Observable.Create<RoomMembers>(observer =>
        {
            // Subscribing before CreateAndJoinRoom hooks the event before the reply can arrive.
            // The stream does not complete after the first RoomMembers; every later
            // onCreateAndJoinRoom is also delivered until the returned disposable detaches the
            // handler.
            var d = multiPlay.OnCreateAndJoinRoomAsObservable().Subscribe(observer);
            multiPlay.CreateAndJoinRoom(mode, userId, partyId, mstStageId, password, helper);
            return d;
        });
    }

    public static IObservable<RoomMembers> JoinRoomExt(this MultiPlayController multiPlay, MultiPlayController.Mode mode, int userId, int partyId, int roomId)
    {
        return Observable.Create<RoomMembers>(observer =>
        {
            var d = multiPlay.OnJoinRoomAsObservable().Subscribe(observer);
            // A join failure becomes an Exception whose message is the error's ToString text,
            // ending the stream with OnError. Success still comes through the onJoinRoom event
            // subscribed above.
            multiPlay.JoinRoom(mode, userId, partyId, roomId, joinError =>
            {
                observer.OnError(new Exception(joinError.ToString()));
            });
            return d;
        });
    }

    public static IObservable<RoomStageBattleModel> BeginBattle_VsCpuExt(this MultiPlayController multiPlay, int mstStageId)
    {
        return Observable.Create<RoomStageBattleModel>(observer =>
        {
            var d = multiPlay.OnBeginVsCpuBattleAsObservable().Subscribe(observer);
            // Apart from the stage id, the remaining arguments are fixed as null, null, 1, null.
            // An HTTP failure is reported through OnError using the failure's ToString text.
            multiPlay.BeginBattle_VsCpu(mstStageId, null, null, 1, null, http =>
            {
                observer.OnError(new Exception(http.ToString()));
            });
            return d;
        });
    }
}
