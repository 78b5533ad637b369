/*
 * Loads a gimmick prefab from an asset bundle by numeric id and instantiates it asynchronously.
 * CreateGimmick makes a temporary object carrying this component to run the coroutine, which waits
 * until the load callback stores the asset. It then instantiates the prefab and applies the
 * spawner data, hit filter, GUID and a sequential instance ID. It also adds a raycast receiver if
 * the prefab lacks one, passes the controller to onLoaded and destroys the temporary object. A
 * null spawner reports a null controller at once.
 */
using UnityEngine;
using System;
using System.Collections;

public class GimmickFactory : MonoBehaviour {
	/// <summary>
	/// Zero-pads the id to six digits: id 42 gives Gimmicks/Gimmick000042.
	/// </summary>
	private const string gimmickFormat = "Gimmicks/Gimmick{0:000000}";
	private GameObject gimmickAsset;
	private static int _currentInstanceID = 0;
	/// <summary>
	/// Each read returns the current value and then increments it; ResetInstanceID restarts
	/// numbering at 0.
	/// </summary>
	public static int currentinstanceID {
		get {
			var id = _currentInstanceID;
			_currentInstanceID++;
			return id;
		}
	}

	public static void ResetInstanceID() {
		_currentInstanceID = 0;
	}

	public static void CreateGimmick(GimmickSpawnerSetting spawner, Action<GimmickSpawnerSetting, GimmickController> onLoaded) {
		if (spawner == null) {
			if (onLoaded != null) onLoaded.Invoke(spawner, null);
			return;
		}
		GameObject go = new GameObject("GimmickFactory");
		GimmickFactory factory = go.AddComponent<GimmickFactory>();
		factory.StartCoroutine(factory.CreateGimmickRoutine(spawner, onLoaded));
	}

	private IEnumerator CreateGimmickRoutine(GimmickSpawnerSetting spawner, Action< GimmickSpawnerSetting, GimmickController> onLoaded) {
		Debug.Log("try load : Gimmick" + spawner.gimmickPrefabId);

		// Taken before the load starts, so IDs follow call order even when loads finish in another
		// order.
		var instanceID = currentinstanceID;

		LoadGimmick(spawner.gimmickPrefabId, () => { if (onLoaded != null) onLoaded.Invoke(spawner, null); });

		// This waits until the load callback sets the asset. If the asset is not found, onLoaded
		// gets a null controller, the factory object is destroyed and the coroutine stops with it.
		while (gimmickAsset == null) {
			yield return 0;
		}

		GimmickController gimmickController = InstantiateGimmick();

		gimmickController.transform.localPosition = Vector3.zero;
		gimmickController.gimmick.LoadGimmickData(spawner);

		// The prefab's own filter is kept when the spawner has none.
		if (spawner.hitFiltter != null) {
			gimmickController.gimmickHitFilter = spawner.hitFiltter;
		}

		gimmickController.guidStr = spawner.guidStr;
		gimmickController.instanceID = instanceID;

		if (gimmickController.GetComponent< BattleControllerRaycastReceiver >() == null) {
			gimmickController.gameObject.AddComponent<BattleControllerRaycastReceiver>();
		}
		
		if (onLoaded != null) {
			onLoaded.Invoke(spawner, gimmickController);
		}

		Destroy(gameObject);
	}

	private void LoadGimmick(int mstGimmickID, Action onNotFound) {
		//ギミック本体をロードする
		var path = string.Format(gimmickFormat,mstGimmickID);
		SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<GameObject>(path, (GameObject go) => {
			if (go == null) {
				Debug.LogError("GimmickInstance : assetNotfoud : " + path);
				onNotFound();
				Destroy(gameObject);
			}

			this.gimmickAsset = go;

		});

	}

	private GimmickController InstantiateGimmick() {
		GameObject gimmickObject = (GameObject)GameObject.Instantiate(gimmickAsset);
		gimmickObject.name = gimmickAsset.name + "(Clone)";
		GimmickController gimmickController = gimmickObject.GetComponent<GimmickController>();
		return gimmickController;
	}

}
