/*
 * Base for NGUI views: Show and Remove first raise a full-screen collider that blocks input, then
 * clear it when the appear or disappear animation callback fires. Before showing, SetUp stamps
 * every child UIPanel, including inactive ones, with the view's sorting order and shifts their
 * depths. The root UIPanel is fetched lazily and cached, and the animation lock does nothing when
 * there is no root panel.
 */
using UnityEngine;

public class BaseView : ViewController
{
  /// <summary>
  /// Underlying values run from 0 to 7 in declared order. They are written as panel sortingOrder
  /// and added directly to panel depths, so reordering members changes layering.
  /// </summary>
  public enum PanelSortingOrder 
  {
    None = 0,
    Header,
    Content,
    Footer,
    FullScreen,
    Window,
    OperationLock,
    ErrorMessage,
  }

  #region field

  public PanelSortingOrder panelSortingOrder = PanelSortingOrder.None; // default
  private BoxCollider viewLockCollider;
  private UIPanel _mainPanel;
  protected UIPanel mainPanel
  {
    get
    {
      if (_mainPanel == null)
      {
        _mainPanel = GetComponent<UIPanel>();
      }
      return _mainPanel;
    }
  }
  #endregion

  #region UnityEvent
  protected virtual void Awake()
  {
    // Only warns; the view keeps running, and both animation lock steps return early while the
    // panel is missing.
    if (null == mainPanel) 
    {
      Debug.LogWarning("BaseView need UIPanel");
      return;
    }
  }
  #endregion

  /// <summary>
  /// Write-only switch: true enables the lock collider, creating it on first use, and false
  /// disables it.
  /// </summary>
  private bool isAnimating
  {
    set
    {
      if (value)
      {
        StartAnimation();
      }
      else
      {
        EndAnimation();
      }
    }
  }

  private void StartAnimation()
  {
    if (mainPanel == null)
    {
      return;
    }

    if (viewLockCollider == null)
    {
      UIWidget viewLockCoverWidget = NGUITools.AddWidget<UIWidget>(gameObject);
      viewLockCoverWidget.gameObject.name = "AnimationCoverCollider";
      // Depth 50000 and a 2048 square collider sit above normal widgets, so clicks during an
      // animation hit this cover instead of the view. The z of -depth-1 places it just in front of
      // the panel.
      viewLockCoverWidget.depth = 50000;
      viewLockCollider = viewLockCoverWidget.gameObject.AddComponent<BoxCollider>();
      viewLockCollider.size = new Vector3(2048, 2048, 1);
      viewLockCollider.center = new Vector3(mainPanel.baseClipRegion.x, mainPanel.baseClipRegion.y, -mainPanel.depth - 1);
    }

    viewLockCollider.enabled = true;
  }

  private void EndAnimation()
  {
    if (mainPanel == null)
    {
      return;
    }

    if (viewLockCollider == null)
    {
      // Reached only if EndAnimation runs before any StartAnimation has created the collider.
      throw new UnityException(gameObject.name + " EndAnimation need ViewLockCollider");
    }
    viewLockCollider.enabled = false;
  }

  #region ViewController

  public override void Show()
  {
    if (isAppearing)
    {
      return;
    }

    // Sorting and depth are applied before base.Show, so the appear animation already renders in
    // the right layer.
    SetUp();
    isAnimating = true;
    onAppearAnimationEnd = () =>
    {
      isAnimating = false;
    };

    base.Show();
  }

  public override void Remove()
  {
    if (isDisappearing)
    {
      return;
    }

    isAnimating = true;
    onDisappearAnimationEnd = () =>
    {
      isAnimating = false;
    };

    base.Remove();
  }

  protected virtual void SetUp()
  {
    SetPanelsSortingOrder();
    // Passing 0 makes SetPanelsDepth start from UIPanel.nextUnusedDepth, which puts this view in
    // front.
    SetPanelsDepth(0);
  }
  #endregion

  #region

  protected void SetPanelsSortingOrder()
  {
    foreach (UIPanel uiPanel in GetComponentsInChildren<UIPanel>(true))
    {
      uiPanel.sortingOrder = (int)panelSortingOrder;
    }
  }

  /// <summary>
  /// Example: adjust 10 with Window (5) gives 15. Without overwrite, a child at depth 2 becomes 17;
  /// with overwrite, every panel becomes 15.
  /// </summary>
  protected void SetPanelsDepth(int adjust, bool overwrite = false)
  {
    if (adjust < 1)
    {
      // 最前面
      adjust = UIPanel.nextUnusedDepth;
    }

    // ParticleSystemを含むなど、子オブジェクトのDepthは、0であるため
    adjust += (int)panelSortingOrder;

    foreach (UIPanel uiPanel in gameObject.GetComponentsInChildren<UIPanel>(true))
    {
      if (uiPanel != null)
      {
        if (overwrite)
        {
          uiPanel.depth = adjust;
        }
        else
        {
          uiPanel.depth += adjust;
        }
      }
    }
  }
  #endregion
}
