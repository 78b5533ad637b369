/*
 * Tutorial screen that lists the prefectures of one region as buttons; clicking one records it and
 * completes the current tutorial step. When the step exits, it opens leader select with the chosen
 * prefecture and region, and the back button returns to area select. In both cases the next view
 * is requested before this one is removed.
 */
using UnityEngine;

public class TutorialPrefectureSelectView : NavigationView
{
  #region serialize

  [SerializeField]
  private UILabel areaNameLabel;

  [SerializeField]
  private GameObject listContainer;

  [SerializeField]
  private Prefab prefectureButtonPrefab;

  #endregion

  #region private

  private TutorialSceneGUIController guiController;
  private MstPrefecture selectPrefecture;
  private MstPrefectureRegion selectRegion;

  #endregion

  public void Initialize(TutorialSceneGUIController guiController, MstPrefectureRegion selectRegion)
  {
    this.guiController = guiController;
    this.selectRegion = selectRegion;

    areaNameLabel.text = this.selectRegion.name;

    // Adds one button per prefecture under listContainer; a prefab lacking
    // TutorialPrefectureButton yields an object that is destroyed.
    foreach (MstPrefecture prefecture in MstPrefecture.FindPrefectures(this.selectRegion))
    {
      var buttonObj = NGUITools.AddChild(listContainer, prefectureButtonPrefab.gameObject);
      var prefectureButton = buttonObj.GetComponent<TutorialPrefectureButton>();

      if (prefectureButton != null)
      {
        prefectureButton.Initialize(prefecture);
        prefectureButton.onClickPrefectureButton = (prefect) =>
        {
          // Only records the choice; the move to the next view happens in OnExitTutorial.
          this.selectPrefecture = prefect;
          TutorialManager.Instance.CompleteOneTutorialStep();
        };
      }
      else
      {
        Destroy(buttonObj);
      }
    }

    var areaBanner = GetComponentInChildren<AreaBannerController>();
    // Expects an AreaBannerController among the children.
    areaBanner.Initialize(this.selectRegion.id);
  }

  public void OnClickBackButton()
  {
    this.ShowTutorialView(TutorialViewList.AreaSelect);
    Remove();
  }

  #region tutorial event

  private void OnEnterTutorial(TutorialEvent tutorialEvent) {}

  private void OnExitTutorial(TutorialEvent tutorialEvent)
  {
    this.ShowTutorialView(TutorialViewList.LeaderSelect);
    Remove();
  }

  private void ShowTutorialView(TutorialViewList nextView)
  {
    // The callback initializes the new view according to its type, makes it the controller's
    // current view, and destroys it once it has disappeared; views of other types are left
    // uninitialized.
    guiController.ShowTutorialView(nextView, (view) => 
      {
        if(nextView == TutorialViewList.LeaderSelect)
        {
          var leaderSelectView = view as TutorialLeaderSelectView;
          leaderSelectView.Initialize(guiController, this.selectPrefecture, this.selectRegion);
        }
        else if (nextView == TutorialViewList.AreaSelect)
        {
          var areaSelectView = view as TutorialAreaSelectView;
          areaSelectView.Initialize(guiController);
        }

        guiController.currentView = view;

        view.DidDisappearDelegate = (vc) => 
        {
          Destroy(vc.gameObject);
        };
      }, SceneGUIController.AnchorMode.FullScreen);
  }

  #endregion
}
