/*
 * Deactivates a target object, by default this one, once its Animation is no longer playing, and
 * raises onDisable whenever this component is disabled.
 */
using UnityEngine;

public class DisableOnAnimationEnd : MonoBehaviour {
	public Animation targetAnim;
	public GameObject targetObject;
	public event System.Action onDisable;
	
	void Start ()
	{
		if( targetAnim == null )
		{
			targetAnim = GetComponent<Animation>();
		}
		
		if( targetObject == null )
		{
			targetObject = gameObject;
		}
	}
	
	void Update () 
	{
		// Checked from the first frame, so an animation that is not yet playing also disables the
		// target.
		if(!targetAnim.isPlaying)
		{
			if( targetObject != null)
				targetObject.SetActive(false);
		}
	}
	
	void OnDisable()
	{
		if( onDisable != null )
		{
			onDisable();
		}
	}
}
