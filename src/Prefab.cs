/*
 * Wraps a GameObject reference serialized through the Unity inspector and exposes it read-only.
 */
using UnityEngine;

[System.Serializable]
public class Prefab
{
	[SerializeField]
	GameObject _gameObject;

	public GameObject gameObject {
		get {
			return _gameObject;
		}
	}
}
