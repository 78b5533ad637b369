/*
 * Per-effect data edited in the inspector and read or written by EffectArrangementSystem;
 * inspector edits invoke onChangeTime.
 */
using UnityEngine;

public class EffectDelaySetting : MonoBehaviour 
{
	public int prefabIndex;
	public float delayTime;
	public bool rotation;
	[ReadOnlyField]
	public bool centerObject;
	
	public System.Action onChangeTime;
	
	void OnValidate()
	{
		if( onChangeTime != null )
			onChangeTime();
			
	}
}
