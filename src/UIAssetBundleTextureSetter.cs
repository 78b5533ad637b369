/*
 * At Start, copies the loader's texture at textureIndex onto this UITexture, then removes this
 * component.
 */
using UnityEngine;

public class UIAssetBundleTextureSetter : MonoBehaviour 
{
	[SerializeField] int textureIndex;

	void Start ()
	{
		UITexture texture = GetComponent<UITexture> ();
		texture.mainTexture = SingletonMonoBehaviour<UIAssetBundleTextureLoader>.Instance.GetTexture (textureIndex);
		Destroy (this);
	}
}
