/*
 * General confirmation dialog created from a shared prefab through a navigation controller. A
 * Generate overload creates it, sets its content, style and modal flag, redraws it and shows it;
 * callers then attach onOk, onYes and the other callbacks. The button style decides which widget
 * group is active. Each click runs its callback and then removes the dialog unless isRemove is
 * false, and disappearing destroys the GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 汎用的なダイアログクラスです。
/// ダイアログメッセージを表示する場合は「contentLabel」、
/// 時間指定のためにdateLabelを用いる。
/// </summary>
public class ConfirmDialog : NavigationView
{
  public enum ButtonStyle
  {
    Ok,
    YesNo,
    NotCloseOk,
    TextOnly,
    WaitActionYesNo,
    RetryExit
  }

  public ButtonStyle buttonStyle;

  [SerializeField]
  private UILabel contentLabel;

  [SerializeField]
  private UILabel dateLabel;
  public bool isRemove = true;


  [SerializeField]
  private UIWidget okStyleWidget;
  [SerializeField]
  private UIWidget yesNoStyleWidget;
  [SerializeField]
  private UIWidget textOnlyStyleWidget;
  [SerializeField]
  private UIWidget waitActionYesNoStyleWidget;
  [SerializeField]
  private UIWidget retryExitWidget;
  [SerializeField]
  private List<UILabel> contentLabels = new List<UILabel>();
  [SerializeField]
  private List<UIButton> closeButtons;

  public bool isShowCloseButton = false;

  private bool isModal = false;

  private DateTime? date = null;

  [SerializeField]
  private String _content;

  public DateTime DateTime
  {
    // Reading this before a date is set throws, as Nullable.Value does; setting it redraws at once
    // and shows the date label.
    get { return date.Value; }
    set { date = value; UpdateVisual(); }
  }

  public String content
  {
    get { return _content; }
    set { _content = value; UpdateVisual(); }
  }

  public Action<ViewController> onOk;
  public Action<ViewController> onYes;
  public Action<ViewController> onNo;
  public Action<ViewController> onRetry;
  public Action<ViewController> onExit;

  public static ConfirmDialog Generate(UINavigationController navigationController, string titleText,
  string contentText, ButtonStyle style, bool isModal, System.Action onYes, System.Action onNo)
  {
    var confirmDialog = Generate(navigationController, titleText, contentText, style, isModal);
    // Wraps parameterless yes/no actions into the view callbacks; both actions are called without
    // a null check, so both must be given.
    confirmDialog.onYes = _ => onYes();
    confirmDialog.onNo = _ => onNo();

    return confirmDialog;
  }

  public static ConfirmDialog Generate(UINavigationController navigationController,
  string contentText, ButtonStyle style, bool isModal, System.Action onYes, System.Action onNo)
  {
    var confirmDialog = Generate(navigationController, contentText, style, isModal);
    confirmDialog.onYes = _ => onYes();
    confirmDialog.onNo = _ => onNo();

    return confirmDialog;
  }

  public static ConfirmDialog Generate(UINavigationController navigationController, string contentText, ButtonStyle style, bool isModal = false)
  {
    var confirmDialog = navigationController.InstantiateView(SingletonMonoBehaviour<SharedPrefabCommon>.Instance.GetConfirmDialogPrefab()) as ConfirmDialog;

    confirmDialog.SetViewContent(null, contentText, style, isModal);
    // This second redraw is needed because the content setter inside SetViewContent redraws before
    // buttonStyle is assigned; this pass shows the correct buttons.
    confirmDialog.UpdateVisual();
    confirmDialog.Show();

    return confirmDialog;
  }

  public static ConfirmDialog Generate(UINavigationController navigationController
  , string titleText, string contentText, ButtonStyle style, bool isForceShow = false)
  {
    var confirmDialog = navigationController.InstantiateView(SingletonMonoBehaviour<SharedPrefabCommon>.Instance.GetConfirmDialogPrefab()) as ConfirmDialog;

    // Here the last flag is passed on as the modal flag.
    confirmDialog.SetViewContent(titleText, contentText, style, isForceShow);
    confirmDialog.UpdateVisual();
    confirmDialog.Show();

    return confirmDialog;
  }

  private void SetViewContent(string titleText, string contentText, ButtonStyle style, bool isModal)
  {
    content = contentText;

    buttonStyle = style;
    this.isModal = isModal;
    if (this.isModal)
    {
      // Modal dialogs use the covering collider mode.
      viewColliderMode = ViewColliderMode.CollisionCover;
    }
  }

  private void UpdateVisual()
  {
    // The date label is active only when a date is set, and it shows the date in year/month/day
    // form.
    dateLabel.gameObject.SetActive(date != null);
    if (date != null)
    {
      dateLabel.text = date.Value.ToString("yyyy/MM/dd");
    }

    foreach (var _contentLabel in contentLabels)
    {
      _contentLabel.text = content;
    }
    contentLabel.text = content;

    SwitchButton();
  }

  private void SwitchButton()
  {
    foreach(var button in closeButtons)
    {
      button.gameObject.SetActive(isShowCloseButton);
    }

    // Ok and NotCloseOk share one widget and each other style has its own, so exactly one button
    // group is active.
    okStyleWidget.gameObject.SetActive(buttonStyle == ButtonStyle.Ok || buttonStyle == ButtonStyle.NotCloseOk);
    yesNoStyleWidget.gameObject.SetActive(buttonStyle == ButtonStyle.YesNo);
    textOnlyStyleWidget.gameObject.SetActive(buttonStyle == ButtonStyle.TextOnly);
    waitActionYesNoStyleWidget.gameObject.SetActive(buttonStyle == ButtonStyle.WaitActionYesNo);
    retryExitWidget.gameObject.SetActive(buttonStyle == ButtonStyle.RetryExit);
  }


  public override void DidDisappear()
  {
    base.DidDisappear();
    // Destroys the dialog once it has disappeared, so each Generate creates a fresh instance.
    Destroy(this.gameObject);
  }

  public void OnClickOkButton()
  {
    // The callback runs before removal, so it can still read the dialog; with isRemove false the
    // dialog stays until the caller removes it. The other click handlers follow the same pattern.
    if (onOk != null)
    {
      onOk(this);
    }
    if (isRemove)
    {
      Remove();
    }
  }

  public void OnClickYesButton()
  {
    if (onYes != null)
    {
      onYes(this);
    }
    if (isRemove)
    {
      Remove();
    }
  }

  public void OnClickNoButton()
  {
    if (onNo != null)
    {
      onNo(this);
    }
    if (isRemove)
    {
      Remove();
    }
  }

  public void OnClickRetryButton()
  {
    if (onRetry != null)
    {
      onRetry(this);
    }
    if (isRemove)
    {
      Remove();
    }
  }

  public void OnClickExitButton()
  {
    if (onExit != null)
    {
      onExit(this);
    }
    if (isRemove)
    {
      Remove();
    }
  }

}
