/*
 * Drives a match-request dialog as a small state machine on matchRequestState, with
 * matchRequestSide choosing between the receiving and applying routes. Button handlers change the
 * state and call SetActivePanel, which switches the visible panels. The receiving side goes from
 * party selection straight to CurrentlyAccepting. The applying side goes through FriendList and a
 * confirmation first. CloseButtonTapped steps back one level, or removes the dialog at Top.
 */
using UnityEngine;
public class MatchRequestDialog : NavigationView
{
    //親側なのか、子側なのか判別
    public enum MatchRequestSide{
        Receiving,
        Application
    }

    //状態判別
    public enum MatchRequestState{
        Top,
        HelperSelect,
        PartySelect,
        Password,
        FriendList,
        ConfilmMatchRequest,
        CurrentlyAccepting
    }

    public MenuSceneGUIController guiController;
    public MatchRequestState matchRequestState;
    public MatchRequestSide matchRequestSide;
    [SerializeField]
	private UIPanel topPanel;
    [SerializeField]
	private UIPanel friendListPanel;
    [SerializeField]
	private UIPanel confilmMatchRequestPanel;
    [SerializeField]
	private UIPanel currentlyAcceptingPanel;
    [SerializeField]
    private UIButton[] friendOpponentButton;
    [SerializeField]
    private UILabel tempInformation;
	[SerializeField]
	private UISprite[] playerSprite;
    [SerializeField]
	private UILabel[] playerNameLabel;

    private int friendOpponentID;
    private string friendOpponentName;
    private string friendOpponentSpriteName;

    private bool isMatchReceiving
    {
        get
        {
            return matchRequestSide == MatchRequestSide.Receiving;
        }
    }

    void Start()
    {
        matchRequestState = MatchRequestState.Top;
        SetActivePanel();
    }

    /// <summary>
    /// Only records the side and state; panels stay as they are because SetActivePanel is not
    /// called and has no case for HelperSelect.
    /// </summary>
    public void ReceivingSideButtonTapped()
    {
        Debug.Log("ReceivingSideButtonTapped");
        matchRequestSide = MatchRequestSide.Receiving;
        matchRequestState = MatchRequestState.HelperSelect;
    }

    public void ApplicationSideButtonTapped()
    {
        Debug.Log("ApplicationSideButtonTapped");
        matchRequestSide = MatchRequestSide.Application;
        matchRequestState = MatchRequestState.HelperSelect;
    }

    public void FinishedHelperSelect()
    {
        matchRequestState = MatchRequestState.PartySelect;
    }

    public void FinishedPartySelect()
    {
        if(isMatchReceiving)
        {
            matchRequestState = MatchRequestState.CurrentlyAccepting;
            SetActivePanel();
        }
        else
        {
            matchRequestState = MatchRequestState.FriendList;
            // Button IDs are assigned before the friend list panel is shown.
            FriendListInitialize();
            SetActivePanel();
        }
    } 

    public void CalledPassword()
    {
        matchRequestState = MatchRequestState.Password;
    }

    private void FriendListInitialize()
    {
        // Fixed IDs are handed out by button position. friendOpponentButton may hold at most six
        // entries, and each must carry a FriendOpponentButton component.
        int[] tempFriendID = { 1, 2, 3, 5, 8, 13 };
        int tempFriendLength = friendOpponentButton.Length;

        for (int i = tempFriendLength - 1; i >= 0; i--)
        {
            FriendOpponentButton tempButton;
            tempButton = friendOpponentButton[i].gameObject.GetComponent<FriendOpponentButton>();

            tempButton.friendID = tempFriendID[i];
        }
    }

    public void FriendOpponentButtonTapped(int id)
    {
        matchRequestState = MatchRequestState.ConfilmMatchRequest;
        // ConfilmMatchRequest only turns its own panel on, so the friend list panel stays active
        // underneath.
        SetActivePanel();

        Debug.Log("FriendID = " + id);
        friendOpponentID = id;
    
        // Shows the chosen ID; for example, id 5 gives "FriendID = 5".
        tempInformation.text = "FriendID = " + friendOpponentID;
    }

    public void ConfilmMatchRequest_YesButtonTapped()
    {
        matchRequestState = MatchRequestState.CurrentlyAccepting;
        SetActivePanel();
    }

    public void ConfilmMatchRequest_NoButtonTapped()
    {
        matchRequestState = MatchRequestState.FriendList;
        SetActivePanel();
    }

    public void CurrentlyAccepting_CancelButtonTapped()
    {
        // Cancel returns to the friend list, whereas the close button in this state returns to
        // Top.
        matchRequestState = MatchRequestState.FriendList;
        SetActivePanel();
    }

    public void CurrentlyAccepting_StartButtonTapped()
    {
        //対戦開始処理。
        MatchBattleStart();
        Remove();
    }

    private void MatchBattleStart()
    {
    }

    private void SetActivePanel()
    {
        // Top, FriendList and CurrentlyAccepting set all four panels. States without a case
        // (HelperSelect, PartySelect, Password) leave every panel unchanged.
        switch(matchRequestState)
        {
            case MatchRequestState.Top:
                topPanel.gameObject.SetActive(true);
                friendListPanel.gameObject.SetActive(false);
                confilmMatchRequestPanel.gameObject.SetActive(false);
                currentlyAcceptingPanel.gameObject.SetActive(false);
                break;

            case MatchRequestState.FriendList:
                confilmMatchRequestPanel.gameObject.SetActive(false);
                topPanel.gameObject.SetActive(false);
                friendListPanel.gameObject.SetActive(true);
                currentlyAcceptingPanel.gameObject.SetActive(false);
                break;

            case MatchRequestState.ConfilmMatchRequest:
                confilmMatchRequestPanel.gameObject.SetActive(true);
                break;

            case MatchRequestState.CurrentlyAccepting:
                confilmMatchRequestPanel.gameObject.SetActive(false);
                topPanel.gameObject.SetActive(false);
                friendListPanel.gameObject.SetActive(false);
                currentlyAcceptingPanel.gameObject.SetActive(true);
                break;
        }
    }

    //閉じるボタン
    public void CloseButtonTapped()
    {
        // The selection states and FriendList go back to Top, the confirmation goes back to
        // FriendList, and CurrentlyAccepting goes back to Top.
        switch(matchRequestState)
        {
            case MatchRequestState.Top:
                Remove();
                break;

            case MatchRequestState.HelperSelect:
            case MatchRequestState.PartySelect:
            case MatchRequestState.Password:
            case MatchRequestState.FriendList:
                matchRequestState = MatchRequestState.Top;
                SetActivePanel();
                break;
            
            case MatchRequestState.ConfilmMatchRequest:
                matchRequestState = MatchRequestState.FriendList;
                SetActivePanel();
                break;

            case MatchRequestState.CurrentlyAccepting:
                matchRequestState = MatchRequestState.Top;
                SetActivePanel();
                break;
        }
    }
}
