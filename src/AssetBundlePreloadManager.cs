using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Downloads asset bundles into the cache ahead of use: the bundles the versions file marks for
/// preload, or the ones named by the scene. Downloads run one after another.
/// </summary>
public class AssetBundlePreloadManager : SingletonMonoBehaviour<AssetBundlePreloadManager>
{
	private int loadingCount = 0;

	public bool IsLoadEnd()
	{
		return loadingCount == 0;
	}

	public void PreloadOnBackGround()
	{
		PreloadOnBackGround(null, null);
	}

	/// <summary>
	/// onCounted gets the number of bundles to fetch, onProgress runs after each one.
	/// </summary>
	public void PreloadOnBackGround(Action<int> onCounted, Action onProgress)
	{
		Preload(SingletonMonoBehaviour<AssetBundleManager>.Instance.GetPreloadPairs(), onCounted, onProgress);
	}

	public void PreloadByNames(string[] names)
	{
		Preload(SingletonMonoBehaviour<AssetBundleManager>.Instance.GetVersionPairsByNames(names), null, null);
	}

	private void Preload(AssetBundleVersion.Pair[] pairs, Action<int> onCounted, Action onProgress)
	{
		// Unknown names come back as null pairs and are skipped.
		pairs = Array.FindAll(pairs, pair => pair != null);
		loadingCount++;
		if (onCounted != null) onCounted(pairs.Length);
		StartCoroutine(PreloadRoutine(pairs, onProgress));
	}

	private IEnumerator PreloadRoutine(AssetBundleVersion.Pair[] pairs, Action onProgress)
	{
		var assetBundleManager = SingletonMonoBehaviour<AssetBundleManager>.Instance;
		foreach (var pair in pairs)
		{
			yield return StartCoroutine(assetBundleManager.DownloadAsset(assetBundleManager.GetAssetBundleUrl(pair.name), pair.version, null));
			if (onProgress != null) onProgress();
		}
		loadingCount--;
	}
}
