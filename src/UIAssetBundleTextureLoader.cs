/*
 * Loads the textures named in textureNames from the UI/ asset bundle path, one at a time, and
 * keeps them by index for GetTexture. Each request is waited on before the next starts, so index i
 * matches textureNames[i]. The array is set only once all have loaded, and OnDestroy unloads them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIAssetBundleTextureLoader : SingletonMonoBehaviour<UIAssetBundleTextureLoader> 
{
	public string[] textureNames;
	Texture2D[] textures = null;

	public IEnumerator TextureLoadRoutine()
	{
		if (textureNames == null || textureNames.Length <= 0) 
		{
			yield break;
		}

		var textureList = new List<Texture2D> ();
		bool loaded = false;

		//ロードリクエスト
		foreach (var name in textureNames) {

			loaded = false;

			SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<Texture2D> (
				"UI/" + name,
				delegate(Texture2D texture) {
					textureList.Add (texture);
					loaded = true;
				});

			//ロードが終わるまで待つ
			while (!loaded)
			{
				yield return 0;
			}
		}
		
		textures = textureList.ToArray ();
	}
	
	public Texture2D GetTexture(int index)
	{
		if (textures == null || textures.Length <= index) 
		{
			Debug.LogError ("That texture is not loaded. ");
			return null;
		}
		return textures[index];
	}
	
	void OnDestroy()
	{
		if (textures == null) 
		{
			return;
		}

		//テクスチャ破棄
		foreach (var texture in textures) 
		{
			Resources.UnloadAsset (texture);
		}
		textures = null;
	}
}
