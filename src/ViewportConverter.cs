using UnityEngine;

/// <summary>
/// Converts positions between the battle (world) camera and the GUI camera through screen space.
/// Without a camera a position is passed through unchanged.
/// </summary>
public class ViewportConverter : SingletonMonoBehaviour<ViewportConverter>
{
	[SerializeField] private Camera worldCamera;
	[SerializeField] private Camera guiCamera;

	private Camera WorldCamera { get { return worldCamera != null ? worldCamera : Camera.main; } }
	private Camera GuiCamera { get { return guiCamera != null ? guiCamera : UICamera.mainCamera; } }

	public Vector3 WorldToGUIPoint(Vector3 worldPosition)
	{
		if (WorldCamera == null || GuiCamera == null) {
			return worldPosition;
		}
		return GuiCamera.ScreenToWorldPoint(WorldCamera.WorldToScreenPoint(worldPosition));
	}

	public Vector3 GUIToWorldPoint(Vector3 guiPosition)
	{
		if (WorldCamera == null || GuiCamera == null) {
			return guiPosition;
		}
		return WorldCamera.ScreenToWorldPoint(GuiCamera.WorldToScreenPoint(guiPosition));
	}
}
