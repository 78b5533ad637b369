/*
 * Binds an array of friends to an infinite-scroll list with one FriendButton per row. Each
 * button's click, long-press and request accept, reject and cancel events are forwarded to the
 * controller's public callbacks.
 */
using UnityEngine;
using System;

public class FriendListController : InfiniteScrollBase
{
  [SerializeField] private UIWidget noDataView;

  public Action<CharacterIconSlot> onLongPressCharacterIcon;
  public Action<BaseModel> onClickItem;
  public Action<UserFriendRequestModel> onRequestAccept;
  public Action<UserFriendRequestModel> onRequestReject;
  public Action<UserFriendRequestModel> onRequestCancel;

  public FriendButton.ViewMode viewMode { get; protected set; }
  public UserFriendModel[] friends { get; protected set; }

  /// <summary>
  /// The no-data view shows for a null or empty list. A null list then returns early and leaves
  /// friends, viewMode and the item count unchanged, while an empty list still sets the count to
  /// zero.
  /// </summary>
  public void Initialize(UserFriendModel[] friendList, FriendButton.ViewMode initViewMode)
  {
    if (noDataView != null) {
      noDataView.gameObject.SetActive(friendList == null || friendList.Length == 0);
    }

    if (friendList == null) {
      return;
    }

    friends = friendList;
    viewMode = initViewMode;

    InitTotalItem(friends.Length, ScrollMode.LimitedMode);
  }

  /// <summary>
  /// Runs for each visible row, recycled rows included. The lambdas read the controller's callbacks
  /// only when they fire, so callbacks assigned after binding still reach the caller.
  /// </summary>
  public override void SetItemData(int row, GameObject obj)
  {
    FriendButton button = obj.GetComponent<FriendButton>();
    button.onClickItem = (BaseModel friend) =>
    {
      if (onClickItem != null)
        onClickItem(friend);
    };
    button.onLongPressCharacterIcon = (CharacterIconSlot characterIcon) =>
    {
      if (onLongPressCharacterIcon != null)
        onLongPressCharacterIcon(characterIcon);
    };
    button.onRequestAccept = (UserFriendRequestModel request) =>
    {
      if (onRequestAccept != null)
        onRequestAccept(request);
    };
    button.onRequestReject = (UserFriendRequestModel request) =>
    {
      if (onRequestReject != null)
        onRequestReject(request);
    };
    button.onRequestCancel = (UserFriendRequestModel request) =>
    {
      if (onRequestCancel != null)
        onRequestCancel(request);
    };
    button.Initialize(viewMode, friends[row]);
  }

  public void SetActiveNoDataView(bool isActive)
  {
    noDataView.gameObject.SetActive(isActive);
  }
}
