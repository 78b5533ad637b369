/*
 * Sorts friend lists for display by registration time, last login, level or prefecture, in
 * ascending or descending order. Sort copies the input into a new list so the caller's array keeps
 * its order. It then dispatches to one helper, which sorts that list in place and returns it, and
 * Sort hands the result back as an array. Ties are broken by user_id.
 */
using System.Collections.Generic;

public class FriendListUtil
{
  public static UserFriendModel[] Sort(UserFriendModel[] inputData, FriendStatusSortMode statusSortMode, OrderSortMode orderSortMode = OrderSortMode.Descending)
  {
    // A null input yields an empty array rather than null, and a sort mode outside the four cases
    // returns the copy in its original order.
    if (inputData == null) {
      return new UserFriendModel[0];
    }

    List<UserFriendModel> sortedData = new List<UserFriendModel>(inputData);
    switch (statusSortMode) {
    case FriendStatusSortMode.AddFriend:
      sortedData = SortAddFriendType(sortedData, orderSortMode);
      break;
    
    case FriendStatusSortMode.LastLogin:
      sortedData = SortLastLoginType(sortedData, orderSortMode);
      break;
    
    case FriendStatusSortMode.UserLevel:
      sortedData = SortLevelType(sortedData, orderSortMode);
      break;
    
    case FriendStatusSortMode.UserPrefecture:
      sortedData = SortPrefectureType(sortedData, orderSortMode);
      break;
    }

    return sortedData.ToArray();
  }

  // フレンド登録順でのソートを行う
  public static List<UserFriendModel> SortAddFriendType(List<UserFriendModel> data, OrderSortMode orderSortMode)
  {
    // Sorts data in place and returns the same list; an order mode other than Ascending or
    // Descending leaves it as it was. Example, descending: createdAt values 5, 9, 9 with ids 3, 1,
    // 2 come out as (9,2), (9,1), (5,3).
    if (orderSortMode == OrderSortMode.Ascending) {
      // 昇順(古い順)で並び替える
      data.Sort(delegate(UserFriendModel friend1, UserFriendModel friend2) {
        int result = friend1.createdAt.CompareTo(friend2.createdAt);
        // 登録日時が同じ場合はID昇順
        if (result == 0)
          result = friend1.user_id.CompareTo(friend2.user_id);
        return result;
        });
    }
    else if (orderSortMode == OrderSortMode.Descending) {
      // 降順(新しい順)で並び替える
      data.Sort(delegate(UserFriendModel friend1, UserFriendModel friend2) {
        int result = friend2.createdAt.CompareTo(friend1.createdAt);
        // 登録日時が同じ場合はID降順
        if (result == 0)
          result = friend2.user_id.CompareTo(friend1.user_id);
        return result;
        });
    }

    return data;
  }

  // 最終ログイン順でのソートを行う
  public static List<UserFriendModel> SortLastLoginType(List<UserFriendModel> data, OrderSortMode orderSortMode)
  {
    // Follows the same in-place pattern, keyed on loginedAt; because user_id breaks every tie, the
    // result does not depend on List.Sort's unstable ordering.
    if (orderSortMode == OrderSortMode.Ascending)
    {
      // 昇順(古い順)で並び替える
      data.Sort (delegate(UserFriendModel friend1, UserFriendModel friend2) {
        int result = friend1.loginedAt.CompareTo(friend2.loginedAt);
        // 最終ログインが同じ場合はID昇順
        if (result == 0)
          result = friend1.user_id.CompareTo(friend2.user_id);
        return result;
      });
    }
    else if (orderSortMode == OrderSortMode.Descending)
    {
      // 降順(新しい順)で並び替える
      data.Sort (delegate(UserFriendModel friend1, UserFriendModel friend2) {
        int result = friend2.loginedAt.CompareTo(friend1.loginedAt);
        // 最終ログインが同じ場合はID降順
        if (result == 0)
          result = friend2.user_id.CompareTo(friend1.user_id);
        return result;
      });
    }

    return data;
  }

