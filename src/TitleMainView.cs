/*
 * Title screen view. It shows the bundle version and forwards the start and takeover buttons to
 * optional callbacks. Contact, announcements and cache clearing go through the
 * TitleSceneGUIController given to Initialize. ShowPreloadWidget starts PreloadingManager and,
 * once there is something to load, swaps the start button for a progress bar; the bar is hidden
 * again on completion.
 */
using UnityEngine;

public class TitleMainView : NavigationView
{
    [SerializeField]
    private UILabel versionLabel;

    [SerializeField]
    private UIButton gameStartButton;

    [SerializeField]
    private UIButton cacheClearButton;

    [SerializeField]
    private UIWidget preloadingWidget;

    [SerializeField]
    private PreloadProgressBar progressBar;

    public System.Action onOfflineStart;
    public System.Action onOnlineStart;
	public System.Action onTakeover;

    private System.Action onPreloadCounted;
    private System.Action onPreloadComplete;

    private TitleSceneGUIController guiController;

    protected override void Awake()
    {
        base.Awake();
        versionLabel.text = "Ver " + BundleInfo.Version;
    }

    /// <summary>
    /// Must be called before the contact, announcements or cache clear buttons are used, since they
    /// all go through guiController.
    /// </summary>
    public void Initialize(TitleSceneGUIController guiController)
    {
        this.guiController = guiController;
    }

    public void OnClickOfflineStartButton()
    {
        if (this.onOfflineStart != null) {
            this.onOfflineStart();
        }
    }

    public void OnClickOnlineStartButton()
    {
        if (this.onOnlineStart != null) {
            this.onOnlineStart();
        }
    }
    public void OnClickDataTakeoverButton()
    {
        if (this.onTakeover != null)
        {
            this.onTakeover();
        }
    }

    public void OnClickContactButton()
    {
        this.guiController.ShowMailLinkDialog();
    }

    public void OnClickAnnouncementsButton()
    {
        this.guiController.ShowTitleAnnouncementsDialog(null);
    }

    public void OnClick_CacheClearButton()
    {
        GameController.ClearCaches();

        ConfirmDialog.Generate(guiController.navigationController,
            "確認",
            "キャッシュを消去しました。",
            ConfirmDialog.ButtonStyle.Ok,
            false
            );
    }

    public void ShowPreloadWidget(System.Action onCounted, System.Action onComplete)
    {
        this.onPreloadCounted = onCounted;
        this.onPreloadComplete = onComplete;

        // The manager reports back through OnCounted, the progress bar's Progress method and
        // OnComplete.
        SingletonMonoBehaviour<PreloadingManager>.Instance.Initialize(OnCounted, this.progressBar.Progress, OnComplete);
    }

    private void OnCounted(int count)
    {
        // A count below 1 leaves the start button in place and skips onPreloadCounted.
        if (count < 1) {
            return;
        }

        this.gameStartButton.gameObject.SetActive(false);
        this.preloadingWidget.gameObject.SetActive(true);
        this.cacheClearButton.isEnabled = false;
        this.progressBar.Initialize(count);

        // The stored callbacks are invoked without a null check, so ShowPreloadWidget needs
        // non-null arguments whenever these paths run.
        this.onPreloadCounted();
    }

    private void OnComplete()
    {
        // The start button and the cache clear button are not restored here.
        this.preloadingWidget.gameObject.SetActive(false);
        this.onPreloadComplete();
    }
}
