using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on an animator's object; the animation's events call OnAnimationEvent(index) and
/// OnAnimationEnd, which hand on to the callbacks set here.
/// </summary>
public class AnimationEventCaller : MonoBehaviour
{
	public Action onAnimationEnd;
	public List<Action> onAnimationEvents = new List<Action>();

	public void OnAnimationEvent(int index)
	{
		if (index >= 0 && index < onAnimationEvents.Count && onAnimationEvents[index] != null)
		{
			onAnimationEvents[index]();
		}
	}

	public void OnAnimationEnd()
	{
		if (onAnimationEnd != null)
		{
			onAnimationEnd();
		}
	}
}
