using UnityEngine;

/// <summary>
/// Holds an object at a fixed world rotation whatever its parent turns to (a unit's aura).
/// </summary>
public class ObjectDirectionAdjuster : MonoBehaviour
{
	public Vector3 direction;

	public void Update()
	{
		transform.eulerAngles = direction;
	}
}
