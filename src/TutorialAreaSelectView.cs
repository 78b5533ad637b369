/*
 * Region-selection step of the tutorial. Each region button maps to a PrefectureRegion value,
 * stores the matching MstPrefectureRegion and completes one tutorial step through TutorialManager.
 * OnExitTutorial then opens prefecture selection for that region, so a button must set
 * selectRegion before it runs.
 */
using UnityEngine;

public class TutorialAreaSelectView : NavigationView
{
    private TutorialSceneGUIController guiController;
    private MstPrefectureRegion selectRegion;

    public void Initialize(TutorialSceneGUIController guiController)
    {
        this.guiController = guiController;
    }

    public void OnClickHokkaidoTohokuButton()
    {
        SelectArea(PrefectureRegion.Hokkaido_Tohoku);
    }

    public void OnClickChubuButton()
    {
        SelectArea(PrefectureRegion.Chubu);
    }

    public void OnClickKantoButton()
    {
        SelectArea(PrefectureRegion.Kanto);
    }

    public void OnClickChugokuShikokuButton()
    {
        SelectArea(PrefectureRegion.Chugoku_Shikoku);
    }

    public void OnClickKinkiButton()
    {
        SelectArea(PrefectureRegion.Kinki);
    }

    public void OnClickKyushuOkinawaButton()
    {
        SelectArea(PrefectureRegion.Kyushu_Okinawa);
    }


    private void SelectArea(PrefectureRegion selectedPrefectureRegion)
    {
        // The enum's int value serves as the MstPrefectureRegion ID.
        selectRegion = MstPrefectureRegion.FindByID((int)selectedPrefectureRegion);
        SingletonMonoBehaviour<TutorialManager>.Instance.CompleteOneTutorialStep();
    }


    private void OnEnterTutorial(TutorialEvent tutorialEvent)
    {

    }

    /// <summary>
    /// The new view becomes current and is destroyed once it disappears. This view removes itself
    /// right after requesting it.
    /// </summary>
    private void OnExitTutorial(TutorialEvent tutorialEvent)
    {
        this.guiController.ShowTutorialView(TutorialViewList.PrefectureSelect, (view) =>
        {
            var prefectureSlelectView = view as TutorialPrefectureSelectView;
            prefectureSlelectView.Initialize(this.guiController, selectRegion);

            this.guiController.currentView = view;

            view.DidDisappearDelegate = (vc) =>
            {
                Destroy(vc.gameObject);
            };

        }, SceneGUIController.AnchorMode.FullScreen);

        Remove();
    }
}
