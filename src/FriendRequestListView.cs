/*
 * Shows a player's incoming and outgoing friend requests in one list, with two tab button pairs to
 * switch between them. Initialize subscribes to GameController update events and starts two
 * coroutines that fetch both lists. Each fetched list is stored in GameController's shared lists
 * and drawn into the FriendListController only if its tab is the current one. Accept and reject
 * hold the OperationLockManager lock while their server calls run, then remove the request from
 * the shared list and redraw. Update events only set a flag that OnEnable reads to reload the
 * current tab, and OnDestroy undoes the subscriptions and stops pending fetches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZaldeTia;

public class FriendRequestListView : NavigationView
{
    /// <summary>
    /// Receives the list data and raises the click, long-press, accept, reject and cancel callbacks
    /// wired in Initialize.
    /// </summary>
    [SerializeField]
    private FriendListController friendListController;

    /// <summary>
    /// The on/off button pairs work as tab indicators: a tab click activates the "on" button of its
    /// own pair and the "off" button of the other pair.
    /// </summary>
    [SerializeField]
    private UIButton receiveRequestOnButton;

    [SerializeField]
    private UIButton receiveRequestOffButton;

    [SerializeField]
    private UIButton sendRequestOnButton;

    [SerializeField]
    private UIButton sendRequestOffButton;

    /// <summary>
    /// Shown while the current tab's list has not arrived yet and hidden by UpdateList once data is
    /// drawn.
    /// </summary>
    [SerializeField]
    private GameObject loadingIcon;

    public MenuSceneGUIController guiController;

    /// <summary>
    /// Null until the first fetch succeeds; the tab handlers use null to mean "still loading".
    /// After a fetch, the field refers to the same list object that GameController holds.
    /// </summary>
    private List<UserFriendRequestModel> friendRequestingList;
    private List<UserFriendRequestModel> friendRequestReceivingList;
    /// <summary>
    /// Starts on the receiving tab, so Initialize's receiving fetch is drawn as soon as it arrives,
    /// while the sending result is only stored until that tab is chosen.
    /// </summary>
    private FriendButton.ViewMode currentMode = FriendButton.ViewMode.FriendRequestReceiving;
    private UserFriendRequestModelHandler friendRequestReceivingHandler;
    private UserFriendRequestModelHandler friendRequestingHandler;
    /// <summary>
    /// Kept in fields so OnDestroy can stop the fetch coroutines.
    /// </summary>
    private IEnumerator friendRequestReceivingCoroutine;
    private IEnumerator friendRequestingCoroutine;
    /// <summary>
    /// Set by GameController update events and cleared by the next OnEnable, which then reloads the
    /// list.
    /// </summary>
    private bool isNeedRefreshList;

    /// <summary>
    /// Must run once before the view is used; its event subscriptions are removed in OnDestroy.
    /// </summary>
    public void Initialize()
    {
        // NOTE: Show Friend View's listener, Update and refresh UI
        SingletonMonoBehaviour<GameController>.Instance.onUpdatedRequestFriends += OnNeedRefreshList;
        SingletonMonoBehaviour<GameController>.Instance.onUpdatedReceivingRequestFriends += OnNeedRefreshList;

        // Item clicks assume the model is a UserFriendRequestModel and open that user's profile
        // through CallUserAPI using the request's code.
        friendListController.onClickItem = (BaseModel modelData) =>
        {
            var requestFriend = (UserFriendRequestModel)modelData;
            StartCoroutine(CallUserAPI(requestFriend.code));
        };

        // Long presses on empty icon slots (no character) are ignored.
        friendListController.onLongPressCharacterIcon = (CharacterIconSlot characterIconSlot) =>
        {
            if (characterIconSlot.character != null)
            {
                guiController.OnCharacterLongPress(characterIconSlot);
            }
        };

        friendListController.onRequestAccept = AcceptRequest;
        friendListController.onRequestReject = RejectRequest;
        friendListController.onRequestCancel = CancelRequest;

        // Both fetches start together; until one of them calls UpdateList, the loading icon is
        // visible and the no-data view is hidden.
        loadingIcon.SetActive(true);
        friendListController.SetActiveNoDataView(false);
        
        friendRequestReceivingCoroutine = GetFriendRequestReceivingList();
        StartCoroutine(friendRequestReceivingCoroutine);
        
        friendRequestingCoroutine = GetFriendRequestingList();
        StartCoroutine(friendRequestingCoroutine);
    }

    /// <summary>
    /// Events can fire while this view is inactive, so the redraw is deferred to the next OnEnable
    /// instead of running here.
    /// </summary>
    private void OnNeedRefreshList()
    {
        isNeedRefreshList = true;
    }

    private void OnEnable()
    {
        // Only the current tab is reloaded, and its list is read directly from GameController
        // rather than fetched again.
        if (isNeedRefreshList)
        {
            isNeedRefreshList = false;

            if (currentMode == FriendButton.ViewMode.FriendRequestReceiving)
            {
                friendRequestReceivingList = SingletonMonoBehaviour<GameController>.Instance.userFriendsReceivingRequest;
                UpdateList(friendRequestReceivingList, currentMode);
            }
            else if (currentMode == FriendButton.ViewMode.FriendRequestSending)
            {
                friendRequestingList = SingletonMonoBehaviour<GameController>.Instance.userFriendsRequesting;
                UpdateList(friendRequestingList, currentMode);
            }
        }
    }

    /// <summary>
    /// A null list is ignored, which leaves the loading state as it was. The controller gets a new
    /// array built from the list, not the list itself.
    /// </summary>
    private void UpdateList(List<UserFriendRequestModel> dataList, FriendButton.ViewMode viewMode)
    {
        if (dataList == null)
            return;

        if (friendListController != null)
        {
            loadingIcon.SetActive(false);
            friendListController.gameObject.SetActive(true);
            friendListController.Initialize(dataList.ToArray(), viewMode);
        }        
    }

    #region Friends Request List
    /// <summary>
    /// Checks the friend cap before calling the server. For example, with friend_max 30 and 30
    /// friends, an error dialog is shown and no request is sent.
    /// </summary>
    private void AcceptRequest(UserFriendRequestModel request)
    {
        if (SingletonMonoBehaviour<GameController>.Instance.userFriends.Count >= SingletonMonoBehaviour<GameController>.Instance.user.friend_max)
        {
            ShowConfirmDialog(
                Localization.Format(LocalizationKey.ErrorTitle),
                Localization.Format(LocalizationKey.ErrorMessageFriendRequestAccept)
            );
            return;
        }
        StartCoroutine(CallAcceptRequestAPI(request));
    }

    /// <summary>
    /// Unlike accept, rejecting has no friend-cap check.
    /// </summary>
    private void RejectRequest(UserFriendRequestModel request)
    {
        StartCoroutine(CallRejectRequestAPI(request));
    }

    public void OnClickBackButton()
    {
        guiController.onTransitionView = guiController.BackPreviousView;
        guiController.ChangeView(null, null, false);
    }

    public void OnClickReceiveRequestButton()
    {
        receiveRequestOnButton.gameObject.SetActive(true);
        receiveRequestOffButton.gameObject.SetActive(false);

        sendRequestOnButton.gameObject.SetActive(false);
        sendRequestOffButton.gameObject.SetActive(true);
        currentMode = FriendButton.ViewMode.FriendRequestReceiving;

        // If this tab's fetch has not finished, the list is hidden and the loading icon is shown;
        // the fetch coroutine draws the list later if this tab is still current.
        if (friendRequestReceivingList != null)
        {
            UpdateList(friendRequestReceivingList, currentMode);
        }
        else
        {
            loadingIcon.SetActive(true);
            friendListController.SetActiveNoDataView(false);
            friendListController.gameObject.SetActive(false);
        }
    }


    public void OnClickSendRequestButton()
    {
        receiveRequestOnButton.gameObject.SetActive(false);
        receiveRequestOffButton.gameObject.SetActive(true);

        sendRequestOnButton.gameObject.SetActive(true);
        sendRequestOffButton.gameObject.SetActive(false);
        currentMode = FriendButton.ViewMode.FriendRequestSending;

        if (friendRequestingList != null) 
        {
            UpdateList(friendRequestingList, currentMode);
        }
        else
        {
            loadingIcon.SetActive(true);
            friendListController.SetActiveNoDataView(false);
            friendListController.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The success and error callbacks both end the wait, but only success sets the array. A null
    /// result therefore means failure and leads to the generic error dialog.
    /// </summary>
    private IEnumerator GetFriendRequestReceivingList()
    {
        UserFriendRequestModel[] receivingFriendRequests = null;

        bool isFinished = false;
        friendRequestReceivingHandler = new UserFriendRequestModelHandler( 
        (UserFriendRequestModel[] list) => {
            isFinished = true;
            receivingFriendRequests = list;
        },(HTTP response) => {
            isFinished = true;
        });
        
        friendRequestReceivingHandler.GetReceiveRequestingList();

        while (!isFinished)
        {
            // Yields one frame per loop, polling until the handler calls back.
            yield return 0;
        }

        if (receivingFriendRequests != null)
        {
            // Stores a new list built from the array in GameController. The field points at that
            // same list, so later removals made through either reference are seen by both.
            SingletonMonoBehaviour<GameController>.Instance.userFriendsReceivingRequest = new List<UserFriendRequestModel>(receivingFriendRequests);
            
            friendRequestReceivingList = SingletonMonoBehaviour<GameController>.Instance.userFriendsReceivingRequest;

            // If the user has switched to the other tab meanwhile, the data is only stored, and
            // OnClickReceiveRequestButton draws it later.
            if (currentMode == FriendButton.ViewMode.FriendRequestReceiving)
            {
                UpdateList(friendRequestReceivingList, currentMode);
            }
        }
        else
        {
            ShowConfirmDialog(Localization.Format(LocalizationKey.ErrorTitle), Localization.Format(LocalizationKey.ErrorMessageUnknown));
        }
    }

    /// <summary>
    /// Mirrors the receiving fetch for outgoing requests and draws the result only when the sending
    /// tab is current.
    /// </summary>
    private IEnumerator GetFriendRequestingList()
    {
        UserFriendRequestModel[] requestingList = null;

        bool isFinished = false;
        friendRequestingHandler = new UserFriendRequestModelHandler((UserFriendRequestModel[] resultList) =>
        {
            isFinished = true;
            requestingList = resultList;
        }, (HTTP response) =>
        {
            isFinished = true;
        });
        
        friendRequestingHandler.GetRequestingList();

        while (!isFinished)
        {
            yield return 0;
        }

        if (requestingList != null)
        {
            SingletonMonoBehaviour<GameController>.Instance.userFriendsRequesting = new List<UserFriendRequestModel>(requestingList);
            
            friendRequestingList = SingletonMonoBehaviour<GameController>.Instance.userFriendsRequesting;

            if (currentMode == FriendButton.ViewMode.FriendRequestSending)
            {
                UpdateList(friendRequestingList, currentMode);
            }
        }
        else
        {
            ShowConfirmDialog(Localization.Format(LocalizationKey.ErrorTitle), Localization.Format(LocalizationKey.ErrorMessageUnknown));
        }        
    }
    #endregion

    #region Friend Request on Receiving List.
    /// <summary>
    /// A null request or an existing friendship ends the call before any server request or lock.
    /// </summary>
    private IEnumerator CallAcceptRequestAPI(UserFriendRequestModel request)
    {
        if (request == null)
        {
            ShowConfirmDialog(Localization.Format(LocalizationKey.ErrorTitle), Localization.Format(LocalizationKey.ErrorMessageUnknown));            
            yield break;
        }

        // (추가) 이미 친구이면 수락 실행하지 않기 위해.
        if (SingletonMonoBehaviour<GameController>.Instance.userFriends.FindIndex(friend => friend.user_id == request.user_id) >= 0)
        {
            // If the sender is already a friend, this request object is dropped from the shared
            // receiving list and the list is redrawn without calling the server.
            List<UserFriendRequestModel> receivingRequestList = SingletonMonoBehaviour<GameController>.Instance.userFriendsReceivingRequest;
            receivingRequestList.Remove(request);
            SingletonMonoBehaviour<GameController>.Instance.userFriendsReceivingRequest = receivingRequestList;
            
            UpdateList(receivingRequestList, FriendButton.ViewMode.FriendRequestReceiving);

            yield break;
        }
        
        bool isFinished = false;   

        // The lock is released after the wait below; all three callbacks set isFinished, so every
        // outcome reaches the unlock.
        SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(this.gameObject);    

        UserFriendRequestModel.AcceptRequest(request.id, (UserFriendRequestModel acceptedFriendResult) =>
        {
            isFinished = true;

            // On success, the accepted request is removed from the local receiving list by id.
            RefreshReceivingFriendRequests(request.id);
        },
        // conflict
        (string conflictMsg) =>
        {
            isFinished = true;
        
            // The server text may contain a literal backslash-n pair. Turning it into a real
            // newline lets it match the localized string and display on two lines, so "A\nB" as
            // text becomes "A", a line break, then "B".
            if (conflictMsg.Contains("\\n"))
            {
                conflictMsg = conflictMsg.Replace(@"\n", "\n");
            }
            
            // (Conflict) 이미 취소된 친구 수락 시도
            if (conflictMsg.Equals(Localization.Format(LocalizationKey.ErrorMessageFriendRequestCancelled)))
            {
                // The sender already cancelled this request, so it is removed locally and the
                // server's message is shown as is.
                RefreshReceivingFriendRequests(request.id);
            }
            else
            {
                // Any other conflict shows the same localized accept error that the friend-cap
                // check uses.
                conflictMsg = Localization.Format(LocalizationKey.ErrorMessageFriendRequestAccept);
            }

            ShowConfirmDialog(
                Localization.Format(LocalizationKey.ErrorTitle),
                conflictMsg
            );
        }, 
        // unknown
        (HTTP response) =>
        {
            isFinished = true;

            ShowConfirmDialog(Localization.Format(LocalizationKey.ErrorTitle), Localization.Format(LocalizationKey.ErrorMessageUnknown));  
        });

        while (!isFinished)
        {
            yield return 0;
        }

        SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(this.gameObject);
    }

    /// <summary>
    /// Removes the request with this id from GameController's receiving list in place, resyncs the
    /// field and redraws. If no request has that id, nothing changes and no redraw happens.
    /// </summary>
    private void RefreshReceivingFriendRequests(int requestId)
    {
        List<UserFriendRequestModel> receivingFriendRequests = SingletonMonoBehaviour<GameController>.Instance.userFriendsReceivingRequest;
        
        int receivingRequestIndex = receivingFriendRequests.FindIndex(requestObject => requestObject.id == requestId);            

        if (receivingRequestIndex >= 0)
        {
            receivingFriendRequests.RemoveAt(receivingRequestIndex);
            
            SingletonMonoBehaviour<GameController>.Instance.userFriendsReceivingRequest = receivingFriendRequests;
            friendRequestReceivingList = SingletonMonoBehaviour<GameController>.Instance.userFriendsReceivingRequest;

            UpdateList(receivingFriendRequests, FriendButton.ViewMode.FriendRequestReceiving);        
        }
        
    }

    /// <summary>
    /// Both callbacks only end the wait, so the request is removed from the local receiving list
    /// after either outcome.
    /// </summary>
    private IEnumerator CallRejectRequestAPI(UserFriendRequestModel request)
    {
        if (request == null)
        {
            ShowConfirmDialog(Localization.Format(LocalizationKey.ErrorTitle), Localization.Format(LocalizationKey.ErrorMessageUnknown));
            yield break;
        }

        bool isFinished = false;        

        SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(this.gameObject);

        UserFriendRequestModel.RejectRequest(request.id, (UserFriendRequestModel rejectedRequestObject) => 
        {
            isFinished = true;
        }, (HTTP response) =>
        {
            isFinished = true;
        });

        while (!isFinished)
        {
            yield return 0;
        }

        SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(this.gameObject);

        List<UserFriendRequestModel> receivingFriendRequests = SingletonMonoBehaviour<GameController>.Instance.userFriendsReceivingRequest;
        int receivingRequestIndex = receivingFriendRequests.FindIndex(requestObject => requestObject.id == request.id);            

        if (receivingRequestIndex >= 0)
        {
            receivingFriendRequests.RemoveAt(receivingRequestIndex);
            
            SingletonMonoBehaviour<GameController>.Instance.userFriendsReceivingRequest = receivingFriendRequests;
            friendRequestReceivingList = SingletonMonoBehaviour<GameController>.Instance.userFriendsReceivingRequest;

            UpdateList(receivingFriendRequests, FriendButton.ViewMode.FriendRequestReceiving);        
        }
    }

    /// <summary>
    /// Runs GameController's cancel coroutine and passes this view's GameObject along. A successful
    /// reply, or an error with status 500, removes the request locally.
    /// </summary>
    private void CancelRequest(UserFriendRequestModel request) {
        if (request == null) {
            ShowConfirmDialog(Localization.Format(LocalizationKey.ErrorTitle), Localization.Format(LocalizationKey.ErrorMessageUnknown));
            return;
        }

        StartCoroutine(
            SingletonMonoBehaviour<GameController>.Instance.CancelRequestFriend(
                request.id,
                (UserFriendRequestModel canceledRequest) => { OnFriendRequestCancelAction(canceledRequest); },
                (HTTP error) => {
                    if (error != null && error.response.StatusCode == 500) {
                        OnFriendRequestCancelAction(request);
                    }
                    else {
                        // A null error or any status other than 500 shows the generic error, and
                        // the local list is left unchanged.
                        ShowConfirmDialog(Localization.Format(LocalizationKey.ErrorTitle), Localization.Format(LocalizationKey.ErrorMessageUnknown));
                    }
                },
                this.gameObject
            )
        );
    }
    #endregion
    
    /// <summary>
    /// Loads a user profile by code while holding the operation lock. The wait ends only when the
    /// user arrives or the server answers 409. Any other error returns true from the callback
    /// without setting isFinished.
    /// </summary>
    private IEnumerator CallUserAPI(string code)
    {
        UserLeaderModel userFriend = null;
        bool isFinished = false;

        SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(this.gameObject);

        UserLeaderModel.Show(
            code,
            (UserLeaderModel user) =>
            {
                userFriend = user;
                isFinished = true;
            },
            (HTTP http) =>
            {
                if (http != null && http.response.StatusCode == 409)
                {
                    isFinished = true;
                    return false;
                }
                else
                {
                    return true;
                }
            }
        );

        while (!isFinished)
        {
            yield return 0;
        }

        SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(this.gameObject);

        if (userFriend != null)
        {
            // Configures the profile view once ChangeView creates it. Its mode follows the tab the
            // list controller was last initialized with: sending maps to FriendRequesting, and
            // anything else maps to FriendRequestReceiving.
            var setProfileView = new Action<ViewController>((vc) =>
            {
                var userProfileView = vc as UserProfileView;
                userProfileView.user = userFriend;
                userProfileView.leaderCharacter = userFriend.leader_character;
                if (friendListController.viewMode == FriendButton.ViewMode.FriendRequestSending)
                {
                    userProfileView.viewMode = UserProfileView.ViewMode.FriendRequesting;
                }
                else
                {
                    userProfileView.viewMode = UserProfileView.ViewMode.FriendRequestReceiving;
                }
                userProfileView.isBackable = true;
            });

            guiController.onTransitionView = guiController.ShowPlayerProfileView;
            // The second callback destroys the profile view's GameObject.
            guiController.ChangeView(setProfileView, (vc) => { Destroy(vc.gameObject); }, false);
        }
        else
        {
            ShowConfirmDialog(
                Localization.Format(LocalizationKey.ErrorTitle),
                Localization.Format(LocalizationKey.ErrorMessageUnknown)
            );
        }
    }
    /// <summary>
    /// Unlike the receiving side, this builds a new list from GameController's requesting list,
    /// removes the entry by id and stores the new list back. If no entry has that id, nothing is
    /// redrawn.
    /// </summary>
    private void OnFriendRequestCancelAction(UserFriendRequestModel cancelFriendRequest) {
        if (cancelFriendRequest == null) {
            ShowConfirmDialog(Localization.Format(LocalizationKey.ErrorTitle), Localization.Format(LocalizationKey.ErrorMessageUnknown));
            return;
        }

        List<UserFriendRequestModel> requestingList = new List<UserFriendRequestModel>(SingletonMonoBehaviour<GameController>.Instance.userFriendsRequesting);
        int index = requestingList.FindIndex(requestObject => requestObject.id == cancelFriendRequest.id);

        if (index >= 0) {
            requestingList.RemoveAt(index);
            SingletonMonoBehaviour<GameController>.Instance.userFriendsRequesting = requestingList;
            
            friendRequestingList = SingletonMonoBehaviour<GameController>.Instance.userFriendsRequesting;
            UpdateList(SingletonMonoBehaviour<GameController>.Instance.userFriendsRequesting, FriendButton.ViewMode.FriendRequestSending);
        }
    }

    /// <summary>
    /// Shows a single-button error dialog on this view's navigation controller.
    /// </summary>
    private void ShowConfirmDialog(string title, string message) {
        ConfirmDialog.Generate(
            this.navigationController,
            title,
            message,
            ConfirmDialog.ButtonStyle.NotCloseOk,
            false
        );
    }

    /// <summary>
    /// Unsubscribes the same two events Initialize added, then suspends any handler still loading
    /// and stops the fetch coroutines, so their callbacks no longer draw into this destroyed view.
    /// </summary>
    private void OnDestroy()
    {
        SingletonMonoBehaviour<GameController>.Instance.onUpdatedRequestFriends -= OnNeedRefreshList;
        SingletonMonoBehaviour<GameController>.Instance.onUpdatedReceivingRequestFriends -= OnNeedRefreshList;

        if (friendRequestingHandler!= null)
        {
            friendRequestingHandler.Suspend();
        }

        if (friendRequestReceivingHandler != null)
        {
            friendRequestReceivingHandler.Suspend();
        }

        if (friendRequestingCoroutine != null)
        {
            StopCoroutine(friendRequestingCoroutine);
        }        

        if (friendRequestReceivingCoroutine != null)
        {
            StopCoroutine(friendRequestReceivingCoroutine);
        }
    }
}
