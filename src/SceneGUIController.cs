/*
 * Scene-level navigation view that holds the UI prefab database, an optional fade transition and
 * the tap and drag particle effects. ShowView finds a prefab by name or by type and has the
 * navigation controller instantiate and push it. It applies full-screen anchoring when asked, then
 * hands the view to the caller before the view is shown. Static helpers open standard
 * ConfirmDialog prompts through a controller's navigation stack.
 */
using System;
using UnityEngine;

public class SceneGUIController : NavigationView
{
  public enum AnchorMode
  {
    None,
    ContentFit,
    OverHeader,
    FullScreen,
  }

  #region serialize

  [SerializeField]
  protected UIDB uidb;

  [SerializeField]
  private EMTransitionHelper transition;

  [SerializeField]
  protected UICamera uiCamera;

  [SerializeField]
  private Prefab tapPointParticlePrefab;

  /// <summary>
  /// Interval, in drag events, between drag particles; values below 1 are raised to 1 when used.
  /// </summary>
  [SerializeField]
  private int dragInstanceFrame = 1;

  [SerializeField]
  private Prefab dragPointParticlePrefab;

  [SerializeField]
  private Transform _operationView;

  #endregion

  #region private

  /// <summary>
  /// Counts drag events across all gestures, and only every dragInstanceFrame-th event spawns a
  /// particle.
  /// </summary>
  private int dragInstanceFrameCount;

  #endregion

  #region Get variable

  public virtual EMTransitionHelper GetTransition()
  {
    return this.transition;
  }

  #endregion

  #region public

  public virtual void Initialize() {}

  public Transform operationView
  {
    get
    {
      return _operationView;
    }

    private set
    {
      _operationView = value;
    }
  }

  public void FadeIn(Action onFinished = null)
  {
    if(transition != null)
    {
      // onFinished is passed to the transition to run when it ends. Without a transition it runs
      // at once, so callers always continue.
      transition.Play(true, onFinished);
    }
    else if(onFinished != null)
    {
      onFinished();
    }
  }

  public void FadeOut(Action onFinished = null)
  {
    if(transition != null)
    {
      transition.Play(false, onFinished);
    }
    else if(onFinished != null)
    {
      onFinished();
    }
  }

  #region ShowView 

  public void ShowView<T>(AnchorMode mode, Action<T> onComplete, string prefabName) where T : NavigationView 
  {
    GameObject prefab = uidb.Find(prefabName);
    GenereteView<T>(prefab, mode, onComplete);
  }

  public void ShowView<T>(AnchorMode mode, Action<T> onComplete) where T : NavigationView
  {
    GameObject prefab = uidb.FindOfType<T>();
    GenereteView<T>(prefab, mode, onComplete);
  }

  #endregion

  private void GenereteView<T>(GameObject prefab, AnchorMode mode, Action<T> onComplete) where T : NavigationView
  {
    // InstantiateView(GameObject) pushes the view but does not show it. The cast gives null if the
    // prefab's NavigationView is not a T.
    T view = navigationController.InstantiateView(prefab) as T ;
    // Only FullScreen changes the view; other modes leave its anchors and sorting as they are.
    switch (mode)
    {
      case AnchorMode.FullScreen:
        SetFullScreenSortingOrder(view);
        break;
    }
      // onComplete is invoked without a null check, so callers must pass one.
      onComplete(view);
  }

  protected virtual void SetContentSortingOrder(NavigationView viewController)
  {
    // Writes both the enum and its matching number (Content is 2). GetComponentsInChildren here
    // skips inactive panels, but a later Show re-stamps all panels through SetUp.
    viewController.panelSortingOrder = BaseView.PanelSortingOrder.Content;

    foreach (UIPanel uiPanel in viewController.GetComponentsInChildren<UIPanel>())
    {
      uiPanel.sortingOrder = 2;
    }
  }

  protected virtual void SetFullScreenSortingOrder(NavigationView viewController)
  {
    // Anchors the view to operationView before layering it; FullScreen is 4.
    viewController.SetAnchorsTransform(operationView);
    viewController.panelSortingOrder = BaseView.PanelSortingOrder.FullScreen;

    foreach (UIPanel uiPanel in viewController.GetComponentsInChildren<UIPanel>())
    {
      uiPanel.sortingOrder = 4;
    }
  }

  protected virtual void SetDialogSortingOrder(NavigationView viewController)
  {
    // Window is 5, the same level that OuterClickClose and CollisionCover set by default.
    viewController.panelSortingOrder = BaseView.PanelSortingOrder.Window;

    foreach (UIPanel uiPanel in viewController.GetComponentsInChildren<UIPanel>())
    {
      uiPanel.sortingOrder = 5;
    }
  }

  #region Dialog

  public static void ShortageDiamondDialog(SceneGUIController guiController, Action onYes = null, Action onNo = null)
  {
    // Shows a single Ok button, and the passed callbacks are forwarded to ConfirmDialog.Generate.
    ConfirmDialog.Generate(guiController.navigationController, Localization.Get(LocalizationKey.ShortageDiamondDetail),
                            ConfirmDialog.ButtonStyle.Ok, false, onYes, onNo);
  }

  public static void ErrorUseDiamondDialog(SceneGUIController guiController, Action onYes = null, Action onNo = null)
  {
    ConfirmDialog.Generate(guiController.navigationController, Localization.Format(LocalizationKey.ShopApiErrorDetail),
                            ConfirmDialog.ButtonStyle.Ok, false);
  }

  #endregion

  #endregion

  #region gesture event

  private void OnFingerDown(FingerDownEvent e)
  {
    var panel = transform.GetComponent<UIPanel>();
    // The screen position is converted to world space through the NGUI main camera, then into the
    // panel's local space, so the particle can be placed as a child.
    var pos = UICamera.mainCamera.ScreenToWorldPoint(e.Position);
    var tapPoint = panel.transform.InverseTransformPoint(pos);
    var go = GameObject.Instantiate(this.tapPointParticlePrefab.gameObject) as GameObject;
    go.transform.parent = this.transform;
    go.transform.localPosition = tapPoint;
  }

  public void OnDragFingerGestureEffect(DragGesture gesture)
  {
    var panel = transform.GetComponent<UIPanel>();
    var pos = UICamera.mainCamera.ScreenToWorldPoint(gesture.Position);
    var tapPoint = panel.transform.InverseTransformPoint(pos);
    GameObject go = null;

    // Keeps the modulo below from dividing by zero.
    if (this.dragInstanceFrame < 1)
    {
      this.dragInstanceFrame = 1;
    }
    // Post-increment: with an interval of 3, the events counted 0, 3 and 6 spawn particles, and
    // the rest only compute the position.
    if (this.dragInstanceFrameCount++ % this.dragInstanceFrame == 0)
    {
      go = GameObject.Instantiate(this.dragPointParticlePrefab.gameObject) as GameObject;
      go.transform.parent = this.transform;
    }
    if (go != null)
    {
      go.transform.localPosition = tapPoint;
    }
  }
  #endregion
}
