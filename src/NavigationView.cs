/*
 * View that lives on a navigation stack. On SetUp it builds a collider according to
 * viewColliderMode, applies sorting, and places panel depths just above the previous stack entry
 * via useMaxDepth. Resume and Suspend fire their delegates only on a state change. Remove detaches
 * the view from its UINavigationController before the base disappear animation starts, and escape
 * handling can be vetoed by lockBackButton or by an override of OnClickEscapeButtonAfter.
 */
using System;
using UnityEngine;

public class NavigationView : BaseView
{
  /// <summary>
  /// Chooses how SetViewCollider builds input colliders; ViewSizeAdjust also makes
  /// UINavigationController deactivate the view underneath while this one is on top.
  /// </summary>
  public enum ViewColliderMode
  {
    ViewSizeAdjust = 0,
    OuterClickClose,
    CollisionCover,
    None,
  }

  /// <summary>
  /// Set by PushViewController; Show and SetUp use it without a null check, so it must be assigned
  /// before Show.
  /// </summary>
  public UINavigationController navigationController;

  public bool lockBackButton = false;

  public ViewColliderMode viewColliderMode = ViewColliderMode.ViewSizeAdjust;

  public Action<NavigationView> DidResumedDelegate;
  public Action<NavigationView> DidSuspendedDelegate;

  private bool isResumed = false;
  private bool isSuspended = false;

  public override void Show() 
  {
    // Base Show runs SetUp first, so the callback receives a view whose depths are already set.
    base.Show();

    // 呼び出し元に対してコールバック
    if (navigationController.onShowCallBack != null)
    {
      navigationController.onShowCallBack(this);
    }
  }

  protected override void SetUp()
  {
    // Runs first because OuterClickClose and CollisionCover may promote None to Window, and the
    // next two calls then use that value.
    SetViewCollider();
    SetPanelsSortingOrder();
    SetPanelsDepth(navigationController.useMaxDepth);
  }

  public virtual void Resume() 
  {
    // Each call clears the opposite flag, so alternating calls always fire. Repeated Resume calls
    // fire DidResumed only once until a Suspend comes between them, and since both flags start
    // false, the first call of either fires.
    isSuspended = false;
    if (isResumed)
    {
      return;
    }

    DidResumed();
    isResumed = true;
  }

  public virtual void Suspend()
  {
    isResumed = false;
    if (isSuspended)
    {
      return;
    }

    DidSuspended();
    isSuspended = true;
  }

  // Remove指示
  public override void Remove()
  {
    // Blocks a second removal, for example an escape pop followed by the outer close button, from
    // re-entering RemoveViewController.
    if (isDisappearing)
    {
      return;
    }

    // controllerから自分を外す
    if (navigationController != null)
    {
      // The controller resumes the view underneath here, and reactivates it when this view uses
      // ViewSizeAdjust, before this view's own disappear animation starts.
      navigationController.RemoveViewController(this);
    }

    // IconLoaderの親がなくなり、Destroyされないため。
    if (navigationController != null && navigationController.onRemoveCallBack != null)
    {
      navigationController.onRemoveCallBack(this);
    }

    // 消える処理開始
    base.Remove();
    // Set after base.Remove, which checks this flag itself on entry.
    isDisappearing = true;
  }

