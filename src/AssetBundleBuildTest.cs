/*
 * From the inspector context menu, downloads one asset bundle from a fixed Android path under the
 * server base address and passes its main asset to an overridable completion hook. Unity's cache
 * is keyed by the serialized version. LoadAsset must set host before GetAssetBundleUrl builds the
 * URL. While it runs, the coroutine publishes the URL in AssetBundleManager.loadingPath, and it
 * clears that field once a request succeeds.
 */
using System.Collections;
using UnityEngine;

public class AssetBundleBuildTest : MonoBehaviour
{
	protected const string PathRole = "Assets/Resources/";

	[SerializeField] protected string buildFileName;
	[SerializeField] protected string loadFileName;
	[SerializeField] protected int version = 0;
	protected string host;

	[ContextMenu("LoadAsset")]
	public void LoadAsset()
	{
		host = ServerConfig.AssetBaseUrl;
		string path = GetAssetBundleUrl(loadFileName);
		StartCoroutine(LoadAsset<Object>(path, version, (obj) =>
		{
			if (obj == null) throw new UnityException("LoadAsset is null");

			OnLoadComplete(obj);
		}));
	}
	
	protected virtual void OnLoadComplete(Object obj)
	{
		Debug.Log("Load Complete");
	}
	public string GetAssetBundleUrl(string filename)
	{
		// The query suffix comes from DateTime.Now.ToBinary(), so every call produces a different
		// URL string for the same file.
		return host + "/" + "assetbundle_versions" + "/" + "android" + "/" + "0000" + "/" + filename + ".unity3d?d=" + System.DateTime.Now.ToBinary();
	}
	protected IEnumerator LoadAsset<T>(string path, int version, System.Action<T> onComplete) where T : Object
	{
		Debug.Log ("AssetLoadStart");
		AssetBundleManager.loadingPath = path; 
		Debug.Log("path:"+path);
		// An errored request (or a null WWW) goes back to the top with a new WWW, so the coroutine
		// retries with no limit until a request finishes without error.
		while (true)
		{
			using (WWW www = WWW.LoadFromCacheOrDownload(path, version))
			{
				Debug.Log("WWW start");
				if (www != null)
				{
					if(www.error!= null)
					{
						Debug.Log("www error : "+ www.error);
					}
					Debug.Log("www not null");
					yield return www;
				}
				if (www == null || string.IsNullOrEmpty(www.error) == false)
				{
					continue;
				}

				AssetBundle bundle = www.assetBundle;

				if (bundle == null)
				{
					if (onComplete != null) onComplete(null);
				}
				else
				{
					if (onComplete != null) onComplete(bundle.mainAsset as T);
					// Unload(false) releases the bundle but keeps the main asset that was just
					// handed to the callback.
					bundle.Unload(false);
				}
				Debug.Log ("AssetLoadMethod End");
				AssetBundleManager.loadingPath = string.Empty;

				break;
			}
		}
		
		yield return null;
	}
}
