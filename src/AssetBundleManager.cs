/*
 * Downloads current.txt for a version label, then a "versions" bundle, then a decrypted
 * master-data bundle whose GameObjects it instantiates. After that it serves named bundles by
 * version through Unity's cache. DownloadVersions must run first: Load waits while versions is
 * null, and GetAssetBundleUrl uses the stored label. Downloads of the same name are serialized
 * through loadingAssets. Non-GameObject main assets are cached in loadedAssets until the next
 * level loads. Bundles tracked in loadedAssetBundle are unloaded before a scene change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AssetBundleManager : SingletonMonoBehaviour<AssetBundleManager>
{
	/// <summary>
	/// In _LoadAssetFromNetwork the count goes 1, 2, 3 and then gives up, so a name gets at most
	/// four requests.
	/// </summary>
	private const int MAX_RETRY_COUNT = 3;
	private const float MAX_LOAD_TIME_COUNT = 10f;

	public static bool isReady
	{
		get;
		private set;
	}

	/// <summary>
	/// The getter returns false in every case and the setter discards its value, so the Resources
	/// branches in DownloadVersions and Load are not taken.
	/// </summary>
	public static bool useResources
	{
		get
		{
			return false;
		}
		set
		{           
		}
	}

	private static string assetBundleVersion;
	private static AssetBundleVersion versions;
	private static Object[] mstObjects;

	/// <summary>
	/// Open bundles keyed by file name; entries are removed by UnlaodAssetBundle or by
	/// OnBeforeSceneChange.
	/// </summary>
	private Dictionary<string, AssetBundle> loadedAssetBundle = new Dictionary<string, AssetBundle>();

	[SerializeField] private string host = "localhost";

	/// <summary>
	/// Names with a download in flight; a second request for the same name waits until the name is
	/// removed.
	/// </summary>
	private HashSet<string> loadingAssets = new HashSet<string>();
	private Dictionary<string, Object> loadedAssets = new Dictionary<string, Object>();
	/// <summary>
	/// Static and public, so AssetBundleBuildTest writes it too; it holds the path or name being
	/// read, and is empty otherwise.
	/// </summary>
	public static string loadingPath = string.Empty;

	override protected void Awake()
	{
		base.Awake();
		host = ServerConfig.AssetBaseUrl;
		// Only the object that Instance returns registers the scene-change hook, so a duplicate
		// manager adds no second registration.
		if( this == SingletonMonoBehaviour<AssetBundleManager>.Instance )
		SceneLoader.AddBeforeChage("AssetBundleManager", OnBeforeSceneChange, true);
	}

	void OnLevelWasLoaded(int level)
	{
		// Cached assets are released on each level load, so later Load calls fetch them again.
		foreach (Object asset in loadedAssets.Values)
		{
			Resources.UnloadAsset(asset);
		}
		loadedAssets.Clear();
	}

	public IEnumerator DownloadVersions(System.Action onLoad = null)
	{

		if (useResources)
		{
			isReady = true;
			if (onLoad != null) onLoad();
			yield break;
		}
		else
		{
			yield return StartCoroutine(DownloadVersions("versions", onLoad));
		}
	}

	private IEnumerator DownloadVersions(string versionsName, System.Action onLoad)
	{
		isReady = false;
		versions = null;

		while (true)
		{
			// The host is re-read on every attempt, so a change to the base URL takes effect on
			// the next retry.
			host = ServerConfig.AssetBaseUrl;
			var miliseconds = System.DateTime.Now.ToBinary();
			string format = "{0}/assetbundle_versions/android/current.txt?d={1}";
			string versionUrl = string.Format(format, host, miliseconds);

			using (WWW www = new WWW(versionUrl))
			{
				if (www != null) yield return www;
				if (www == null || string.IsNullOrEmpty(www.error) == false)
				{
					if (www != null) Debug.Log(www.error);
					continue;
				}

				// Trim drops surrounding whitespace and newlines, because the label is used as a
				// path segment in GetAssetBundleUrl.
				assetBundleVersion = www.text.Trim();
                break;
            }

		}

		while (true)
		{
			string versionsUrl = GetAssetBundleUrl(versionsName);
			Debug.Log("versionsUrl : " + versionsUrl);
			using (WWW www = new WWW(versionsUrl))
			{
				if (www != null) yield return www;
				if (www == null || string.IsNullOrEmpty(www.error) == false)
				{
					if ( www != null )
						Debug.Log( www.error );
					continue;
				}
				
				AssetBundle bundle = www.assetBundle;
				
				// The cast uses as, so a main asset of another type leaves versions null.
				versions = bundle.mainAsset as AssetBundleVersion;
				bundle.Unload(false);

				break;
			}
		}
		
		Debug.Log("ABVersion Loaded.");

		// Waits until caching is usable, because LoadMstData goes through LoadFromCacheOrDownload.
		while (!Caching.enabled || !Caching.ready)
		{
			yield return 0;
		}

		yield return StartCoroutine(EndLoadAsset());
		
		if (onLoad != null) onLoad();
	}

	private IEnumerator EndLoadAsset()
	{
		Debug.Log("AssetBundleLoad Success!");
		yield return StartCoroutine(LoadMstData());
		isReady = true;
	}

	private IEnumerator LoadMstData()
	{
		string filename = "mst";
		int version = versions.GetVersion(filename);
		string url = GetAssetBundleUrl(filename);
		
		using (WWW www = WWW.LoadFromCacheOrDownload(url, version))
		{
			yield return www;
			AssetBundle bundle;

			// A failed first request gets one second attempt. If that also fails, the coroutine
			// ends without touching mstObjects, and EndLoadAsset still sets isReady.
			if (string.IsNullOrEmpty(www.error) == false)
			{
				using (WWW www2 = WWW.LoadFromCacheOrDownload(url, version))
				{
					yield return www2;
					if (string.IsNullOrEmpty(www2.error) == false)
					{
						Debug.Log(www.error);
						yield break;
					}
					bundle = www2.assetBundle;
				}
			}
			else
			{
				bundle = www.assetBundle;
			}
		
			// Instances from an earlier load are destroyed before they are replaced.
			if (mstObjects != null)
			{
				foreach (Object asset in mstObjects)
				{
					if (asset != null) Destroy(asset);
				}
			}
			
			TextAsset textAsset = bundle.mainAsset as TextAsset;
			// The main asset's bytes are passed through Crypt.Decrypt, and the result is loaded as
			// a second, in-memory bundle.
			byte[] decrypted = Crypt.Decrypt(textAsset.bytes);
			AssetBundleCreateRequest request = AssetBundle.CreateFromMemory(decrypted);
			yield return request;
			
			Object[] objects = request.assetBundle.LoadAll(typeof(GameObject));
			List<Object> list = new List<Object>();
			foreach (Object asset in objects)
			{
				// Each GameObject is copied with Instantiate, so the copies are separate objects
				// from the assets of the two bundles unloaded with true below.
				list.Add(Instantiate(asset));
			}
			
			mstObjects = list.ToArray();
			bundle.Unload(true);
			request.assetBundle.Unload(true);
		}
		
		Debug.Log("Mst Instantiated.");
	}

	public void Load<T>(string path, System.Action<T> onComplete) where T : Object
	{
		if (useResources)
		{
			StartCoroutine(_LoadAssetFromResource(path, onComplete));
		}
		else
		{
			StartCoroutine(_LoadAssetFromNetwork(path, onComplete));
		}
	}

	private IEnumerator _LoadAssetFromResource<T>(string path, System.Action<T> onComplete) where T : Object
	{
		yield return null;
		if (onComplete != null)
		{
			var go = Resources.Load<T>(path);
			if (go == null) throw new UnityException("Asset not found in Resources : " + path);
			onComplete(go);
		}
	}

	private IEnumerator _LoadAssetFromNetwork<T>(string path, System.Action<T> onComplete) where T : Object
	{
		// Only the bare file name is used as a key: "ui/icon.png" becomes "icon" for the caches,
		// the version lookup and the URL.
		string filename = System.IO.Path.GetFileNameWithoutExtension(path);

		// Waits out an in-flight load of the same name, so the cache check that follows can find
		// its result.
		while (loadingAssets.Contains(filename))
		{
			yield return 0;
		}

		Object asset;
		if (loadedAssets.TryGetValue(filename, out asset))
		{
			if (onComplete != null) onComplete(asset as T);
			yield break;
		}

		while (versions == null)
		{
			yield return 0;
		}
		
		int version = versions.GetVersion(filename);
		// A version of 0 counts as no bundle: the callback gets null and nothing is downloaded.
		if (version == 0)
		{
			if (onComplete != null) onComplete(null);
			yield break;
		}

		path = GetAssetBundleUrl(filename);
		int retryCount = 0;
		loadingAssets.Add(filename);
		AssetBundle bundle = null;
		while (true)
		{
			using (WWW www = WWW.LoadFromCacheOrDownload(path, version))
			{
				
				if (www != null)yield return www;

				if (www == null || string.IsNullOrEmpty(www.error) == false)
				{
					if (retryCount < MAX_RETRY_COUNT)
					{
						retryCount++;
						Debug.LogWarning("Path:" + path + " Load Faild... Will Retry Start -- RetryCount:" + retryCount);
						// Any bundle still registered under this name is unloaded before the
						// retry.
						UnlaodAssetBundle(filename);
						continue;
					}
					else
					{
						if (www != null)
							Debug.LogError(www.error + " : " + filename + " : " + MakeErrorLog());
						else
							Debug.LogError("AssetBundle Load Error : " + filename + " : " + MakeErrorLog());

						loadingAssets.Remove(filename);
						yield break;
					}
				}

				// LoadAssetBundle adds the name with Dictionary.Add, which throws if the name is
				// already registered.
				bundle = LoadAssetBundle(filename, www);

				break;
			}
		}
		
		if (bundle == null)
		{
			loadedAssetBundle.Remove(filename);
			if (onComplete != null) onComplete(null);
		}
		else
		{
			if (onComplete != null) onComplete(bundle.mainAsset as T);

			// GameObjects are not cached, so each Load of a prefab goes through
			// LoadFromCacheOrDownload again.
			if ( !(bundle.mainAsset is GameObject) )
				loadedAssets.Add(filename, bundle.mainAsset);

			// Unload(false) keeps the main asset alive for the caller and for loadedAssets.
			UnlaodAssetBundle(filename);
		}
		
		// The name stays in loadingAssets until the end of the frame, and only then can waiting
		// callers go on to the cache check.
		yield return new WaitForEndOfFrame();
		loadingAssets.Remove(filename);
	}

	private AssetBundle LoadAssetBundle( string name, WWW www )
	{
		loadingPath = name;
		AssetBundle assetBundle = www.assetBundle;
		loadingPath = string.Empty;
		loadedAssetBundle.Add( name, assetBundle );
		return assetBundle;
	}

	private void UnlaodAssetBundle( string name )
	{
		AssetBundle assetBundle;

		if( loadedAssetBundle.TryGetValue( name, out assetBundle ) )
		{
			loadedAssetBundle.Remove( name );
			assetBundle.Unload(false);
		}
	}

	/// <summary>
	/// Builds text such as "loading : [a, ] loaded : [b, c, ]", with a trailing separator after
	/// each name.
	/// </summary>
	private string MakeErrorLog()
	{
		string log = string.Empty;
		log += "loading : [";
		foreach(string loading in loadingAssets)
		{
			log += loading + ", ";
		}
		log += "] loaded : [";
		foreach(string loaded in loadedAssets.Keys)
		{
			log += loaded + ", ";
		}
		log += "]";
		return log;
	}

	/// <summary>
	/// An error reported by WWW ends the loop at once. Retries happen only when
	/// LoadFromCacheOrDownload returns null, and after three of those the failure goes to
	/// ClientErrorToServer.Send. onDownload runs only on success.
	/// </summary>
	public IEnumerator DownloadAsset(string path, int version, System.Action onDownload)
	{
		int retryCount = 0;
		
		while (true)
		{
			
			using (WWW www = WWW.LoadFromCacheOrDownload(path, version))
			{
				
				if (www != null)yield return www;

				if (www == null || string.IsNullOrEmpty(www.error) == false)
				{
					if ( www != null )
					{
						Debug.LogError( www.error );
						break;
					}
					else if ( retryCount < MAX_RETRY_COUNT )
					{
						retryCount++;
						Debug.LogWarning("Path:" + path + " Load Faild... Will Retry Start -- RetryCount:" + retryCount);
						continue;
					}
					else
					{
						string errorString = "AssetBundle DownloadAsset Error --- :" + path + " is will Probably not exist in the STAT server" ;    
						string logTrace = "DownloadAsset Method";
						ClientErrorToServer.Send(errorString, logTrace);
						break;
					}
				}
				
				if (onDownload != null) onDownload();
				break;
			}
		}
		
	}

	private void OnBeforeSceneChange(string nextScene)
	{
		// Mst.ReleaseRetainAssets runs first, then every tracked bundle is unloaded with false,
		// which keeps assets already loaded from it.
		Mst.ReleaseRetainAssets();
		
		foreach (AssetBundle bundle in loadedAssetBundle.Values)
			bundle.Unload(false);

		loadedAssetBundle.Clear();
	}

	public string GetAssetBundleUrl(string filename)
	{
		string format = "{0}/assetbundle_versions/android/{1}/{2}.unity3d?d={3}";
		// For host "h", label "v1" and filename "mst", this gives
		// "h/assetbundle_versions/android/v1/mst.unity3d?d=" followed by the current time's binary
		// value.
		return string.Format(format, host, assetBundleVersion, filename, System.DateTime.Now.ToBinary());
	}

	public AssetBundleVersion.Pair[] GetPreloadPairs()
	{
		// Needs DownloadVersions to have stored versions first.
		return versions.GetPreloadPairs();
	}

	public AssetBundleVersion.Pair[] GetVersionPairsByNames(string[] names)
	{
		return versions.GetPairsByNames(names);
	}
}
