/*
 * Deactivates its own GameObject disableTime seconds after it starts.
 */
using UnityEngine;
using System.Collections;

public class DisableAtTime : MonoBehaviour {
	public float disableTime;
	
	IEnumerator Start () 
	{
		yield return new WaitForSeconds (disableTime);
		gameObject.SetActive(false);
	}
}
