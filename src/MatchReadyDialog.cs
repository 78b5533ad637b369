/*
 * Shows one of three sub-views (host, guest or timeout), chosen through the CurrentViewMode
 * setter, and forwards cancel and timeout-confirm taps to optional callbacks.
 */
using UnityEngine;
using System;
public class MatchReadyDialog : NavigationView
{
	public enum ViewMode
	{
		Host,
		Guest,
		Timeout,
	}

    [SerializeField]
    private GameObject hostView;
    [SerializeField]
    private GameObject guestView;
    [SerializeField]
    private GameObject timeoutView;

	public System.Action onClickCancelButton;
	public System.Action onClickTimeoutConfirmButton;

	public ViewMode CurrentViewMode
	{
		get
		{
			return this._viewMode;
		}
		set
		{
			this._viewMode = value;
			// Each assignment activates exactly the view matching the new mode and deactivates the
			// other two.
			hostView.SetActive(this._viewMode == ViewMode.Host);
			guestView.SetActive(this._viewMode == ViewMode.Guest);
			timeoutView.SetActive(this._viewMode == ViewMode.Timeout);
		}
	}
	private ViewMode _viewMode;

	public void OnClickCancelButton()
	{
		if (this.onClickCancelButton != null) {
			this.onClickCancelButton();
		}
	}

	public void OnClickTimeoutConfirmButton()
	{
		if (this.onClickTimeoutConfirmButton != null) {
			this.onClickTimeoutConfirmButton();
		}
	}
}
