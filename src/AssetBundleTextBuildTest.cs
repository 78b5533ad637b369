/*
 * Overrides the load callback of AssetBundleBuildTest so that a loaded TextAsset's text appears in
 * a UILabel, and logs instead when the load gives null.
 */
using UnityEngine;

/// <summary>
/// AssetBundleの動作確認用テスト
/// </summary>
public class AssetBundleTextBuildTest : AssetBundleBuildTest {

  [SerializeField]
  private UILabel label = default;

  // -------------------------------------------------
  // BuildTest用のオーバーライド

  protected override void OnLoadComplete(Object obj) {
    if (obj == null) {
      Debug.Log("Load AssetBundle file failed!");
      return;
    }

    TextAsset txt = obj as TextAsset;
    label.text = txt.text;
  }

}
