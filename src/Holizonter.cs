/*
 * After each frame's updates, points the object's forward along world +Z, whatever its parent's
 * rotation.
 */
using UnityEngine;

public class Holizonter : MonoBehaviour {

	void LateUpdate ()
	{
		transform.forward = Vector3.forward;
	}
}
