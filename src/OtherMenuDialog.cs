/*
 * Drives a menu dialog of buttons, most of which play a sound and route to another screen through
 * the shared MenuSceneGUIController. Initialize uses the debug button looked up in Awake. It hides
 * or shows optional buttons and re-lays out the grid, subscribes to the GameController
 * friend-request event and draws the friend badge, and sets the campaign balloons. Most button
 * handlers store a Show method in guiController.onTransitionView and then call ChangeView.
 * DidDisappear removes the event subscription that Initialize added.
 */
using System;
using DG.Tweening;
using UnityEngine;
using shared.Data;

public class OtherMenuDialog : MenuNavigationView
{
    public MenuSceneGUIController guiController;

    [SerializeField]
    private UIGrid grid;
    [SerializeField]
    private UIButton codeInputButton;
    [SerializeField]
    private NotiyController friendNotiy;
    [SerializeField]
    private CampaignBalloonController shopCampaignBalloon;
    [SerializeField]
    private CampaignBalloonController colosseumCampaignBalloon;
    [SerializeField]
    private UIButton campaignLoginBonusButton;
    
    /// <summary>
    /// Found once in Awake among this dialog's children; it can be null, which Initialize checks
    /// before use.
    /// </summary>
    private DebugMenuButton debugMenuButton;

    protected override void Awake()
    {
        base.Awake();
        debugMenuButton = GetComponentInChildren<DebugMenuButton>();
    }

    public void Initialize()
    {
        // Hiding a grid child does not move the others, so each visibility change is followed by
        // grid.Reposition to lay the buttons out again.
        if (ServerConfig.ReviewMode)
        {
            codeInputButton.gameObject.SetActive(false);
            grid.Reposition();
        }

        if (ServerConfig.ClosedBetaMode)
        {
            codeInputButton.gameObject.SetActive(false);
            grid.Reposition();
        }

        // The campaign login bonus button is only switched on here, never hidden, so with no open
        // login campaign it keeps the active state it already had.
        if (MstCampaigns.IsOpenLoginCampaign())
        {
            campaignLoginBonusButton.gameObject.SetActive(true);
            grid.Reposition();
        }

        // Subscribed here and removed in DidDisappear; UpdateFriendNotiy is also called at once so
        // the badge is correct before any event arrives.
        SingletonMonoBehaviour<GameController>.Instance.onUpdatedReceivingRequestFriends += OnUpdateReceivingRequestFriends;
        UpdateFriendNotiy();

        CampaignUtil.UpdateBalloonVisualForCommon(shopCampaignBalloon, CampaignUtil.CampaignKind.DiamondAppend, true);
        CampaignUtil.UpdateBalloonVisualForCommon(colosseumCampaignBalloon, CampaignUtil.CampaignKind.FriendPointUpSoloRingHelper, true);                
        // The multi-ring guest campaign is tried only when the solo-ring helper call has left the
        // colosseum balloon inactive.
        if (!colosseumCampaignBalloon.gameObject.activeSelf)
        {
            CampaignUtil.UpdateBalloonVisualForCommon(colosseumCampaignBalloon, CampaignUtil.CampaignKind.FriendPointUpMultiRingGuest, true);
        }

        if (debugMenuButton != null)
        {
            // The callback re-lays out the grid after the debug button switches state, for the
            // same reason as above.
            debugMenuButton.SwitchingEnable(() =>
            {
                grid.Reposition();
            });
        }
    }

    private void UpdateFriendNotiy()
    {
        // Hides first so a null or empty request list leaves the badge hidden; with 3 pending
        // requests it is shown again and given the count 3.
        friendNotiy.Hide();
        if (SingletonMonoBehaviour<GameController>.Instance.userFriendsReceivingRequest == null ||
            SingletonMonoBehaviour<GameController>.Instance.userFriendsReceivingRequest.Count <= 0)
        {
            return;
        }
        friendNotiy.Show();
        friendNotiy.UpdateNum(SingletonMonoBehaviour<GameController>.Instance.userFriendsReceivingRequest.Count);
    }

    private void OnUpdateReceivingRequestFriends()
    {
        // Unity's overloaded equality reports a destroyed object as null, so this skips the update
        // if the event fires after the dialog has been destroyed.
        if (this == null)
        {
            return;
        }
        UpdateFriendNotiy();
    }

    public void OnClickCloseButton()
    {
        SeManager.instance.PlaySound(SeManager.SeType.se_ui_no, 0f, 1f, true);
        this.Remove();
    }

