using UnityEngine;
using System.Collections;

/// <summary>
/// The destroying twin of DisableAtTime: removes its object destroyTime seconds after Start.
/// </summary>
public class DestroyAtTime : MonoBehaviour {
	public float destroyTime;

	IEnumerator Start ()
	{
		yield return new WaitForSeconds (destroyTime);
		Destroy(gameObject);
	}
}
