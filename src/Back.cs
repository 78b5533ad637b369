/*
 * Draws an on-screen Back button that logs the current scene and loads first_scene.
 */
using UnityEngine;

public class Back : MonoBehaviour {

	void OnGUI() {

		if (GUI.Button(new Rect(10, 10, 600, 100), "Back")) {
			Debug.Log("Current scene is "+ Application.loadedLevelName);
			SceneLoader.LoadLevel("first_scene");
		}

	}

}
