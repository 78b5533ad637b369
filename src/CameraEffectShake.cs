/*
 * Starts a battle camera shake once when the object starts, and does nothing when no
 * BattleController instance exists.
 */
using UnityEngine;

public class CameraEffectShake : MonoBehaviour {
	[SerializeField]private float delayTime;
	[SerializeField]private float minRange;
	[SerializeField]private int shakeCount = 10;
	[SerializeField]private float time = 0.1f;
	[SerializeField]private float maxRange = 0.5f;

	void Start()
	{
		if (SingletonMonoBehaviour<BattleController>.Instance == null)
		{
			return;
		}

		// Spreads the total time across the shakes: 0.1 s over 10 shakes gives 0.01 s; zero shakes
		// gives 0 and avoids a division by zero.
		var delay = shakeCount > 0 ? time / shakeCount : 0;
		var camera = SingletonMonoBehaviour<BattleController>.Instance.GetBattleCamera();
		
		camera.Shake(minRange, maxRange, shakeCount, delay, delayTime);
	}
}
