/*
 * Drives an announcement dialog. It fetches announcements from the server, lists them newest first
 * in pages of ten, opens one in an embedded web view, and lets the player claim attached gifts one
 * at a time or in a batch. The current screen is held in containerType. Handlers change it, then
 * call UpdateChangeView to toggle widgets, or RefreshView to also clear and refetch the list.
 * Network steps run as coroutines that take an operation lock and poll a completion flag once per
 * frame. A second entry path, Initialize with isBanner followed by OpenAnnouncementWebview, shows
 * one announcement from stored banner fields instead of the list, and the reload, receive and back
 * handlers branch on that flag.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System;
using System.Collections.Generic;

public class AnnouncementsDialog : MenuNavigationView
{
    /// <summary>
    /// コンテナタイプ
    /// </summary>
    public enum ContainerType
    {
        Main,                   // メイン表示
        Detail,                 // 詳細表示
        ReceivedGift,           // 受取済みギフト一覧表示
        ReceivedDetail,         // 受取済みギフト詳細表示
    }

    /// <summary>
    /// ダイアログタイプ
    /// </summary>
    public enum DialogType
    {
        /// <summary>
        /// Top dialogs show no received-gift view and no receive buttons. Only Home with Main or
        /// Detail can show them.
        /// </summary>
        Home,       // ホーム画面用
        Top,        // トップ画面用
    }

    #region const

    // 表示数
    private const int SHOW_ITEM_SIZE = 10;

    #endregion

    #region SerializeFields

    /// <summary>
    /// オブジェクトを参照する親のUI (なるべくシーンのルートに配置されているものを登録する/無い場合は生成して無理矢理登録する
    /// </summary>
    public SceneGUIController guiController;

    /// <summary>
    /// お知らせのプレハブ
    /// </summary>
    [SerializeField]
    private Prefab announcementsItem;

    /// <summary>
    /// タイトルのラベル
    /// </summary>
    [SerializeField]
    private UILabel titleLabel;

    /// <summary>
    /// メインビュー部分
    /// </summary>
    [SerializeField]
    private UIWidget mainView;

    /// <summary>
    /// まとめて受取ボタン
    /// </summary>
    [SerializeField]
    private UIButton bundleReceiveGiftButton;

    /// <summary>
    /// お知らせのリストを表示するのに使用するグリッド
    /// </summary>
    [SerializeField]
    private UIGrid announcementListGrid;

    /// <summary>
    /// スクロールビュー
    /// </summary>
    [SerializeField]
    private UIScrollView scrollView;

    /// <summary>
    /// 履歴ボタンのコンテナ
    /// </summary>
    [SerializeField]
    private UIWidget historyButtonContainer;

    /// <summary>
    /// 履歴ボタンの通知のお知らせ
    /// </summary>
    [SerializeField]
    private NotiyController historyButtonNotiy;

    /// <summary>
    /// 画面切り替えボタン
    /// </summary>
    [SerializeField]
    private UIButton viewChangeButton;

    /// <summary>
    /// 画面切り替えボタンのラベル
    /// </summary>
    [SerializeField]
    private UILabel viewChangeLabel;

    /// <summary>
    /// ダイアログクローズボタン
    /// </summary>
    [SerializeField]
    private UIButton dialogCloseButton;

    /// <summary>
    /// 詳細ビュー部分
    /// </summary>
    [SerializeField]
    private UIWidget detailView;

    /// <summary>
    /// 贈り物受け取りボタン
    /// </summary>
    [SerializeField]
    private UIButton giftReceiveButton;

    /// <summary>
    /// 受取期限表示ラベル
    /// </summary>
    [SerializeField]
    private UILabel announcementLimitLabel;

    /// <summary>
    /// WEBビュー
    /// </summary>
    [SerializeField]
    private WebViewWindowController webviewWindow;

    /// <summary>
    /// 受取済み画面からホームに戻るボタン
    /// </summary>
    [SerializeField]
    private UIButton receivedBackButton;

    #endregion

    #region Member

    // お知らせ一覧格納用
    private UserAnnouncementsModel[] announceModelList;

    // 表示中のお知らせ
    private UserAnnouncementsModel selectedAnnouncementModel;

    /// <summary>
    /// Fixed by Initialize. Selects which fetch CallAnnounceAPI makes and whether gift controls may
    /// appear.
    /// </summary>
    private DialogType dialogType;              // ダイアログ タイプ
    /// <summary>
    /// The screen state read by UpdateChangeView, CallAnnounceAPI and the back handlers. It must be
    /// set before either of those view methods is called.
    /// </summary>
    private ContainerType containerType;        // コンテナ タイプ

    // 表示リスト
    private List<AnnouncementsItemView> announcementItemList = new List<AnnouncementsItemView>();

    // 表示済みページ
    private int showPage;

    /// <summary>
    /// True while the dialog shows an announcement opened through the banner path.
    /// ReloadWebViewContent, OnClickGiftReceiveButton and ReloadBannerView then take the id and
    /// type from the banner fields instead of selectedAnnouncementModel.
    /// </summary>
    private bool isBannerView;
    /// <summary>
    /// Banner gift state kept by OpenAnnouncementWebview so the receive button can claim this id
    /// later without a list model.
    /// </summary>
    private int? user_banner_announcement_gift_id;
    private bool user_banner_announcement_received;
    public int? mst_banner_announcement_id;
    public string user_banner_announcementable_type;

    // タイトル演出画面表示後、ポップアップを開いた場合にreloadWebViewContentを呼んでしまう問題の回避
    private bool needReloadWebViewContent;
    /// <summary>
    /// Counts retries after a web view error. OnClickWebViewContent allows one reload before
    /// showing the timeout dialog, and opening a detail view resets it to zero.
    /// </summary>
    private int sessionTimeoutErrorReloadCount;

    /// <summary>
    /// Placeholders are the announcement id, its type string and the current auth token. Callers
    /// pass a fresh token each time the page loads.
    /// </summary>
    private readonly string ANNOUNCEMENTS_WEB_URL = ServerConfig.ServerBaseUrl + "/webview/announcements?id={0:D}&type={1}&t={2}";

    #endregion

    /// <summary>
    /// ダイアログを初期化
    /// </summary>
    public void Initialize(DialogType type, bool isBanner = false)
    {
        // UpdateChangeView below reads both fields, so they are set before it runs.
        dialogType = type;
        containerType = ContainerType.Main;

        // Every panel is hidden first. The Main branch of UpdateChangeView then turns the main
        // view back on, so only the web view and detail view stay hidden.
        mainView.gameObject.SetActive(false);
        webviewWindow.SetVisibility(false);
        webviewWindow.gameObject.SetActive(false);

        detailView.gameObject.SetActive(false);

        // The limit label is only filled when master data is loaded. Otherwise it keeps whatever
        // text the prefab had.
        if (Mst.Instance != null)
        {
            announcementLimitLabel.text = Localization.Format(LocalizationKey.AnnouncementLimitText, Mst.Instance.mstConstants[0].announcement_limited_day);
        }

        bundleReceiveGiftButton.gameObject.SetActive(false);
        historyButtonContainer.gameObject.SetActive(false);

        // The Main branch clears isBannerView, which is why the banner flag is assigned only after
        // this call.
        UpdateChangeView();

        isBannerView = isBanner;

        //看板から開く場合は看板の表示が優先
        if (isBanner == false)
        {
            // In banner mode the list is not fetched here. It is only loaded later by RefreshView,
            // for example when the detail back button is pressed.
            RefreshView();
        }
    }

    private void OnEnable()
    {
        // Set when a gift claim was blocked by the character check. The web view page is reloaded
        // when the dialog becomes active again.
        if (needReloadWebViewContent == true)
        {
            ReloadWebViewContent();
        }
    }

    /// <summary>
    ///  ビュー更新
    /// </summary>
    private void UpdateChangeView()
    {
        // Only widget visibility, titles and the web view load are handled here. The list contents
        // are left as they are, and RefreshView handles those.
        switch (containerType)
        {
            case ContainerType.Main:
                
                //メインダイアログに戻る場合は看板から開かれてたとしても通常の取材記事ビューにする。
                isBannerView = false;

                mainView.gameObject.SetActive(true);
                detailView.gameObject.SetActive(false);

                dialogCloseButton.gameObject.SetActive(true);
                viewChangeButton.gameObject.SetActive(true);
                receivedBackButton.gameObject.SetActive(false);
                // On Home the change button leads to the received-gift list. Its label names that
                // target screen, not the current one.
                if (dialogType == DialogType.Home)
                {
                    titleLabel.text = Localization.Format(LocalizationKey.AnnouncementsTitleHome);
                    viewChangeLabel.text = Localization.Format(LocalizationKey.AnnouncementsTitleReceivedGift);
                }
                else
                {
                    titleLabel.text = Localization.Format(LocalizationKey.AnnouncementsTitleTop);

                    // トップ画面の場合は受取済みをお知らせを提供していないので、非表示にする
                    viewChangeButton.gameObject.SetActive(false);
                }

                // スクロール位置を先頭へ移動する
                this.scrollView.ResetPosition();

                break;

            // Received list: the back button replaces the change button, and both receive buttons
            // are forced off because these gifts are already claimed.
            case ContainerType.ReceivedGift:

                mainView.gameObject.SetActive(true);
                detailView.gameObject.SetActive(false);

                dialogCloseButton.gameObject.SetActive(true);
                viewChangeButton.gameObject.SetActive(false);
                receivedBackButton.gameObject.SetActive(true);

                titleLabel.text = Localization.Format(LocalizationKey.AnnouncementsTitleReceivedGift);

                // 受取済み一覧表示の場合は、「まとめて受取」ボタンと「贈り物受取」ボタンを表示しない。
                bundleReceiveGiftButton.gameObject.SetActive(false);
                giftReceiveButton.gameObject.SetActive(false);

                // スクロール位置を先頭へ移動する
                this.scrollView.ResetPosition();

                break;

            // Both detail states share the web view setup. They differ only in whether the single
            // receive button can appear.
            case ContainerType.Detail:
            case ContainerType.ReceivedDetail:

                mainView.gameObject.SetActive(false);
                detailView.gameObject.SetActive(true);

                // この関数内でgameObjectをOnにするようになっているので、mainView、detailViewの次にActiveしないといけない。
                webviewWindow.gameObject.SetActive(true);
                webviewWindow.SetVisibility(true);

                dialogCloseButton.gameObject.SetActive(false);

                // Opening a detail view gives a fresh retry budget for the session-timeout
                // handling in OnClickWebViewContent.
                sessionTimeoutErrorReloadCount = 0;
                webviewWindow.onClickWebViewContent = OnClickWebViewContent;

                // The page loads asynchronously after authentication, so the button state set
                // below may appear before the page does.
                ReloadWebViewContent();

                // The receive button can only appear for an unclaimed Home detail. ReceivedDetail
                // and every Top dialog fall through to hide it.
                if (dialogType == DialogType.Home && containerType == ContainerType.Detail)
                {
                    UserAnnouncementsModel.AnnoucementType type = (UserAnnouncementsModel.AnnoucementType)selectedAnnouncementModel.type_id;

                    //アイテム以外は受け取れるかチェックしない。
                    if (type == UserAnnouncementsModel.AnnoucementType.APOLOGY || type == UserAnnouncementsModel.AnnoucementType.GIFT)
                    {
                        giftReceiveButton.gameObject.SetActive(true);
                    }
                    else
                    {
                        // For other types the button depends on the banner models held by
                        // MenuController. For example, an item announcement with id 5 is claimable
                        // only if a banner model has id 5, the same type, a user announcement id,
                        // and is not yet received.
                        bool canReceive = CanReceiveGift(selectedAnnouncementModel.user_announcementable_id, selectedAnnouncementModel.user_announcementable_type);

                        giftReceiveButton.gameObject.SetActive(canReceive);
                    }
                }
                else
                {
                    giftReceiveButton.gameObject.SetActive(false);
                }

                break;
        }
    }

    //自分へMST_announcement贈り物が来ているか（＝自分が受け取ったUserAnnouncementがあって、かつそのUserAnnouncementがfalse）
    private bool CanReceiveGift(int user_announcementable_id, string user_announcementable_type)
    {
        // Returns true on the first banner model that matches, and false if there are none or none
        // match. The null check on mst_announcement_id sits after the equality test, and a null id
        // already fails that test against an int.
        foreach (var model in SingletonMonoBehaviour<MenuController>.Instance.userBannerModels)
        {
            if (model.mst_announcement_id == user_announcementable_id && model.mst_announcement_id != null
                && model.user_announcementable_type == user_announcementable_type && model.user_announcement_id != null && model.user_announcement_received == false)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// ログイン時のタイトル演出が終了した時点で知らせの期限切れが無いかチェックし、
    /// 期限切れがあれば知らせの詳細WEBビューを開く
    /// </summary>
    public void OpenAnnouncementWebview(int? mst_announcement_id, string mst_announcementable_type, int? user_announcement_id, bool isReceived)
    {

        //貰うボタンが押されたときにページをリロードしないといけないので必要な値を保持しておく。
        user_banner_announcement_gift_id = user_announcement_id;
        user_banner_announcement_received = isReceived;
        mst_banner_announcement_id = mst_announcement_id;
        user_banner_announcementable_type = mst_announcementable_type;

        // The URL is built with the token already held and no authentication first.
        // ReloadWebViewContent re-authenticates and rebuilds it if the page reports an error.
        string webUrl = string.Format(this.ANNOUNCEMENTS_WEB_URL, mst_announcement_id, mst_announcementable_type, Net.HTTP.GetAuthToken());

        // 詳細画面を開く
        this.containerType = ContainerType.Detail;
        this.mainView.gameObject.SetActive(false);
        this.detailView.gameObject.SetActive(true);

        // この関数内でgameObjectをOnにするようになっているので、mainView、detailViewの次にActiveしないといけない。
        webviewWindow.gameObject.SetActive(true);
        this.webviewWindow.SetVisibility(true);

        this.dialogCloseButton.gameObject.SetActive(false);

        // webViewコンテンツクリックイベントの登録
        this.sessionTimeoutErrorReloadCount = 0;
        this.webviewWindow.onClickWebViewContent = this.OnClickWebViewContent;

        this.webviewWindow.SetUrl(webUrl);

        // The receive button needs a user announcement id to send to the server, so it is shown
        // only when one exists and it has not been claimed.
        if (user_announcement_id != null && isReceived == false)
        {
            // 受け取るボタン表示
            this.giftReceiveButton.gameObject.SetActive(true);
        }
        else
        {
            // 表示しない
            this.giftReceiveButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each call authenticates first and then builds the URL with the token from that
    /// authentication, so a reload also refreshes the token in the page address.
    /// </summary>
    private void ReloadWebViewContent()
    {
        // 認証実行
        SingletonMonoBehaviour<GameController>.Instance.Authenticate((bool isSuccess) =>
        {
            if (isSuccess)
            {

                // The banner values take priority only when banner mode is on and a banner id was
                // stored. Otherwise selectedAnnouncementModel must be set, or reading its fields
                // fails.
                bool isBannerAndExpira = isBannerView && mst_banner_announcement_id != null;
                int mst_id = isBannerAndExpira ? mst_banner_announcement_id.Value : selectedAnnouncementModel.user_announcementable_id;
                string mst_type = isBannerAndExpira ? user_banner_announcementable_type : selectedAnnouncementModel.user_announcementable_type;
                string webUrl = string.Format(this.ANNOUNCEMENTS_WEB_URL, mst_id, mst_type, Net.HTTP.GetAuthToken());
                this.webviewWindow.SetUrl(webUrl);

            }
            else
            {
                // エラーメッセージ
                var confirmDialog = ConfirmDialog.Generate(
                    this.navigationController,
                    Localization.Format(LocalizationKey.ErrorTitle),
                    Localization.Format(LocalizationKey.ErrorMessageCommunication),
                    ConfirmDialog.ButtonStyle.NotCloseOk,
                    false);
                confirmDialog.Show();
            }
        }, this.gameObject, true);
    }

    #region Main view

    /// <summary>
    /// 全表示を更新
    /// </summary>
    private void RefreshView()
    {
        // The list restarts at page zero. The old item views are destroyed before the new fetch
        // fills the first page again.
        showPage = 0;

        UpdateChangeView();
        ClearAnnounceList();

        // The callback also runs when the fetch fails. In that case the previous
        // announceModelList, if any, is rebuilt into the list.
        StartCoroutine(CallAnnounceAPI(() =>
        {
            AddAnnouncementsItem();

            // お知らせがあったら「まとめて受取」ボタンを表示する。
            if ((dialogType == DialogType.Home) && (containerType == ContainerType.Main))
            {
                // The bundle button checks the whole fetched list, not only the visible page. One
                // APOLOGY or GIFT anywhere is enough to show it.
                bool isDisplayBundleReceiveGiftButton = false;
                foreach (var model in this.announceModelList)
                {
                    UserAnnouncementsModel.AnnoucementType type = (UserAnnouncementsModel.AnnoucementType)model.type_id;
                    if (type == UserAnnouncementsModel.AnnoucementType.APOLOGY || type == UserAnnouncementsModel.AnnoucementType.GIFT)
                    {
                        isDisplayBundleReceiveGiftButton = true;
                        break;
                    }
                }
                bundleReceiveGiftButton.gameObject.SetActive(isDisplayBundleReceiveGiftButton);
            }

            // スクロール位置を先頭へ移動する
            this.scrollView.ResetPosition();
        }));
    }

    /// <summary>
    /// Holds the operation lock on this object until the request succeeds or fails. isFinish is set
    /// by either callback, or straight away when no request fits the current dialog and screen.
    /// </summary>
    private IEnumerator CallAnnounceAPI(Action onFinished)
    {
        bool isFinish = false;
        SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(this.gameObject);

        Action<UserAnnouncementsModel[]> onSuccess = (model) =>
        {
            // Replaces the stored list only on success. An error leaves the earlier array in
            // place.
            this.announceModelList = model;
            isFinish = true;
        };

        Action onError = () =>
        {
            isFinish = true;
        };

        switch (dialogType)
        {
            case DialogType.Home:
                {
                    switch (containerType)
                    {
                        // ホーム画面用
                        case ContainerType.Main:
                            UserAnnouncementsModel.GetUserAnnouncementsForMypage(onSuccess, onError);
                            break;
                        // ホーム画面用・受取済みタブ
                        case ContainerType.ReceivedGift:
                            UserAnnouncementsModel.GetUserAnnouncementsForReceivedGift(onSuccess, onError);
                            break;
                        // Detail states have no list request, so the coroutine finishes at once
                        // without changing announceModelList.
                        default:
                            isFinish = true;
                            break;
                    }
                    break;
                }
            // トップ画面用
            case DialogType.Top:
                // Top dialogs authenticate before fetching. A failed authentication goes through
                // the same error callback as a failed request.
                SingletonMonoBehaviour<GameController>.Instance.Authenticate((bool isSuccess) => {
                    if (isSuccess)
                    {
                        UserAnnouncementsModel.GetUserAnnouncementsForTop(onSuccess, onError);
                    }
                    else
                    {
                        onError();
                    }
                }, null, true);
                break;
            default:
                isFinish = true;
                break;
        }

        // Polls once per frame until a callback fires. The lock is released only after that.
        while (!isFinish)
        {
            yield return 0;
        }

        SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(this.gameObject);

        if (onFinished != null)
        {
            onFinished();
        }
    }

    /// <summary>
    /// Sends all ids in one request and flattens the per-announcement reward arrays into one array.
    /// It then refreshes cached characters and items when the rewards include them, and only after
    /// that calls onFinished.
    /// </summary>
    private IEnumerator CallReceiveAPI(Action<UserRewardReceiveModel[]> onFinished, int[] ids)
    {
        bool isFinish = false;
        UserRewardReceiveModel[][] multiReceiveModels = null;

        SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(this.gameObject);

        UserAnnouncementsModel.PutReceiveGift(ids, (model) =>
        {
            multiReceiveModels = model;
            isFinish = true;
        }, () =>
        {
            isFinish = true;
        });

        while (!isFinish)
        {
            yield return 0;
        }

        // On failure the lock is released and onFinished is never called. No receive view opens
        // and the banners are not reloaded.
        if (multiReceiveModels == null)
        {
            SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(this.gameObject);
            yield break;
        }

        List<UserRewardReceiveModel> rewardModelList = new List<UserRewardReceiveModel>();
        // For example, two ids returning rewards [[a,b],[c]] become the single array [a,b,c] that
        // is passed to the receive view.
        foreach (var models in multiReceiveModels)
        {
            foreach (var model in models)
            {
                rewardModelList.Add(model);
            }
        }
        UserRewardReceiveModel[] receiveModel = rewardModelList.ToArray();

        if (UserRewardReceiveModel.ContainCharacter(receiveModel))
        {
            isFinish = false;

            SingletonMonoBehaviour<GameController>.Instance.user.ReloadUserCharacters(
                (models) => {
                    isFinish = true;
                },
                (HTTP) => {
                    // note: ボーナス回収後、他のAPIを継続的に呼びたいので、エラーハンドラの判定をスキップする
                    isFinish = true;
                    // Returning true marks the error as handled, so the receive flow still
                    // continues to the item refresh and the callback.
                    return true;
                }
            );

            while (!isFinish)
            {
                yield return null;
            }
        }

        if (UserRewardReceiveModel.ContainItem(receiveModel))
        {
            isFinish = false; // 所持アイテム情報を更新しておく

            // The cached user items are replaced only on success. A failure just ends the wait.
            UserItemModel.GetUserItem((models) => {
                SingletonMonoBehaviour<GameController>.Instance.user.items = models;
                isFinish = true;
            }, () => {
                isFinish = true;
            });

            while (!isFinish)
            {
                yield return null;
            }
        }

        SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(this.gameObject);

        if (onFinished != null)
        {
            onFinished(receiveModel);
        }
    }

    /// <summary>
    /// Appends the next page of up to ten views. Then it shows the history button only if more
    /// announcements remain beyond the pages already shown.
    /// </summary>
    private void AddAnnouncementsItem()
    {
        if (announceModelList == null)
        {
            return;
        }

        // ソートを考慮した配列の作成
        int announcementCount = announceModelList.Length;
        // Digit count of the total, used to zero-pad object names so they compare as text in index
        // order. With 25 announcements, index 3 becomes "03_".
        int numberCount = announcementCount.ToString().Length;

        // リストに表示できる分があるか
        if (announceModelList.Length > (showPage * SHOW_ITEM_SIZE))
        {
            // Worked example with 25 announcements: the first call shows indices 0 to 9 and sets
            // showPage to 1. The next shows 10 to 19. The third shows 20 to 24, stops at 25, and
            // sets showPage to 3.
            for (int i = 0; i < SHOW_ITEM_SIZE; i++)
            {
                int showIndex = ((showPage * SHOW_ITEM_SIZE) + i);
                if (showIndex >= announceModelList.Length)
                {
                    break;
                }

                // 表示するのは新しい順番
                var targetModelArray = announceModelList.Reverse().ToArray();

                var model = targetModelArray[showIndex];
                var view = (AnnouncementsItemView)InstantiateView(announcementListGrid.gameObject, announcementsItem.gameObject);
                view.gameObject.name = showIndex.ToString().PadLeft(numberCount, '0') + "_" + view.gameObject.name;
                view.Initialize(model);
                if (scrollView != null)
                {
                    view.scrollView = scrollView;
                }
                view.onClickItem = OnClickItem;
                announcementItemList.Add(view);
            }
            showPage++;
        }

        // 次に表示できるものがあるかどうか
        if (announceModelList.Length <= (showPage * SHOW_ITEM_SIZE))
        {
            historyButtonContainer.gameObject.SetActive(false);
        }
        else
        {
            historyButtonContainer.gameObject.SetActive(true);

            // ボタンに未読のお知らせが何枚あるかチェック
            if (dialogType == DialogType.Home && containerType == ContainerType.Main)
            {
                // The badge counts only announcements not yet shown, so it tells how many
                // claimable ones the next pages still hold.
                int notiyNum = CountNotiyNum();
                if (notiyNum > 0)
                {
                    historyButtonNotiy.Show();
                    historyButtonNotiy.UpdateNum(notiyNum);
                }
                else
                {
                    historyButtonNotiy.Hide();
                }
            }
            else
            {
                historyButtonNotiy.Hide();
            }
        }
        announcementListGrid.Reposition();
    }

    private int CountNotiyNum()
    {
        // ホーム画面で受取可能なお知らせ数
        int num = 0;

        // 表示するのは新しい順番
        var targetModelArray = announceModelList.Reverse().ToArray();

        // Starting at the number of views already made skips exactly the entries shown. Views are
        // created in this same reversed order, for example entries 10 to 24 after one page.
        for (int i = announcementItemList.Count; i < targetModelArray.Length; i++)
        {
            switch ((UserAnnouncementsModel.AnnoucementType)targetModelArray[i].type_id)
            {
                // 未読
                case UserAnnouncementsModel.AnnoucementType.APOLOGY:
                case UserAnnouncementsModel.AnnoucementType.GIFT:
                    num++;
                    break;
                default:
                    break;
            }
        }
        return num;
    }
    
    /// <summary>
    /// Destroys every item view and empties the list, so announcementItemList.Count again matches
    /// the number of entries shown.
    /// </summary>
    private void ClearAnnounceList()
    {
        for (int i = 0; announcementItemList.Count > i; i++)
        {
            NGUITools.Destroy(announcementItemList[i].gameObject);
        }
        announcementItemList.Clear();
    }

    private void ShowReceiveGiftView(UserRewardReceiveModel[] receiveModels)
    {
        // 受取演出を表示
        Action<ViewController> onLoad = (ViewController vc) =>
        {
            var view = vc as ItemConfirmDialog;
            view.Initialize(new List<object>(receiveModels));
        };
        // Closing the receive modal always returns to the main list and refetches it, so claimed
        // gifts drop out of the view.
        Action<ViewController> onPop = (ViewController vc) =>
        {
            // ホームへ遷移し、リロードする
            containerType = ContainerType.Main;
            RefreshView();

            Destroy(vc.gameObject);
        };
        // The modal is only shown under the menu scene controller. The detail view is hidden
        // either way.
        if (guiController is MenuSceneGUIController)
        {
            MenuSceneGUIController gui = guiController as MenuSceneGUIController;
            // アイテム受取モーダル表示
            gui.ShowItemConfirmDialog(onLoad, onPop);
        }
        detailView.gameObject.SetActive(false);
    }

    public void OnClickCloseButton()
    {
        // Remove is provided by the navigation base class.
        Remove();
    }

    public void HideDialog()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Claims up to SHOW_ITEM_SIZE APOLOGY or GIFT announcements in one request. They are taken in
    /// the server's order, not the reversed display order, and entries without a user announcement
    /// id are skipped.
    /// </summary>
    public void OnClickBundleReceiveGiftButton()
    {
        if (guiController is MenuSceneGUIController)
        {
            MenuSceneGUIController gui = guiController as MenuSceneGUIController;
            // When the menu scene reports that characters cannot be received, nothing is sent.
            if (!gui.VerifyCanGetCharacter())
            {
                return;
            }
        }
        List<int> userAnnouncementIdList = new List<int>();
        foreach (var announce in announceModelList)
        {
            UserAnnouncementsModel.AnnoucementType type = (UserAnnouncementsModel.AnnoucementType)announce.type_id;
            if (type == UserAnnouncementsModel.AnnoucementType.APOLOGY || type == UserAnnouncementsModel.AnnoucementType.GIFT)
            {
                if (announce.user_announcement_id != null)
                {
                    userAnnouncementIdList.Add(announce.user_announcement_id.Value);
                }
            }
            if (userAnnouncementIdList.Count >= SHOW_ITEM_SIZE)
            {
                break;
            }
        }

        if (userAnnouncementIdList.Count > 0)
        {
            ReceiveGift(userAnnouncementIdList.ToArray());
        }
    }

    /// <summary>
    /// Each press appends the next page of ten to the existing list without refetching.
    /// </summary>
    public void OnClickHistoryButton()
    {
        AddAnnouncementsItem();
    }

    /// <summary>
    /// Switches between Main and the received list. Any other state falls back to Main, and the
    /// list is refetched for the new state.
    /// </summary>
    public void OnClickDialogChangeButton()
    {
        switch (containerType)
        {
            case ContainerType.Main:
                containerType = ContainerType.ReceivedGift;
                break;
            case ContainerType.ReceivedGift:
                containerType = ContainerType.Main;
                break;
            default:
                containerType = ContainerType.Main;
                break;
        }
        RefreshView();
    }

    #endregion

    #region Detail view

    /// <summary>
    /// A click from the main list opens Detail. A click from any other state, which in practice is
    /// the received list, opens ReceivedDetail.
    /// </summary>
    private void OnClickItem(UserAnnouncementsModel annoucementModel)
    {
        selectedAnnouncementModel = annoucementModel;
        if (containerType == ContainerType.Main)
        {
            containerType = ContainerType.Detail;
        }
        else
        {
            containerType = ContainerType.ReceivedDetail;
        }

        UpdateChangeView();
    }

    public void OnClickDetailBackButton()
    {
        // Detail goes back to Main and every other state goes back to ReceivedGift. A
        // banner-opened Detail therefore returns to Main.
        if (containerType == ContainerType.Detail)
        {
            containerType = ContainerType.Main;
        }
        else
        {
            containerType = ContainerType.ReceivedGift;
        }

        //看板からきた場合は看板更新
        if(isBannerView)
        {
            RefreshView();
        }
        else {
            UpdateChangeView();
        }
        // Needed for the ReceivedGift path, because only the Main branch of UpdateChangeView
        // clears the flag.
        isBannerView = false;
    }

    public void OnClickGiftReceiveButton()
    {
        if (guiController is MenuSceneGUIController)
        {
            MenuSceneGUIController gui = guiController as MenuSceneGUIController;
            // If the character check fails, the web view is flagged for reload the next time
            // OnEnable runs.
            if (!gui.VerifyCanGetCharacter())
            {
                needReloadWebViewContent = true;
                return;
            }
        }

        // Banner path: claims only when a stored gift id exists and it was not received. The web
        // view stays visible here.
        if (isBannerView)
        {
            if (user_banner_announcement_gift_id != null && user_banner_announcement_received == false)
            {
                ReceiveGift(new int[] { user_banner_announcement_gift_id.Value });
            }
        }
        else if (this.selectedAnnouncementModel != null && this.selectedAnnouncementModel.user_announcement_id != null)
        {
            // WEBビューを非表示にする
            this.webviewWindow.SetVisibility(false);
            this.webviewWindow.gameObject.SetActive(false);

            // The list path hides the web view before the request, and the receive view then hides
            // the detail panel.
            int[] ids = new int[] { this.selectedAnnouncementModel.user_announcement_id.Value };
            ReceiveGift(ids);
        }
        else
        {
            Debug.LogWarning(" お知らせIDがnullです ");
        }
    }

    public void OnClickReceivedBackButton()
    {
        isBannerView = false;
        containerType = ContainerType.Main;
        RefreshView();
    }

    #endregion

    /// <summary>
    /// Runs CallReceiveAPI with the given ids. Only when it succeeds does it open the receive modal
    /// and start the banner reload.
    /// </summary>
    private void ReceiveGift(int[] ids)
    {
        StartCoroutine(CallReceiveAPI((receive) => {
            ShowReceiveGiftView(receive);
            StartCoroutine(ReloadBannerView());

        }, ids));
    }

    /// <summary>
    /// Waits for MenuController to refetch banners, then asks the menu scene to update the banner
    /// view for the announcement just claimed. isBannerView is read after the wait, so it reflects
    /// the state at that moment.
    /// </summary>
    private IEnumerator ReloadBannerView()
    {
        yield return StartCoroutine(SingletonMonoBehaviour<MenuController>.Instance.CallBannerAPI());

        if (guiController is MenuSceneGUIController)
        {
            MenuSceneGUIController menuSceneGUIController = guiController as MenuSceneGUIController;
            if (!isBannerView)
            {
                if (this.selectedAnnouncementModel != null)
                {
                    menuSceneGUIController.UpdateBannerView(this.selectedAnnouncementModel.user_announcementable_id, selectedAnnouncementModel.user_announcementable_type);
                }
            }
            else
            {
                if (mst_banner_announcement_id != null)
                {
                    menuSceneGUIController.UpdateBannerView(mst_banner_announcement_id.Value, user_banner_announcementable_type);
                }
            }
        }
    }

    #region WEBView event

    /// <summary>
    /// Handles messages sent from the web page. An error or session timeout triggers one silent
    /// reload. A second one in a row resets the counter and shows a timeout dialog whose OK returns
    /// to the main list.
    /// </summary>
    private void OnClickWebViewContent(string message)
    {
        // 変なデータが返ってくる場合の対策
        WebViewUrlParser parser = new WebViewUrlParser(message);
        if (parser.responseStatus == "error" || parser.error == "session_timeout") // エラー
        {
            // The count is zero after any success or fresh detail view, so the first failure
            // always gets one reload before the dialog appears.
            if (this.sessionTimeoutErrorReloadCount <= 0)
            {
                // リロードだけかけてみる
                this.sessionTimeoutErrorReloadCount++;
                this.ReloadWebViewContent();
            }
            else
            {
                // エラー時のメッセージボックス表示
                this.sessionTimeoutErrorReloadCount = 0;
                var confirmDialog = ConfirmDialog.Generate(this.navigationController,
                                                           Localization.Format(LocalizationKey.ErrorTitle),
                                                           Localization.Format(LocalizationKey.ErrorMessageTimeOut),
                                                           ConfirmDialog.ButtonStyle.Ok,
                                                           true);

                // OKが押されたときは牧場に戻る
                confirmDialog.onOk = (ViewController viewController) => {
                    this.containerType = ContainerType.Main;
                    this.RefreshView();
                };
                confirmDialog.Show();
            }
        }
        else // 正常
        {
            // A normal message clears the retry count, so a later error again gets one silent
            // reload.
            this.sessionTimeoutErrorReloadCount = 0;
        }
    }

    #endregion
}
