using UnityEngine;

/// <summary>
/// Put on objects that the battle's gesture raycast can select (unit tap circles, footer icons,
/// gimmicks); passes their taps on to the BattleController.
/// </summary>
public class BattleControllerRaycastReceiver : MonoBehaviour
{
	void OnTap(TapGesture gesture)
	{
		var battleController = SingletonMonoBehaviour<BattleController>.Instance;
		if (battleController != null) {
			battleController.OnTapField(gameObject);
		}
	}
}
