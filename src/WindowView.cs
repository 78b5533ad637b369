/*
 * Windows drawn above all other screens, each with its own panel depth; the static helpers search
 * the scene for WindowView objects and remove the one with the highest depth.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// 全ての画面の一番上に表示される画面クラス
/// </summary>
public class WindowView : BaseView {

	public int depth {
		get { return mainPanel.depth; }
		private set { mainPanel.depth = value; }
	}
	
	protected override void Awake()
	{
		base.Awake();
		this.panelSortingOrder = PanelSortingOrder.Window;
	}

	/// <summary>
	/// UIWindowが存在するかしないか
	/// </summary>
	public static bool IsExistSomeWindow()
	{
		WindowView window = FindObjectOfType (typeof(WindowView)) as WindowView;

		return window != null;
	}

	/// <summary>
	/// 一番上に存在するUIWindowを返す。
	/// </summary>
	public static WindowView GetMostTopWindow()
	{
		if(!IsExistSomeWindow()) return null;

		WindowView[] windows = FindObjectsOfType (typeof(WindowView)) as WindowView[];
		// Depths of 10, 30 and 20 pick the window at 30; on a tie, First keeps the earliest one in
		// the array that FindObjectsOfType returned.
		WindowView window = windows.OrderByDescending (w => w.depth).First();
		return window;
	}

	/// <summary>
	/// 一番上のWindowを削除する。
	/// </summary>
	public static void RemoveTopMost()
	{
		WindowView view = GetMostTopWindow ();
		if (view != null) {
			view.Remove ();
		}
	}
	
	/// <summary>
	/// windowを削除する。
	/// </summary>
	public static void Remove(WindowView view)
	{
		view.Remove();
	}
	
}
