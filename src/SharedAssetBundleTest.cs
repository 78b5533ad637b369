/*
 * Loads two prefabs through AssetBundleManager, one after the other, and places each under its own
 * target. Start begins the version download. Once the manager is ready, ticking testStart makes
 * OnValidate load assetPath1 and instantiate it under target1. Only inside that callback does it
 * load assetPath2 under target2. The flag is then cleared.
 */
using UnityEngine;

/// <summary>
/// AssetBundleの動作確認用テスト
/// </summary>
public class SharedAssetBundleTest : MonoBehaviour {

  [SerializeField]
  private GameObject target1;

  [SerializeField]
  private GameObject target2;

  [SerializeField]
  private string assetPath1 = "Units/Unit000001";

  [SerializeField]
  private string assetPath2 = "Units/Unit000002";

  [SerializeField]
  private bool testStart;

  private void Start() {
    if (AssetBundleManager.useResources) {
      Debug.LogWarning("AssetBundleTest will not working. cause useResources = TRUE");
    }

    StartCoroutine(AssetBundleManager.Instance.DownloadVersions());
  }

  private void OnValidate() {
    if (testStart) {
      if (AssetBundleManager.isReady) {
        AssetBundleManager.Instance.Load<GameObject>(assetPath1, (GameObject prefab) => {
          Util.InstantiateTo(target1.transform, prefab);
          // Nested so the second load starts only after the first prefab has been placed.
          AssetBundleManager.Instance.Load<GameObject>(assetPath2, (GameObject prefab2) => {
            Util.InstantiateTo(target2.transform, prefab2);
          });
        });
      }
      testStart = false;
    }
  }

  /// <summary>
  /// 追加描画
  /// </summary>
  private void OnDrawGizmos() {
    if (!enabled) {
      return;
    }

    if (target1 != null) {
      Gizmos.DrawIcon(target1.transform.position, "PlayerIcon.psd", true);
    }

    if (target2 != null) {
      Gizmos.DrawIcon(target2.transform.position, "PlayerIcon.psd", true);
    }
  }
}
