/*
 * Runs a one-shot preload coroutine on a singleton. Version data is downloaded first, then
 * AssetBundlePreloadManager loads in the background while this component polls each frame for the
 * load to end. The three callbacks given to Initialize relay the count, progress and completion.
 */
using System;
using System.Collections;
using UnityEngine;

public class PreloadingManager : SingletonMonoBehaviour<PreloadingManager>
{

	public void Initialize (Action<int> onCounted, Action onProgress, Action onComplete)
	{
		// All three callbacks are invoked without null checks, so each must be non-null.
		this.onCounted = onCounted;
		this.onProgress = onProgress;
		this.onComplete = onComplete;
		Debug.Log ("Preload Start");

		StartCoroutine (PreloadRoutine ());

	}

	private IEnumerator PreloadRoutine ()
	{

		Debug.Log ("DonwloadVersions Start");
		yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManager>.Instance.DownloadVersions(null));
		Debug.Log ("DonwloadVersions End");



		SingletonMonoBehaviour<AssetBundlePreloadManager>.Instance.PreloadOnBackGround (OnCounted, OnProgress);

		Debug.Log ("PreloadOnBackGround Start");

		// Polls once per frame; onComplete fires only after IsLoadEnd returns true.
		while (!SingletonMonoBehaviour<AssetBundlePreloadManager>.Instance.IsLoadEnd()) {
			yield return null;
		}

		Debug.Log ("PreloadOnBackGround End");

		OnPreloadComplete ();
	}

	private void OnCounted (int loadNum)
	{
		Debug.Log ("Preload OnCounted Count:" + loadNum);
		onCounted (loadNum);
	}

	private void OnProgress ()
	{
		Debug.Log ("Preload OnProgress");
		onProgress ();
	}

	private void OnPreloadComplete ()
	{
		Debug.Log ("Preload OnComplete");
		onComplete ();
	}

	private Action<int> onCounted;
	private Action onProgress;
	private Action onComplete;
	private int loadNum;
}
