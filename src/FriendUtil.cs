/*
 * Static helpers over GameController's friend state: friendship and outgoing-request lookups
 * through the model finders, a friend-cap check, and pruning of outgoing requests to users who are
 * already friends.
 */
using UnityEngine;

public class FriendUtil {
    public static bool isFriend(int userId)
    {
        return UserFriendModel.FindByID(userId) != null;
    }

    public static bool isFriendRequesting(int userId)
    {
        return UserFriendRequestModel.FindRequestingFriendByID(userId) != null;
    }

    /// <summary>
    /// Removes in place, for each friend, the first outgoing request whose user_id matches that
    /// friend. For example, friends 5 and 7 with requests to 5 and 9 leave only 9. Nothing happens
    /// if either list is null or empty.
    /// </summary>
    public static void UpdatedFriendsRequestingList()
    {
        if (
            SingletonMonoBehaviour<GameController>.Instance.userFriends != null &&
            SingletonMonoBehaviour<GameController>.Instance.userFriends.Count > 0 &&
            SingletonMonoBehaviour<GameController>.Instance.userFriendsRequesting != null &&
            SingletonMonoBehaviour<GameController>.Instance.userFriendsRequesting.Count > 0
        ) {
            foreach (UserFriendModel friend in SingletonMonoBehaviour<GameController>.Instance.userFriends) {
                int index = SingletonMonoBehaviour<GameController>.Instance.userFriendsRequesting.FindIndex(requesting => requesting.user_id == friend.user_id);
                
                if (index >= 0) {
                    SingletonMonoBehaviour<GameController>.Instance.userFriendsRequesting.RemoveAt(index);
                }
            }
        }
    }

    /// <summary>
    /// Same cap test as AcceptRequest: with friend_max 30, a count of 30 or more returns true.
    /// </summary>
    public static bool IsMaxFriend() {
        return SingletonMonoBehaviour<GameController>.Instance.userFriends.Count >= SingletonMonoBehaviour<GameController>.Instance.user.friend_max;
    }
}
