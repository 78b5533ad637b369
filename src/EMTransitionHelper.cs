/*
 * Plays an EMTransition as a fade in or out, ignoring new requests until OnTransitionComplete
 * runs. Start must run first, because it caches the renderer's materials and zeroes their _Cutoff.
 * Play then reduces the renderer to the cached material at the given index, rolls the child
 * camera, and flips the curve when the direction changes. On completion the callback runs, and a
 * finished fade-in hides the object.
 */
using UnityEngine;

using System;

[RequireComponent( typeof(EMTransition) )]
public class EMTransitionHelper : MonoBehaviour
{
	Action onCompleted ;
	
	bool isPlaying ;
	bool dir = true;
	Material[] cachedMaterials;
	
	public void Start()
	{
		cachedMaterials = renderer.materials;
		foreach (Material mat in cachedMaterials)
		{
			mat.SetFloat("_Cutoff", 0);
		}
	}
	
	public void Play( bool isFadeIn, Action callback )
	{
		Play (isFadeIn, callback, 0);
	}
	
	public void Play(bool isFadeIn, Action callback, int materialIndex, float cameraRotate = 0)
	{
		if( isPlaying )
		{
			return;
		}
		
		gameObject.SetActive( true );
		
		renderer.materials = new Material[1];
		renderer.material = cachedMaterials[materialIndex];

		var transition = GetComponent<EMTransition>();
		var camera = GetComponentInChildren<Camera>();
		
		camera.transform.localRotation = Quaternion.Euler(0, 0, cameraRotate);
		
		// dir starts true, so only a first fade-out flips the curve.
		if( dir != isFadeIn )
		{
			transition.SetFlipCurve();
		}
		dir = isFadeIn;
		transition.Play ();
		
		onCompleted = callback;
		isPlaying = true;
	}
	
	void OnTransitionComplete()
	{
		isPlaying = false;
		
		if( onCompleted != null )
		{
			onCompleted();
		}
		
		if( dir )
		{
			gameObject.SetActive( false );
		}
	}
}
