/*
 * Authenticates at start and polls each frame until the callback sets a flag, then logs success
 * and runs the optional onPrepared callback.
 */
using System.Collections;
using UnityEngine;

public class TestSceneController : MonoBehaviour
{
	void Start ()
	{
		StartCoroutine (_StartGame ());
	}

	private IEnumerator _StartGame (System.Action onPrepared = null)
	{
		Debug.Log ("try signin");
		bool signin = false;
		Net.HTTP.Authenticate(
			()=>{
			signin = true;
		});

		while (!signin)
		{
			yield return null;
		}
		Debug.Log ("success signin");

		if (onPrepared != null)
		{
			onPrepared ();
		}
	}
}
