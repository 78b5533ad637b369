/*
 * Wraps a single label so callers can read and set its text directly.
 */
using UnityEngine;

/// <summary>
/// ガチャの排出率を表示するコントローラー。
/// </summary>
public class GachaRatePercentageView : ViewController 
{
	[SerializeField] private UILabel label;
	
	public string text {
		get {
			return label.text;
		}
		set {
			label.text = value;
		}
	}
}