  private void SetViewCollider()
  {
    if (viewColliderMode == ViewColliderMode.None)
    {
      return;
    }

    BoxCollider collider = GetComponent<BoxCollider>();
    if (collider == null)
    {
      collider = gameObject.AddComponent<BoxCollider>();
    }

    switch (viewColliderMode)
    {
      case ViewColliderMode.ViewSizeAdjust:
        // The collider covers exactly the panel's view area on the panel's depth plane and is
        // solid, so it catches clicks inside the view.
        collider.size = mainPanel.GetViewSize();
        collider.center = new Vector3(mainPanel.baseClipRegion.x, mainPanel.baseClipRegion.y, -mainPanel.depth);
        break;

      case ViewColliderMode.OuterClickClose:
        collider.size = mainPanel.GetViewSize();
        collider.center = new Vector3(mainPanel.baseClipRegion.x, mainPanel.baseClipRegion.y, -mainPanel.depth);
        // A trigger here; the separate cover built below handles outside clicks.
        collider.isTrigger = true;

        // windowの外殻をclickしたときに、消すためのcollider
        UIWidget closeCoverWidget = NGUITools.AddWidget<UIWidget>(gameObject);
        closeCoverWidget.gameObject.name = "CloseCollider";
        closeCoverWidget.depth = -1;
        BoxCollider closeCoverCollider = closeCoverWidget.gameObject.AddComponent<BoxCollider>();
        closeCoverCollider.size = new Vector3(2048, 2048, 1);
        // Placed at the depth given by useMaxDepth, so the 2048 square cover spans the screen
        // behind this view but in front of the view underneath.
        closeCoverCollider.center = new Vector3(mainPanel.baseClipRegion.x, mainPanel.baseClipRegion.y, -navigationController.useMaxDepth);

        // Clickすると、Removeを呼び出す
        // Depth順でevent取ってるから、viewそっちのけで、こっちがHitする
        // Depth順じゃないheckまで、multipleSelectがfalseであるため。
        UIButton closeCoverButton = closeCoverWidget.gameObject.AddComponent<UIButton>();
        // EventDelegate resolves Remove by method name, so renaming Remove breaks the outer-click
        // close.
        EventDelegate eventDelegate = new EventDelegate(this, "Remove");
        closeCoverButton.onClick.Add(eventDelegate);

        // panelSortingOrderの初期値がNoneだとウィンドウが、手前にいないため
        if (panelSortingOrder == PanelSortingOrder.None)
        {
          panelSortingOrder = PanelSortingOrder.Window;
        }
        break;

      case ViewColliderMode.CollisionCover:
        collider.size = mainPanel.GetViewSize();
        collider.center = new Vector3(mainPanel.baseClipRegion.x, mainPanel.baseClipRegion.y, -mainPanel.depth);
        collider.isTrigger = true;

        // windowの後ろが押されるのをfilterするためのエリア
        UIWidget coverWidget = NGUITools.AddWidget<UIWidget>(gameObject);
        coverWidget.gameObject.name = "CoverCollider";
        coverWidget.depth = -1;
        BoxCollider coverCollider = coverWidget.gameObject.AddComponent<BoxCollider>();
        coverCollider.size = new Vector3(2048, 2048, 1);
        coverCollider.center = new Vector3(mainPanel.baseClipRegion.x, mainPanel.baseClipRegion.y, -navigationController.useMaxDepth);

        // With this cover there is no outside click that closes the view, and escape is locked
        // too, so the view closes only through its own controls.
        lockBackButton = true;

        // panelSortingOrderの初期値がNoneだとウィンドウが、手前にいないため
        if (panelSortingOrder == PanelSortingOrder.None)
        {
          panelSortingOrder = PanelSortingOrder.Window;
        }
        break;
    }
  }

  public int GetMaxPanelDepth()
  {
    // Example: panels at -3 and -1 give -1, which is clamped to 0; with no panels, the
    // int.MinValue start also ends as 0.
    int maxDepth = int.MinValue;
    foreach (UIPanel uiPanel in gameObject.GetComponentsInChildren<UIPanel>(true))
    {
      if (uiPanel != null)
      {
        if (maxDepth < uiPanel.depth)
        {
          maxDepth = uiPanel.depth;
        }
      }
    }
    
    maxDepth = maxDepth < 0 ? 0 : maxDepth;
    return maxDepth;
  }

  public virtual void DidResumed()
  {
    if (DidResumedDelegate != null)
    {
      DidResumedDelegate(this);
    }
  }

  public virtual void DidSuspended()
  {
    if (DidSuspendedDelegate != null)
    {
      DidSuspendedDelegate(this);
    }
  }

  public bool OnClickEscapeButton()
  {
    // UINavigationController pops the view only when this returns true.
    if (lockBackButton)
    {
      return false;
    }

    return OnClickEscapeButtonAfter();
  }

  /// <summary>
  /// Override to veto or handle escape; returning false keeps the view on the stack.
  /// </summary>
  protected virtual bool OnClickEscapeButtonAfter()
  {
    return true;
  }

  #region api

  /// <summary>
  /// Anchors the root UIPanel to the target with pixel offsets for each edge; the single-argument
  /// overload anchors it flush with zero offsets.
  /// </summary>
  public void SetAnchorsTransform(Transform anchorTarget, int left, int bottom, int right, int top)
  {
    UIPanel uiPanel = GetComponent<UIPanel>();
    uiPanel.SetAnchor(anchorTarget.gameObject, left, bottom, right, top);
  }

  public void SetAnchorsTransform(Transform anchorTarget)
  {
    SetAnchorsTransform(anchorTarget, 0, 0, 0, 0);
  }

  #region advanced

  /// <summary>
  /// Each advanced setter fetches the root UIPanel and passes a single edge, with a relative value,
  /// to the matching anchor helper.
  /// </summary>
  public void SetAdvancedTopAnchor(Transform anchorTarget, int relativeValue)
  {
    UIPanel uiPanel = GetComponent<UIPanel>();
    SetTopAnchor(anchorTarget, relativeValue, uiPanel);
  }

  public void SetAdvancedBottomAnchors(Transform anchorTarget, int relativeValue)
  {
    UIPanel uiPanel = GetComponent<UIPanel>();
    SetBottomAnchor(anchorTarget, relativeValue, uiPanel);
  }

  public void SetAdvancedLeftAnchors(Transform anchorTarget, int relativeValue)
  {
    UIPanel uiPanel = GetComponent<UIPanel>();
    SetLeftAnchor(anchorTarget, relativeValue, uiPanel);
  }

  public void SetAdvancedRightAnchors(Transform anchorTarget, int relativeValue)
  {
    UIPanel uiPanel = GetComponent<UIPanel>();
    SetRightAnchor(anchorTarget, relativeValue, uiPanel);
  }
  #endregion

  #endregion
}
