/*
 * Shows a modal error dialog under the loading screen when it is active, otherwise under the
 * current scene GUI. Each Generate overload instantiates the shared prefab and picks a DialogType,
 * either from an HTTP result or from the caller. It then calls Initialize, which fills the labels,
 * turns on the button widget for that type and raises the panel depth. While the dialog is alive,
 * the navigation controller's show callback keeps it above newly shown views. The buttons run onOk
 * or onReboot, or retry the stored request.
 */
using UnityEngine;
using System;
using ZaldeTia;

public class ErrorMessageDialog : DialogView {
  public enum DialogType { ForceUpdate, Maintenance, TimeoutError, NetworkOKError, NetworkRebootError, ClientError, BannedUser }
  /// <summary>
  /// Added on top of UIPanel.nextUnusedDepth so the dialog's panel sits above the panels already in
  /// use.
  /// </summary>
  private const int DIALOG_PLUS_DEPTH = 100;
  [SerializeField] private UILabel contentLabel;
  [SerializeField] private UILabel subContentLabel;
  [SerializeField] private UIWidget okWidget;
  [SerializeField] private UIWidget rebootWidget;
  [SerializeField] private UIWidget retryRebootWidget;
  [SerializeField] private UIWidget forceUpdateRebootWigdet;
  public Action onOk;
  public Action onReboot;
  private HTTP http;

  #region Controller

  protected override void Awake() {
    base.Awake();
    panelSortingOrder = BaseView.PanelSortingOrder.ErrorMessage;
  }

  #endregion

  #region Udility

  public static bool IsAlreadyOpen() {
    UnityEngine.Object dialog = FindObjectOfType (typeof(ErrorMessageDialog));
    return (dialog != null);
  }
  public static NowLoadingGUIController GetNowloadingView() {
    var view = FindObjectOfType (typeof(NowLoadingGUIController)) as NowLoadingGUIController;
    return view;
  }
  public static bool IsActiveNowloading() {
    NowLoadingGUIController view = GetNowloadingView();
    return (view != null && view.enabled);
  }
  /// <summary>
  /// Returns the loading view's object while that view exists and is enabled, else the current
  /// scene GUI's object; null from here makes both Generate overloads return null without creating
  /// anything.
  /// </summary>
  public static GameObject FindInstantiateTarget() {
    if (IsActiveNowloading()) {
      NowLoadingGUIController view = GetNowloadingView();
      if (view == null) {
        return null;
      }
      return view.gameObject;
    } else {
      var scene = GameController.GetCurrentSceneGUI();
      if (scene == null) {
        return null;
      }
      return scene.gameObject;
    }
  }

  /// <summary>
  /// Null http gives NetworkRebootError with an empty message; no response gives TimeoutError;
  /// status 409 gives NetworkOKError, with the response body shown only when it is not blank; any
  /// other status gives NetworkRebootError with the localized reboot text.
  /// </summary>
  public static ErrorMessageDialog Generate(HTTP http) {
    GameObject parent = FindInstantiateTarget();
    if (parent == null) {
      return null;
    }    
    GameObject go = NGUITools.AddChild(parent, SharedPrefabCommon.Instance.GetErrorMesageDialogPrefab().gameObject);
    ErrorMessageDialog dialog = go.GetComponent<ErrorMessageDialog>();
    ErrorMessageDialog.DialogType type;
    string message = string.Empty;
    if (http == null) {
      type = DialogType.NetworkRebootError;
    } else {
      if (http.response == null) {
        type = ErrorMessageDialog.DialogType.TimeoutError;
        message = Localization.Get(LocalizationKey.ErrorMessageTimeOut);
      } else {
        if (http.response.StatusCode == 409) {
          type = ErrorMessageDialog.DialogType.NetworkOKError;

          if (http.response.DataAsText.Trim() != string.Empty) {
            message = http.response.DataAsText;
            Debug.LogError("http  " + message);
          }
        } else {
          type = ErrorMessageDialog.DialogType.NetworkRebootError;
          message = Localization.Get(LocalizationKey.ErrorMessageRebootNetwork);
        }
      }
    }
    dialog.Initialize(parent.layer, type, message, http);
    dialog.Show();
    return dialog;
  }
  
