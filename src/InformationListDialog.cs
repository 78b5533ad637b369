/*
 * Menu dialog of buttons. Back removes it. The inheritance button removes it and asks the GUI
 * controller to change view to the user data inherit dialog, and the policy button changes to the
 * agreement dialog the same way. The old announcement and inquiry handlers do nothing.
 */
using System.Collections.Generic;
using UnityEngine;


public class InformationListDialog : NavigationView
{
    public MenuSceneGUIController guiController;
    // ダウンロードバー
    [SerializeField]
    private UISprite topSprite;

    // ダウンロードバースライダー
    [SerializeField]
    private UISlider downLoadBarSlider;

    #region UI Event方法

    /// <summary>
    /// バックボタンTapped
    /// </summary>
    public void BackButtonTapped()
    {
        this.Remove();
    }

    /// <summary>
    /// 旧版おしらせボタンTapped
    /// </summary>
    public void OldAnnouncementButtonTapped()
    {

    }

    /// <summary>
    /// 引継ぎボタンTapped
    /// </summary>
    public void InheritanceButtonTapped()
    {
        // ユーザデータ引き継ぎ画面に遷移させる
        this.Remove();

        // データ引き継ぎダイアログを表示
        guiController.onTransitionView = guiController.ShowUserDataInheritDialog;
        // onTransitionView is set before ChangeView so that the change opens the inherit dialog;
        // the callback destroys the view it receives.
        guiController.ChangeView(null, (vc) => 
        {
            Destroy(vc.gameObject);
        }, false);

    }

    /// <summary>
    /// お問合せボタンTapped
    /// </summary>
    public void InquiryButtonTapped()
    {
    }

    /// <summary>
    /// 規約ボタンTapped
    /// </summary>
    public void UserPolicyButtonTapped()
    {

        // ユーザ規約画面を表示
        this.guiController.onTransitionView = this.guiController.ShowAgreementDialog;
        // Unlike the inheritance button, this passes no callback and does not remove this dialog
        // first.
        this.guiController.ChangeView(null, null, false);
    }

    #endregion
}
