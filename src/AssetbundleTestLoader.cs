/*
 * Waits each frame until the asset bundle manager singleton exists, then, only once, downloads the
 * bundle version list and starts background preloading after that download finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AssetbundleTestLoader : MonoBehaviour {
	private bool started = false;
	
	void Update () {
		if(started)
		{
			return;
		}

		if(SingletonMonoBehaviour<AssetBundleManager>.Instance == null)
		{
			return;
		}

		started = true;
		StartCoroutine(TestRoutine());
	}
	
	private IEnumerator TestRoutine()
	{
		yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManager>.Instance.DownloadVersions());
		SingletonMonoBehaviour<AssetBundlePreloadManager>.Instance.PreloadOnBackGround();
	}
}