    public void OnClickPrefecturePlazaButton()
    {
        SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes, 0f, 1f, true);
        guiController.ShowPrefecturePlaza();
    }

    public void OnClickColosseumButton()
    {
        SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes, 0f, 1f, true);
        // The colosseum and code-input handlers pass null as the second ChangeView argument, so no
        // callback destroys the received view controller's object.
        guiController.onTransitionView = guiController.ShowMatchingMainView;
        guiController.ChangeView(null, null, false);
    }

    public void OnClickShopButton()
    {
        SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes, 0f, 1f, true);
        guiController.onTransitionView = guiController.ShowShopView;
        // The second argument destroys the game object of whatever view controller ChangeView
        // hands it; the same pattern repeats in the handlers below.
        guiController.ChangeView(null, viewController => Destroy(viewController.gameObject), false);
    }

    public void OnClickFriendButton()
    {
        SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes, 0f, 1f, true);
        guiController.onTransitionView = guiController.ShowFriendMainView;
        guiController.ChangeView(null, viewController => Destroy(viewController.gameObject), false);
    }

    public void OnClickProfileButton()
    {
        SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes);
        // Passed as the first ChangeView argument; the view controller it receives must be a
        // UserProfileView, since the as-cast result is used without a null check.
        Action<ViewController> beforeTransitionView = viewController =>
        {
            var userProfileView = viewController as UserProfileView;
            var user = SingletonMonoBehaviour<GameController>.Instance.user;
            userProfileView.viewMode = UserProfileView.ViewMode.User;
            userProfileView.user = user;
            // The leader comes from the first party only when parties is non-null and non-empty;
            // otherwise leaderCharacter keeps its prior value.
            if (user.parties != null && 0 < user.parties.Length)
                userProfileView.leaderCharacter = user.parties[0].leader;
            userProfileView.isBackable = false;
        };

        guiController.onTransitionView = guiController.ShowPlayerProfileView;
        guiController.ChangeView(beforeTransitionView, viewController => Destroy(viewController.gameObject), true);
    }

    public void OnClickPictureBookButton()
    {
        SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes, 0f, 1f, true);
        guiController.onTransitionView = guiController.ShowPictureBookView;
        guiController.ChangeView(null, viewController => Destroy(viewController.gameObject), true);
    }

    public void OnClickAreaIntroduceButton()
    {
        SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes, 0f, 1f, true);
        guiController.onTransitionView = guiController.ShowAreaIntroduceDialog;
        guiController.ChangeView(null, viewController => Destroy(viewController.gameObject), false);
    }
    
    public void OnClickLoginBonusButton()
    {
        SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes, 0f, 1f, true);
        guiController.onTransitionView = guiController.ShowHomeLoginSheetDialog;
        guiController.ChangeView(null, viewController => Destroy(viewController.gameObject), false);
    }

    public void OnClickCampaignLoginBonusButton()
    {
        SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes, 0f, 1f, true);
        guiController.onTransitionView = guiController.ShowHomeCampaignLoginSheetDialog;
        guiController.ChangeView(null, viewController => Destroy(viewController.gameObject), false);
    }

    public void OnClickCodeInputButton()
    {
        SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes, 0f, 1f, true);
        guiController.onTransitionView = guiController.ShowCodeInputView;
        guiController.ChangeView(null, null, false);
    }

    public void OnClickSettingButton()
    {
        SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes, 0f, 1f, true);
        guiController.onTransitionView = guiController.ShowSettingView;
        guiController.ChangeView(null, viewController =>
        {
            // Saves PlayerPrefs before the settings view's object is destroyed.
            PlayerPrefs.Save();
            Destroy(viewController.gameObject);
        }, false);
    }

    public void OnClickInquiryButton()
    {
        SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes, 0f, 1f, true);
        guiController.onTransitionView = guiController.ShowMailLinkView;
        guiController.ChangeView(null, viewController => Destroy(viewController.gameObject), false);
    }

    public void OnClickPhoneChangeButton()
    {
        SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes, 0f, 1f, true);
        guiController.onTransitionView = guiController.ShowUserDataInheritDialog;
        guiController.ChangeView(null, viewController => Destroy(viewController.gameObject), false);
    }

    public void OnClickCreditButton()
    {
        SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes, 0f, 1f, true);
        guiController.onTransitionView = guiController.ShowCreditView;
        guiController.ChangeView(null, viewController => Destroy(viewController.gameObject), false);
    }

    public void OnClickDebugMenuButton()
    {
        // The DebugManager singleton can be absent, in which case the click does nothing.
        if (SingletonMonoBehaviour<DebugManager>.Instance != null)
        {
            SingletonMonoBehaviour<DebugManager>.Instance.ShowDebugWindow();
        }
    }

    public override void DidDisappear()
    {
        // Counterpart of the += in Initialize, so GameController stops calling back into this
        // dialog once it has disappeared.
        SingletonMonoBehaviour<GameController>.Instance.onUpdatedReceivingRequestFriends -= OnUpdateReceivingRequestFriends;
        base.DidDisappear();
    }
}
