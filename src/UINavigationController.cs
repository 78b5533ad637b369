/*
 * Keeps a stack of NavigationViews under this object: pushing suspends the previous top, and
 * removing resumes the new top. Full-size views deactivate the view beneath them while they sit
 * above it. The Android back button removes the topmost window first; otherwise it pops the top
 * view unless that view vetoes. A static action callback, shared by every controller, reports each
 * push, pop and removal.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class UINavigationController : MonoBehaviour 
{
  public enum ActionType
  { 
    Push,
    Pop,
    Remove,
  }

  /// <summary>
  /// Ordered bottom to top; the last entry is the visible top view.
  /// </summary>
  private List<NavigationView> viewControllers = new List<NavigationView>();
  public int initialPanelDepth = -1;
  /// <summary>
  /// Static, so subscribers hear actions from every controller instance.
  /// </summary>
  private static Action<ActionType, NavigationView> onActionCallBack;
  public Action<NavigationView> onShowCallBack;
  public Action<NavigationView> onRemoveCallBack;
  private bool isCleaningViews = false;

  #region Get Variables

  public string[] viewNames 
  {
    get
    {
      List<string> viewNames = new List<string>();
      foreach (NavigationView nav in viewControllers)
      {
        viewNames.Add(nav.name);
      }
      return viewNames.ToArray();
    }
  }

  public int useMaxDepth
  {
    get
    {
      // With one view or none, the newest view is the only one, so the configured initial depth is
      // used. The default of -1 makes SetPanelsDepth fall back to UIPanel.nextUnusedDepth.
      if (viewControllers.Count <= 1)
      {
        return initialPanelDepth;
      }

      // SetUp runs after the push, so the second-from-last entry is the view below the new one.
      // One above that view's highest panel depth places the new view in front of it.
      var lastNavigationView = viewControllers[viewControllers.Count - 2];
      return ( lastNavigationView.GetMaxPanelDepth() + 1 );
    }
  }
  #endregion

  #region Push & Pop

  public NavigationView InstantiateView(Prefab viewPrefab, bool isShow)
  {
    NavigationView view = InstantiateView(viewPrefab);
    if (isShow)
    {
      view.Show();
    }
    return view;
  }

  public NavigationView InstantiateView(Prefab viewPrefab)
  {
    // Prefab型から参照されてしまうので、呼び出し元の修正量減らすため、使われるケースがおおい引数を
    // 拡張上書きするしました。
    return InstantiateView(viewPrefab.gameObject);
  }

  public NavigationView InstantiateView(GameObject viewObject)
  {
    GameObject view = NGUITools.AddChild(this.gameObject, viewObject);
    // The prefix is the stack size before the push, so names read 0_, 1_ and so on.
    view.name = viewControllers.Count + "_" + view.name;

    NavigationView vc = view.GetComponent<NavigationView>();

    PushViewController(vc);

    return vc;
  }

  public void PushViewController(NavigationView viewController)
  {
    if (viewControllers.Count > 0) 
    {
      NavigationView beforeViewController = viewControllers[viewControllers.Count - 1];
      beforeViewController.Suspend();
      // A ViewSizeAdjust view is taken to fill the view area, so the view underneath is
      // deactivated; other modes keep it visible behind.
      if (viewController.viewColliderMode == NavigationView.ViewColliderMode.ViewSizeAdjust)
      {
        beforeViewController.gameObject.SetActive(false);
      }
    }

    viewControllers.Add(viewController);
    viewController.navigationController = this;

    OnActionCallBack(ActionType.Push, viewController);
  }

  public NavigationView PopViewController()
  {
    if (viewControllers.Count == 0)
    {
      return null;
    }

    NavigationView viewController = viewControllers[viewControllers.Count - 1];

    // NavigationView.Remove takes the view off the list through RemoveViewController, so the
    // Remove action fires before the Pop action.
    viewController.Remove();

    OnActionCallBack(ActionType.Pop, viewController);

    return viewController;
  }

  public int RemoveViewController(NavigationView viewController)
  {
    // 逆検索
    int index = viewControllers.LastIndexOf(viewController);
    // The method returns -1 when the view is not in the stack; even then, the top view is resumed
    // and the Remove action fires.
    if (index != -1)
    {
      viewControllers.RemoveAt(index);
    }

    // 1つ前のviewControllerを有効にして、ボタンを押してもらえるようにする。
    if (viewControllers.Count > 0 && !isCleaningViews)
    {
      NavigationView beforeViewController = viewControllers[viewControllers.Count - 1];
      // Mirrors PushViewController: only removing a ViewSizeAdjust view reactivates the view
      // beneath it.
      if (viewController.viewColliderMode == NavigationView.ViewColliderMode.ViewSizeAdjust)
      {
        beforeViewController.gameObject.SetActive(true);
      }
      beforeViewController.Resume();

      // 呼び出し元に対してコールバック
      if (onShowCallBack != null)
      {
        onShowCallBack(beforeViewController);
      }
    }

    OnActionCallBack(ActionType.Remove, viewController);

    return index;
  }

  public void ClearViewControllers()
  {
    isCleaningViews = true;
    // Walks from the top down because each Remove drops its own entry from the list.
    // isCleaningViews stops every view underneath from being reactivated, resumed or reported to
    // onShowCallBack along the way.
    for (int index = viewControllers.Count - 1; index >= 0; index --)
    {
      viewControllers[index].Remove();
    }
    isCleaningViews = false;
  }
  #endregion Push & Pop

  #region UnityEvent
  private void Update()
  {
    // ANDROID内蔵のバックボタン押下時(EscapeKey)
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      if (WindowView.IsExistSomeWindow())
      {
        WindowView.RemoveTopMost();
      }
      else if (viewControllers.Count > 0)
      {
        // A view that returns false keeps this key press from popping it.
        if (!viewControllers[viewControllers.Count - 1].OnClickEscapeButton())
        {
          return;
        }
        PopViewController();
      }
    }
 }
  #endregion UnityEvent

  #region CallBack

  private void OnActionCallBack(ActionType type, NavigationView viewController)
  {
    if (onActionCallBack != null)
    {
      onActionCallBack(type, viewController);
    }
  }

  public static void SetCallBack(Action<ActionType, NavigationView> callback)
  {
    if (callback != null)
    {
      // Multicast: registering the same delegate twice makes it run twice.
      onActionCallBack += callback;
    }
  }

  public static void RemoveCallBack(Action<ActionType, NavigationView> callback)
  {
    if (onActionCallBack != null)
    {
      onActionCallBack -= callback;
    }
  }

  #endregion CallBack
}
