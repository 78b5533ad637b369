// Stand-in for NGUI's tweens: they move their value from `from` to `to` over `duration` seconds of the frame clock, then run onFinished.
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
}

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }

	// The tween whose onFinished list is running.
	public static UITweener current;

	public Method method = Method.Linear;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;
	float mDirection = 1f;

	void Update()
	{
		// The clock never scales here, so ignoreTimeScale changes nothing.
		mFactor += (duration > 0f ? Time.deltaTime / duration : 1f) * mDirection;
		bool done = mDirection > 0f ? mFactor >= 0.9999f : mFactor <= 0.0001f;
		if (done) mFactor = mDirection > 0f ? 1f : 0f;
		OnUpdate(Ease(mFactor));
		if (!done) return;

		enabled = false;
		UITweener previous = current;
		current = this;
		try { EventDelegate.Execute(onFinished); }
		finally { current = previous; }
	}

	/// <summary>
	/// These curves are polynomial (EaseIn f², EaseOut 1-(1-f)², EaseInOut 3f²-2f³, so f=0.5 gives
	/// 0.25, 0.75 and 0.5), while NGUI uses sine-based curves; both map 0 to 0 and 1 to 1, but the
	/// values in between differ.
	/// </summary>
	float Ease(float f)
	{
		switch (method)
		{
			case Method.EaseIn: return f * f;
			case Method.EaseOut: return 1f - (1f - f) * (1f - f);
			case Method.EaseInOut: return f * f * (3f - 2f * f);
			default: return f;
		}
	}

	// Sets the tweened value at factor f (0 is `from`, 1 is `to`).
	protected abstract void OnUpdate(float f);

	public void PlayForward() { Play(true); }

	// Runs towards `to` (forward) or back towards `from` from where the tween stands.
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	// The tween on go (added if missing), started again from its beginning.
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null) tween = go.AddComponent<T>();
		tween.duration = duration;
		tween.mFactor = 0f;
		tween.mDirection = 1f;
		tween.enabled = true;
		return tween;
	}

}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float f) { transform.localPosition = Vector3.LerpUnclamped(from, to, f); }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.from = go.transform.localPosition;
		tween.to = pos;
		return tween;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float f) { transform.localScale = Vector3.LerpUnclamped(from, to, f); }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = go.transform.localScale;
		tween.to = scale;
		return tween;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float f)
	{
		UIRect rect = GetComponent<UIRect>();
		if (rect != null) rect.alpha = Mathf.LerpUnclamped(from, to, f);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Begin<TweenAlpha>(go, duration);
		UIRect rect = go.GetComponent<UIRect>();
		tween.from = rect != null ? rect.alpha : 1f;
		tween.to = alpha;
		return tween;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float f)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
			widget.color = new Color(Mathf.LerpUnclamped(from.r, to.r, f), Mathf.LerpUnclamped(from.g, to.g, f), Mathf.LerpUnclamped(from.b, to.b, f), Mathf.LerpUnclamped(from.a, to.a, f));
	}
}

public class TweenWidth : UITweener
{
	public int from = 100;
	public int to = 100;

	protected override void OnUpdate(float f)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) widget.width = Mathf.RoundToInt(Mathf.LerpUnclamped(from, to, f));
	}

	public static TweenWidth Begin(UIWidget widget, float duration, int width)
	{
		TweenWidth tween = Begin<TweenWidth>(widget.gameObject, duration);
		tween.from = widget.width;
		tween.to = width;
		return tween;
	}
}
