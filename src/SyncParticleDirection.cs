/*
 * At start, sets the particle start rotation to this object's z angle in radians and writes a
 * debug log.
 */
using UnityEngine;

[RequireComponent (typeof (ParticleSystem))]
public class SyncParticleDirection : MonoBehaviour {
	void Start () 
	{
		particleSystem.startRotation = transform.eulerAngles.z * Mathf.Deg2Rad;
		Debug.Log ("SyncDegree : " + transform.rotation.z);
	}
}
