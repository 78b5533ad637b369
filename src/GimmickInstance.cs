/*
 * Spawns a gimmick prefab as a child of this map object. Show calls Hide first and then starts a
 * coroutine. The coroutine asks the asset bundle manager to load the gimmick by ID, waits until
 * the load callback stores the asset, then instantiates it at zero local offset and attaches its
 * master data.
 */
using UnityEngine;
using System.Collections;

public class GimmickInstance : MapInstance {
	/// <summary>
	/// Zero-pads the ID to six digits, e.g. ID 12 gives Gimmicks/Gimmick000012.
	/// </summary>
	const string gimmickFormat = "Gimmicks/Gimmick{0:000000}";
	[SerializeField]
	int mstGimmickID = 1;
	GameObject gimmickAsset;

	public override void Show () {
		Hide();
		// An ID of 0 means no gimmick, so nothing is loaded.
		if (mstGimmickID == 0) {
			return;
		}
		StartCoroutine(CreateGimmickRoutine());
	}

	IEnumerator CreateGimmickRoutine () {
		LoadGimmick();
		while (gimmickAsset == null) yield return 0;

		var go = InstantiateGimmick(gimmickAsset);
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
	}

    void LoadGimmick()
    {
        var path = string.Format(gimmickFormat, mstGimmickID);
        SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<GameObject>(path, (go) => {
            if (go == null)
            {
                Debug.LogError("GimmickInstance : assetNotfoud : " + path);
                // On a failed load this pauses the editor and destroys this object.
                Debug.Break();
                Destroy(gameObject);
            }
            gimmickAsset = go;
        });
    }
	
	GimmickController InstantiateGimmick(GameObject gimmickAsset) {
		var go = Instantiate(gimmickAsset) as GameObject;
		go.name = gimmickAsset.name + "(Clone)";
		var controller = go.GetComponent<GimmickController>();
		controller.gimmick.mstGimmick = MstGimmick.FindByID(mstGimmickID);
		return controller;
	}
}
