using UnityEngine;

/// <summary>
/// Holds the debug switches and opens the debug window on the scene's navigation stack.
/// </summary>
public class DebugManager : SingletonMonoBehaviour<DebugManager>
{
	[SerializeField] private Prefab debugWindowPrefab;

	/// <summary>Whether units show their status in battle; set from the debug window.</summary>
	public bool debugStatus;

	public void ShowDebugWindow()
	{
		var navigation = FindObjectOfType(typeof(UINavigationController)) as UINavigationController;
		if (navigation == null || debugWindowPrefab == null || debugWindowPrefab.gameObject == null) {
			return;
		}
		navigation.InstantiateView(debugWindowPrefab, true);
	}
}
