/*
 * When enabled, scales this effect's x and y, and each child particle system's start size, by the
 * battle camera's base size relative to 5.7, once at start.
 */
using UnityEngine;

public class CameraEffectAdjustCheck : MonoBehaviour {
	const float BASE_CAMERA_SIZE = 5.7f;
	
	[SerializeField]
	private bool _isEffectScaleAdjust;
	
	public bool isEffectScaleAdjust
	{ get { return _isEffectScaleAdjust; } }
	
	void Start () 
	{
		if( !isEffectScaleAdjust )
			return;
		
		// Example: a base size of 11.4 gives a rate of 2, so x and y double while z is left
		// unchanged.
		var rate = SingletonMonoBehaviour<BattleController>.Instance.GetBattleCamera().baseSize / BASE_CAMERA_SIZE;
			
		transform.localScale = new Vector3(transform.localScale.x * rate, transform.localScale.y * rate, transform.localScale.z); 
		
		foreach (var particle in GetComponentsInChildren<ParticleSystem>())
		{
			particle.startSize = particle.startSize * rate;
		}
	}
}
