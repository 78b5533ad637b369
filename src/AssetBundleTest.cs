/*
 * Loads one asset through AssetBundleManager and shows it under a target object. Start begins the
 * version download coroutine. Once AssetBundleManager reports ready, ticking testStart in the
 * Inspector runs OnValidate. That loads either a Texture2D, shown as a 100x100 sprite, or a
 * GameObject prefab instantiated under target.
 */
using UnityEngine;

/// <summary>
/// AssetBundleの動作確認用テスト
/// </summary>
public class AssetBundleTest : MonoBehaviour {

  [SerializeField]
  private GameObject target;

  [SerializeField]
  private string assetPath = "Units/Unit000001";

  [SerializeField]
  private bool isImage;

  [SerializeField]
  private bool testStart;

  private void Start() {
    if (AssetBundleManager.useResources) {
      // This only warns; the download coroutine still starts.
      Debug.LogWarning("AssetBundleTest will not working. cause useResources = TRUE");
    }

    StartCoroutine(AssetBundleManager.Instance.DownloadVersions());
  }

  private void OnValidate() {
    if (testStart) {
      if (AssetBundleManager.isReady) {
        if (isImage) {
          AssetBundleManager.Instance.Load<Texture2D>(assetPath, (Texture2D tex) => {
            GameObject go = new GameObject();
            go.transform.parent = target.transform;
            Rect pixelRect = new Rect(0, 0, 100, 100);
            go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(tex, pixelRect, Vector2.zero);
          });
        } else {
          AssetBundleManager.Instance.Load<GameObject>(assetPath, (GameObject prefab) => {
            Util.InstantiateTo(target.transform, prefab);
          });
        }
      }

      // The flag is cleared even when the manager is not ready, so each tick requests at most one
      // load and the box must be ticked again to retry.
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

    if (target != null) {
      Gizmos.DrawIcon(target.transform.position, "PlayerIcon.psd", true);
    }
  }
}
