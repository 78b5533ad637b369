/*
 * Shows a unit's icon; assigning mstUnitID builds a zero-padded bundle name (42 gives
 * "UnitImages/Icon/Icon000042") and loads the texture asynchronously, while isLoaded only checks
 * whether any texture is assigned.
 */
using UnityEngine;

public class UnitIcon : MonoBehaviour {
	
	const string format = "UnitImages/Icon/Icon{0:000000}";
	
	[SerializeField]
	UITexture icon;
	
	[SerializeField]
	int mMstUnitID;
	
	public int mstUnitID {
		set {
			mMstUnitID = value;
			LoadIcon();
		}
		get { return mMstUnitID; }
	}
	
	[ContextMenu("Load Icon")]
	void LoadIcon() {
		string assetBundleName = string.Format(format, mstUnitID);
		SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<Texture2D>( assetBundleName, (texture) => {
			   icon.mainTexture = texture;
		   }
		);
	}
	
	public bool isLoaded {
		get { return icon.mainTexture != null; }
	}
	
	public Color color {
		get { return icon.color; }
		set { icon.color = value; }
	}
}