  // レベル順でのソートを行う
  public static List<UserFriendModel> SortLevelType(List<UserFriendModel> data, OrderSortMode orderSortMode)
  {
    // Example, ascending: levels 10, 3, 10 with ids 7, 8, 2 give (3,8), (10,2), (10,7).
    if (orderSortMode == OrderSortMode.Ascending)
    {
      // 昇順(レベルが低い順)で並び替える
      data.Sort (delegate(UserFriendModel friend1, UserFriendModel friend2) {
        int result = friend1.level.CompareTo(friend2.level);
        // もしも同レベルの場合はユーザーIDの若い順
        if (result == 0)
          result = friend1.user_id.CompareTo(friend2.user_id);
        return result;
      });
    }
    else if (orderSortMode == OrderSortMode.Descending)
    {
      // 降順(レベルが高い順)で並び替える
      data.Sort (delegate(UserFriendModel friend1, UserFriendModel friend2) {
        int result = friend2.level.CompareTo(friend1.level);
        // もしも同レベルの場合はユーザーIDの大きい順
        if (result == 0)
          result = friend2.user_id.CompareTo(friend1.user_id);
        return result;
      });
    }
    
    return data;
  }

  // 都道府県順でのソート
  public static List<UserFriendModel> SortPrefectureType(List<UserFriendModel> data, OrderSortMode orderSortMode)
  {
    // When the current user's prefecture is unset, all friends are sorted by prefecture id with no
    // group of their own, and the delegate picks the comparison direction from orderSortMode.
    if (GameController.Instance.user.mst_prefecture_id == null) {
      data.Sort(delegate(UserFriendModel friend1, UserFriendModel friend2) {
        int result = 0;
        if (orderSortMode == OrderSortMode.Ascending) {
          result = friend2.mst_prefecture_id.CompareTo(friend1.mst_prefecture_id);
          if (result == 0) {
            result = friend2.user_id.CompareTo(friend1.user_id);
          }
        }
        else if (orderSortMode == OrderSortMode.Descending) {
          result = friend1.mst_prefecture_id.CompareTo(friend2.mst_prefecture_id);
          if (result == 0)
            result = friend1.user_id.CompareTo(friend2.user_id);
          }
          return result;
        }
      );
      return data;
    }
  
    // Otherwise, friends whose prefecture matches the user's form a group placed first, and the
    // rest follow it.
    List<UserFriendModel> nearPrefectureData = new List<UserFriendModel>();
    List<UserFriendModel> otherPrefectureData = new List<UserFriendModel>();
    foreach (UserFriendModel user in data) {
      if (user.mst_prefecture_id == GameController.Instance.user.mst_prefecture_id.Value) {
        nearPrefectureData.Add(user);
      }
      else {
        otherPrefectureData.Add(user);
      }
    }
    // Within the user's own prefecture all prefecture ids are equal, so only user_id orders this
    // group.
    nearPrefectureData.Sort(delegate(UserFriendModel friend1, UserFriendModel friend2) {
      int result = 0;
      if (orderSortMode == OrderSortMode.Ascending) {
        result = friend1.user_id.CompareTo(friend2.user_id);
      }
      else if (orderSortMode == OrderSortMode.Descending) {
        result = friend2.user_id.CompareTo(friend1.user_id);
      }
      return result;
    });
    
    // The remaining friends use the same prefecture-then-user_id comparison as the
    // unset-prefecture branch above.
    otherPrefectureData.Sort(delegate(UserFriendModel friend1, UserFriendModel friend2) {
      int result = 0;
      if (orderSortMode == OrderSortMode.Ascending) {
        result = friend2.mst_prefecture_id.CompareTo(friend1.mst_prefecture_id);
        if (result == 0) {
          result = friend2.user_id.CompareTo(friend1.user_id);
        }
      }
      else if (orderSortMode == OrderSortMode.Descending) {
        result = friend1.mst_prefecture_id.CompareTo(friend2.mst_prefecture_id);
        if (result == 0)
          result = friend1.user_id.CompareTo(friend2.user_id);
        }
        return result;
      }
    );
    
    // Appending keeps the group from the user's prefecture ahead of all others in either order
    // mode; the returned list is new, not the one passed in.
    nearPrefectureData.AddRange(otherPrefectureData);
    return nearPrefectureData;
  }
}
