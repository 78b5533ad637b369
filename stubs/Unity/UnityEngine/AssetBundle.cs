// Stand-in for UnityEngine asset loading (AssetBundle, Caching, Resources): bundles are blank placeholders over their downloaded bytes.
using System;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		// Host hook: builds the main asset of a bundle from its name and bytes; without one it is a TextAsset of the bytes.
		public static Func<AssetBundle, Object> MainAssetLoader;

		Object main;
		public byte[] bytes { get; private set; }

		internal static AssetBundle FromDownload(string url, byte[] bytes)
		{
			return new AssetBundle { name = System.IO.Path.GetFileNameWithoutExtension(WWW.CacheKey(url)), bytes = bytes };
		}

		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			return new AssetBundleCreateRequest(new AssetBundle { bytes = binary ?? new byte[0] });
		}

		public Object mainAsset
		{
			get
			{
				if (main is null) main = (MainAssetLoader != null ? MainAssetLoader(this) : null) ?? new TextAsset(bytes) { name = name };
				return main;
			}
		}

		public Object[] LoadAll(Type type)
		{
			return type.IsInstanceOfType(mainAsset) ? new[] { mainAsset } : new Object[0];
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects && !(main is null)) DestroyImmediate(main);
			main = null;
			DestroyImmediate(this);
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		readonly AssetBundle bundle;
		internal AssetBundleCreateRequest(AssetBundle bundle) { this.bundle = bundle; Complete(); }
		public AssetBundle assetBundle { get { return bundle; } }
	}

	public static class Caching
	{
		public static bool enabled { get { return true; } }
		public static bool ready { get { return true; } }
	}

	public static class Resources
	{
		// Nothing is shipped under Resources, so every path is missing, as in Unity.
		public static Object Load(string path) { return null; }
		public static T Load<T>(string path) where T : Object { return null; }
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
	}
}
