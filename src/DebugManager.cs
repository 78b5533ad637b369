using UnityEngine;

/// <summary>
/// Debug menu: opens the debug window on the current scene's navigation and keeps the debug
/// switches that the window edits.
/// </summary>
public class DebugManager : SingletonMonoBehaviour<DebugManager>
{
	[SerializeField]
	private Prefab debugWindowPrefab;

	/// <summary>
	/// Show the units' status overlay in battle.
	/// </summary>
	public bool debugStatus;

	public void ShowDebugWindow()
	{
		var gui = GameController.GetCurrentSceneGUI();
		if (gui == null || debugWindowPrefab == null || debugWindowPrefab.gameObject == null)
		{
			return;
		}
		gui.navigationController.InstantiateView(debugWindowPrefab, true);
	}
}
