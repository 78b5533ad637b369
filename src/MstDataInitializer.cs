/*
 * Instantiates each master-data prefab named in mstData from Resources under Mst/, then destroys
 * its own GameObject. It loads only when AssetBundleManager.useResources is set and the static
 * flag is still false.
 */
using UnityEngine;
using System.Collections;

public class MstDataInitializer : MonoBehaviour, IInitializeable {

	[SerializeField]
	private string[] mstData;
	public static bool inited = false;

	public int loadItemNum { get { return 0; } }

	/// <summary>
	/// All loading runs synchronously before the first yield, so the coroutine completes in a
	/// single step.
	/// </summary>
	public IEnumerator InitializeRoutine() {
		Debug.Log("MstDataInitializer : InitializeRoutine() begin");

		_Initialize();

		Debug.Log("MstDataInitializer : InitializeRoutine() end");
		yield break;
	}

	private void _Initialize() {
		if(AssetBundleManager.useResources && !inited) {
			foreach(string name in mstData) {
				GameObject.Instantiate(Resources.Load("Mst/" + name));
			}
			// The static flag outlives this object, so later initializers skip loading, but each
			// one still destroys itself.
			inited = true;
		}
		Destroy(gameObject);
	}
}
