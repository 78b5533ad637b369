/*
 * Dialog that shows a web page with a title. Initialize sets the title first and then the URL. A
 * non-empty URL is loaded into the web view, while a null or empty URL removes the dialog.
 */
using UnityEngine;
using System;

public class WebViewDialog : NavigationView
{
	private SceneGUIController guiController;

	[SerializeField]
	UILabel titleLabel;
	[SerializeField]
	WebViewWindowController webViewController;

	private string _url;
	public string url
	{
		get { return _url; }
		private set
		{
			_url = value;
			if (!String.IsNullOrEmpty(url))
			{
				webViewController.SetUrl(url);
			}
			else
			{
				// With no URL to show, the dialog removes itself instead of staying open.
				Remove();
			}
		}
	}

	private string _title;
	public string title
	{
		get { return _title; }
		private set
		{
			_title = value;
			// A null or empty title leaves the label's current text in place.
			if (!String.IsNullOrEmpty(title))
			{
				titleLabel.text = title;
			}
		}
	}

	// 初期化関数.
	public void Initialize(string title, string url)
	{
		Debug.Log("url:" + url);
		this.title = title;
		this.url = url;
	}

	// 「閉じる」ボタン
	public void OnClickCloseButton()
	{
		Remove();
	}
}
