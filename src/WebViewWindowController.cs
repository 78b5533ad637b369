/*
 * Embeds a WebViewObject within the screen area of webViewContainer. OnEnable creates that object
 * once and registers the message callback. Update sets its margins on the first frame after
 * enabling and again after each SetUrl. A navigation callback hides the web view while other views
 * are pushed over it and restores the last requested visibility once all of them are popped.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
/// <summary>
/// WebViewウィンドウ
/// </summary>
public class WebViewWindowController : ViewController {

	public UIWidget webViewContainer;

	private bool isSetSize = false;
	/// <summary>
	/// The last value passed to SetVisibility, which NavigationCallBack restores when the push list
	/// empties.
	/// </summary>
	private bool isVisible = false;

	/// <summary>
	/// WebView上の操作時に実行するコールバック
	/// </summary>
	private Action<string> _onClickWebViewContent = null;
	public Action<string> onClickWebViewContent {
		get {
			return _onClickWebViewContent;
		}
		set {
			_onClickWebViewContent = value;
			if (webView != null)
			{
				// The Init lambda reads the field on each message, so a later assignment also
				// takes effect there.
				webView.SetCallback (_onClickWebViewContent);
			}
		}
	}


	private List<NavigationView> pushViews = new List<NavigationView>();

	private WebViewObject webView;

	void Start()
	{
		UINavigationController.SetCallBack(this.NavigationCallBack);
	}

	void OnEnable ()
	{
		if (webView == null)
		{
			webView = new GameObject ("WebViewObject").AddComponent<WebViewObject> ();
		}
		webView.transform.parent = transform;
		// WebViewObjectを作り、WebView上での操作のコールバックを登録
		webView.Init (
			(message) => {
				Debug.Log(message);
				if (_onClickWebViewContent != null)
				{
					_onClickWebViewContent(message);
				}
			}
		);
		SetVisibility (true);
		// Clearing isSetSize makes the next Update recompute the margins.
		isSetSize = false;
	}

	void Update()
	{
		if (webView == null)
		{
			return;
		}

		if (isSetSize == false)
		{
			isSetSize = true;
			SetSize ();
		}
	}
	
	/// <summary>
	/// The SetVisibility(false) call here also stores false in isVisible, so a later pop does not
	/// show the view again.
	/// </summary>
	void OnDisable()
	{
		if (webView == null)
		{
			return;
		}
		//再度一覧画面開いたときに切り替わるのを防ぐために表示をoffに
		SetVisibility (false);
	}

	void OnDestroy() {

		UINavigationController.RemoveCallBack(this.NavigationCallBack);
		if(webView == null)
		{
			return;
		}
		// DestroyImmediate removes only the WebViewObject component and leaves its GameObject in
		// place.
		DestroyImmediate(this.webView);
	}

	public void OnCloseButtonClickAction()
	{
		// Without a web view this returns before Remove, so the window stays open.
		if (webView == null)
		{
			return;
		}
		DestroyImmediate(this.webView);
		Remove ();
	}

	/// <summary>
	/// urlを指定して表示する
	/// </summary>
	public void SetUrl(string url)
	{
		if (webView == null)
		{
			return;
		}
		webView.LoadURL (url);
		SetVisibility (true);
		isSetSize = false;
	}

	/// <summary>
	/// 表示非表示を制御する
	/// </summary>
	public void SetVisibility(bool isVisible)
	{
		if (webView == null)
		{
			return;
		}
		this.isVisible = isVisible;
		webView.SetVisibility (isVisible);
	}

	/// <summary>
	/// WebViewのサイズを決定する。
	/// </summary>
	private void SetSize()
	{
		//UIWidgetの四隅のワールド座標
		Vector3 l = webViewContainer.worldCorners [0];
		Vector3 r = webViewContainer.worldCorners [2];
		//UICameraでscreen上の座標に変換
		Vector3 ls = UICamera.mainCamera.WorldToScreenPoint (l);
		Vector3 rs = UICamera.mainCamera.WorldToScreenPoint (r);
		//座標をMarginに変更するint型に変更
		int left = (int)(ls.x);
		int bottom = (int)(ls.y);
		// Margins count from each screen edge: on a 1080x1920 screen, corners at (40,100) and
		// (1040,1800) give left 40, bottom 100, right 40 and top 120.
		int right = Screen.width - (int)(rs.x);
		int top = Screen.height - (int)(rs.y);
		webView.SetMargins(left , top , right , bottom);
	}

	/// <summary>
	/// Web上でJSを使う場合。
	/// </summary>
	public void EvaluateJS(string js)
	{
		// Throws NullReferenceException if no web view exists yet or it has been destroyed.
		webView.EvaluateJS(js);
	}

	/// <summary>
	/// スタック操作時のコールバック
	/// </summary>
	private void NavigationCallBack(UINavigationController.ActionType type, NavigationView viewController)
	{
		if (this == null)
		{
			UINavigationController.RemoveCallBack(this.NavigationCallBack);
		}

		if (webView == null)
		{
			return;
		}
		// Only the first push hides the web view; later pushes are just recorded.
		if (type == UINavigationController.ActionType.Push)
		{
			//push時にはスタックするviewを記録
			if (pushViews.Count == 0)
			{
				webView.SetVisibility(false);
			}
			pushViews.Add(viewController);
		}
		else
		{
			//pop時にはスタックしたviewから削除する。
			if (pushViews.Contains(viewController))
			{
				// Pops of views that were never recorded change nothing except the empty-list
				// check.
				pushViews.Remove(viewController);
			}
			//スタックがされていなければビューを戻す。
			if (pushViews.Count == 0)
			{
				webView.SetVisibility(isVisible);
			}
		}
	}
}
