using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reference-counted input lock: the overlay shows on the first request and is removed when the
/// last holder releases it.
/// </summary>
public class OperationLockManager : SingletonMonoBehaviour<OperationLockManager> {
	[SerializeField]
	private Prefab connectionWaitViewPrefab;
	
	private Transform operationLockViewTarget;
	private UINavigationController navigationController;
	private List<GameObject> retainCountList = new List<GameObject>();
	private OperationLockView lockView;
	
	public void Initialize(SceneGUIController sceneGUIController) {
		operationLockViewTarget = sceneGUIController.operationView;
		navigationController = sceneGUIController.navigationController;
	}

	public void RequestOperationLock(GameObject from) {
		if (retainCountList.Count == 0) {
			var view = (OperationLockView)navigationController.InstantiateView(connectionWaitViewPrefab, false);
			view.Initialize(operationLockViewTarget);
			view.Show();
			lockView = view;
		}
		// The same object may hold the lock several times; each request needs its own release.
		retainCountList.Add(from);
	}
	
	public void UnrequestOperationLock(GameObject from) {
		// Removes one entry per call, so nested requests from one object release in turn.
		int index = retainCountList.LastIndexOf(from);
		if (index != -1) {
			retainCountList.RemoveAt(index);
		}
		
		// Also runs when the caller held no lock, calling Remove on the current overlay whenever
		// the list is empty and an overlay is still shown.
		if (retainCountList.Count == 0 && lockView != null) {
			lockView.Remove();
			lockView = null;
		}
	}
}
