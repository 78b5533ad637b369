/*
 * Sync notice either that a user left the multiplay session, carrying the remaining user ids, or
 * that the session itself was disposed.
 */
using UniRx;
using UnityEngine;
using gotanda;
using System.Linq;

/// <summary>
/// 誰かが離脱した通知
/// </summary>
public class UserLeftSync : BattleSync.Data
{
    public int leftUserId;
    public int[] userIds;
    public bool multiplayDisposed;

    public UserLeftSync(int leftUserId, int[] userIds, bool multiplayDisposed = false)
    {
        this.leftUserId = leftUserId;
        this.userIds = userIds;
        this.multiplayDisposed = multiplayDisposed;
    }

    public static UserLeftSync Create(int[] prevUserIds, int[] postUserIds)
    {
        // Keeps the ids from prevUserIds that are absent from postUserIds, so prev [1,2,3] and
        // post [1,3] give [2]. First() throws if nobody left, and if several left only the
        // earliest listed one is reported.
        var setOfLeft = prevUserIds
            .Where(prv => postUserIds.None(pst => pst == prv))
            .ToList();

        var leftUserId = setOfLeft.First();

        return new UserLeftSync(leftUserId, postUserIds, false);
    }

    public static UserLeftSync CreateMultiplayDisposed()
    {
        // Disposed notices carry null userIds, and -1 when no leaving user is known.
        return new UserLeftSync(-1, null, true);
    }

    public static UserLeftSync CreateMultiplayDisposed(int leftUserId)
    {
        return new UserLeftSync(leftUserId, null, true);
    }

    public override string ToString()
    {
        return string.Format("[UserLeftSync | leftUserId: {0}, userIds: [{1}]]", leftUserId, userIds.Join(", "));
    }
}
