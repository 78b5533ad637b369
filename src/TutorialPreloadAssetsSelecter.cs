using UnityEngine;

/// <summary>
/// Names the asset bundles the tutorial scene preloads before it starts.
/// </summary>
public class TutorialPreloadAssetsSelecter : MonoBehaviour
{
	public string[] preloadAssets = new string[0];
}
