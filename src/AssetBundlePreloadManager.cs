using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Downloads asset bundles into the cache ahead of use: the ones the version list marks for
/// preload, or the ones named. Each finished bundle, loaded or failed, counts once.
/// </summary>
public class AssetBundlePreloadManager : SingletonMonoBehaviour<AssetBundlePreloadManager>
{
	private int remaining = 0;

	public void PreloadOnBackGround(Action<int> onCounted = null, Action onProgress = null)
	{
		Preload(SingletonMonoBehaviour<AssetBundleManager>.Instance.GetPreloadPairs(), onCounted, onProgress);
	}

	public void PreloadByNames(string[] names)
	{
		Preload(SingletonMonoBehaviour<AssetBundleManager>.Instance.GetVersionPairsByNames(names), null, null);
	}

	public bool IsLoadEnd()
	{
		return remaining == 0;
	}

	private void Preload(AssetBundleVersion.Pair[] pairs, Action<int> onCounted, Action onProgress)
	{
		// Unknown names come back as null pairs and are skipped.
		pairs = Array.FindAll(pairs, pair => pair != null);
		remaining += pairs.Length;
		if (onCounted != null) {
			onCounted(pairs.Length);
		}
		foreach (var pair in pairs) {
			StartCoroutine(Download(pair, onProgress));
		}
	}

	private IEnumerator Download(AssetBundleVersion.Pair pair, Action onProgress)
	{
		var manager = SingletonMonoBehaviour<AssetBundleManager>.Instance;
		yield return StartCoroutine(manager.DownloadAsset(manager.GetAssetBundleUrl(pair.name), pair.version, null));
		remaining--;
		if (onProgress != null) {
			onProgress();
		}
	}
}
