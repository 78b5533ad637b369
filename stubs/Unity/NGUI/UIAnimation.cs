// Stand-in for NGUI's animation players (UIPlayAnimation, UIPlayTween, ActiveAnimation, SpringPanel): there are no clips to play, so they end at once and report it.
using System.Collections.Generic;
using UnityEngine;

public class ActiveAnimation : MonoBehaviour
{
	// No clip plays here; the component only marks that an animation was asked for.
	public static ActiveAnimation Play(Animation anim, string clipName, AnimationOrTween.Direction playDirection)
	{
		if (anim == null) return null;
		ActiveAnimation aa = anim.GetComponent<ActiveAnimation>();
		if (aa == null) aa = anim.gameObject.AddComponent<ActiveAnimation>();
		return aa;
	}
}

public class UIPlayAnimation : MonoBehaviour
{
	// The player whose onFinished list is running.
	public static UIPlayAnimation current;

	public Animation target;
	public Animator animator;
	public string clipName;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	// The animation has no length here, so it has finished as soon as it is played.
	public void Play(bool forward, bool onlyIfDifferent)
	{
		UIPlayAnimation previous = current;
		current = this;
		try { EventDelegate.Execute(onFinished); }
		finally { current = previous; }
	}
}

public class UIPlayTween : MonoBehaviour { }

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	// Springs go's local position to pos; it arrives on the next frame.
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		Transform t = transform;
		Vector3 before = t.localPosition;
		t.localPosition = target;
		// The clip area stays where it was on the screen, as when a scroll view moves.
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) panel.ShiftClip(target - before);
		enabled = false;
		if (onFinished != null) onFinished();
	}
}
