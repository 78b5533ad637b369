/*
 * Turns horizontal swipes into root view transitions: right calls RootViewTransition(true), left
 * calls it with false, and up or down swipes are ignored.
 */
using UnityEngine;

public class ViewSwipeSwitcher : MonoBehaviour {
	[SerializeField]
	private MenuSceneGUIController guiController;

	void OnSwipe( SwipeGesture gesture ) {

		FingerGestures.SwipeDirection	direction = gesture.Direction;
		switch( direction ) {
			case FingerGestures.SwipeDirection.Right:
				guiController.RootViewTransition(true);
				break;
			case FingerGestures.SwipeDirection.Left:
				guiController.RootViewTransition(false);
				break;
			case FingerGestures.SwipeDirection.Up:
				break;
			case FingerGestures.SwipeDirection.Down:
				break;
		}
	}
}
