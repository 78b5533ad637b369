/*
 * Drives the tutorial scene's UI. InitializeRoutine runs Initialize, which sets up the base
 * controller and the operation lock, ends the loading screen and opens a first view chosen by the
 * tutorial state. Each view opened there is stored in currentView and destroyed when it
 * disappears. Taps advance the slide show, and a leader confirmation view can be opened on
 * request.
 */
using System.Collections;
using SheetNames;
using UnityEngine;

public class TutorialSceneGUIController : SceneGUIController, IInitializeable
{
    [SerializeField]
    private GameObject leaderConfirmViewPrefab; // リーダー確認ビュー

    public NavigationView currentView;

    public int loadItemNum { get { return 0; } }

    /// <summary>
    /// Finishes in one step, because all the work happens synchronously inside Initialize.
    /// </summary>
    public IEnumerator InitializeRoutine()
    {
        Initialize();
        yield break;
    }

    public override void Initialize()
    {
        base.Initialize();

        SingletonMonoBehaviour<OperationLockManager>.Instance.Initialize(this);

        if (NowLoadingGUIController.Instance.gameObject.activeInHierarchy)
        {
            NowLoadingGUIController.Instance.LoadEnd();
        }

        // At CHECK_POINT_1 the selection-complete view gets a callback that starts the tutorial
        // battle. Any other state opens the slide show instead.
        if (SingletonMonoBehaviour<TutorialManager>.Instance.tutorialState == TutorialManager.TutorialState.CHECK_POINT_1)
        {
            ShowTutorialView(
            TutorialViewList.SelectionComplete,
            (NavigationView view) =>
            {
                var selectionCompleteView = view as TutorialSlideShowView;
                selectionCompleteView.Initialize(this, SingletonMonoBehaviour<TutorialManager>.Instance.OnTutorialBattleStart);
                currentView = view;
                // The view's object is destroyed when it disappears rather than kept for reuse.
                view.DidDisappearDelegate = (vc) =>
                {
                    Destroy(vc.gameObject);
                };
            } 
            );
        }
        else
        {
            ShowTutorialView(
            TutorialViewList.SlideShow,
            (NavigationView view) =>
            {
                var slideShowView = view as TutorialSlideShowView;
                slideShowView.Initialize(this);
                currentView = view;
                view.DidDisappearDelegate = (vc) =>
                {
                    Destroy(vc.gameObject);
                };
            }
            );
        }
    }

    // チュートリアル用のビュー表示
    public void ShowTutorialView( TutorialViewList viewName, System.Action<NavigationView> onComplete, AnchorMode mode = AnchorMode.FullScreen )
    {
        ShowView( mode, onComplete, viewName.GetPrefabName() );
    }

    // リーダー確認ビューの表示
    public TutorialLeaderConfirmView ShowTutorialLeaderConfirmView( MstPrefecture selectPrefecture, MstCharacter selectCharacter )
    {
        // Built from the serialized prefab through the navigation controller and shown directly,
        // not through ShowView; the caller gets the view back.
        var leaderConfirmView = navigationController.InstantiateView(leaderConfirmViewPrefab) as TutorialLeaderConfirmView;
        leaderConfirmView.Initialize( selectPrefecture, selectCharacter );
        leaderConfirmView.Show();
        return leaderConfirmView;
    }

    public void OnTapEvent( TapGesture gesture )
    {
        // Taps only advance a slide show; when currentView is any other view, or null, nothing
        // happens.
        if (currentView is TutorialSlideShowView)
        {
            (currentView as TutorialSlideShowView).OnClickNextButton();
        }
    }
}
