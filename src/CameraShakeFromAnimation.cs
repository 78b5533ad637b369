/*
 * Forwards an animation-driven Shake call to the BattleCamera on the main camera, and does nothing
 * if there is no main camera.
 */
using UnityEngine;

public class CameraShakeFromAnimation : MonoBehaviour
{
	public CameraShakeFromAnimation()
	{
	}

	public void Shake()
	{
		if (Camera.main != null)
		{
			BattleCamera component = Camera.main.GetComponent<BattleCamera>();
			component.Shake();
		}
	}
}
