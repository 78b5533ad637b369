/*
 * ScriptableObject listing asset bundle names with their version numbers and preload flags, each
 * lookup a linear Array.Find scan over pairs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 現状のAssetBundle一覧
/// </summary>
public class AssetBundleVersion : ScriptableObject {

  [System.Serializable]
  public class Pair {
    public string    name;
    public int       version;
    public bool      preload;

    public Pair(string name, int version, bool preload = false) {
      this.name    = name;
      this.version = version;
      this.preload = preload;
    }

    public override string ToString() {
      var s = string.Format("[AssetBundleVersion.Pair] " +
              "path:{0} version:{1} preload:{2}", name, version, preload);
      return string.Format(s);
    }
  }

  public Pair[] pairs;

  // バージョン番号を取得
  public int GetVersion(string name) {
    // If names repeat, the first match wins; a missing name throws instead of returning a default
    // version.
    Pair pair = Array.Find(pairs, (Pair p) => (p.name == name));
    if (pair == null) {
      throw new UnityException("AssetBundleVersion.Pair not found : " + name);
    }
    return pair.version;
  }

  // 指定された複数のバージョンを取得
  public Pair[] GetPairsByNames(string[] names) {
    var list = new List<Pair>();
    foreach (var name in names) {
      // A name with no match adds a null element, so the result keeps the same length and order as
      // names.
      list.Add(
        Array.Find(pairs, (Pair p) => (p.name == name))
      );
    }
    return list.ToArray();
  }

  // プリロード対象のものを取得
  public Pair[] GetPreloadPairs() {
    return Array.FindAll(pairs, (Pair pair) => pair.preload);
  }
}
