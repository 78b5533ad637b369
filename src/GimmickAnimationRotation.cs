/*
 * Spins the object around its local z axis by rotation_speed degrees each frame, so the speed
 * depends on the frame rate.
 */
using UnityEngine;

public class GimmickAnimationRotation : MonoBehaviour
{
	[SerializeField]
	private float rotation_speed = 1f;

	private const float fixed_zero = 0f;

	public GimmickAnimationRotation()
	{
	}

	private void Update()
	{
		base.transform.localEulerAngles += new Vector3(0f, 0f, this.rotation_speed);
	}
}
