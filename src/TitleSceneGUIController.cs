/*
 * Runs the title scene. Initialize shows the title main view, fades in and plays the Menu music.
 * When an OmotenashiManager exists, it also starts a coroutine that waits for the manager's
 * install ID and then shows a banner ad. The title view's online-start action calls onGameStart,
 * which the owner of this controller must assign, and its takeover action opens the data takeover
 * dialog. The other Show methods open dialogs anchored to operationView. The web view and
 * announcements dialogs remove the ad while open and restart the wait-and-show coroutine when they
 * close.
 */
using UnityEngine;
using System.Collections;
using System;

public class TitleSceneGUIController : SceneGUIController
{
    [SerializeField] Prefab titleViewPrefab;

    [SerializeField] Prefab dataTakeoverDialogPrefab;

    [SerializeField] Prefab mailLinkDialogPrefab;

    [SerializeField] Prefab webViewDialogPrefab;

    [SerializeField] Prefab agreementDialogPrefab;

    [SerializeField] Prefab announcementsDialogPrefab;

    /// <summary>
    /// ゲーム開始時処理
    /// </summary>
    public Action onGameStart;

    public TitleMainView titleMainView { private set; get; }

    public override void Initialize()
    {
        base.Initialize();

        if (SingletonMonoBehaviour<OmotenashiManager>.Instance != null)
        {
            StartCoroutine(WaitOmotenasiRoutine());
        }

        ShowTitleView();
    }

    /// <summary>
    /// 音楽オファリング
    /// IDが取得できたら広告を表示
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitOmotenasiRoutine()
    {
        // Yielding 0 waits one frame per check. There is no timeout, so the loop runs until the
        // install ID is ready or the coroutine is stopped along with this controller.
        while (!SingletonMonoBehaviour<OmotenashiManager>.Instance.isReadyInstallId)
        {
            yield return 0;
        }
        SingletonMonoBehaviour<OmotenashiManager>.Instance.ShowAdBannerSize1();
    }

    void ShowTitleView()
    {
        var view = navigationController.InstantiateView(titleViewPrefab, false) as TitleMainView;

        view.Initialize(this);

        view.SetAnchorsTransform(operationView);

        view.Show();

        // Both actions are assigned after Show and stored on the view. The online-start action
        // ends in GameOnlineStart, which depends on onGameStart having been set.
        view.onOnlineStart = () =>
        {
            GameOnlineStart();
        };

        view.onTakeover = () =>
        {
            ShowDataTakeoverDialog();
        };

        titleMainView = view;

        FadeIn();
        BgmManager.instance.Play("Menu");
    }

    public void ShowDataTakeoverDialog()
    {
        var panel = navigationController.InstantiateView(dataTakeoverDialogPrefab) as DataTakeoverDialog;
        panel.SetAnchorsTransform(operationView);
        // The dialog receives this controller along with a true flag when it is initialized.
        panel.Initialize(this, true);
        panel.Show();
    }

    public void ShowMailLinkDialog()
    {
        var panel = navigationController.InstantiateView(mailLinkDialogPrefab) as MailLinkDialog;
        panel.SetAnchorsTransform(operationView);
        panel.guiController = this;
        panel.Show();
    }

    /// <summary>
    /// 利用規約表示
    /// </summary>
    /// <param name="onAppeared"></param>
    /// <param name="onDisappeared"></param>
    public void ShowAgreementDialog(System.Action<ViewController> onAppeared = null, System.Action<ViewController> onDisappeared = null)
    {
        var panel = navigationController.InstantiateView(agreementDialogPrefab) as AgreementDialog;
        panel.SetAnchorsTransform(operationView);
        panel.DidAppearDelegate = onAppeared;
        panel.DidDisappearDelegate = (vc) =>
        {
            if (onDisappeared != null)
            {
                onDisappeared(vc);
            }
            Destroy(vc.gameObject);
        };

        panel.Show();
    }

    /// <summary>
    /// ヘルプ表示用WebView
    /// </summary>
    public void ShowWebViewDialog(HelpUrlList param, System.Action<ViewController> onAppeared = null, System.Action<ViewController> onDisappeared = null)
    {
        WebViewDialog panel = navigationController.InstantiateView(webViewDialogPrefab) as WebViewDialog;
        if (SingletonMonoBehaviour<OmotenashiManager>.Instance != null)
        {
            // The ad is removed before the help page opens. The disappear handler below shows it
            // again through the coroutine.
            SingletonMonoBehaviour<OmotenashiManager>.Instance.RemoveAd();
        }
        panel.DidAppearDelegate = onAppeared;
        // This handler calls onDisappeared and restarts the ad wait, but it does not destroy the
        // dialog object, unlike the announcements and agreement dialogs.
        panel.DidDisappearDelegate = (v) =>
        {
            if (onDisappeared != null)
            {
                onDisappeared(v);
            }
            // スリープから復帰時、しばらくすると表示される？項目もあるのでちょっと待ちを挟む
            if (SingletonMonoBehaviour<OmotenashiManager>.Instance != null)
            {
                StartCoroutine(WaitOmotenasiRoutine());
            }
        };
        panel.SetAnchorsTransform(operationView);
        // The page address is GameConst.HELP_URL followed by the name from param.GetUrlName(), and
        // the title comes from the HelpView localization key.
        panel.Initialize(Localization.Format(LocalizationKey.HelpView), GameConst.HELP_URL + param.GetUrlName());

        panel.Show();
    }

    /// <summary>
    /// タイトル画面用お知らせボタン
    /// </summary>
    /// <param name="onAppeared"></param>
    public void ShowTitleAnnouncementsDialog(System.Action<ViewController> onAppeared = null)
    {
        AnnouncementsDialog panel = navigationController.InstantiateView(announcementsDialogPrefab, false) as AnnouncementsDialog;
        if (SingletonMonoBehaviour<OmotenashiManager>.Instance != null)
        {
            SingletonMonoBehaviour<OmotenashiManager>.Instance.RemoveAd();
        }
        panel.DidAppearDelegate = onAppeared;
        panel.DidDisappearDelegate = (vc) =>
        {
            // The dialog is destroyed first, and the ad coroutine is started afterwards on this
            // controller, which outlives the dialog.
            Destroy(vc.gameObject);
            // スリープから復帰時、しばらくすると表示される？項目もあるのでちょっと待ちを挟む
            if (SingletonMonoBehaviour<OmotenashiManager>.Instance != null)
            {
                StartCoroutine(WaitOmotenasiRoutine());
            }
        };
        panel.SetAnchorsTransform(operationView);
        panel.guiController = this;
        panel.Initialize(AnnouncementsDialog.DialogType.Top, false);

        panel.Show();
    }

    /// <summary>
    /// ゲーム開始ボタンをタップ
    /// </summary>
    void GameOnlineStart()
    {
        // If onGameStart was never assigned, the tap only logs an error and the title screen
        // stays.
        if (onGameStart != null)
        {
            onGameStart();
        }
        else
        {
            Debug.LogError("onGameStart is Null");
        }
    }
}
