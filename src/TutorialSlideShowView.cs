/*
 * Shows tutorial slides step by step. Each next click hides the active slide widget and advances
 * the index, then either shows the next widget while loading a banner texture for it or, past the
 * last slide, completes the tutorial step. On tutorial exit it runs a supplied action, or by
 * default opens the view named by nextViewState, then removes itself and destroys its game object
 * once it has disappeared. Textures come from asset bundles through a coroutine that polls each
 * frame until the load callback fires.
 */
using System;
using System.Collections;
using UnityEngine;

public class TutorialSlideShowView : NavigationView
{
  #region serialize

  [SerializeField]
  private UIWidget[] slideSheetWidgets;

  [SerializeField]
  private TutorialViewList nextViewState;

  [SerializeField]
  protected UIWidget prefectureIconPosition;

  [SerializeField]
  protected Prefab prefectureIconSlotPrefab;

  [SerializeField]
  private UITexture[] slideSheetTextures;

  #endregion

  #region private

  protected SceneGUIController guiController;
  private Action onExitTutorial;

  private int currentWidgetIndex;

  /// <summary>
  /// Banner asset names under TutorialImages; entry i is loaded when the index moves to i + 1.
  /// </summary>
  private string[] bannerTextures = new string[]
  {
    "GameDescription_Prefecture",
    "GameDescription_Cooperation",
    "GameDescription_Unify",
    "GameDescription_Character"
  };

  /// <summary>
  /// Null once the index passes the last slide, which OnNextWidget treats as the end.
  /// </summary>
  private UIWidget currentWidget
  {
    get
    {
      if (currentWidgetIndex < slideSheetWidgets.Length)
      {
        return slideSheetWidgets[currentWidgetIndex];
      }
      return null;
    }
  }

  #endregion

  public virtual void Initialize(SceneGUIController guiController, Action onExitTutorial = null)
  {
    this.guiController = guiController;

    currentWidgetIndex = 0;

    if(prefectureIconPosition != null && prefectureIconSlotPrefab != null)
    {
      // Creates the icon slot under the position widget, anchors it flush, and shows the user's
      // prefecture in it.
      var iconSlot = InstantiateView(prefectureIconPosition.gameObject, prefectureIconSlotPrefab) as TutorialPrefectureIconSlot;
      ViewController.SetAnchorsToWidget(prefectureIconPosition, iconSlot.gameObject, 0, 0, 0, 0);
      iconSlot.Initialize(GameController.Instance.user.mstPrefecture);
    }

    // Without a supplied action, the view falls back to the scene flow in ShowNextTutorialView.
    if (onExitTutorial == null)
    {
      this.onExitTutorial = ShowNextTutorialView;
    }
    else
    {
      this.onExitTutorial = onExitTutorial;
    }
  }

  public void OnClickNextButton()
  {
    OnNextWidget();
  }

  protected virtual void OnNextWidget()
  {
    if (currentWidget != null)
    {
      currentWidget.gameObject.SetActive(false);
    }

    currentWidgetIndex++;

    if (currentWidget == null)
    {
      TutorialManager.Instance.CompleteOneTutorialStep();
      return;
    }

    // Example: moving from slide 0 to slide 1 loads bannerTextures[0] into slideSheetTextures[0].
    // The callback reads currentWidgetIndex when the load finishes, not when it started.
    if(slideSheetTextures != null && slideSheetTextures.Length >= 1
      && bannerTextures[currentWidgetIndex - 1] != null
      && bannerTextures[currentWidgetIndex - 1] != string.Empty)
    {
      StartCoroutine(LoadTutorialTexture(bannerTextures[currentWidgetIndex - 1], (tex) =>
        {
          if (tex != null)
          {
             slideSheetTextures[currentWidgetIndex - 1].mainTexture = tex;
          }
        }));
    }

    if (currentWidget != null)
    {
      currentWidget.gameObject.SetActive(true);
    }
  }

  #region view events

  protected virtual void OnEnterTutorial(TutorialEvent tutorialEvent) {}

  protected virtual void OnExitTutorial(TutorialEvent tutorialEvent)
  {
    // The exit action runs before Remove, so the next view is requested while this one is still on
    // the stack.
    this.onExitTutorial.Invoke();
    Remove();
  }
  #endregion

  public override void DidDisappear()
  {
    base.DidDisappear();
    // Destroyed after the base disappear handling has run.
    Destroy(gameObject);
  }

  #region private

  private void ShowNextTutorialView()
  {
    // Only a TutorialSceneGUIController can show tutorial views; any other controller throws here.
    TutorialSceneGUIController tutorialGUIController = this.guiController as TutorialSceneGUIController;

    if(tutorialGUIController == null)
    {
      throw new UnityException("ShowNextTutorialView Method need TutorialSceneGUIController ");
    }

    tutorialGUIController = guiController.GetComponent<TutorialSceneGUIController>();
    tutorialGUIController.ShowTutorialView(nextViewState, (view) => 
      {
        switch (nextViewState) 
        {
          // SlideShow and GachaFocus both use this class, so each is initialized with the tutorial
          // controller and the default exit flow.
          case TutorialViewList.SlideShow:
          case TutorialViewList.GachaFocus:
            var slideShowView = view as TutorialSlideShowView;
            slideShowView.Initialize(tutorialGUIController);
            break;
          case TutorialViewList.AreaSelect:
            var areaSelectView = view as TutorialAreaSelectView;
            areaSelectView.Initialize(tutorialGUIController);
            break;
          case TutorialViewList.GachaPage:
            var gachaView = view as TutorialGachaView;
            gachaView.Initialize();
            break;
        }

        tutorialGUIController.currentView = view;

        view.DidDisappearDelegate = (vc) =>
        {
          Destroy(vc.gameObject);
        };
      }, SceneGUIController.AnchorMode.FullScreen);
  }

  #endregion

  #region LoadTexture

  private enum LoadState
  {
    Default = 0,
    Loading,
    Loaded,
  }

  public static IEnumerator LoadTutorialTexture(string textureName, Action<Texture> onComplete)
  {
    var stateLoadBannar = LoadState.Default;
    Texture tex = null;

    stateLoadBannar = LoadState.Loading;
    string path = "TutorialImages/" + textureName;

    AssetBundleManager.Instance.Load<Texture>(path, (t) => 
      {
        if(t == null)
        {
          Debug.LogError("Tutorial : assetNotfoud : " + path);
          // Debug.Break pauses the editor on a missing asset; loading still finishes, with a null
          // texture.
          Debug.Break();
        }

        stateLoadBannar = LoadState.Loaded;
        tex = t;
      });

    // Polls once per frame; if Load calls back synchronously, the loop exits at once.
    while (stateLoadBannar != LoadState.Loaded)
    {
      yield return 0;
    }
    
    if(onComplete != null)
    {
      if(tex != null)
      {
        onComplete(tex);
      }
      else
      {
        onComplete(null);
      }
    }
  }
  #endregion
}