  public static ErrorMessageDialog Generate(ErrorMessageDialog.DialogType type, string message) {
    if(IsAlreadyOpen()) {
      return null;
    }
    GameObject parent = FindInstantiateTarget();
    if (parent == null) {
      return null;
    }    
    GameObject go = NGUITools.AddChild(parent, SharedPrefabCommon.Instance.GetErrorMesageDialogPrefab().gameObject);
    ErrorMessageDialog dialog = go.GetComponent<ErrorMessageDialog>();
    dialog.Initialize(parent.layer, type, message, null);
    dialog.Show();
    return dialog;
  }

  public void Initialize(int layer, ErrorMessageDialog.DialogType type, string message, HTTP http) {
    this.http = http;

    this.gameObject.layer = layer;
    // Passing true includes inactive children, so the button widgets switched on below also render
    // on the parent's layer.
    foreach(Transform t in GetComponentsInChildren<Transform>(true)) {
      t.gameObject.layer = layer;
    }    
    contentLabel.text = message;
    subContentLabel.text = BuildSubContents();
    switch(type) {
    case DialogType.NetworkOKError:
      okWidget.gameObject.SetActive(true);
      break;
    case DialogType.ForceUpdate:
      forceUpdateRebootWigdet.gameObject.SetActive(true);
      break;
    case DialogType.BannedUser:
    case DialogType.ClientError:
    case DialogType.NetworkRebootError:
    case DialogType.Maintenance:
      rebootWidget.gameObject.SetActive(true);
      break;
    case DialogType.TimeoutError:
      retryRebootWidget.gameObject.SetActive(true);
      break;
    default:
      break;
    }
    
    // Example: a prefab depth of 0 with nextUnusedDepth 12 becomes 112; using += keeps the
    // prefab's own depth as an offset.
    mainPanel.depth += UIPanel.nextUnusedDepth + DIALOG_PLUS_DEPTH;
    
    UINavigationController navigationCon = FindObjectOfType (typeof(UINavigationController)) as UINavigationController;
    if(navigationCon != null) {
      // From here on, UpdateDepth re-stacks the dialog each time the navigation controller shows a
      // view.
      navigationCon.onShowCallBack += UpdateDepth;
    }
  }

  /// <summary>
  /// The this == null test uses Unity's destroyed-object comparison; when the dialog is gone and a
  /// view is given, it unsubscribes from that view's controller and leaves the panels alone.
  /// Otherwise its panels go one above the shown view's highest panel depth.
  /// </summary>
  protected void UpdateDepth(NavigationView view) {
    if (this == null || view == null) {
      if (view != null) {
        view.navigationController.onShowCallBack -= UpdateDepth;
      }
      Debug.LogWarning("This callback should not be flowing when the HeaderView does not exist");
      return;
    }
    SetPanelsDepth(view.GetMaxPanelDepth() + 1, true);
  }

  public void OnClickOkButton() {
    if (onOk != null) {
      onOk();
    }
    Destroy(gameObject);
  }
  /// <summary>
  /// Resetting retryCount before Retry(0) restarts the request's retry count; the dialog closes
  /// whether or not a request was stored.
  /// </summary>
  public void OnClickRetryButton() {
    if (http != null) {
      http.retryCount = 0;
      http.Retry(0);
    }
    Destroy(gameObject);
  }
  /// <summary>
  /// The dialog stays open here, and closing it is left to onReboot.
  /// </summary>
  public void OnClickRebootButton() {
    if (onReboot != null) {
      onReboot();
    }
  }

  /// <summary>
  /// Builds the player code, when a user is loaded, followed by the local time in year/month/day
  /// hour:minute form, with no leading zeros on month, day or hour.
  /// </summary>
  private string BuildSubContents() {
    string content = string.Empty;
    if (GameController.Instance.user != null) {
      content += "PlayerID: " + GameController.Instance.user.code + "  ";
    }
    content += "(" + DateTime.Now.ToString("yyyy/M/d H:mm") + ")";
    return content;
  }
  #endregion
}
