using UnityEngine;

/// <summary>
/// Converts positions between the battle's world camera and the GUI camera, through the
/// screen they share.
/// </summary>
public class ViewportConverter : SingletonMonoBehaviour<ViewportConverter>
{
	[SerializeField]
	private Camera worldCamera;

	[SerializeField]
	private Camera guiCamera;

	private Camera WorldCamera { get { return worldCamera != null ? worldCamera : Camera.main; } }
	private Camera GUICamera { get { return guiCamera != null ? guiCamera : UICamera.mainCamera; } }

	public Vector3 WorldToGUIPoint(Vector3 worldPosition)
	{
		return GUICamera.ScreenToWorldPoint(WorldCamera.WorldToScreenPoint(worldPosition));
	}

	public Vector3 GUIToWorldPoint(Vector3 guiPosition)
	{
		return WorldCamera.ScreenToWorldPoint(GUICamera.WorldToScreenPoint(guiPosition));
	}
}
