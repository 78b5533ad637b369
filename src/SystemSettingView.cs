/*
 * Settings screen opened from the menu or from a battle. Initialize picks the matching background
 * and title bar, adds one SystemSettingContents from the prefab into the grid and initializes it,
 * and then sets isInitialized. Close forwards to the pause menu dialog, so it needs the dialog
 * passed to Initialize.
 */
using UnityEngine;

public class SystemSettingView : NavigationView {

	public enum ViewType {
		Menu,	//メニューシーンより呼び出された場合
		Battle,	//バトルシーンより呼び出された場合
	}

	[SerializeField]
	private GameObject battleBG;	//バトルシーン用スプライト
	[SerializeField]
	private GameObject menuBG;		//メニューシーン用スプライト

	[SerializeField]
	private UIWidget titleBar;		//画面上部のタイトルバー

	[SerializeField]
	private UIWidget titleOnlyBar;	//タイトルバーのみ

	[SerializeField]
	private UIGrid contentsGrid;	//コンテンツ部分(設定リスト)

	[SerializeField]
	private Prefab systemSettingContentPrefab;	//設定リスト部分のプレファブ

	[HideInInspector]
	public bool	isInitialized = false;

	private PauseMenuDialog pauseMenuDialog = null;

	/// <summary>
	/// Initialize the specified view.
	/// </summary>
	/// <param name="viewType">View type.</param>
	/// <param name="pauseMenuDialog">Pause menu dialog.</param>
	public void Initialize(ViewType viewType, PauseMenuDialog pauseMenuDialog = null) {

		this.pauseMenuDialog = pauseMenuDialog;

		// Battle hides the menu background and the title-only bar; Menu hides the battle
		// background and the full title bar.
		if( viewType == ViewType.Battle) {
			menuBG.SetActive(false);
			titleOnlyBar.cachedGameObject.SetActive(false);
		}
		else {
			battleBG.SetActive(false);
			titleBar.cachedGameObject.SetActive(false);
		}

		GameObject	settingContent = NGUITools.AddChild(contentsGrid.gameObject , systemSettingContentPrefab.gameObject);
		SystemSettingContents	content = settingContent.GetComponent<SystemSettingContents>();
		if ( content != null ) {
			content.Initialize(this);
		}

		isInitialized = true;
	}

	/// <summary>
	/// 戻るボタンのイベント
	/// </summary>
	public void OnClickBackButton() {
		Remove();
	}

	public void OnClickCloseButton()
	{
		//メニュー画面を閉じる
		pauseMenuDialog.OnClickCloseButton();
		Remove();
	}
}
