using UnityEngine;

/// <summary>
/// Names the asset bundles the tutorial scene needs before it starts.
/// </summary>
public class TutorialPreloadAssetsSelecter : MonoBehaviour
{
	public string[] preloadAssets = new string[0];
}
