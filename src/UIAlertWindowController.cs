/*
 * Shows a confirmation dialog with a title, a message, an OK button and an optional Cancel button.
 * Show creates the shared confirm prefab under the given navigation controller and fills its
 * labels. A click on either button runs the matching callback and then Remove, and DidDisappear
 * destroys the dialog's GameObject.
 */
using UnityEngine;
using System;

/// <summary>
/// OK、CancelだけのUI、確認ダイアログに使われる画面
/// </summary>
public class UIAlertWindowController : NavigationView {
	
	[HideInInspector]
	public bool isOK = false;
	
	[SerializeField]
	private UIWidget view;
	
	[SerializeField]
	private GameObject okButton;
	
	[SerializeField]
	private GameObject cancelButton;
	
	[SerializeField]
	private UILabel titleLabel;
	
	[SerializeField]
	private UILabel messageLabel;

	[SerializeField]
	private UILabel okButtonLabel;
	
	[SerializeField]
	private UILabel cancelButtonLabel;

	public Action<UIAlertWindowController> OnAlertWindowOKClicked;

	public Action<UIAlertWindowController> OnAlertWindowCancelClicked;

	public static UIAlertWindowController Show(UINavigationController navigationController, string title, string message, string ok, string cancel)
	{

		// If the created view is not a UIAlertWindowController, the as-cast yields null and
		// SetLabel then throws NullReferenceException.
		UIAlertWindowController viewController = navigationController.InstantiateView(SingletonMonoBehaviour<SharedPrefabCommon>.Instance.GetConfirmDialogPrefab()) as UIAlertWindowController;
		viewController.SetLabel (title, message, ok, cancel);

		return viewController;
	}

	/// <summary>
	/// タイトルと、本文、OK,Cancelボタンの文言を決める
	/// </summary>
	public void SetLabel(string title , string message , string okString , string cancelString)
	{
		if (title != null)
		{
			titleLabel.text = title;
		}
		if (message != null) 
		{
			messageLabel.text = message;
		}
		if (okString != null)
		{
			okButtonLabel.text = okString;
		}
		// A null argument keeps the prefab's text, but a null cancelString also hides the Cancel
		// button, so SetLabel("t", "m", "OK", null) gives a one-button dialog.
		if(cancelString != null)
		{
			cancelButtonLabel.text = cancelString;
		}
		else 
		{
			cancelButton.SetActive(false);
		}
	}

	public void OnOKClicked()
	{
		isOK = true;
		if(OnAlertWindowOKClicked != null) OnAlertWindowOKClicked(this);
		Remove();
	}
	
	public void OnCancelClicked()
	{
		if(OnAlertWindowCancelClicked != null) OnAlertWindowCancelClicked(this);
		Remove();
	}

	public override void DidDisappear()
	{
		base.DidDisappear();
		UnityEngine.Object.Destroy (this.gameObject);
	}
}
