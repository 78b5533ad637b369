using UnityEngine;

/// <summary>
/// 待機ビュー
/// </summary>
public class WaitOtherPlayerView : NavigationView {

	/// <summary>
	/// Nothing to set up; kept so callers can initialize it like other views.
	/// </summary>
	public void Initialize() {
	}
}
