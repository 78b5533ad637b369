/*
 * Drives the match mode dialog. Initialize shows the country or friend panel for the given mode.
 * Every action button first closes the dialog by returning the GUI controller to its previous
 * view, then calls the callback the caller assigned. In VsPlayers, recruiting goes on directly
 * only while the user has battle points left; otherwise GameController's shortage dialog receives
 * the callback as its continuation.
 */
using System;
using UnityEngine;

public class MatchModeSelectView : NavigationView
{
    /// <summary>
    /// Assigned from outside; every button handler goes through it.
    /// </summary>
    public MenuSceneGUIController guiController;

    [SerializeField] private GameObject countryBattleView;

    [SerializeField] private GameObject friendBattleView;

    private MultiPlayController.Mode multiModeCategory;

    public Action onClickMemberRecruitingButton;

    public Action onClickPartyJoiningButton;

    public void Initialize(MultiPlayController.Mode multiModeCategory)
    {
        this.multiModeCategory = multiModeCategory;

        // Any other mode leaves both panels as the prefab set them.
        if (multiModeCategory == MultiPlayController.Mode.VsPlayers)
        {
            this.countryBattleView.SetActive(true);
            this.friendBattleView.SetActive(false);
        }
        else if (multiModeCategory == MultiPlayController.Mode.VsFriend)
        {
            this.countryBattleView.SetActive(false);
            this.friendBattleView.SetActive(true);
        }
    }
    public void OnClickCloseButton()
    {
        CloseDialog();
    }

    public void OnClickMemberRecruitingButton()
    {
        CloseDialog();
        if (multiModeCategory == MultiPlayController.Mode.VsPlayers)
        {
            // 魔法石の数が残っていた場合は移行する
            if (SingletonMonoBehaviour<GameController>.Instance.user.NowBattlePoint() > 0)
            {
                if (onClickMemberRecruitingButton != null)
                {
                    onClickMemberRecruitingButton();
                }
            }
            else
            {
                SingletonMonoBehaviour<GameController>.Instance.ShowBattlePointLessConfirmDialog(navigationController,
                                                     guiController,
                                                     delegate(){
                    if (onClickMemberRecruitingButton != null)
                    {
                        onClickMemberRecruitingButton();
                    }
                });
            }
        }
        else if (multiModeCategory == MultiPlayController.Mode.VsFriend
            && onClickMemberRecruitingButton != null)
        {
            onClickMemberRecruitingButton();
        }
    }

    public void OnClickPartyJoiningButton()
    {
        CloseDialog();
        if (onClickPartyJoiningButton != null)
        {
            onClickPartyJoiningButton();
        }
    }

    public void OnClickCountryHelpButton()
    {
        // The help view is destroyed once its destroy phase starts.
        Action<ViewController> onDestroyStarted = vc =>
        {
            Destroy(vc.gameObject);
        };
        guiController.ShowHelpView(HelpUrlList.NationalBattle, null, onDestroyStarted);
    }
    public void OnClickFriendHelpButton()
    {
        Action<ViewController> onDestroyStarted = vc =>
        {
            Destroy(vc.gameObject);
        };
        guiController.ShowHelpView(HelpUrlList.FriendBattle, null, onDestroyStarted);
    }

    /// <summary>
    /// Sets BackPreviousView as the transition to run, then changes to no view, so closing returns
    /// to the previous view.
    /// </summary>
    private void CloseDialog()
    {
        guiController.onTransitionView = guiController.BackPreviousView;
        guiController.ChangeView(null);
    }
}
