/*
 * List entry that reports a tap by passing itself to the OnTapped callback, and does nothing when
 * none is set.
 */
using UnityEngine;
using System;

public class UIStageListContentsController : ViewController
{
	[SerializeField]
	private UILabel stageNameLabel = null;

	/// <summary>
	/// タップされたときのイベント
	/// </summary>
	public Action<UIStageListContentsController> OnTapped;

	/// <summary>
	/// タップされたときに実行するメソッド
	/// </summary>
	public void OnTap() {
		if (OnTapped != null) {
			OnTapped(this);
		}
	}
}
